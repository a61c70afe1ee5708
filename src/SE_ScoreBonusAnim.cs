/// <summary>
/// Score bonus animation kinds: perfect and intact.
/// </summary>
public enum SE_ScoreBonusAnim {
	perfect,
	intact
}
