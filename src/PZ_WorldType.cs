/// <summary>
/// A world's availability: locked, unlocked, or marked as coming soon.
/// </summary>
public enum PZ_WorldType {
	Lock,
	Unlock,
	ComingSoon
}
