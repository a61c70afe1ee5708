/*
 * Shows a yes/no confirmation popup through a static singleton: ShowPopupStatic stores the popup
 * type and a callback, fills in the localized texts and icon for that type, then shows the popup.
 * Validate runs the callback and then hides; cancel only hides.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class JS_PopupConfirm : JS_Popup
{
    public static JS_PopupConfirm singleton;

    [SerializeField] private Text _title;
    [SerializeField] private Text _subtitle;
    [SerializeField] private Text _btnValidate;
    [SerializeField] private Text _btnCancel;

    [SerializeField] private Image _icon;

    private JS_PopupType _type;
    private Action _callback;

    // =======================================
    // AWAKE / START
    // =======================================
    protected override void Awake()
    {
        base.Awake ();

        // The last instance to wake becomes the singleton; ShowPopupStatic does nothing until one
        // has woken.
        singleton = this;
    }

    protected override void Start()
    {
        base.Start ();
    }

    void Update()
    {

    }

    // =======================================
    // SHOW POPUP [STATIC]
    // =======================================
    static public void ShowPopupStatic(JS_PopupType type, Action callback)
    {
        if (singleton != null)
        {
            singleton._type = type;
            singleton._callback = callback;
            singleton.SetContent();

            singleton.ShowPopup();
        }
    }

    // =======================================
    // SHOW POPUP
    // =======================================
    public override void ShowPopup()
    {
        base.ShowPopup();
    }

    // =======================================
    // HIDE POPUP
    // =======================================
    public override void HidePopup()
    {
        base.HidePopup();
    }

    // =======================================
    // SET POPUP CONTENT
    // =======================================
    public void SetContent()
    {
        // The title is set for every type, but subtitle, button labels and icon only for
        // ResetDatas and KillApp, so any other type keeps the previous texts.
        _title.text = Quavebex.Localization.GetText ("popups.confirm.title").ToUpper();

        Sprite icon = null;
        if (_type == JS_PopupType.ResetDatas)
        {
            _subtitle.text = Quavebex.Localization.GetText("popups.resetData.message");
            _btnValidate.text = Quavebex.Localization.GetText ("games.ui.confirm").ToUpper();
            _btnCancel.text = Quavebex.Localization.GetText ("games.ui.cancel").ToUpper();

            // TryGetValue leaves icon null when the atlas lacks the name, and the current sprite
            // is then kept.
            HelperAtlas.instance.AllSprites.TryGetValue("Game_PopupConfirmation_Reset", out icon);
        }
        else if (_type == JS_PopupType.KillApp)
        {
            _subtitle.text = Quavebex.Localization.GetText("popups.killApp.message");
            _btnValidate.text = Quavebex.Localization.GetText("games.ui.killApp.ok").ToUpper();
            _btnCancel.text = Quavebex.Localization.GetText("games.ui.notifications.cancel").ToUpper();

            HelperAtlas.instance.AllSprites.TryGetValue("Game_PopupKoulapic02", out icon);
        }

        if (icon != null)
        {
            _icon.sprite = icon;
        }
    }

    // =======================================
    // CLICKS
    // =======================================
    public void ClickValidate()
    {
        // The callback runs before the hide starts and is not cleared, so it stays set until the
        // next ShowPopupStatic replaces it.
        if (_callback != null)
        {
            _callback();
        }
        HidePopup();
    }

    public void ClickCancel()
    {
        HidePopup();
    }
}
