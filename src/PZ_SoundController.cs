/*
 * Base sound hook whose SetMuteForAds only logs a warning until a subclass overrides it.
 */
using UnityEngine;

public class PZ_SoundController : MonoBehaviour
{
    public virtual void SetMuteForAds(bool mute)
    {
        Debug.LogWarning("Implement SetMuteForAds(mute) in SoundController !");
    }
}
