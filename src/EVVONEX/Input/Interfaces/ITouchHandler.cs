/*
 * Per-finger begin, move, end and cancel callbacks, plus the owning GameObject.
 */
using UnityEngine;

public interface ITouchHandler
{
	bool FingerBegin(TouchEvent evt);
	void FingerMove(TouchEvent evt);
	void FingerEnd(TouchEvent evt);
	void FingerCancel(TouchEvent evt);

	GameObject Owner{ get; }
}
