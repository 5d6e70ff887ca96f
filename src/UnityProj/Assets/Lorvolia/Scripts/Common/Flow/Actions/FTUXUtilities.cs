/*
 * Keeps first-time-user flags as static bools stored through SaveManager under fixed string keys.
 * Each getter loads its key with false as the default, and each setter saves straight through, so
 * no value is cached in this class.
 */
using UnityEngine;

public class FTUXUtilities : MonoBehaviour
{
	/// <summary>
	/// Renaming one of these keys changes which saved entry its property reads and writes.
	/// </summary>
	private static string PAUSE_MENU_FTUX_KEY = "PAUSE_MENU_FTUX_KEY";

	private static string PERFORMED_JUMP_KEY = "PERFORMED_JUMP_KEY";

	private static string PLAYED_FTUX_JUMP_TRICK_LAND_HINT = "PLAYED_FTUX_JUMP_TRICK_LAND_HINT";

	public static bool PlayedPauseMenuFTUX
	{
		get
		{
			return SaveManager.Instance.Load(PAUSE_MENU_FTUX_KEY, false);
		}
		set
		{
			SaveManager.Instance.Save(PAUSE_MENU_FTUX_KEY, value);
		}
	}

	public static bool PerformedJump
	{
		get
		{
			return SaveManager.Instance.Load(PERFORMED_JUMP_KEY, false);
		}
		set
		{
			SaveManager.Instance.Save(PERFORMED_JUMP_KEY, value);
		}
	}

	public static bool PlayedJumpTrickLandFTUX
	{
		get
		{
			return SaveManager.Instance.Load(PLAYED_FTUX_JUMP_TRICK_LAND_HINT, false);
		}
		set
		{
			SaveManager.Instance.Save(PLAYED_FTUX_JUMP_TRICK_LAND_HINT, value);
		}
	}
}
