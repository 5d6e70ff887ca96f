using TelraTia.Settings.Configurations;
using UnityEngine;
using Xunit;

public class ServicesTests : EngineTest
{
    // A state that finishes after a number of frames.
    class CountdownState : State
    {
        public int m_FramesLeft;

        public override void UpdateState()
        {
            base.UpdateState();
            if (--m_FramesLeft <= 0) m_IsDone = true;
        }
    }

    [Fact]
    public void SavedDataSurvivesARestartOfTheProgram()
    {
        SaveManager.Instance.Save("ProgressionBlock", 4);
        SaveManager.Instance.Save("PlayerJumpScore", 0.5f);
        SaveManager.Instance.Save("TrialTrainUsed_GORDON", true);
        UserPreferences.SoundEffectsEnabled = false;
        SaveManager.Instance.AddEncryptedKey("NtpTime");
        SaveManager.Instance.SaveThreadSafe("NtpTime", "2026-01-02");
        EngineHost.Frames(1);

        EngineHost.Reset(DataPath);
        EngineHost.Boot();

        SaveManager.Instance.AddEncryptedKey("NtpTime");
        Assert.Equal(4, SaveManager.Instance.Load("ProgressionBlock", 0));
        Assert.Equal(0.5f, SaveManager.Instance.Load("PlayerJumpScore", 0f));
        Assert.True(SaveManager.Instance.Load("TrialTrainUsed_GORDON", false));
        Assert.False(UserPreferences.SoundEffectsEnabled);
        Assert.Equal("2026-01-02", SaveManager.Instance.Load("NtpTime", ""));
        Assert.DoesNotContain("2026", PlayerPrefs.GetString("NtpTime"));
    }

    [Fact]
    public void TimeScaleEaseHoldsStillWhileTheGameIsPaused()
    {
        var service = new GameObject("TimeScaleService").AddComponent<TimeScaleService>();
        service.Init();
        service.SetTimeScale(0.5f, 1f);
        EngineHost.Frames(1);
        float eased = Time.timeScale;
        Assert.InRange(eased, 0.51f, 0.99f);

        PauseManager.Instance.Pause();
        EngineHost.Wait(2f);
        Assert.Equal(eased, Time.timeScale);

        PauseManager.Instance.Resume();
        EngineHost.Wait(3f);
        Assert.Equal(0.5f, Time.timeScale);
    }

    [Fact]
    public void StateMachineMovesToTheNextStateWhenTheCurrentOneIsDone()
    {
        var machine = new GameObject("Machine");
        machine.SetActive(false);
        var context = machine.AddComponent<Context>();
        var racing = machine.AddComponent<CountdownState>();
        racing.StateId = "RACING";
        racing.NextStateID = "END";
        racing.m_FramesLeft = 3;
        var end = machine.AddComponent<CountdownState>();
        end.StateId = "END";
        end.m_FramesLeft = int.MaxValue;
        machine.SetActive(true);

        context.SetCurrentState("RACING");
        EngineHost.Frames(2);
        Assert.Same(racing, context.CurrentState);
        EngineHost.Frames(1);
        Assert.Same(end, context.CurrentState);
    }
}
