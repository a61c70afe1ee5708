/*
 * Runs one obstacle through its cycle of alert, close, impact and going back. Alert starts the
 * alert sequence. Frame triggers registered in Awake then chain the steps: Close slides the
 * obstacle toward x 0, the screen shakes, and Open slides it back after 0.75 s. When the go-back
 * sequence ends, _isProcessing is cleared. Update eases local x toward _toXPosition at _speed
 * every frame, so each step only sets a target. End sets _ignoreAnim, and Initialize clears it.
 * While it is set, the trigger chain and sequence changes are skipped.
 */
using GAF.Core;
using GAFInternal.Core;
using System.Collections;
using UnityEngine;

public class SE_ObstacleController : MonoBehaviour {
    [Header ("Infos")]
    [SerializeField] private int _id;
    [SerializeField] private SE_Side _side;

    [Header ("Animations")]
    [SerializeField] private GAFMovieClip _clip;

    [Header("Music/Sounds")]
    [SerializeField] private AudioClip _soundObstacleAlert;
    [SerializeField] private AudioClip _soundObstacleClose;

    /// <summary>
    /// _isProcessing is true from Alert until the go-back ends or End runs. _isClosing is true from
    /// Close until the impact ends, and the player's collision test reads it.
    /// </summary>
    private bool _isProcessing, _isClosing, _ignoreAnim;
    private float _initialXPosition, _toXPosition, _speed;

    public bool IsProcessing {
        get { return _isProcessing; }
    }

    public bool IsClosing {
        get { return _isClosing; }
    }
    
    private void Awake () {
        _isProcessing = false;

        // The authored open position is remembered so that Open and End can return the obstacle to
        // it.
        _initialXPosition = transform.localPosition.x;
        _toXPosition = _initialXPosition;

        _clip.gotoAndStop (1);
        // Each frame number marks the end of a sequence in the clip timeline, and each callback
        // moves the cycle one step on.
        _clip.addTrigger (ClipEndAlert, 59);
        _clip.addTrigger (ClipShakeScreen, 65);
        _clip.addTrigger (ClipEndImpact, 82);
        _clip.addTrigger (ClipEndGoBack, 96);
        _clip.addTrigger (ClipEndFreeze, 131);
        _clip.addTrigger (ClipEndUnfreeze, 147);
    }

    private void Update () {
        if (transform.localPosition.x != _toXPosition) {
            // Lerp moves a fraction of the remaining gap each frame. At 60 fps with speed 15, t is
            // 0.25, so the obstacle closes a quarter of the distance per frame. Closing uses 15
            // and opening uses 25.
            transform.localPosition = new Vector3 (Mathf.Lerp (transform.localPosition.x, _toXPosition, Time.deltaTime * _speed), transform.localPosition.y, transform.localPosition.z);
        }
    }
    
    public void Initialize () {
        _isClosing = false;
        _ignoreAnim = false;

        if (_isProcessing) {
            // An obstacle still mid-cycle is reopened at once, with no delay.
            StartCoroutine (Open (0));
        }
    }
    
    public void Alert () {
        _isProcessing = true;

        if (!_ignoreAnim) {
            _clip.setSequence (SE_ObstacleAnim.pillar_alert.ToString (), true);
        }

        // Sound
        SE_SoundController.Instance.PlaySound (_soundObstacleAlert);
    }

    public void End () {
        // Triggers from a sequence still playing keep firing after End, so this flag makes their
        // handlers do nothing.
        _ignoreAnim = true;
        _isClosing = false;

        if (_isProcessing) {
            _clip.setSequence (SE_ObstacleAnim.pillar_alert.ToString (), false);
            _clip.gotoAndStop (1);

            _isProcessing = false;
            _speed = 25;
            // This sets only the target; Update performs the slide back.
            _toXPosition = _initialXPosition;
        }
    }

    private void Close () {
        _speed = 15;
        // A target of 0 is the closed position the obstacle slides toward.
        _toXPosition = 0;
        _isClosing = true;

        if (!_ignoreAnim) {
            _clip.setSequence (SE_ObstacleAnim.pillar_impact.ToString (), true);
        }

        // Sound
        SE_SoundController.Instance.PlaySound (_soundObstacleClose);
    }

    private IEnumerator Open (float delay) {
        yield return new WaitForSeconds (delay);

        _speed = 25;
        _toXPosition = _initialXPosition;

        if (!_ignoreAnim) {
            _clip.setSequence (SE_ObstacleAnim.pillar_goback.ToString (), true);
        }
    }

    private void ClipEndAlert (GAFBaseClip clip) {
        if (!_ignoreAnim) {
            Close ();
        }
    }

    private void ClipShakeScreen (GAFBaseClip clip) {
        if (!_ignoreAnim) {
            StartCoroutine (SE_Utils.ShakeScreen (0.2f, 4f));
        }
    }

    private void ClipEndImpact (GAFBaseClip clip) {
        if (!_ignoreAnim) {
            // The impact sequence is halted here, and the obstacle waits 0.75 s before it starts
            // going back.
            _clip.stop ();
            _isClosing = false;

            StartCoroutine (Open (0.75f));
        }
    }

    private void ClipEndGoBack (GAFBaseClip clip) {
        if (!_ignoreAnim) {
            // Reaching the end of the go-back sequence completes the cycle, so Alert can start it
            // again.
            _isProcessing = false;
            _clip.stop ();
        }
    }

    private void ClipEndFreeze (GAFBaseClip clip) {
    }

    private void ClipEndUnfreeze (GAFBaseClip clip) {
    }
}
