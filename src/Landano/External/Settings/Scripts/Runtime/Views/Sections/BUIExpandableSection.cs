using UnityEngine;

namespace TelraTia.BelnoTra
{
    /// <summary>
    /// A section of a BelnoTra list whose content can be shown or hidden.
    /// </summary>
    public class BUIExpandableSection : MonoBehaviour
    {
        // ----- MonoBehaviour ----- //

        protected virtual void OnEnable()
        {
        }

        protected virtual void OnDisable()
        {
        }
    }
}
