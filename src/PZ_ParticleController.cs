/*
 * Moves one sprite along a quadratic Bézier curve in local space, passes its integer value to an
 * optional callback on arrival, then destroys the sprite. The three Launch methods differ only in
 * how the middle control point is picked: random on one axis, random on both, or given. All of
 * them go through Initialize, which resets time and places the sprite at the start, and Update
 * then advances time each frame until it reaches 1.
 */
using System;
using UnityEngine;

public class PZ_ParticleController : MonoBehaviour
{
    [Header("Sprite")]
    [SerializeField] private Sprite _defaultSprite = null;

    [Header("Screen size")]
    [SerializeField] private int _screenWidth = 0;
    [SerializeField] private int _screenHeight = 0;

    public delegate void PZ_ParticleCallbackEnd(int value);

    #region private var

    private PZ_ParticleCallbackEnd _callbackEnd;
    private Vector3 _fromPosition;
    private Vector3 _toPosition;
    private Vector3 _controlPosition;
    private int _value;
    #endregion

    #region properties

    public int ScreenWidth { set { this._screenWidth = value; } }
    public int ScreenHeight { set { this._screenHeight = value; } }

    #endregion

    private float _speed;
    private float _time;

    private bool _isFinished;

    void OnEnable()
    {
        // Keeps the particle idle until launched; Launch must come after the object is enabled,
        // because enabling it again resets this and stops the motion.
        _time = 1;
        _isFinished = true;
    }

    // Update is called once per frame
    void Update()
    {
        if (!_isFinished)
        {
            // speed is the share of the path covered per second, so speed 2 finishes in about half
            // a second.
            _time += _speed * Time.deltaTime;

            if (_time > 1.0f)
            {
                _time = 1.0f;
                _isFinished = true;
                if (_callbackEnd != null)
                    _callbackEnd(this._value);

                // Destroy takes effect after this frame, and the lines below still run with time
                // 1, which puts the sprite exactly on toPosition.
                GameObject.Destroy(this.gameObject);
            }

            float vX = Barycentre(_fromPosition.x, _controlPosition.x, _toPosition.x, _time);
            float vY = Barycentre(_fromPosition.y, _controlPosition.y, _toPosition.y, _time);

            this.gameObject.transform.localPosition = new Vector3(vX, vY, _toPosition.z);
        }
    }

    public void Launch(Vector3 fromPosition, Vector3 toPosition, bool isXControl, float speed, int value, PZ_ParticleCallbackEnd callbackEnd, Sprite sprite = null)
    {
        Vector3 controlPosition;
        if (isXControl)
            controlPosition = new Vector3((fromPosition.x + toPosition.x) * 0.5f, UnityEngine.Random.Range(0, this._screenHeight) - (this._screenHeight * 0.5f), 0);
        else
            controlPosition = new Vector3(UnityEngine.Random.Range(0, this._screenWidth) - (this._screenWidth * 0.5f), (fromPosition.y + toPosition.y) * 0.5f, 0);

        Initialize(fromPosition, toPosition, controlPosition, speed, value, callbackEnd, sprite);
    }

    public void LaunchWithRandomControl(Vector3 fromPosition, Vector3 toPosition, float speed, int value, PZ_ParticleCallbackEnd callbackEnd, Sprite sprite = null)
    {
        Vector3 controlPosition = new Vector3(UnityEngine.Random.Range(0, this._screenWidth) - (this._screenWidth * 0.5f), UnityEngine.Random.Range(0, this._screenHeight) - (this._screenHeight * 0.5f), 0);

        Initialize(fromPosition, toPosition, controlPosition, speed, value, callbackEnd, sprite);
    }

    public void LaunchWithFixedControl(Vector3 fromPosition, Vector3 toPosition, Vector3 controlPosition, float speed, int value, PZ_ParticleCallbackEnd callbackEnd, Sprite sprite = null)
    {
        Initialize(fromPosition, toPosition, controlPosition, speed, value, callbackEnd, sprite);

    }

    private void Initialize(Vector3 fromPosition, Vector3 toPosition, Vector3 controlPosition, float speed, int value, PZ_ParticleCallbackEnd callbackEnd, Sprite sprite = null)
    {
        if (sprite != null)
            this.GetComponent<SpriteRenderer>().sprite = sprite;
        else if(this._defaultSprite!=null)
            this.GetComponent<SpriteRenderer>().sprite = this._defaultSprite;

        _time = 0;
        _isFinished = false;

        this._value = value;
        this._speed = speed;
        this._callbackEnd = callbackEnd;
        this._fromPosition = fromPosition;
        this._toPosition = toPosition;
        this._controlPosition = controlPosition;

        this.gameObject.transform.localPosition = fromPosition;
    }

    private float Barycentre(float a, float b, float c, float d)
    {
        // (1-d)²a + 2(1-d)d·b + d²c: going from 0 via 100 to 0 at d = 0.5 gives 0 + 50 + 0 = 50,
        // so the curve bends toward the control point without reaching it.
        return (1 - d) * (1 - d) * a + 2 * (1 - d) * d * b + d * d * c;
    }
}
