/// <summary>
/// Kinds of bonus; the timer is the only member.
/// </summary>
public enum SE_BonusType {
	timer
}
