/*
 * Animates a level crossing. When a train triggers the event, the gate swings from its default
 * rotation to its raised rotation while the two red lights blink alternately, and then both lights
 * turn green. When the event ends, the gate swings back and the lights turn red without blinking.
 * One timer drives both moves: its update callback lerps the rotation by the timer ratio, and its
 * done callback snaps to the target rotation and colour. Init must run before Trigger because it
 * creates the material copies and hooks the timer callbacks, and Update must tick the timer for
 * anything to move.
 */
using UnityEngine;

public class RoadCrossingTrackAttachedEventComponent : TrackAttachedEventComponent
{
	/// <summary>
	/// Seconds between light toggles while blinking.
	/// </summary>
	private const float BLINKING_SPEED = 0.2f;

	[SerializeField]
	protected Transform m_GateAnchor;

	[SerializeField]
	protected Renderer m_LeftLight;

	[SerializeField]
	protected Renderer m_RightLight;

	[SerializeField]
	protected bool m_MultiplySpeedWithTrainVelocity;

	[SerializeField]
	protected Vector3 m_RaisedGateRotation;

	[SerializeField]
	protected Vector3 m_DefaultGateRotation;

	[SerializeField]
	protected Color m_LightOff;

	[SerializeField]
	protected Color m_RedLightOn;

	[SerializeField]
	protected Color m_GreenLightOn;

	private bool m_IsBlinking;

	private bool m_LeftLightBlinking;

	private float m_LightsBlinkingTimeElapsed;

	private Vector3 m_StartRotation;

	private Vector3 m_TargetRotation;

	private Material m_LeftLightMaterialCopy;

	private Material m_RightLightMaterialCopy;

	private Color m_TargetColor;

	[SerializeField]
	protected float m_DefaultTimeToRaiseGate = 1f;

	private Timer m_RaiseGateTimer = new Timer(0f, autoCloseOnDone: false);

	protected void Update()
	{
		m_RaiseGateTimer.Update();
	}

	protected void OnDestroy()
	{
		m_RaiseGateTimer.Stop();
		// The material copies belong to this component, so they are destroyed along with it.
		if (m_LeftLightMaterialCopy != null)
		{
			Object.Destroy(m_LeftLightMaterialCopy);
		}
		if (m_RightLightMaterialCopy != null)
		{
			Object.Destroy(m_RightLightMaterialCopy);
		}
	}

	public override void Init(TrackAttachedEvent trackAttachedEvent)
	{
		base.Init(trackAttachedEvent);
		// The copies are made only once, and only the left copy is checked, so repeated Init calls
		// reuse both.
		if (m_LeftLightMaterialCopy == null)
		{
			m_LeftLightMaterialCopy = new Material(m_LeftLight.sharedMaterial);
			m_LeftLight.material = m_LeftLightMaterialCopy;
			m_RightLightMaterialCopy = new Material(m_RightLight.sharedMaterial);
			m_RightLight.material = m_RightLightMaterialCopy;
		}
		m_LeftLightMaterialCopy.SetColor("_Color", m_RedLightOn);
		m_RightLightMaterialCopy.SetColor("_Color", m_RedLightOn);
		m_RaiseGateTimer.IsHandlingPauseManager = true;
		// Removing each handler before adding it keeps a single subscription when Init runs more
		// than once.
		m_RaiseGateTimer.m_OnUpdate -= OnRaiseGateTimerUpdate;
		m_RaiseGateTimer.m_OnUpdate += OnRaiseGateTimerUpdate;
		m_RaiseGateTimer.m_OnDone -= OnRaiseGateTimerDone;
		m_RaiseGateTimer.m_OnDone += OnRaiseGateTimerDone;
		m_GateAnchor.localEulerAngles = m_DefaultGateRotation;
	}

	public override void Trigger(VehicleBase vehicleBase)
	{
		base.Trigger(vehicleBase);
		TrainController trainController = GameSceneServices.Instance.RaceController.GetTrainController(vehicleBase);
		if (trainController != null)
		{
			float speedMultiplier = GetSpeedMultiplier(trainController.CurrentVelocity);
			// Slow trains lengthen the delay, but fast trains never shorten it below the default.
			// With a default of 1 s, velocity 2 gives multiplier 0.5 and a delay of 2 s, while
			// velocity 8 gives multiplier 2 and a delay of max(1, 0.5) = 1 s.
			float delay = Mathf.Max(m_DefaultTimeToRaiseGate, m_DefaultTimeToRaiseGate / speedMultiplier);
			m_StartRotation = m_DefaultGateRotation;
			m_TargetRotation = m_RaisedGateRotation;
			m_TargetColor = m_GreenLightOn;
			m_LightsBlinkingTimeElapsed = 0f;
			m_IsBlinking = true;
			m_RaiseGateTimer.Start(delay);
		}
	}

	public override void OnEndTrackAttachedEventTriggered(TrackAttachedEvent trackAttachedEvent, VehicleBase vehicleBase)
	{
		base.OnEndTrackAttachedEventTriggered(trackAttachedEvent, vehicleBase);
		m_StartRotation = m_RaisedGateRotation;
		m_TargetRotation = m_DefaultGateRotation;
		m_TargetColor = m_RedLightOn;
		m_LightsBlinkingTimeElapsed = 0f;
		// With blinking off, the lights keep their current colour while the gate closes and turn
		// red only when the timer finishes.
		m_IsBlinking = false;
		// Closing always uses the default time, whatever the train's speed.
		m_RaiseGateTimer.Start(m_DefaultTimeToRaiseGate);
	}

	protected void OnRaiseGateTimerUpdate()
	{
		m_GateAnchor.localEulerAngles = Vector3.Lerp(m_StartRotation, m_TargetRotation, m_RaiseGateTimer.Ratio);
		if (!m_IsBlinking)
		{
			return;
		}
		m_LightsBlinkingTimeElapsed += Time.deltaTime;
		if (m_LightsBlinkingTimeElapsed >= BLINKING_SPEED)
		{
			// The elapsed time is reset to 0 rather than reduced by BLINKING_SPEED, so any time
			// past 0.2 s is dropped at each toggle.
			m_LightsBlinkingTimeElapsed = 0f;
			BlinkLights();
		}
	}

	protected void OnRaiseGateTimerDone()
	{
		m_GateAnchor.localEulerAngles = m_TargetRotation;
		// The lights take the target colour only here, when the timer finishes.
		m_LeftLightMaterialCopy.SetColor("_Color", m_TargetColor);
		m_RightLightMaterialCopy.SetColor("_Color", m_TargetColor);
	}

	protected float GetSpeedMultiplier(float currentVelocity)
	{
		// Velocity 4 gives multiplier 1, which means the default raise time.
		return currentVelocity / 4f;
	}

	protected void BlinkLights()
	{
		// The flag flips after every call, so the left and right lights always show opposite
		// states, one red and the other off.
		m_LeftLightMaterialCopy.SetColor("_Color", m_LeftLightBlinking ? m_RedLightOn : m_LightOff);
		m_RightLightMaterialCopy.SetColor("_Color", m_LeftLightBlinking ? m_LightOff : m_RedLightOn);
		m_LeftLightBlinking = !m_LeftLightBlinking;
	}
}
