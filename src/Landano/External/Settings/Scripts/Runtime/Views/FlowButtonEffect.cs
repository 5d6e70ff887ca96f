using UnityEngine;

namespace TelraTia.BelnoTra
{
    /// <summary>
    /// Button effect that triggers a flow action when its button is released.
    /// </summary>
    public class FlowButtonEffect : MonoBehaviour
    {
        [SerializeField] private string m_Action = default;

        public string Action
        {
            set { m_Action = value; }
        }
    }
}
