/*
 * Serializable timer bonus settings, nested in each level's data.
 */
using System;

[Serializable]
public struct SE_BonusData {
	public int timerNumber;
	public float timerValue;
}
