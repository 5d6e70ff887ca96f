/*
 * Camera rig for the payoff sequence, showing a train visual, a white screen and spinning loading
 * cogs. Init must run first: it mounts the train, copies the race main light, keeps the race's
 * previous ambient light, applies a payoff ambient light, then starts the white screen and the
 * cogs. StartInitialMovement swings and moves the train out, OnSceneSwitch reapplies the payoff
 * light, and OnCardPayoffReady hides the white screen and stops the cogs. OnDestroy kills the move
 * tween and restores the kept light.
 */
using TelraTia.Extensions;
using TelraTia.Utilities;
using System.Collections;
using UnityEngine;
using DG.Tweening;

public class PayoffTrainCamera : MonoBehaviour
{
	public const string PAYOFF_TRAIN_CAMERA_PREFAB_PATH = "Prefabs/Payoff/PayoffTrainCamera";

	private const float GEAR_ROTATION_SPEED = 70;
	private const float TRAIN_MOVEMENT_DURATION = 0.75f;

	private static readonly Vector3 TRAIN_STARTING_ROTATION = new Vector3(0f, 90f, 0f);
	private static readonly Vector3 TRAIN_END_ROTATION = new Vector3(0f, 135f, 0f);
	private static readonly Vector3 TRAIN_SCALE = new Vector3(25f, 25f, 25f);


	[SerializeField]
	protected Camera m_Camera = null;

	[SerializeField]
	protected Transform m_TrainVisualAnchor = null;
	public Transform TrainVisualAnchor { get { return m_TrainVisualAnchor; } }

	[SerializeField]
	protected Transform m_MovementStartAnchor = null;

	[SerializeField]
	protected Transform m_MovementEndAnchor = null;

	[SerializeField]
	protected WhiteScreenController m_WhiteScreenController = null;
	public WhiteScreenController WhiteScreenController { get { return m_WhiteScreenController; } }

	[SerializeField]
	protected Light m_Light = null;

	[SerializeField]
	private Transform m_SpinningCogsContainer = null;

	[SerializeField]
	private Transform m_SpinningCog1 = null;

	[SerializeField]
	private Transform m_SpinningCog2 = null;

	[SerializeField]
	private Transform m_SpinningCog3 = null;

	private TrainVisual m_TrainVisual = null;
	public TrainVisual TrainVisual { get { return m_TrainVisual; } }

	public Camera Camera { get { return m_Camera; } }


	/// <summary>
	/// Only the position tween is kept; the rotation tween started with it is not stored, so
	/// OnDestroy kills only the move.
	/// </summary>
	private Tweener m_TrainMovementTweener = null;

	private AmbientLightController.AmbientLight m_PayoffAmbientLight = null;
	private AmbientLightController.AmbientLight m_PreviousAmbientLight = null;

	private TelraTia.Extensions.StoppableCoroutine m_SpinningCogs = null;


	// Unity Callbacks ===================================================================================
    protected void OnDestroy()
    {
		m_PayoffAmbientLight = null;

		if (m_TrainMovementTweener != null)
		{
			m_TrainMovementTweener.Kill();
			m_TrainMovementTweener = null;
		}

		// Restores the lighting kept in Init; if no RaceUtilities instance existed at that time,
		// nothing is restored.
		if (m_PreviousAmbientLight != null)
		{
			m_PreviousAmbientLight.ApplyAmbientLight();
			m_PreviousAmbientLight = null;
		}
	}

	// Public Methods ===================================================================================
	public void Init(TrainVisual trainVisual)
	{
		// Yaw starts at 90 degrees, and StartInitialMovement turns it to 135.
		m_TrainVisualAnchor.transform.localEulerAngles = TRAIN_STARTING_ROTATION;

		m_TrainVisual = trainVisual;
		m_TrainVisual.transform.parent = m_TrainVisualAnchor;
		// The train is scaled 25 times in anchor space and reset to the anchor's origin before
		// centering.
		m_TrainVisual.transform.localScale = TRAIN_SCALE;
		m_TrainVisual.transform.localPosition = Vector3.zero;
		m_TrainVisual.transform.localEulerAngles = Vector3.zero;

		// centering the train
		// train visual are spawning with their local y = 0 with different bounds. This allows to have the same height on the screen for each train
		Transform frontGroundAnchor = m_TrainVisual.TrainVisualAnchorsDictionary[TrainVisual.eTrainVisualAnchors.FRONT_GROUND_ANCHOR];
		// Example: if the front ground anchor sits 0.4 units above the train root, the train moves
		// down 0.4, so that anchor lands exactly on m_TrainVisualAnchor's position.
		Vector3 centerVector = (frontGroundAnchor.position - m_TrainVisual.transform.position);
		m_TrainVisual.transform.position -= centerVector;


		GenericFunctions.SetLayerRecursively(m_TrainVisual.gameObject, GameConstants.LayerRelated.PAYOFF_TRAIN_LAYER);

		// fetching race lights
		if (!RaceUtilities.IsInstanceNull)
		{
			// With the race's own revert turned off, OnDestroy here restores the previous ambient
			// light.
			RaceUtilities.Instance.AmbientLight.RevertToPreviousAmbientLightOnCleanUp = false; // kinda hack to fetch  previous ambient light
			m_PreviousAmbientLight = RaceUtilities.Instance.AmbientLight.PreviousAmbientLight;

			Light raceMainLight = RaceUtilities.Instance.AmbientLight.MainLight;
			// Only position, local rotation and colour are copied from the race light; other
			// settings stay as set on m_Light.
			m_Light.transform.position = raceMainLight.transform.position;
			m_Light.transform.localEulerAngles = raceMainLight.transform.transform.localEulerAngles;
			m_Light.color = raceMainLight.color;
		}

		// Takes a snapshot of the scene's current ambient settings and applies it. OnSceneSwitch
		// reapplies this snapshot, so it depends on Init having run.
		m_PayoffAmbientLight = new AmbientLightController.AmbientLight();
		m_PayoffAmbientLight.SaveCurrentSceneAmbientLightSetttings();
		m_PayoffAmbientLight.ApplyAmbientLight();


		// whitescreen & loading
		m_WhiteScreenController.Init();
		StartLoadingAnimation();
	}

	public void StartInitialMovement(System.Action onCompleteAction = null)
	{
		AudioManager.Instance.PlaySFX("GGT2_TrainLeave_RaceEnd", false, 0, 1);

		m_WhiteScreenController.Show(Color.white, 0);

		m_TrainVisualAnchor.transform.DOLocalRotate(TRAIN_END_ROTATION, TRAIN_MOVEMENT_DURATION).SetEase(Ease.OutCubic);
		// Both tweens last 0.75 s with OutCubic, so the train turns from 90 to 135 degrees while
		// it travels to the end anchor. The callback may be null and runs only when the move
		// finishes.
		m_TrainMovementTweener = m_TrainVisualAnchor.DOMove(m_MovementEndAnchor.position, TRAIN_MOVEMENT_DURATION).SetEase(Ease.OutCubic).OnComplete(() =>
		{
			if (onCompleteAction != null)
			{
				onCompleteAction();
			}
		});
	}


	public void OnSceneSwitch()
	{
		m_PayoffAmbientLight.ApplyAmbientLight();
	}

	public void OnCardPayoffReady()
	{
		m_WhiteScreenController.Hide(1f, Ease.Linear, true);
		StopLoadingAnimation();
	}

	// Loading Sequence ---------------------------------------------------
	protected void StartLoadingAnimation()
	{
		// The cog loop starts only when all three cogs are assigned; StopLoadingAnimation handles
		// the case where it never started.
		if (m_SpinningCog1 != null && m_SpinningCog2 != null && m_SpinningCog3)
		{
			m_SpinningCogs = this.StartStoppableCoroutine(SpinningCogs(), true);
		}
	}

	protected void StopLoadingAnimation()
	{
		if (m_SpinningCogs != null)
		{
			m_SpinningCogs.Stop();
		}

		// The container is hidden even if the cogs never spun.
		if (m_SpinningCogsContainer != null)
		{
			m_SpinningCogsContainer.gameObject.SetActive(false);
		}
	}


	private IEnumerator SpinningCogs()
	{
		// Endless loop that yields every frame and ends only through m_SpinningCogs.Stop. At 70
		// degrees per second, cogs 1 and 3 turn one way about Z and cog 2 the opposite way, about
		// 1.17 degrees per frame at 60 fps.
		while (true)
		{
			m_SpinningCog1.Rotate(Vector3.forward * Time.deltaTime * GEAR_ROTATION_SPEED);
			m_SpinningCog2.Rotate(Vector3.back * Time.deltaTime * GEAR_ROTATION_SPEED);
			m_SpinningCog3.Rotate(Vector3.forward * Time.deltaTime * GEAR_ROTATION_SPEED);

			yield return null;
		}
	}
}
