/*
 * Observer side: receives the notifying ISubject and an optional argument object.
 */
using System;
using UnityEngine;

public interface IObserver
{
	void OnNotify (ISubject aSubject, System.Object aArgs);
}
