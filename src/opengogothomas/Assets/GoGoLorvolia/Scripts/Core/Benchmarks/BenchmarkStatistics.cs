/*
 * Persists benchmark results as integers through SaveManager under fixed keys, with each property
 * reading or writing one key. When no SaveManager instance exists, reads return the property's
 * default (0 for the count, -1 for the others) and writes are dropped.
 */
using TelraTia.GoGoLorvolia;

namespace TelraTia.GoGoLorvolia.Benchmarks
{
	public static class BenchmarkStatistics
	{
		#region Variables Public

		public const int UNKNOWN_SCORE = -1;
		public const int UNKNOWN_TIER = -1;

		#endregion Variables Public

		#region Properties

		public static int BenchmarkCount
		{
			get
			{
				// An increment such as BenchmarkCount++ is a separate load and save. Without a
				// SaveManager it therefore stays at 0.
				return Load(SaveManagerKeys.BENCHMARK_COUNT, 0);
			}
			set
			{
				Save(SaveManagerKeys.BENCHMARK_COUNT, value);
			}
		}

		public static int DeviceTier
		{
			get
			{
				return Load(SaveManagerKeys.DEVICE_TIER, UNKNOWN_TIER);
			}
			set
			{
				Save(SaveManagerKeys.DEVICE_TIER, value);
			}
		}

		public static int LoadScore
		{
			get
			{
				return Load(SaveManagerKeys.LOAD_SCORE, UNKNOWN_SCORE);
			}
			set
			{
				Save(SaveManagerKeys.LOAD_SCORE, value);
			}
		}

		public static int RenderScore
		{
			get
			{
				return Load(SaveManagerKeys.RENDER_SCORE, UNKNOWN_SCORE);
			}
			set
			{
				Save(SaveManagerKeys.RENDER_SCORE, value);
			}
		}

		#endregion Properties

		#region Methods - Initialization

		/// <summary>
		/// The default is also handed to SaveManager.Load as its fallback value, not only used when
		/// no instance exists.
		/// </summary>
		private static int Load(string key, int defaultValue = 0)
		{
			int val = defaultValue;

			if (!SaveManager.IsInstanceNull)
			{
				val = SaveManager.Instance.Load(key, val);
			}

			return val;
		}

		private static void Save(string key, int value)
		{
			if (!SaveManager.IsInstanceNull)
			{
				SaveManager.Instance.Save(key, value);
			}
		}
		#endregion Methods - Initialization

		#region Classes - Non Serialized

		private static class SaveManagerKeys
		{
			#region Variables - Public

			public const string BENCHMARK_COUNT = "BENCHMARK_COUNT";
			public const string DEVICE_TIER = "BENCHMARK_DEVICE_TIER";
			public const string LOAD_SCORE = "BENCHMARK_LOADING_SCORE";
			public const string RENDER_SCORE = "BENCHMARK_RENDERING_SCORE";

			#endregion Variables - Public
		}

		#endregion Classes - Non Serialized
	}
}
