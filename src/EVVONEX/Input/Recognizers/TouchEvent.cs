/*
 * Value-type snapshot of one finger: id, position, movement, timing, taps, phase.
 */
using UnityEngine;

public struct TouchEvent
{
	public int fingerId;
	public Vector2 position;
	public Vector2 deltaPosition;
	public float deltaTime;
	public int tapCount;
	public TouchPhase phase;
}
