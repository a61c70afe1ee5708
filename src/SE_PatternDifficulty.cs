/// <summary>
/// Four difficulty tiers a pattern can have, from easy to expert.
/// </summary>
public enum SE_PatternDifficulty {
	easy,
	medium,
	hard,
	expert
}
