using TelraTia.Videos.Output.Video;
using UnityEngine;

/// <summary>
/// Video target whose SetScaledSize does nothing, so the base sizing never applies.
/// </summary>
public class StoreRenderTextureVideoTarget : RenderTextureVideoTarget
{
	protected override void SetScaledSize(Vector2 size)
	{
		//We need this to override the RectSize with our own calculations called in the function to avoid weird issues with the aspect fit ratio.
	}
}
