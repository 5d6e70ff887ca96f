using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A MonoBehaviour that observers can watch: NotifyObservers tells each registered observer.
/// </summary>
public class Subject : MonoBehaviour, ISubject
{
	protected List<IObserver> m_Observers = new List<IObserver>();

	public void RegisterObserver(IObserver aObserver)
	{
		if (!m_Observers.Contains(aObserver))
		{
			m_Observers.Add(aObserver);
		}
	}

	public void UnregisterObserver(IObserver aObserver)
	{
		m_Observers.Remove(aObserver);
	}

	public virtual void NotifyObservers(System.Object args = null)
	{
		// Copy, as an observer may unregister itself while being notified
		foreach (IObserver observer in m_Observers.ToArray())
		{
			observer.OnNotify(this, args);
		}
	}

	protected virtual void OnDestroy()
	{
		m_Observers.Clear();
	}
}
