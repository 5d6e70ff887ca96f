using UnityEngine;
using UnityEngine.UI;

namespace TelraTia.BelnoTra
{
    /// <summary>
    /// A BelnoTra UI text: it shows the value it is given, or the string of its localization key.
    /// </summary>
    public class BUIText : Graphic
    {
        [SerializeField] private string m_Value = default;

        public string LocalizationKey
        {
            set { Value = LocalizationManager.Instance.GetLocalizedString(value); }
        }

        public string Value
        {
            get { return m_Value; }
            set { m_Value = value; }
        }
    }
}
