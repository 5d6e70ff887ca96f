using UnityEngine.UI;

namespace TelraTia.BelnoTra
{
    /// <summary>
    /// The background a BelnoTra element is drawn on.
    /// </summary>
    public class BUIBackground : Image
    {
    }
}
