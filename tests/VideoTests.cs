using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using TelraTia.Videos;
using TelraTia.Videos.Output.Audio;
using TelraTia.Videos.Output.Video;
using TelraTia.Videos.Utilities;
using TelraTia.Videos.Views;
using TelraTia.Voiceovers;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.Video;
using Xunit;
using Object = UnityEngine.Object;
using NativeVideoResource = TelraTia.VideoResources.StreamingAssetsVideoResource;
using VideoResource = TelraTia.Videos.VideoResources.VideoResource;

// Videos through the flow and the frame loop: the splash, the full-screen video view and its controls, the outputs,
// the store and track previews and the legacy native movie view. A blank clip is 1920 × 1080, two seconds at 30 fps.
public class VideoTests : EngineTest
{
    static FlowManager Flow { get { return FlowManager.Instance; } }

    readonly StringWriter m_Log = new StringWriter();
    readonly TextWriter m_Out = Console.Out;

    public VideoTests()
    {
        Console.SetOut(m_Log);

        // The boot scene's cameras: the touches come through the GUI camera, one GUI unit a pixel on the 1024 × 768 screen.
        BootScene.Cameras();
    }

    public override void Dispose()
    {
        Console.SetOut(m_Out);
        base.Dispose();
    }

    [Fact]
    public void SplashPlaysToItsEndThenTheFlowMovesOnToTheMainMenu()
    {
        // The boot view that triggers GO_TO_SPLASH (GameRelatedInitializerView) is not in yet: the flow starts on the splash.
        Flow.Initialize("XML/Flow", "SPLASH");
        Flow.Launch();
        EngineHost.Frames(3);
        Assert.Equal("VIDEO_PLAYER", Flow.CurrentView.Key);
        Assert.True(Flow.IsViewOnTheStack("SPLASH"));
        var player = Object.FindObjectOfType<VideoPlayer>();
        Assert.True(player.isPlaying);

        EngineHost.Wait(1.5f);
        Assert.Equal("VIDEO_PLAYER", Flow.CurrentView.Key);
        Assert.InRange(player.frame, 40, 50);

        EngineHost.Wait(1f);
        Assert.Equal("GO_TO_MAIN_MENU", Flow.LastUsedActionKey);
        EngineHost.Frames(3);
        Assert.True(SceneManager.GetSceneByName("MainMenuView").isLoaded);
        Assert.Null(Object.FindObjectOfType<VideoPlayerView>());
        Assert.Null(Object.FindObjectOfType<TelraTia.Videos.Views.VideoView>());
    }

    [Fact]
    public void VideoViewPlaysFullScreenAndItsControlsPauseResumeAndSeek()
    {
        var resource = Resource("Intro");
        var view = OpenVideoView(resource, new VideoPlayerCallbacks());
        var player = view.GetComponentInChildren<VideoPlayer>();
        Assert.Same(resource.Clip, player.clip);
        Assert.True(player.isPlaying);
        Assert.Equal(SleepTimeout.NeverSleep, Screen.sleepTimeout);

        // A tap anywhere shows the controls; the pause button pauses and shows the play sprite, then resumes.
        Tap(Control(view, "m_FullscreenButton"));
        Tap(Control(view, "m_PauseButton"));
        Assert.False(player.isPlaying);
        long frame = player.frame;
        EngineHost.Wait(0.5f);
        Assert.Equal(frame, player.frame);
        Assert.Same(resource.PlayButtonSprite, Control(view, "m_PauseButton").GetComponent<UnityEngine.UI.Image>().sprite);
        Tap(Control(view, "m_PauseButton"));
        Assert.True(player.isPlaying);
        Assert.Same(resource.PauseButtonSprite, Control(view, "m_PauseButton").GetComponent<UnityEngine.UI.Image>().sprite);

        // Dragging the slider's handle to three quarters pauses, then seeks there (1.5 s) and plays on.
        var slider = Control(view, "m_VideoSlider");
        Vector2 centre = CameraManager.Instance.GUICamera.WorldToScreenPoint(slider.transform.position);
        Input.AddTouch(0, centre, TouchPhase.Began, Vector2.zero);
        EngineHost.Frame();
        Assert.False(player.isPlaying);
        Input.AddTouch(0, centre + new Vector2(25f, 0f), TouchPhase.Moved, new Vector2(25f, 0f));
        EngineHost.Frame();
        Input.AddTouch(0, centre + new Vector2(25f, 0f), TouchPhase.Ended, Vector2.zero);
        EngineHost.Frame();
        Assert.True(player.isPlaying);
        Assert.InRange(player.time, 1.5, 1.55);
        EngineHost.Frame();
        Assert.InRange(view.GetComponentInChildren<TelraTia.Videos.UI.VideoPlayerSlider>().Value, 0.76f, 0.8f);

        EngineHost.Wait(1f);
        Assert.False(player.isPlaying);
        Assert.Equal(View.eStateId.CLOSED, view.State);
    }

    [Fact]
    public void SkipIsRefusedOnAFirstViewAndAllowedOnceWatched()
    {
        var resource = Resource("Intro");
        var heard = new List<string>();
        var view = OpenVideoView(resource, Callbacks(heard));
        var player = view.GetComponentInChildren<VideoPlayer>();
        Assert.Contains("[Telemetry] Intro.Game_Started", m_Log.ToString());

        // Not watched yet: neither the skip button nor the back button skips.
        Tap(Control(view, "m_FullscreenButton"));
        Tap(Control(view, "m_SkipButton"));
        Input.PressKey(KeyCode.Escape);
        EngineHost.Frame();
        Input.ReleaseKey(KeyCode.Escape);
        EngineHost.Frame();
        Assert.True(player.isPlaying);
        Assert.Empty(heard);
        Assert.Equal("VIDEO_PLAYER", Flow.CurrentView.Key);

        // Watched to the end: the completion is logged and called back, and the view closes.
        EngineHost.Wait(2f);
        Assert.Equal(new[] { "completed Intro" }, heard);
        Assert.Contains("[Telemetry] Intro.Game_Completed { result=not skipped }", m_Log.ToString());
        Assert.Equal(1, resource.ViewCount);
        EngineHost.Frames(3);
        Assert.Equal("HOME", Flow.CurrentView.Key);
        Assert.Null(Object.FindObjectOfType<VideoPlayerView>());

        // Seen once, the next showing can be skipped.
        LandanoVideoPlayer.TriggerVideoView(resource, Callbacks(heard));
        EngineHost.Frames(3);
        view = Object.FindObjectOfType<VideoPlayerView>();
        player = view.GetComponentInChildren<VideoPlayer>();
        Tap(Control(view, "m_FullscreenButton"));
        Tap(Control(view, "m_SkipButton"));
        Assert.Equal(new[] { "completed Intro", "skipped Intro" }, heard);
        Assert.Contains("[Telemetry] Intro.Game_Completed { result=skipped }", m_Log.ToString());
        Assert.False(player.isPlaying);
        EngineHost.Frames(3);
        Assert.Equal("HOME", Flow.CurrentView.Key);
        Assert.Equal(1, resource.ViewCount);
        Assert.Equal(SleepTimeout.SystemSetting, Screen.sleepTimeout);
    }

    [Fact]
    public void LosingFocusPausesTheVideoAndRegainingItResumesASecondLater()
    {
        var view = OpenVideoView(Resource("Intro"), new VideoPlayerCallbacks());
        var player = view.GetComponentInChildren<VideoPlayer>();
        EngineHost.Wait(0.5f);

        EngineHost.SendFocus(false);
        EngineHost.Frame();
        Assert.False(player.isPlaying);
        double time = player.time;
        EngineHost.Wait(3f);
        Assert.Equal(time, player.time);

        EngineHost.SendFocus(true);
        EngineHost.Wait(0.5f);
        Assert.False(player.isPlaying);
        EngineHost.Wait(0.6f);
        Assert.True(player.isPlaying);
        Assert.InRange(player.time, time, time + 0.2);
    }

    [Fact]
    public void A1920By1080ClipFitsInsideA1000By1000RenderTextureAndReplaysKeepTheVolume()
    {
        var fitted = ScalingMethods.GetMethod(VideoAspectRatio.FitInside)(new Vector2(1920f, 1080f), new Vector2(1000f, 1000f));
        Assert.Equal(1000f, fitted.x, 3);
        Assert.Equal(562.5f, fitted.y, 3);

        // A player wired to a 1000 × 1000 render texture and an audio source at half volume, as a scene would hold it.
        var videoPlayer = new GameObject("VideoPlayer").AddComponent<VideoPlayer>();
        var videoTarget = new GameObject("VideoTarget").AddComponent<RenderTextureVideoTarget>();
        videoTarget.TargetTexture = new RenderTexture(1000, 1000, 24, RenderTextureFormat.ARGB32);
        var audioTarget = new GameObject("AudioTarget").AddComponent<AudioSourceTarget>();
        var audioSource = audioTarget.gameObject.AddComponent<AudioSource>();
        RaceLayout.Set(audioTarget, "m_AudioSource", audioSource);
        RaceLayout.Set(audioTarget, "m_Volume", 0.5f);
        var holder = new GameObject("LandanoVideoPlayer");
        holder.SetActive(false);
        var player = holder.AddComponent<LandanoVideoPlayer>();
        RaceLayout.Set(player, "m_Player", videoPlayer);
        RaceLayout.Set(player, "m_VideoTarget", videoTarget);
        RaceLayout.Set(player, "m_AudioTarget", audioTarget);
        holder.SetActive(true);

        var resource = Resource("Trailer");
        resource.AspectRatio = VideoAspectRatio.FitInside;
        player.Play(resource);
        Assert.Equal(VideoRenderMode.RenderTexture, videoPlayer.renderMode);
        Assert.Same(videoTarget.TargetTexture, videoPlayer.targetTexture);
        // The texture takes the whole pixels of the fitted size (its width comes to 999.99994).
        Assert.Equal((int)fitted.x, videoPlayer.targetTexture.width);
        Assert.Equal(562, videoPlayer.targetTexture.height);
        Assert.Equal(VideoAudioOutputMode.AudioSource, videoPlayer.audioOutputMode);
        Assert.Equal(0.5f, audioSource.volume);

        player.Stop();
        player.Play(resource);
        player.Play(resource);
        Assert.Equal(0.5f, audioSource.volume);
    }

    [Fact]
    public void StorePackVideoStartsAfterItsDelayThenReportsOnceVideoAndVoiceoverAreDone()
    {
        // As the store's pack presentation (Steps 13-16) loads and starts it.
        var prefab = Resources.Load<StoreVideoController>("Prefabs/Store/StoreVideoController");
        GiveMaterial(prefab, "m_BorderRenderer");
        GiveMaterial(prefab, "m_StillFrameRenderer");
        var controller = Object.Instantiate(prefab);
        var packData = new StorePackScriptableObject.StorePackData { PackName = "PercyPack" };
        RaceLayout.Set(packData, "m_VideoResource", Resource("PercyPack"));
        int completed = 0;
        controller.m_OnVideoCompleted += () => completed++;
        controller.Init("PercyPack", packData);
        controller.Show(false);
        controller.Play();
        var player = controller.transform.Find("m_LandanoVideoPlayer/m_Player").GetComponent<VideoPlayer>();
        var stillFrame = controller.transform.Find("m_StillFrame").gameObject;

        EngineHost.Wait(0.9f);
        Assert.False(player.isPlaying);
        EngineHost.Wait(0.5f);
        Assert.True(player.isPlaying);
        Assert.True(controller.transform.Find("m_VideoRendererGameObject").gameObject.activeSelf);
        Assert.False(stillFrame.activeSelf);
        Assert.True(VoiceoverManager.Instance.GetComponent<AudioSource>().isPlaying);
        Assert.Contains(Object.FindObjectsOfType<AudioSource>(), s => s.isPlaying && s.clip != null && s.clip.name == "GGT2_Whistle_Percy");

        EngineHost.Wait(2f);
        Assert.Equal(1, completed);
        Assert.False(player.isPlaying);
        Assert.True(stillFrame.activeSelf);
    }

    [Fact]
    public void TrackPreviewStartsAfterItsDelayAndStopsBackToItsStillFrame()
    {
        // As a track card loads its preview and plays it when the scroller focuses it.
        var prefab = Resources.Load<TrackSelectionVideoController>("Prefabs/TrackSelection/TrackSelectionVideoController");
        GiveMaterial(prefab, "m_VideoRenderer");
        var controller = Object.Instantiate(prefab);
        controller.Init(Resources.Load<VideoResource>(GameConstants.TRACK_IDS_TO_TRACK_SELECTION_VIDEO_RESOURCE_PATH[GameEnums.eTrackTypes.DARING_DOCKS]));
        var player = controller.transform.Find("m_VideoPlayer").GetComponent<VideoPlayer>();
        var videoRenderer = controller.transform.Find("m_VideoRendererGameObject").gameObject;
        Assert.Same(controller.VideoMaterialCopy, controller.VideoRenderer.sharedMaterial);
        Assert.NotSame(prefab.transform.Find("m_VideoRenderer").GetComponent<Renderer>().sharedMaterial, controller.VideoMaterialCopy);

        controller.Play();
        EngineHost.Wait(0.1f);
        Assert.False(player.isPlaying);
        Assert.False(videoRenderer.activeSelf);
        EngineHost.Wait(0.1f);
        Assert.True(player.isPlaying);
        Assert.True(videoRenderer.activeSelf);

        controller.Stop();
        Assert.False(player.isPlaying);
        Assert.False(videoRenderer.activeSelf);
    }

    [Fact]
    public void LegacyNativeMovieViewHandsTheMovieToTheAndroidPlayer()
    {
        Flow.Initialize("XML/VideoTestFlow", "HOME");
        Flow.Launch();
        EngineHost.Frames(3);
        var resource = ScriptableObject.CreateInstance<NativeVideoResource>();

        Flow.TriggerAction("GO_TO_NATIVE_VIDEO", new Dictionary<string, object> { { VideoView.VIDEO_RESOURCE_KEY, resource } });
        EngineHost.Frames(3);
        Assert.Equal("NATIVE_VIDEO", Flow.CurrentView.Key);
        Assert.Equal(Path.Combine("NativeMoviePlayer", "Intro.mp4"), resource.VideoFilePath);
        Assert.Null(resource.AudioFilePath);
        Assert.False(NativeMoviePlayerWorker_Android.CanSkip);
        Assert.True(NativeMoviePlayerWorker_Android.UseSkipButton);
        Assert.False(NativeMoviePlayerWorker_Android.UseSeparateAudioFile);
        Assert.Equal(NativeMoviePlayer.eScaleType.FIT_BEST, NativeMoviePlayerWorker_Android.ScaleType);
        Assert.Empty(Debug.Errors);
    }

    // A resource for a blank clip of that name.
    static VideoResource Resource(string name)
    {
        var resource = ScriptableObject.CreateInstance<VideoResource>();
        resource.Clip = Resources.Load<VideoClip>("Videos/" + name);
        resource.UIControlsMask = VideoResource.eUIControlFlags.FullscreenButton | VideoResource.eUIControlFlags.SkipButton
            | VideoResource.eUIControlFlags.PauseButton | VideoResource.eUIControlFlags.Slider;
        resource.PauseButtonSprite = Resources.Load<Sprite>("Sprites/Pause");
        resource.PlayButtonSprite = Resources.Load<Sprite>("Sprites/Play");
        return resource;
    }

    // Callbacks as the splash's VideoView gives them: when the video ends or is skipped, the flow moves on (here, back).
    static VideoPlayerCallbacks Callbacks(List<string> heard)
    {
        return new VideoPlayerCallbacks
        {
            PlaybackCompleted = r => { heard.Add("completed " + r.Name); Flow.TriggerAction("CLOSE"); },
            PlaybackSkipped = r => { heard.Add("skipped " + r.Name); Flow.TriggerAction("CLOSE"); }
        };
    }

    static VideoPlayerView OpenVideoView(VideoResource resource, VideoPlayerCallbacks callbacks)
    {
        Flow.Initialize("XML/VideoTestFlow", "HOME");
        Flow.Launch();
        EngineHost.Frames(3);
        Scenes.Apply();
        LandanoVideoPlayer.TriggerVideoView(resource, callbacks);
        EngineHost.Frames(3);
        Assert.Equal("VIDEO_PLAYER", Flow.CurrentView.Key);
        return Object.FindObjectOfType<VideoPlayerView>();
    }

    // The touchable part of a control: its BelnoTra button or slider.
    static GameObject Control(VideoPlayerView view, string control)
    {
        var child = control == "m_VideoSlider" ? "/m_Slider" : "/m_Button";
        return view.transform.Find("m_Controls/" + control + child).gameObject;
    }

    void Tap(GameObject control)
    {
        Vector2 point = CameraManager.Instance.GUICamera.WorldToScreenPoint(control.transform.position);
        Input.AddTouch(0, point, TouchPhase.Began, Vector2.zero);
        EngineHost.Frame();
        Input.AddTouch(0, point, TouchPhase.Ended, Vector2.zero);
        EngineHost.Frame();
    }

    // The material a prefab's renderer would have.
    static void GiveMaterial(Component prefab, string renderer)
    {
        prefab.transform.Find(renderer).GetComponent<Renderer>().sharedMaterial = new Material();
    }

}
