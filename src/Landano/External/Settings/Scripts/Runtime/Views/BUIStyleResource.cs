using UnityEngine;
using UnityEngine.UI;

namespace TelraTia.BelnoTra.Styles
{
    /// <summary>
    /// The colours a BelnoTra view and its elements are drawn with.
    /// </summary>
    public class BUIStyleResource : ScriptableObject
    {
        [SerializeField] private Color m_NeutralColor = default;
        [SerializeField] private Color m_PrimaryColor = default;
        [SerializeField] private ColorBlock m_ButtonTextColors = default;

        public Color NeutralColor
        {
            get { return m_NeutralColor; }
        }

        public Color PrimaryColor
        {
            get { return m_PrimaryColor; }
        }

        public ColorBlock ButtonTextColors
        {
            get { return m_ButtonTextColors; }
        }
    }
}
