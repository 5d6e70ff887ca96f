/*
 * Base for player controls that show and hide by fading: setting IsEnabled to true calls FadeIn on
 * the GraphicFader and false calls FadeOut, and with no fader assigned the setter does nothing.
 * The value is not stored, which is why IsEnabled has no getter.
 */
using TelraTia.BelnoTra.Utilities;
using UnityEngine;

namespace TelraTia.Videos.UI
{
    public class VideoPlayerControl : MonoBehaviour
    {
        [SerializeField]
        private GraphicFader m_GraphicFader = null;

        // End inspector variables.

        public bool IsEnabled { set { SetEnabled(value); } }


        //----------------------------------------------------------
        private void InitializeGraphicFader()
        {
            if (m_GraphicFader == null)
            {
                m_GraphicFader = GetComponent<GraphicFader>();
            }
        }

        private void SetEnabled(bool isEnabled)
        {
            if (m_GraphicFader != null)
            {
                if (isEnabled)
                {
                    m_GraphicFader.FadeIn();
                }
                else
                {
                    m_GraphicFader.FadeOut();
                }
            }
        }
    }
}
