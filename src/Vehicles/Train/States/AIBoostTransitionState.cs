/// <summary>
/// Transition state to avoid animation hitching when entering Boost state from Tap state for AI.
/// </summary>
public class AIBoostTransitionState : BasicTrainState 
{
}
