using UnityEngine;

/// <summary>
/// Helpers shared by the game's screens: the kind of device and screen, scaling and layers.
/// </summary>
public static class GenericFunctions
{
	// Constants ======================================================================================
	private const string DEBUG_TAG = "GenericFunctions";

	// Screens wider than this (long side over short side) are phone screens; squarer ones are tablets.
	private const float TABLET_MAX_ASPECT_RATIO = 1.5f;

	private static readonly float[] SCREEN_RATIOS = { 16f / 9f, 16f / 10f, 3f / 2f, 4f / 3f, 19.5f / 9f };
	private static readonly GameEnums.eScreenRatio[] SCREEN_RATIO_TYPES =
	{
		GameEnums.eScreenRatio.iPhone_16_9,
		GameEnums.eScreenRatio.ratio_16_10,
		GameEnums.eScreenRatio.iPhone_3_2,
		GameEnums.eScreenRatio.iPad_4_3,
		GameEnums.eScreenRatio.iPhone_X
	};

	// The game mode and the trains of the current game, as the telemetry events report them.
	public class GGTTelemetryData
	{
		public GameEnums.eGameModes GameMode;
		public string TrainPlayer1;
		public string TrainPlayer2;
		public string RivalTrain;
	}

	// Public Properties ------------------------------------------------------------------------------
	public static GameEnums.eDeviceType DeviceType
	{
		get { return AspectRatio < TABLET_MAX_ASPECT_RATIO ? GameEnums.eDeviceType.IPAD : GameEnums.eDeviceType.IPHONE; }
	}

	/// <summary>
	/// The screen ratio nearest to the screen's.
	/// </summary>
	public static GameEnums.eScreenRatio ScreenRatio
	{
		get
		{
			float aspectRatio = AspectRatio;
			int nearest = 0;
			for (int i = 1; i < SCREEN_RATIOS.Length; i++)
			{
				if (Mathf.Abs(SCREEN_RATIOS[i] - aspectRatio) < Mathf.Abs(SCREEN_RATIOS[nearest] - aspectRatio))
				{
					nearest = i;
				}
			}
			return SCREEN_RATIO_TYPES[nearest];
		}
	}

	private static float AspectRatio
	{
		get
		{
			float longSide = Mathf.Max(Screen.width, Screen.height);
			float shortSide = Mathf.Max(1f, Mathf.Min(Screen.width, Screen.height));
			return longSide / shortSide;
		}
	}

	// Public Methods ---------------------------------------------------------------------------------
	public static void MultiplyLocalScale(GameObject gameObject, float x, float y, float z)
	{
		Vector3 scale = gameObject.transform.localScale;
		gameObject.transform.localScale = new Vector3(scale.x * x, scale.y * y, scale.z * z);
	}

	public static void SetLayerRecursively(GameObject gameObject, int layer)
	{
		gameObject.layer = layer;
		foreach (Transform child in gameObject.transform)
		{
			SetLayerRecursively(child.gameObject, layer);
		}
	}

	/// <summary>
	/// Clears the render texture to transparent (depth and colour), so that it shows nothing until it is drawn into again.
	/// </summary>
	public static void ClearRenderTexture(RenderTexture renderTexture)
	{
		RenderTexture previous = RenderTexture.active;
		RenderTexture.active = renderTexture;
		GL.Clear(true, true, Color.clear);
		RenderTexture.active = previous;
	}

	public static GGTTelemetryData GetGenericTelemetryData()
	{
		GameStatusService gameStatus = ApplicationServices.Instance.GameStatusService;
		GGTTelemetryData telemetryData = new GGTTelemetryData();
		telemetryData.GameMode = gameStatus.GameMode;
		telemetryData.TrainPlayer1 = gameStatus.TrainData1 != null ? gameStatus.TrainData1.TrainID.ToString() : string.Empty;
		telemetryData.TrainPlayer2 = gameStatus.TrainData2 != null ? gameStatus.TrainData2.TrainID.ToString() : string.Empty;
		// In a single player game, the second train is the rival's
		telemetryData.RivalTrain = telemetryData.TrainPlayer2;
		return telemetryData;
	}

	/// <summary>
	/// Shows the train's name, as written in the given language's atlas of words, on the sprite.
	/// </summary>
	public static void SetTrainNameImage(GameEnums.eTrainIDs trainId, string language, AlriLix sprite)
	{
		AlriLixAtlasData atlasData = Resources.Load<AlriLixAtlasData>("SpriteAtlases/WinEvolveUpgradeAtlas_" + language + "/WinEvolveUpgradeAtlas_" + language + "Data");
		sprite.SwitchCollectionAndSprite(atlasData, GameConstants.TRAIN_IDS_TO_CHARACTER_NAME[trainId]);
	}

	/// <summary>
	/// A debug shortcut to own every store product. Products are owned only through the store's
	/// purchases, so this does not unlock anything.
	/// </summary>
	public static void UnlockAllStoreProducts()
	{
		Debudge.LogWarning(DEBUG_TAG, "Unlocking all store products is not available: products are owned only through purchases.");
	}
}
