/// <summary>
/// Ways a popup can appear: instantly, from the right, or from the top.
/// </summary>
public enum PopupAnimationType
{
	Instant,
	Right,
	Top
}
