//----------------------------------------------------------------------------------------------
/// AIIdleState defines the train's behavior while it is waiting to start the race.
//----------------------------------------------------------------------------------------------
public class AIIdleState : TrainIdleState
{

}
