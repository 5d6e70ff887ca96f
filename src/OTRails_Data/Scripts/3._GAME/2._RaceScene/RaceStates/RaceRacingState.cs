/*
 * Starts the racing phase: it shows the race meter, puts both trains into their initial boost
 * state, and turns on rubber-banding only when both trains are human.
 */
using UnityEngine;

public class RaceRacingState : RaceBaseState
{
	public override void OnBegin()
	{
		base.OnBegin();

		GameSceneServices.Instance.GameUIService.ShowRaceMeter();
		GameSceneServices.Instance.RaceController.TrainControllerLeft.SetState(eTrainStateID.INITIAL_BOOST);
		GameSceneServices.Instance.RaceController.TrainControllerRight.SetState(eTrainStateID.INITIAL_BOOST);

		if(GameSceneServices.Instance.RaceController.TrainControllerLeft.IsHuman && GameSceneServices.Instance.RaceController.TrainControllerRight.IsHuman)
		{
			GameSceneServices.Instance.RaceController.RubberbandController.Activate();
		}
	}
}
