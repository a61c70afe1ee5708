/*
 * Fades a full-screen image in and out. StartTransition resets the state and shows the object.
 * Update then raises alpha each frame, calls the middle callback at the peak and the end callback
 * once the image has faded out, and finally hides the object.
 */
using UnityEngine;
using UnityEngine.UI;

public class PZ_TransitionController : MonoBehaviour
{
    public delegate void MiddleTransitionCallback();
    public delegate void EndTransitionCallback();

    #region private vars

    private MiddleTransitionCallback _middleCallback;
    private EndTransitionCallback _endCallback;

    private Image _transitionImage;
    
    private float _alpha;
    private int _coeff;
    #endregion

    void Update()
    {
        if (this.gameObject.activeSelf)
        {
            // Steps are per frame, not per second: rising from 0 past 1.5 takes about 15 frames,
            // the last few fully opaque, and falling from 1 to 0 takes about 10.
            _alpha += _coeff * 0.1f;
            if (_alpha >= 1.5f)
            {
                _alpha = 1f;
                // The middle callback fires once, while the screen is covered.
                _coeff *= -1;

                if (_middleCallback != null)
                    _middleCallback();
            }
            else if (_alpha <= 0)
            {
                if (this._endCallback != null)
                    this._endCallback();

                this.gameObject.SetActive(false);
            }

            _transitionImage.color = new Color(_transitionImage.color.r, _transitionImage.color.g, _transitionImage.color.b, _alpha);
        }
    }

    public void StartTransition(MiddleTransitionCallback middleCallback, EndTransitionCallback endCallback, Color32 color)
    {
        if (_transitionImage == null)
            _transitionImage = this.GetComponent<Image>();

        _coeff = 1;
        _alpha = 0f;

        _middleCallback = middleCallback;
        _endCallback = endCallback;

        // The image takes the given colour with alpha zero before the object is shown, so it starts clear.
        Color rgb = color;
        _transitionImage.color = new Color(rgb.r, rgb.g, rgb.b, _alpha);

        this.gameObject.SetActive(true);
    }

    public void StartTransition(MiddleTransitionCallback middleCallback, EndTransitionCallback endCallback)
    {
        this.StartTransition(middleCallback, endCallback, new Color32(0, 0, 0, 0));
    }
}
