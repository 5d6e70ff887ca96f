/*
 * Plays a one-shot expanding pulse. Pulse tweens Ratio from 0 to 1 over the lifetime, the Ratio
 * setter turns that value into scale and alpha, and the anchor is hidden when the tween ends.
 */
using DG.Tweening;
using UnityEngine;

public class PulseHintCircle : MonoBehaviour
{
	[SerializeField]
	protected AlriLix m_PulseSprite;
	[SerializeField]
	protected Transform m_PulseAnimationAnchor;

	private float m_LifeTime = 1f;
	private float m_HalfLife = 0.5f;

	protected Tweener m_Tweener;
	protected float m_Ratio;
    protected float Ratio {
		get { return m_Ratio; }
		set
		{ 
			m_Ratio = value;

			// Alpha stays at 1 until the ratio reaches the half-life, then falls linearly to 0;
			// with a half-life of 0.5, a ratio of 0.75 gives 1 - 0.25/0.5 = 0.5.
			m_PulseSprite.Alpha = m_Ratio < m_HalfLife ? 1f : 1f - (m_Ratio - m_HalfLife) / (1f - m_HalfLife);
			m_PulseAnimationAnchor.localScale = new Vector3(m_Ratio, m_Ratio, 1f);

		}
	}

	public void Init(float lifeTime = 1f, float halfLife = 0.5f)
	{
		m_LifeTime = lifeTime;
		m_HalfLife = halfLife;

		this.m_PulseAnimationAnchor.gameObject.SetActive(false);
	}

	public void Reset()
	{
		if (m_Tweener != null)
			m_Tweener.Kill();

		Ratio = 0f;
		this.m_PulseAnimationAnchor.gameObject.SetActive(false);
	}

	public void Pulse()
	{
		// Killing the running tween lets a new pulse restart from zero instead of two tweens
		// writing Ratio.
		if (m_Tweener != null)
			m_Tweener.Kill();

		this.m_PulseAnimationAnchor.gameObject.SetActive(true);
		
		Ratio = 0f;
		m_Tweener = DOTween.To(() => Ratio, x => Ratio = x, 1, m_LifeTime).SetEase(Ease.OutQuint).OnComplete(OnComplete);
	}

	protected void OnComplete()
	{
		this.m_PulseAnimationAnchor.gameObject.SetActive(false);
	}
}
