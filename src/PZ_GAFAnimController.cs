/*
 * Plays a GAF movie clip, found on this object or a child, each time the object is enabled. On the
 * clip's last frame it either hides the object so it can be reused or destroys it.
 */
using UnityEngine;
using GAF.Core;
using GAFInternal.Core;

public class PZ_GAFAnimController : MonoBehaviour
{
    #region Inspector Properties
    [Header("Animation")]
    public bool isReusable = true;
    #endregion
    #region Public Properties
    #endregion
    #region Private Properties
    private GAFMovieClip _clip;
    #endregion

    #region Unity Methods
    void Awake()
    {
        // Awake runs before OnEnable, so the clip is found before the first play; a GAFMovieClip
        // must exist here or the trigger calls fail.
        _clip = GetComponentInChildren<GAFMovieClip>();
        if (isReusable)
        {
            // Both triggers sit at the frame given by getFramesCount, so the end action runs when
            // playback reaches that frame.
            _clip.addTrigger(EndAnim, _clip.getFramesCount());
        }
        else
        {
            _clip.addTrigger(DestroyAnim, _clip.getFramesCount());
        }
    }

    void OnEnable()
    {
        _clip.play();
    }
    #endregion
    #region Public Methods        
    #endregion
    #region Private Methods
    void EndAnim(GAFBaseClip clip)
    {
        // Deactivating lets a later SetActive(true) run OnEnable again, which replays the clip.
        gameObject.SetActive(false);
        _clip.stop();
    }

    void DestroyAnim(GAFBaseClip clip)
    {
        Destroy(_clip);
        Destroy(gameObject);
        _clip = null;
    }
    #endregion
}
