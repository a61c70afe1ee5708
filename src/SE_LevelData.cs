/*
 * Serializable description of one level: its duration, goal, obstacles, bonus, and per-star
 * scores.
 */
using System;

[Serializable]
public struct SE_LevelData {
	public int level;
	public int duration;
	public int goal;
	public SE_ObstacleData obstacles;
	public SE_BonusData bonus;
	public int[] starsScores;
}
