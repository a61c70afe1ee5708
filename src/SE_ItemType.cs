/// <summary>
/// Collectible item kinds: bonus, bubz and star.
/// </summary>
public enum SE_ItemType {
	bonus,
	bubz,
	star
}
