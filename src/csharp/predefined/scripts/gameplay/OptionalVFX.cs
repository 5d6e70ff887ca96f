/*
 * Base for optional visual effects that switch on or off once, in Initialize, based on the device
 * tier for optional effects and the game mode. Subclasses override Activate, Deactivate and
 * CleanUp, which do nothing here.
 */
using UnityEngine;

public class OptionalVFX : MonoBehaviour
{
    #region Parameters
    [SerializeField]
    protected TierService.eDeviceTier m_CutVFXBelowTier;
    [SerializeField]
    protected bool m_SinglePlayerOnly;
    #endregion

    #region External Methods

    public virtual void Initialize()
    {
        if (!ApplicationServices.IsInstanceNull)
        {
            bool isSinglePlayer = ApplicationServices.Instance.GameStatusService.GameMode == GameEnums.eGameModes.SINGLE_PLAYER;
            TierService.eDeviceTier currentTier = ApplicationServices.Instance.TierService.GetTierForFeature(TierService.eFeatureID.OPTIONAL_VFX);

            // The cut is inclusive, so a tier equal to m_CutVFXBelowTier also deactivates. Any
            // non-single-player mode deactivates when m_SinglePlayerOnly is set.
            if (currentTier <= m_CutVFXBelowTier || (!isSinglePlayer && m_SinglePlayerOnly))
            {
                Deactivate();
            }
            else
            {
                Activate();
            }
        }
        else
        {
            Deactivate();
        }
    }

    public virtual void CleanUp()
    {
    }
    #endregion
    #region Internal Methods

    protected virtual void Activate()
    {
    }

    protected virtual void Deactivate()
    {
    }

    #endregion
    #region Events And Callbacks

    #endregion
}
