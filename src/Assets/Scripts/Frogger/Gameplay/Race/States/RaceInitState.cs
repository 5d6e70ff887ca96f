/*
 * Sets up the start of a race in one step: a left-only screen, both trains in INIT, each train
 * placed at its lane's start point with zero distance, and the last-mission-failed voice-over flag
 * cleared. It then marks itself done at once.
 */
using UnityEngine;

public class RaceInitState : RaceBaseState {
    public override void OnBegin() {
        base.OnBegin();

        SetInitialCameraDivision();
        GameSceneServices.Instance.RaceController.TrainControllerLeft.SetState(eTrainStateID.INIT);
        GameSceneServices.Instance.RaceController.TrainControllerRight.SetState(eTrainStateID.INIT);
        MoveTrainToStartAnchor();

        //Save data for replay alert
        SaveManager.Instance.Save(SaveDataConstants.LAST_MISSION_FAILED_VO_PLAYED, false);

        // Marks the state done as soon as it begins.
        m_IsDone = true;
    }

    protected void SetInitialCameraDivision() {
        // A duration of 0 switches to the left-only layout at once.
        GameSceneServices.Instance.GameCamerasController.ScreenDivisionController.SetScreenDivisionType(ScreenDivisionController.eScreenDivisionType.CAMERA_LEFT_ONLY, 0.0f, false);
    }

    protected void MoveTrainToStartAnchor() {
        RaceLane leftRaceLane = RaceUtilities.Instance.GetRaceLane(0);
        // The TrackSide set here is what RaceEndState later reads to choose the winner's screen
        // layout and teleport index.
        leftRaceLane.TrackSide = RaceLane.eTrackSide.LEFT;
        StartTrackAttachedEventComponent leftStartElement = leftRaceLane.StartEventComponent;

        GameSceneServices.Instance.RaceController.TrainControllerLeft.RaceLane = leftRaceLane;
        GameSceneServices.Instance.RaceController.TrainControllerLeft.InitPosition(leftStartElement.TrackAttachedEvent.TrackPath, leftStartElement.TrackAttachedEvent.transform);
        // Resetting TotalDistance restarts the distance that RaceGate's banner check compares with
        // its threshold.
        GameSceneServices.Instance.RaceController.TrainControllerLeft.TotalDistance = 0.0f;

        RaceLane rightRaceLane = RaceUtilities.Instance.GetRaceLane(1);
        rightRaceLane.TrackSide = RaceLane.eTrackSide.RIGHT;
        StartTrackAttachedEventComponent rightStartElement = rightRaceLane.StartEventComponent;

        GameSceneServices.Instance.RaceController.TrainControllerRight.RaceLane = rightRaceLane;
        GameSceneServices.Instance.RaceController.TrainControllerRight.InitPosition(rightStartElement.TrackAttachedEvent.TrackPath, rightStartElement.TrackAttachedEvent.transform);
        GameSceneServices.Instance.RaceController.TrainControllerRight.TotalDistance = 0.0f;
    }
}
