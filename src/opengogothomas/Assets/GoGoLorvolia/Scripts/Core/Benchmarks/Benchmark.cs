/*
 * Runs a device benchmark in its own additively loaded scene. Run stores a static callback and
 * loads the scene, and the scene's Awake loads each PropGroupLoader in turn, adding up their load
 * times. If a load exceeds its time limit, the run ends early with the worst load score and an
 * unknown render score. Otherwise the camera renders repeatedly for one second and the iteration
 * count becomes the render score. In both cases the results go to BenchmarkStatistics, and one
 * frame later the scene is unloaded and the callback invoked.
 */
using System.Collections.Generic;
using UnityEngine;
using System;
using UnityEngine.SceneManagement;

namespace TelraTia.GoGoLorvolia.Benchmarks
{
	public class Benchmark : MonoBehaviour
	{
		#region Variables

#pragma warning disable 0649
		[SerializeField]
		private List<PropGroupLoader>
			m_PropGroupLoaders = new List<PropGroupLoader>();

		[SerializeField]
		private Camera
			m_Camera;

#pragma warning restore
		public const string SCENE_NAME = "Benchmark";
		private const int INITIAL_FRAME_DELAY = 5;
		private const int UNKNOWN_TIER = -1;
		/// <summary>
		/// Ten million DateTime ticks of 100 nanoseconds each, which is one second of rendering.
		/// </summary>
		private const long RENDER_BENCHMARK_DURATION_IN_TICKS = 10000000L;

		private int m_LoaderIndex;
		private int m_LoadScore = UNKNOWN_TIER;

		#endregion Variables

		#region Properties

		private static event Action m_Completed;

		#endregion Properties

		#region Methods - Public

		private void Awake()
		{
			// The camera is disabled so it draws only through the explicit Render calls in
			// RenderTestCamera. Subshaders above LOD 200 are excluded while the test runs.
			m_Camera.enabled = false;
			Shader.globalMaximumLOD = 200;

			AttemptNextLoad();
		}

		public static void Run(Action onComplete)
		{
			// The callback is static, so a second Run before completion replaces the first one's
			// callback.
			m_Completed = onComplete;
			SceneManager.LoadScene(SCENE_NAME, LoadSceneMode.Additive);
		}

		#endregion Methods - Public

		#region Methods - Private
		private static void LogResults(int loadScore, int renderScore)
		{
		}

		private static void OnComplete()
		{
			BenchmarkStatistics.BenchmarkCount++;

			LogResults(
				BenchmarkStatistics.LoadScore,
				BenchmarkStatistics.RenderScore);

			// No longer need this scene
			SceneManager.UnloadSceneAsync(SCENE_NAME);

			// Allow other logic to get executed
			m_Completed?.Invoke();
		}

		private void AttemptNextLoad()
		{
			// Were all PropGroup loaded?
			if (m_LoaderIndex >= m_PropGroupLoaders.Count)
			{
				BenchmarkStatistics.LoadScore = m_LoadScore;
				RenderTestCamera();
			}
			else
			{
				PropGroupLoader loader = m_PropGroupLoaders[m_LoaderIndex];
				loader.m_OnPropGroupLoaded += OnLoadCompleted;
				loader.Load();
			}
		}

		private void OnLoadCompleted(bool withinTimeLimit)
		{
			// The loader is read before the index is incremented, so it is the one that just
			// raised the callback; unsubscribing stops it from calling back again.
			PropGroupLoader loader = m_PropGroupLoaders[m_LoaderIndex];
			loader.m_OnPropGroupLoaded -= OnLoadCompleted;
			// The score starts at -1, so loads of 100 and 250 ms give 349.
			m_LoadScore = m_LoadScore + loader.LoadTime;
			m_LoaderIndex++;

			if (withinTimeLimit)
			{
				AttemptNextLoad();
			}
			else
			{
				// Benchmark wouldn't be completed so use default value
				BenchmarkStatistics.LoadScore = Int32.MaxValue;
				BenchmarkStatistics.RenderScore = UNKNOWN_TIER;
				DelayCall.ByOneFrame(OnComplete);
			}
		}

		private void RenderTestCamera()
		{
			long start = DateTime.Now.Ticks;
			// Starting at -1 makes the score one less than the number of renders: 41 renders give
			// 40.
			int renderIterations = UNKNOWN_TIER;

			while (DateTime.Now.Ticks - start < RENDER_BENCHMARK_DURATION_IN_TICKS)
			{
				m_Camera.Render();
				GL.Clear(true, true, Color.black);
				renderIterations++;
			}

			BenchmarkStatistics.RenderScore = renderIterations;
			DelayCall.ByOneFrame(OnComplete);
		}
		#endregion Methods - Private
	}
}
