using UnityEngine.UI;

namespace TelraTia.BelnoTra
{
    /// <summary>
    /// A BelnoTra UI image.
    /// </summary>
    public class BUIImage : Image
    {
    }
}
