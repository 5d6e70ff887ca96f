using UnityEngine;

/// <summary>
/// What the game needs to know of the device: its memory, its screen and how it is held.
/// </summary>
public class HardwareManager : SingletonComponent<HardwareManager>
{
	#region Methods

	public bool IsPortrait()
	{
		return Screen.height > Screen.width;
	}

	/// <summary>
	/// Whether the device has no more memory than the given amount, in megabytes.
	/// </summary>
	public bool IsWorstOrEqualInMemoryThen(int memorySize)
	{
		return SystemInfo.systemMemorySize <= memorySize;
	}

	/// <summary>
	/// The diagonal of the screen, in inches.
	/// </summary>
	public float GetDeviceScreenSize()
	{
		float width = Screen.width;
		float height = Screen.height;
		return Mathf.Sqrt(width * width + height * height) / Screen.dpi;
	}

	#endregion
}
