/*
 * Acts as a singleton audio hub with three sources: one for one-shot sounds, one for music and one
 * for a looping sound. Instance returns the cached component, finds one in the scene, or creates a
 * persistent one. Update steps the music volume toward a fade target set by FadeMusic. Pitch is
 * set on the shared sound source before each one-shot. SetMuteForAds applies mute only to the
 * categories the player has left enabled.
 */
using UnityEngine;

public class SE_SoundController : PZ_SoundController {

    [Header ("Game informations")]
    [SerializeField]
    private string gamePathPrefix;
    [Header ("AudioSource Music")]
    public AudioSource musicSource;
    [Header ("AudioSource Sounds")]
    public AudioSource soundSource;
    [Header ("AudioSource Sounds Loop")]
    public AudioSource soundLoopSource;
    
    private static SE_SoundController _instance;
    private static object _lock = new object ();
    private static bool applicationIsQuitting = false;

    private bool _isFadingMusic;
    private float _musicFadeTo, _musicFadeSpeed;

    public static SE_SoundController Instance {
        get {
            // Once the quitting flag is set, callers get null instead of a newly created object.
            if (applicationIsQuitting) {
                return null;
            }

            lock (_lock) {
                if (_instance == null) {
                    // Scene lookups happen only while nothing is cached, and the result is then
                    // reused.
                    _instance = (SE_SoundController)FindObjectOfType (typeof (SE_SoundController));

                    // When more than one component exists, the first one found is returned without
                    // creating another.
                    if (FindObjectsOfType (typeof (SE_SoundController)).Length > 1) {
                        return _instance;
                    }

                    if (_instance == null) {
                        GameObject singleton = new GameObject ();
                        _instance = singleton.AddComponent<SE_SoundController> ();
                        singleton.name = "(singleton) " + typeof (SE_SoundController).ToString ();

                        // The created holder survives scene loads, so it is built at most once
                        // while it stays cached.
                        DontDestroyOnLoad (singleton);
                    }
                }

                return _instance;
            }
        }
    }

    private void OnDestroy () {
    }

    private void Update () {
        // Fading music?
        if (_isFadingMusic) {
            // Direction
            float direction = (_musicFadeTo - musicSource.volume < 0 ? -1f : 1f);

            if (musicSource.volume != _musicFadeTo) {
                // The step is applied once per frame, so the fade depends on frame rate. A speed
                // of 0.05 from 1 to 0 takes 20 frames.
                musicSource.volume += direction * _musicFadeSpeed;

                // Overshooting the target is snapped back to it exactly, and the fade ends.
                if ((direction < 0 && musicSource.volume <= _musicFadeTo) || (direction >= 0 && musicSource.volume >= _musicFadeTo)) {
                    musicSource.volume = _musicFadeTo;

                    _isFadingMusic = false;
                }
            } else {
                _isFadingMusic = false;
            }
        }
    }

    // Sounds & Music
    public void PlayMusic (AudioClip clip) {
        PlayMusic (clip, SE_Constants.MUSIC_VOLUME_DEFAULT);
    }

    public void PlayMusic (AudioClip clip, float volume) {
        // The music is stopped before the swap, so a new clip always starts from the beginning.
        musicSource.Stop ();

        musicSource.clip = clip;
        musicSource.volume = volume;
        musicSource.Play ();
    }

    public void SetMusicMute (bool mute) {
        musicSource.mute = mute;
    }

    public void FadeMusic (float fadeTo, float fadeSpeed) {
        _isFadingMusic = true;
        _musicFadeTo = fadeTo;
        _musicFadeSpeed = fadeSpeed;
    }

    public void PlaySound (AudioClip clip) {
        PlaySound (clip, SE_Constants.SOUND_VOLUME_DEFAULT);
    }

    public void PlaySound (AudioClip clip, float volume) {
        // Pitch is reset to 1 because the pitched variants leave the shared source at their last
        // pitch.
        soundSource.pitch = 1.0f;
        soundSource.PlayOneShot (clip, volume);
    }

    public void PlaySoundWithPitch (AudioClip clip, float pitch) {
        PlaySoundWithPitch (clip, pitch, SE_Constants.SOUND_VOLUME_DEFAULT);
    }

    public void PlaySoundWithPitch (AudioClip clip, float pitch, float volume) {
        soundSource.pitch = pitch;
        soundSource.PlayOneShot (clip, volume);
    }

    public void PlaySoundWithRandomPitch (AudioClip clip, float pitchMin, float pitchMax) {
        PlaySoundWithRandomPitch (clip, pitchMin, pitchMax, SE_Constants.SOUND_VOLUME_DEFAULT);
    }

    public void PlaySoundWithRandomPitch (AudioClip clip, float pitchMin, float pitchMax, float volume) {
        // The float Random.Range includes both ends, so the pitch can equal pitchMin or pitchMax.
        soundSource.pitch = Random.Range (pitchMin, pitchMax);
        soundSource.PlayOneShot (clip, volume);
    }

    public void SetSoundMute (bool mute) {
        soundSource.mute = mute;
        soundLoopSource.mute = mute;
    }
    
    public void PlaySoundLoop (AudioClip clip) {
        PlaySoundLoop (clip, SE_Constants.SOUND_VOLUME_DEFAULT);
    }

    public void PlaySoundLoop (AudioClip clip, float volume) {
        soundLoopSource.pitch = 1.0f;
        soundLoopSource.clip = clip;
        soundLoopSource.volume = volume;
        soundLoopSource.Play ();
    }

    public void StopSoundLoop () {
        soundLoopSource.Stop ();
        // Clearing the clip means a later Play on this source will not replay the old loop.
        soundLoopSource.clip = null;
    }

    override public void SetMuteForAds(bool mute)
    {
        // Stored states default to 1 when unset. A category saved as 0 is left alone, so a
        // player-muted category is not unmuted after an ad.
        if (PZ_DatasController.RetrieveIntValue(gamePathPrefix, "keyMusicState", 1) == 1)
            SetMusicMute (mute);
        if (PZ_DatasController.RetrieveIntValue(gamePathPrefix, "keySoundState", 1) == 1)
            SetSoundMute(mute);
    }
}
