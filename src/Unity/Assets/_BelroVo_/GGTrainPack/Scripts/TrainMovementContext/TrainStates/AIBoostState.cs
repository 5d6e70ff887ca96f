//----------------------------------------------------------------------------------------------
/// AIBoostState defines the AI train's behavior while it is performing a boost, without any boost meter.
//----------------------------------------------------------------------------------------------
public class AIBoostState : TrainBoostState
{
    /// <summary>
    /// These are left empty so the AI boost runs without any boost meter.
    /// </summary>
    protected override void InitializeBoostMeter()
    {

    }

    protected override void StartBoostMeter()
    {

    }

    protected override void HideBoostMeter()
    {

    }
}
