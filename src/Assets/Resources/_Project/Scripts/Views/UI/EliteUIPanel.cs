using System;
using DG.Tweening;
using UnityEngine;

/// <summary>
/// A UI panel that slides in to its default position and out by m_HiddenPositionDiff.
/// OnCompleteCallback(isHidden, panel) is called when a show or hide animation is done.
/// </summary>
public class EliteUIPanel : MonoBehaviour
{
	public enum ePanelStatus
	{
		NONE,
		SHOWING,
		SHOWN,
		HIDING,
		HIDDEN
	}

	#region Fields

	[SerializeField] protected float m_Duration = 0.5f;
	[SerializeField] protected Ease m_EaseType = Ease.OutBack;
	[SerializeField] protected Vector3 m_HiddenPositionDiff = Vector3.zero;
	[SerializeField] protected string m_SFXShow = null;
	[SerializeField] protected string m_SFXHide = null;

	protected ePanelStatus m_PanelStatus = ePanelStatus.NONE;
	protected Tweener m_Tweener = null;
	protected Vector3 m_DefaultPosition;
	protected bool m_IsInitialized = false;

	public Action<bool, EliteUIPanel> OnCompleteCallback = null;

	#endregion

	public ePanelStatus CurrentStatus
	{
		get { return m_PanelStatus; }
	}

	/// <summary>
	/// Duration of Show and Hide when none is given.
	/// </summary>
	public float AnimationDuration
	{
		get { return m_Duration; }
		set { m_Duration = value; }
	}

	#region MonoBehaviour

	protected virtual void Awake()
	{
		if (!m_IsInitialized)
		{
			Initialize();
		}
	}

	protected virtual void OnDestroy()
	{
		if (m_Tweener != null)
		{
			m_Tweener.Kill();
		}
	}

	#endregion

	#region Public Methods

	public virtual void Initialize()
	{
		m_IsInitialized = true;
		m_DefaultPosition = transform.localPosition;
	}

	public void Show(bool playSFX = false, bool triggerCallback = true)
	{
		Show(m_Duration, playSFX, triggerCallback);
	}

	public void Hide(bool playSFX = false, bool triggerCallback = true)
	{
		Hide(m_Duration, playSFX, triggerCallback);
	}

	public virtual void Show(float duration, bool playSFX = false, bool triggerCallback = true)
	{
		if (duration == 0 || m_PanelStatus == ePanelStatus.NONE || m_PanelStatus == ePanelStatus.HIDDEN || m_PanelStatus == ePanelStatus.HIDING)
		{
			m_PanelStatus = ePanelStatus.SHOWING;
			Move(m_DefaultPosition, duration, false, triggerCallback);

			if (playSFX)
			{
				AudioManager.Instance.PlaySFX(m_SFXShow);
			}
		}
	}

	public virtual void Hide(float duration, bool playSFX = false, bool triggerCallback = true)
	{
		if (duration == 0 || m_PanelStatus == ePanelStatus.NONE || m_PanelStatus == ePanelStatus.SHOWING || m_PanelStatus == ePanelStatus.SHOWN)
		{
			m_PanelStatus = ePanelStatus.HIDING;
			Move(m_DefaultPosition + m_HiddenPositionDiff, duration, true, triggerCallback);

			if (playSFX)
			{
				AudioManager.Instance.PlaySFX(m_SFXHide);
			}
		}
	}

	#endregion

	#region Protected Methods

	protected void OnAnimationComplete(bool isHidden, bool triggerCallback)
	{
		m_Tweener = null;
		m_PanelStatus = isHidden ? ePanelStatus.HIDDEN : ePanelStatus.SHOWN;

		if (triggerCallback && OnCompleteCallback != null)
		{
			OnCompleteCallback(isHidden, this);
		}
	}

	#endregion

	#region Private Methods

	private void Move(Vector3 target, float duration, bool isHidden, bool triggerCallback)
	{
		if (m_Tweener != null)
		{
			m_Tweener.Kill();
		}

		if (duration == 0f)
		{
			transform.localPosition = target;
			OnAnimationComplete(isHidden, triggerCallback);
		}
		else
		{
			m_Tweener = transform.DOLocalMove(target, duration)
								 .SetEase(m_EaseType)
								 .OnComplete(() => { OnAnimationComplete(isHidden, triggerCallback); });
		}
	}

	#endregion
}
