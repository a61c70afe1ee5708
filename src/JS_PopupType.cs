/// <summary>
/// Every popup kind the game can show, including pause and data reset.
/// </summary>
public enum JS_PopupType // Jeu Settings Popup Type
{
	Settings,
	Rating,
	Sharing,
	Notifications,
	Goal,
	Pause,
	ResetDatas,
    KillApp
}
