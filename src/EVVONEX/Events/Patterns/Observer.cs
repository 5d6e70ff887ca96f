using UnityEngine;

/// <summary>
/// A MonoBehaviour that watches subjects.
/// </summary>
public class Observer : MonoBehaviour, IObserver
{
	public virtual void OnNotify(ISubject aSubject, System.Object aArgs)
	{
	}

	protected virtual void OnDestroy()
	{
	}
}
