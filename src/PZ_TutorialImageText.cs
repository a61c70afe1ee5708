/*
 * Holds a tutorial image text's id, color, and the min and max anchors that place it.
 */
using UnityEngine;

public struct PZ_TutorialImageText {
	public int id;
	public Color32 color;
	public Vector2 anchorMin;
	public Vector2 anchorMax;
}
