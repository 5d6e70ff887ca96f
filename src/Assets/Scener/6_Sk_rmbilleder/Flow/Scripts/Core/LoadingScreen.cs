using System.Collections.Generic;
using UnityEngine;

/**
* The widget the flow shows while a view loads: shown and hidden at once, so it is never busy
* (a subclass that animates reports IsBusy while it does)
*/
public class LoadingScreen : MonoBehaviour
{
	[SerializeField]
	[Tooltip ("Is the instance destroyed once hidden, so the next loading instantiates the prefab again.")]
	protected bool m_DestroyOnHidden = false;

	public virtual bool IsBusy
	{
		get { return false; }
	}

	public bool DestroyOnHidden
	{
		get { return m_DestroyOnHidden; }
	}

	public virtual void Show(System.Action onShown, Dictionary<string, object> flowParameters)
	{
		gameObject.SetActive(true);

		if (onShown != null)
		{
			onShown();
		}
	}

	public virtual void Hide(System.Action onHidden)
	{
		gameObject.SetActive(false);

		if (onHidden != null)
		{
			onHidden();
		}

		if (m_DestroyOnHidden)
		{
			Destroy(gameObject);
		}
	}
}
