/*
 * Runs the settings popup: whenever it opens, it fills localized labels, marks the stored
 * language, and shows and applies the stored sound and music states. Button handlers switch
 * language and reload the localization, toggle sound or music in PZ_DatasController and the sound
 * controller, or ask for confirmation before wiping saved data. On/off buttons swap sprites from
 * HelperAtlas by changing the suffix of the sprite name.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class JS_PopupSettings : JS_Popup
{
    public static JS_PopupSettings singleton;

    [Header("Controller")]
    [SerializeField] private PZ_HomeController _homeController;

    [Header("Texts")]
    [SerializeField] private Text _title;
    [SerializeField] private Text _subtitle;
    [SerializeField] private Text _tutorial;
    [SerializeField] private Text _reinit;
    [SerializeField] private Text _sound;
    [SerializeField] private Text _music;
    [SerializeField] private Text _footer;

    [Header("Buttons")]
    [SerializeField] private Image _buttonTutorial;
    [SerializeField] private Image _buttonSound;
    [SerializeField] private Image _buttonMusic;

    [Header("Langs")]
    [SerializeField] private GameObject[] _langs;

    private bool _isTest;

    /// <summary>
    /// Prefix passed with every key to PZ_DatasController.
    /// </summary>
    private string _gamePathPrefix = "SplashEscape";

    // =======================================
    // AWAKE / START
    // =======================================
    protected override void Awake()
    {
        base.Awake ();

        singleton = this;
    }

    protected override void Start()
    {
        base.Start ();
    }

    // =======================================
    // SHOW POPUP [STATIC]
    // =======================================
    static public void ShowPopupStatic()
    {
        // SetContent runs here and again inside ShowPopup, so on this path the content is filled
        // twice.
        if (singleton != null)
        {
            singleton.SetContent();
            singleton.ShowPopup();
        }
    }

    // =======================================
    // SHOW POPUP
    // =======================================
    public override void ShowPopup()
    {
        // Content is refreshed on each show, so texts and toggles match the current language and
        // the stored states.
        base.ShowPopup();
        SetContent();
        PZ_HomeController.PlaySoundClick();
    }

    // =======================================
    // HIDE POPUP
    // =======================================
    public override void HidePopup()
    {
        base.HidePopup();
        PZ_HomeController.PlaySoundClick();
    }

    // =======================================
    // SET POPUP CONTENT
    // =======================================
    public void SetContent()
    {
        _isTest = false;
        UpdateTexts();

        var lang = PlayerPrefs.GetString("lang");
        ActivateLang(lang);

        // Stored states are 1 for on and 0 for off, defaulting to 1; the mute flags are applied
        // again here, not only the button sprites.
        var soundState = PZ_DatasController.RetrieveIntValue(_gamePathPrefix, "keySoundState", 1);
        UpdateButton(_buttonSound, soundState == 0 ? "Off" : "On");
        SE_SoundController.Instance.SetSoundMute(soundState == 0);

        var musicState = PZ_DatasController.RetrieveIntValue(_gamePathPrefix, "keyMusicState", 1);
        UpdateButton(_buttonMusic, musicState == 0 ? "Off" : "On");
        SE_SoundController.Instance.SetMusicMute(musicState == 0);
    }

    // =======================================
    // TEXTS
    // =======================================
    private void UpdateTexts()
    {
        _title.text = Quavebex.Localization.GetText ("games.ui.settings").ToUpper();
        _subtitle.text = Quavebex.Localization.GetText ("games.ui.language");
        _tutorial.text = Quavebex.Localization.GetText ("games.ui.tutorial");
        _reinit.text = Quavebex.Localization.GetText ("games.ui.reinit");
        _sound.text = Quavebex.Localization.GetText ("games.ui.sound");
        _music.text = Quavebex.Localization.GetText ("games.ui.music");
        _footer.text = Quavebex.Localization.GetTextWithValues("games.ui.copyright", Application.version);
    }

    // =======================================
    // UPDATE BUTTON
    // =======================================
    private void UpdateButton(Image button, string state)
    {
        // Sprite names must end in On or Off. A name containing On loses 2 characters, any other
        // name loses 3, and the new state is appended, so "IconOn" with "Off" gives "IconOff". If
        // the atlas lacks that name, the button keeps its sprite.
        var spriteName = button.sprite.name;

        int idLen = spriteName.Contains("On") ? 2 : 3;
        spriteName = spriteName.Substring(0, spriteName.Length-idLen);
        spriteName = spriteName + state;

        Sprite sprite = null;
        HelperAtlas.instance.AllSprites.TryGetValue(spriteName, out sprite);
        if (sprite != null)
            button.sprite = sprite;
    }

    // =======================================
    // ACTIVATE LANG
    // =======================================
    private void ActivateLang(string lang)
    {
        // The lang value is the SystemLanguage name stored in PlayerPrefs. Each language object
        // whose name contains it is shown in color with its check and made unclickable; the rest
        // are grayed and clickable. An empty lang matches every object.
        foreach (var l in _langs)
        {
            if (l.name.Contains(lang))
            {
                EnabledImage(l.GetComponentsInChildren<Image>(), true);
                l.GetComponent<Button>().interactable = false;
            }
            else
            {
                EnabledImage(l.GetComponentsInChildren<Image>(), false);
                l.GetComponent<Button>().interactable = true;
            }
        }
    }

    // =======================================
    // ENABLED IMAGE (SPRITE 2 & CHECK)
    // =======================================
    private void EnabledImage(Image[] images, bool enabled)
    {
        // A null material restores the default UI material; the others get the grayscale material
        // from Resources. The third Image found, counting the object's own and in hierarchy order,
        // is the check mark, so each language object needs at least three Images.
        for (int i = 0; i < images.Length; i++)
        {
            images[i].material = enabled ? null : Resources.Load<Material>("Shaders/DVE/TurnGrayscaleMat");
        }
        // CHECK
        images[2].enabled = enabled;
    }

    private void ResetDatas()
    {
        // Deleting every PlayerPrefs key also drops the lang choice. Synchronize then picks a
        // language from the system setting again and stores it, before the progress keys are
        // seeded with their start values.
        PlayerPrefs.DeleteAll();
        Quavebex.Localization.Synchronize();

        PZ_DatasController.SaveIntValue(_gamePathPrefix, "lastLevelPlayed", 0);
        PZ_DatasController.SaveIntValue(_gamePathPrefix, "keyLevel", 1);
        PZ_DatasController.SaveIntValue(_gamePathPrefix, "keyWorld", 1);
        PZ_DatasController.SaveStringValue(_gamePathPrefix, "keyLevelsWon", "");

        _homeController.UpdateForReset();
    }

    // =======================================
    // CLICKS
    // =======================================
    public void OnChangeLang(string lang)
    {
        // Only a real change reloads. Synchronize raises OnChangeLang so Translate components
        // refresh, and UpdateTexts covers this popup's own fields.
        if (PlayerPrefs.GetString("lang") != lang)
        {
            ActivateLang(lang);
            PlayerPrefs.SetString("lang", lang);
            Quavebex.Localization.Synchronize();
            
            UpdateTexts ();
        }
        PZ_HomeController.PlaySoundClick();
    }

    public void ChangeSoundState()
    {
        PZ_HomeController.PlaySoundClick();
        // Toggles the stored state: 1 becomes 0, and any other value becomes 1.
        var newState = PZ_DatasController.RetrieveIntValue(_gamePathPrefix, "keySoundState", 1) == 1 ? 0 : 1;
        PZ_DatasController.SaveIntValue(_gamePathPrefix, "keySoundState", newState);
        UpdateButton(_buttonSound, newState == 0 ? "Off" : "On");
        SE_SoundController.Instance.SetSoundMute(newState == 0);
    }

    public void ChangeMusicState()
    {
        PZ_HomeController.PlaySoundClick();
        var newState = PZ_DatasController.RetrieveIntValue(_gamePathPrefix, "keyMusicState", 1) == 1 ? 0 : 1;
        PZ_DatasController.SaveIntValue(_gamePathPrefix, "keyMusicState", newState);
        UpdateButton(_buttonMusic, newState == 0 ? "Off" : "On");
        SE_SoundController.Instance.SetMusicMute(newState == 0);
    }

    public void Reinit()
    {
        PZ_HomeController.PlaySoundClick();
        // Nothing is wiped here; ResetDatas runs only if the confirm popup's validate button is
        // pressed.
        JS_PopupConfirm.ShowPopupStatic(JS_PopupType.ResetDatas, ResetDatas);
    }
}
