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
        _clip = GetComponentInChildren<GAFMovieClip>();
        if (isReusable)
        {
            _clip.addTrigger(new System.Action<GAFBaseClip>(EndAnim), _clip.getFramesCount());
        }
        else
        {
            _clip.addTrigger(new System.Action<GAFBaseClip>(DestroyAnim), _clip.getFramesCount());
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
    void EndAnim(GAFInternal.Core.GAFBaseClip clip)
    {
        gameObject.SetActive(false);
        _clip.stop();
    }

    void DestroyAnim(GAFInternal.Core.GAFBaseClip clip)
    {
        Destroy(_clip);
        Destroy(gameObject);
        _clip = null;
    }
    #endregion
}
