using UnityEngine;

namespace TelraTia.BelnoTra
{
    /// <summary>
    /// Button effect that triggers a flow action when its button is released.
    /// </summary>
    public class FlowButtonEffect : MonoBehaviour
    {
        [SerializeField] private string m_Action = default;

        private BUIButton m_Button = null;

        public string Action
        {
            set { m_Action = value; }
        }

        private void OnEnable()
        {
            m_Button = GetComponent<BUIButton>();
            if (m_Button != null)
            {
                m_Button.Released += OnButtonReleased;
            }
        }

        private void OnDisable()
        {
            if (m_Button != null)
            {
                m_Button.Released -= OnButtonReleased;
            }
        }

        private void OnButtonReleased(IBUIButton button)
        {
            FlowManager.Instance.TriggerAction(m_Action);
        }
    }
}
