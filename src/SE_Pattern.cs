/*
 * Serializable pattern with an id, a boolean array and a difficulty tier.
 */
using System;

[Serializable]
public struct SE_Pattern {
	public int id;
	public bool[] value;
	public SE_PatternDifficulty difficulty;
}
