/*
 * Serializable obstacle timing (root, target and decrease delays) plus a pattern count for each
 * difficulty.
 */
using System;

[Serializable]
public struct SE_ObstacleData {
	public float delayRoot;
	public float delayTarget;
	public float delayDecrease;
	public int numPatternEasy;
	public int numPatternMedium;
	public int numPatternHard;
	public int numPatternExpert;
}
