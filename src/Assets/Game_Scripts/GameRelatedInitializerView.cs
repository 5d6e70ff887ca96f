/*
 * Opening this view runs the benchmark when none has been recorded yet, then initialises the
 * application services and moves to the splash flow additively.
 */
using TelraTia.GoGoLorvolia.Benchmarks;
using UnityEngine;

using UnityEngine.SceneManagement;

public class GameRelatedInitializerView : View
{
    #region Variables
    [SerializeField]
    ApplicationServices m_ApplicationServices;
    #endregion

    #region Methods
    protected override void OnViewOpened()
    {
        base.OnViewOpened();
        if (IsAndroidPlayer() && BenchmarkStatistics.BenchmarkCount==0)
        {
            Benchmark.Run(OnBenchmarkComplete);
        }
        else
        {
            OnBenchmarkComplete();
        }
    }

    static bool IsAndroidPlayer()
    {
        return true;
    }

    void OnBenchmarkComplete()
    {
        // The services are initialised before the splash transition on both the benchmark path and
        // the direct path.
        m_ApplicationServices.Init();
        FlowManager.Instance.TriggerAction("GO_TO_SPLASH", null, null, LoadSceneMode.Additive);
    }
    #endregion
}
