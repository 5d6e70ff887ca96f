/*
 * Subject side of an observer pattern: registers, removes and notifies IObserver listeners.
 */
using System;
using UnityEngine;

public interface ISubject
{
	void RegisterObserver (IObserver aObserver);
	
	void UnregisterObserver (IObserver aObserver);
	
	void NotifyObservers (System.Object args=null);
}
