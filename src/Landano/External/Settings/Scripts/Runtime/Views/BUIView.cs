using TelraTia.BelnoTra.Styles;
using UnityEngine;

namespace TelraTia.BelnoTra.Views
{
    /// <summary>
    /// A flow view drawn with BelnoTra UI: it hands its style down to the stylable elements it holds.
    /// </summary>
    public class BUIView : View
    {
        [Header("BelnoTra View"), SerializeField] protected BUIStyleResource m_Style = default;

        // ----- BUIView ----- //

        protected void SetStyle(BUIStyleResource style)
        {
            if (style != null)
            {
                var stylables = GetComponentsInChildren<IBUIStylable<BUIStyleResource>>(true);

                foreach (var stylable in stylables)
                {
                    if (stylable != null)
                    {
                        stylable.Style = style;
                    }
                }
            }
        }
    }
}
