/*
 * Hides the whole lens flare object whenever the base class deactivates this optional effect.
 */
using UnityEngine;

public class OptionalLensFlare : OptionalVFX
{
    #region Properties

    #endregion
    protected override void Deactivate()
    {
        base.Deactivate();

        gameObject.SetActive(false);
    }
}
