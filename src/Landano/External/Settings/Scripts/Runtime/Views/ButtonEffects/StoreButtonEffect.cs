using UnityEngine;
using UnityEngine.UI;

namespace TelraTia.Settings.ButtonEffects
{
    /// <summary>
    /// Button effect of the settings' store button: its graphics are the store banner's, which the store section
    /// places under the button at run time, so they are gathered once the banner is in.
    /// </summary>
    public class StoreButtonEffect : MonoBehaviour
    {
        private Graphic[] m_Graphics = new Graphic[0];

        public void SetGraphics()
        {
            m_Graphics = GetComponentsInChildren<Graphic>(true);
        }
    }
}
