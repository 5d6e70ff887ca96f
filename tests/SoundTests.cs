using System.Collections.Generic;
using System.Linq;
using TelraTia.Settings.Configurations;
using TelraTia.Voiceovers;
using UnityEngine;
using Xunit;

// Music, sound effects and voiceovers, through the game's audio services. A blank clip lasts one second.
public class SoundTests : EngineTest
{
    [Fact]
    public void MusicLoopsCrossFadesToTheNextTrackAndIsMuffledDuringAJump()
    {
        var audioService = new GameObject("AudioService").AddComponent<AudioService>();
        audioService.Init();
        var manager = AudioManager.Instance;
        var filters = new[] { manager.GetMusicAudioSource1, manager.GetMusicAudioSource2 }.Select(s => s.GetComponent<AudioLowPassFilter>()).ToArray();
        Assert.All(filters, f => Assert.Equal(GameConstants.DEFAULT_LOW_PASS_FILTER_FREQUENCY, f.cutoffFrequency));

        audioService.PlayMusic("GGT2_Music_MainMenu", true, true);
        EngineHost.Wait(3f);
        var menuMusic = Playing("GGT2_Music_MainMenu").Single();
        Assert.True(menuMusic.loop);
        Assert.Equal(1f, menuMusic.volume);

        // The one-argument form, as the race start calls it: the race music fades in as the menu music fades out.
        audioService.PlayMusic("GGT2_Music_RaceFunnel");
        EngineHost.Wait(0.5f);
        var raceMusic = Playing("GGT2_Music_RaceFunnel").Single();
        Assert.InRange(raceMusic.volume, 0.3f, 0.7f);
        Assert.InRange(menuMusic.volume, 0.3f, 0.7f);
        EngineHost.Wait(1f);
        Assert.Empty(Playing("GGT2_Music_MainMenu"));
        Assert.Equal(1f, raceMusic.volume);
        Assert.True(raceMusic.isPlaying);

        audioService.SetLowPassFilterFrequency(GameConstants.JUMP_LOW_PASS_FILTER_FREQUENCY);
        Assert.All(filters, f => Assert.Equal(GameConstants.JUMP_LOW_PASS_FILTER_FREQUENCY, f.cutoffFrequency));
        audioService.SetLowPassFilterFrequency(GameConstants.DEFAULT_LOW_PASS_FILTER_FREQUENCY);
        Assert.All(filters, f => Assert.Equal(GameConstants.DEFAULT_LOW_PASS_FILTER_FREQUENCY, f.cutoffFrequency));
    }

    [Fact]
    public void SoundEffectsPlayOnceByNameAndNotWithTheSettingOff()
    {
        AudioManager.Instance.PlaySFX("GGT2_UI_GenericButton");
        AudioManager.Instance.PlaySFX("GGT2_IG_Lap", false, 0.5f);
        EngineHost.Frames(1);
        Assert.Single(Playing("GGT2_UI_GenericButton"));
        EngineHost.Wait(1.2f);
        Assert.Empty(Playing("GGT2_UI_GenericButton"));
        Assert.Single(Playing("GGT2_IG_Lap"));
        EngineHost.Wait(0.5f);
        Assert.Empty(Playing("GGT2_IG_Lap"));

        UserPreferences.SoundEffectsEnabled = false;
        AudioManager.Instance.PlaySFX("GGT2_UI_GenericButton");
        AudioManager.Instance.PlaySFX(AudioManager.Instance.GetSFXClip("GGT2_IG_Lap"));
        GameConstants.AMBIENT_LOOPING_SFX_FOR_TRACK[GameEnums.eTrackTypes.DARING_DOCKS].PlayLoopingSFX();
        EngineHost.Frames(1);
        Assert.DoesNotContain(Object.FindObjectsOfType<AudioSource>(), s => s.isPlaying);
    }

    [Fact]
    public void LoopingSoundEffectRunsBeginLoopEndUnderItsTag()
    {
        var ambience = GameConstants.AMBIENT_LOOPING_SFX_FOR_TRACK[GameEnums.eTrackTypes.FUNNEL_TUNNEL];
        ambience.PlayLoopingSFX();
        EngineHost.Frames(1);
        Assert.Single(Playing("GGT2_AMB_FTunnels_START"));
        EngineHost.Wait(1.2f);
        Assert.Empty(Playing("GGT2_AMB_FTunnels_START"));
        Assert.Single(Playing("GGT2_AMB_FTunnels_LOOP"));

        // Still looping later; asking again under the same tag does not start it twice.
        EngineHost.Wait(3f);
        ambience.PlayLoopingSFX();
        EngineHost.Frames(1);
        Assert.Single(Playing("GGT2_AMB_FTunnels_LOOP"));
        Assert.Empty(Playing("GGT2_AMB_FTunnels_START"));

        ambience.StopLoopingSFX();
        EngineHost.Frames(1);
        Assert.Empty(Playing("GGT2_AMB_FTunnels_LOOP"));
        Assert.Single(Playing("GGT2_AMB_FTunnels_END"));
        EngineHost.Wait(1.2f);
        Assert.DoesNotContain(Object.FindObjectsOfType<AudioSource>(), s => s.isPlaying);
    }

    [Fact]
    public void TrainSoundsPlayUnderTheTrainAndItsLoopsEndWithItsEndClip()
    {
        var manager = AudioManager.Instance;
        var train = new GameObject("Train");
        var idle = GameConstants.TRAIN_IDLE_LOOPING_SFX;
        var handler = manager.Play3DLoopingSFXUnderTransform(train, AudioManager.eSfxType.SFX, train.transform,
            manager.GetSFXClip(idle.m_StartSFXName), manager.GetSFXClip(idle.m_LoopingSFXName), manager.GetSFXClip(idle.m_EndSFXName),
            idle.m_TagName, GameConstants.TRAIN_IDLE_AUDIO_SOURCE_DATA);
        Assert.Same(train.transform, handler.transform.parent);
        Assert.Equal(1f, handler.BeginAudioSource.spatialBlend);
        EngineHost.Wait(1.5f);
        Assert.True(manager.IsLooping3DSFXPlaying(idle.m_TagName, train));
        Assert.True(handler.LoopingAudioSource.isPlaying);
        manager.SetPitchLoopingSFX(idle.m_TagName, train, 1.4f);
        Assert.Equal(1.4f, handler.LoopingAudioSource.pitch);

        var whistle = manager.Play3DSFXUnderTransform(train, AudioManager.eSfxType.SFX, train.transform, manager.GetSFXClip("GGT2_Whistle_Gordon"), GameConstants.DEFAULT_3D_AUDIO_SOURCE_DATA);
        Assert.Same(train.transform, whistle.transform.parent);
        Assert.True(whistle.IsPlayingOrPaused);
        manager.Stop3DSFX("GGT2_Whistle_Gordon", train);
        Assert.False(whistle.IsPlayingOrPaused);

        manager.StopAllLooping3DSFXUnderTransform(train.transform);
        Assert.False(manager.IsLooping3DSFXPlaying(idle.m_TagName, train));
        Assert.True(handler.IsEndAudioSourcePlaying);
        EngineHost.Wait(1.2f);
        Assert.False(handler.IsLoopingSFXPlayingOrPaused);

        // The freed handler serves the next loop.
        var rev = manager.Play3DLoopingSFXAtPosition(train, AudioManager.eSfxType.SFX, new Vector3(5f, 0f, 0f), null, manager.GetSFXClip("GGT2_IG_TrainRev_LOOP"), null, "Rev", GameConstants.DEFAULT_3D_AUDIO_SOURCE_DATA);
        Assert.Same(handler, rev);
        Assert.Equal(new Vector3(5f, 0f, 0f), rev.transform.position);
        Assert.True(rev.LoopingAudioSource.isPlaying);
    }

    [Fact]
    public void QueuedVoiceoversPlayInTurnOnceEachAndOncePerSessionOrSave()
    {
        var heard = new List<string>();
        VOController.PlayVoiceOverQueuedOnce("COLLECTION_ACCESSED_1", vo => heard.Add(vo.name));
        VOController.PlayVoiceOverQueuedOnce("COLLECTION_NEW_CARDS", vo => heard.Add(vo.name));
        VOController.PlayVoiceOverQueuedOnce("COLLECTION_ACCESSED_1", vo => heard.Add("not queued twice"));
        Assert.Equal(new[] { "not queued twice" }, heard);

        EngineHost.Wait(0.5f);
        Assert.True(VoiceoverSource().isPlaying);
        EngineHost.Wait(1f);
        Assert.Equal(new[] { "not queued twice", "COLLECTION_ACCESSED_1" }, heard);
        Assert.True(VoiceoverSource().isPlaying);
        EngineHost.Wait(1.2f);
        Assert.Equal(new[] { "not queued twice", "COLLECTION_ACCESSED_1", "COLLECTION_NEW_CARDS" }, heard);
        Assert.False(VoiceoverSource().isPlaying);

        // The voiceovers the screens play once a session until the game is reset, and the saved ones once a saved game.
        var audioService = new GameObject("AudioService").AddComponent<AudioService>();
        audioService.Init();
        audioService.AddToOncePerGameSessionVOs("TITLESCREEN_MULTI_LOCKED_ALT");
        Assert.False(audioService.CanPlayOncePerSessionVO("TITLESCREEN_MULTI_LOCKED_ALT"));
        audioService.Reset();
        Assert.True(audioService.CanPlayOncePerSessionVO("TITLESCREEN_MULTI_LOCKED_ALT"));
        Assert.True(audioService.CanPlayOncePerSaveVO("INITIAL_BOOST"));
        audioService.AddToOncePerSaveVOs("INITIAL_BOOST");
        EngineHost.Frames(1);

        EngineHost.Reset(DataPath);
        EngineHost.Boot();
        audioService = new GameObject("AudioService").AddComponent<AudioService>();
        Assert.False(audioService.CanPlayOncePerSaveVO("INITIAL_BOOST"));
        Assert.True(audioService.CanPlayOncePerSessionVO("TITLESCREEN_MULTI_LOCKED_ALT"));
    }

    [Fact]
    public void DelayedVoiceoverWaitsAndCancellingStopsIt()
    {
        var done = new List<string>();
        VOController.PlayVoiceOver("TITLESCREEN_HINT", vo => done.Add(vo.name), 2f, string.Empty, null);
        Assert.True(VOController.VOTimers.ContainsKey("TITLESCREEN_HINT"));
        EngineHost.Wait(1.5f);
        Assert.False(VoiceoverSource().isPlaying);
        EngineHost.Wait(1f);
        Assert.True(VoiceoverSource().isPlaying);
        Assert.False(VOController.VOTimers.ContainsKey("TITLESCREEN_HINT"));
        EngineHost.Wait(1.2f);
        Assert.Equal(new[] { "TITLESCREEN_HINT" }, done);

        // Cancelled while it waits, it never plays; cancelled while it plays, it stops without calling back.
        VOController.PlayVoiceOver("UPGRADE_STAT_HINT", vo => done.Add(vo.name), 1f);
        VOController.CancelVO("UPGRADE_STAT_HINT");
        Assert.False(VOController.VOTimers.ContainsKey("UPGRADE_STAT_HINT"));
        EngineHost.Wait(1.5f);
        Assert.False(VoiceoverSource().isPlaying);

        VOController.PlayVoiceOver("STORE_PACK_2_ENGINES_BUNDLE_1", vo => done.Add(vo.name));
        EngineHost.Frames(2);
        Assert.True(VoiceoverSource().isPlaying);
        VOController.CancelVO("STORE_PACK_2_ENGINES_BUNDLE_1");
        Assert.False(VoiceoverSource().isPlaying);
        EngineHost.Wait(1.5f);
        Assert.Equal(new[] { "TITLESCREEN_HINT" }, done);
    }

    [Fact]
    public void VoiceoversPlaySilentWithTheVoiceoverSettingOff()
    {
        UserPreferences.VoiceoversEnabled = false;
        Assert.False(AudioManager.Instance.IsVOEnabled);
        var done = new List<string>();
        VOController.PlayVoiceOver(VOController.eVoiceOvers.RACING_LAP_1.ToString(), vo => done.Add(vo.name));
        EngineHost.Frames(2);
        Assert.True(VoiceoverSource().isPlaying);
        Assert.Equal(0f, VoiceoverSource().volume);
        EngineHost.Wait(1.2f);
        Assert.Equal(new[] { "RACING_LAP_1" }, done);

        UserPreferences.VoiceoversEnabled = true;
        VOController.PlayVoiceOver(VOController.eVoiceOvers.RACING_LAP_2.ToString());
        EngineHost.Frames(2);
        Assert.Equal(1f, VoiceoverSource().volume);
    }

    static IEnumerable<AudioSource> Playing(string clipName)
    {
        return Object.FindObjectsOfType<AudioSource>().Where(s => s.isPlaying && s.clip != null && s.clip.name == clipName);
    }

    static AudioSource VoiceoverSource()
    {
        return VoiceoverManager.Instance.GetComponent<AudioSource>();
    }
}
