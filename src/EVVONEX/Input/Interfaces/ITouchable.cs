public interface ITouchable
{
	/**
	 * Notifies object of a touch event. Returns true if the recepient handled
	 * the event and the event should not propogate to other objects.
	 */
	bool OnTouchBegan (TouchEvent evt);
	/// <summary>
	/// Moved and ended return void, so only began can stop propagation.
	/// </summary>
	void OnTouchMoved (TouchEvent evt);
	void OnTouchEnded (TouchEvent evt);
}
