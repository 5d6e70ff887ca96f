/*
 * Tints the camera vignette for the triggering vehicle on entry and fades it to clear on exit. A
 * serialized flag chooses between the full-screen vignette and the regular one.
 */
using UnityEngine;

public class VignetteTrackAttachedEventComponent : TrackAttachedEventComponent
{
	[SerializeField]
	protected bool m_UseFullScreenVignette;

	/// <summary>
	/// The default is dark grey at half alpha.
	/// </summary>
	[SerializeField]
	protected Color m_Color = new Color(0.1f, 0.1f, 0.1f, 0.5f);

	[SerializeField]
	protected float m_EaseDuration = 0.33f;

	/// <summary>
	/// The duration of the fade back to Color.clear when the event ends.
	/// </summary>
	[SerializeField]
	protected float m_EndEaseDuration = 0.33f;

	public override void Trigger(VehicleBase vehicleBase)
	{
		base.Trigger(vehicleBase);
		if (m_UseFullScreenVignette)
		{
			GameSceneServices.Instance.GameCamerasController.ChangeFullScreenVignetteColor(vehicleBase, m_Color, m_EaseDuration);
		}
		else
		{
			GameSceneServices.Instance.GameCamerasController.ChangeVignetteColor(vehicleBase, m_Color, m_EaseDuration);
		}
	}

	public override void OnEndTrackAttachedEventTriggered(TrackAttachedEvent trackAttachedEvent, VehicleBase vehicleBase)
	{
		base.OnEndTrackAttachedEventTriggered(trackAttachedEvent, vehicleBase);
		if (m_UseFullScreenVignette)
		{
			GameSceneServices.Instance.GameCamerasController.ChangeFullScreenVignetteColor(vehicleBase, Color.clear, m_EndEaseDuration);
		}
		else
		{
			GameSceneServices.Instance.GameCamerasController.ChangeVignetteColor(vehicleBase, Color.clear, m_EndEaseDuration);
		}
	}
}
