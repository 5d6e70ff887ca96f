//----------------------------------------------------------------------------------------------
/// AIEndState is the AI train's end state; it behaves like the human end state.
//----------------------------------------------------------------------------------------------
public class AIEndState : TrainEndState
{

}
