/// <summary>
/// A horizontal side, either left or right.
/// </summary>
public enum SE_Side {
	left,
	right
}
