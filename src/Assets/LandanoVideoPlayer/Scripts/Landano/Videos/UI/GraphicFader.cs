using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

namespace TelraTia.BelnoTra.Utilities
{
    /// <summary>
    /// Fades the UI graphics of its GameObject (and of its children) in and out. Once faded out the GameObject is
    /// deactivated, so it can't be touched until it fades in again.
    /// </summary>
    public class GraphicFader : MonoBehaviour
    {
        [SerializeField]
        [Tooltip("The duration (in seconds) of a fade.")]
        private float m_Duration = 0.25f;

        // End inspector variables.

        private float m_Alpha = 1.0f;
        private Tweener m_Tweener = null;


        //----------------------------------------------------------
        private void OnDestroy()
        {
            KillTweener();
        }


        //----------------------------------------------------------
        public void FadeIn()
        {
            gameObject.SetActive(true);
            Fade(1.0f, null);
        }

        public void FadeOut()
        {
            Fade(0.0f, OnFadedOut);
        }


        //----------------------------------------------------------
        private void Fade(float alpha, TweenCallback onComplete)
        {
            KillTweener();
            m_Tweener = DOTween.To(GetAlpha, SetAlpha, alpha, m_Duration).OnComplete(onComplete);
        }

        private void KillTweener()
        {
            if (m_Tweener != null)
            {
                m_Tweener.Kill();
                m_Tweener = null;
            }
        }

        private float GetAlpha()
        {
            return m_Alpha;
        }

        private void SetAlpha(float alpha)
        {
            m_Alpha = alpha;

            foreach (Graphic graphic in GetComponentsInChildren<Graphic>(true))
            {
                Color color = graphic.color;
                color.a = alpha;
                graphic.color = color;
            }
        }

        private void OnFadedOut()
        {
            m_Tweener = null;
            gameObject.SetActive(false);
        }
    }
}
