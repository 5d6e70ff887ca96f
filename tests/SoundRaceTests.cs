using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

// The race's 3D sound: the game scene's audio service, the track's ambience and the sound track events. The race scene
// is laid out in code as the scene would hold it: the game scene services with their race controller and audio service,
// and the two trains the race has assigned.
public class SoundRaceTests : EngineTest
{
    GameSceneServices m_Services;
    TrainController m_Left;
    TrainController m_Right;

    GameSceneAudioService Audio { get { return m_Services.GameSceneAudioService; } }

    public SoundRaceTests()
    {
        var root = new GameObject("GameSceneServices");
        root.SetActive(false);
        m_Services = root.AddComponent<GameSceneServices>();
        var audioService = Child(root, "GameSceneAudioService").AddComponent<GameSceneAudioService>();
        var raceController = Child(root, "RaceController").AddComponent<RaceController>();
        Set(m_Services, "m_GameSceneAudioService", audioService);
        Set(m_Services, "m_RaceController", raceController);
        root.SetActive(true);

        // The trains as the race assigns them: the left one human, the right one the AI (their objects stand still).
        m_Left = Train("TrainLeft", new Vector3(-5f, 0f, 0f), true);
        m_Right = Train("TrainRight", new Vector3(5f, 0f, 0f), false);
        Set(raceController, "m_TrainControllerLeft", m_Left);
        Set(raceController, "m_TrainControllerRight", m_Right);
        var trains = (Dictionary<VehicleBase, TrainController>)Get(raceController, "m_VehicleBaseToTrainController");
        trains.Add(m_Left.GetComponent<VehicleBase>(), m_Left);
        trains.Add(m_Right.GetComponent<VehicleBase>(), m_Right);
        Assert.Same(m_Services, GameSceneServices.Instance);
    }

    [Fact]
    public void TrainSoundsPlayUnderTheTrainAreMutedOnPauseAndInSplitScreenFallWithDistanceToTheNearestTrain()
    {
        var clip = AudioManager.Instance.GetSFXClip("GGT2_Whistle_Gordon");
        var whistle = Audio.Play3DSFXUnderTransform(m_Left.gameObject, AudioManager.eSfxType.SFX, m_Left.transform, clip);
        var idle = GameConstants.TRAIN_IDLE_LOOPING_SFX;
        var loop = Audio.Play3DLoopingSFXUnderTransform(m_Left.gameObject, AudioManager.eSfxType.SFX, m_Left.transform,
            null, AudioManager.Instance.GetSFXClip(idle.m_LoopingSFXName), null, idle.m_TagName, GameConstants.TRAIN_IDLE_AUDIO_SOURCE_DATA);
        Assert.Same(m_Left.transform, whistle.transform.parent);
        Assert.Same(m_Left.transform, loop.transform.parent);
        Assert.Equal(1f, whistle.AudioSource.spatialBlend);
        Assert.Equal(1f, loop.LoopingAudioSource.spatialBlend);
        EngineHost.Frames(2);
        float volume = loop.LoopingAudioSource.volume;
        Assert.True(volume > 0f);

        // The pause menu or a lost focus pauses the game scene's services: the loops fall silent, then come back.
        Audio.OnPause();
        Assert.Equal(0f, loop.LoopingAudioSource.volume);
        Audio.OnResume();
        Assert.Equal(volume, loop.LoopingAudioSource.volume);
        Assert.True(loop.IsLoopingSFXPlayingOrPaused);

        Audio.StopAll3DLoopingSFXUnderTransform(m_Left.transform);
        EngineHost.Wait(1.5f);

        // Split screen: the sounds play flat, as loud as the nearest train is near, out of hearing at their range.
        Audio.OnlyPlay2DSfx = true;
        float range = GameConstants.DEFAULT_3D_AUDIO_SOURCE_DATA.m_MaxDistance;
        var nearRight = Audio.Play3DSFXAtPosition(m_Right.gameObject, AudioManager.eSfxType.SFX, new Vector3(5f + range / 2f, 0f, 0f), clip);
        Assert.Equal(0f, nearRight.AudioSource.spatialBlend);
        Assert.Equal(0.75f, nearRight.AudioSource.volume, 3);
        var looping = Audio.Play3DLoopingSFXAtPosition(m_Left.gameObject, AudioManager.eSfxType.SFX, new Vector3(0f, 0f, 5f + range), null,
            AudioManager.Instance.GetSFXClip("GGT2_IG_TrainRev_LOOP"), null, "Rev", GameConstants.DEFAULT_3D_AUDIO_SOURCE_DATA);
        Assert.Equal(0f, looping.LoopingAudioSource.volume, 3);

        // As a train draws near, the next update (every 0.3 s) raises the loop.
        m_Left.transform.position = new Vector3(0f, 0f, 5f + range);
        EngineHost.Wait(0.5f);
        Assert.Equal(1f, looping.LoopingAudioSource.volume, 3);
    }

    [Fact]
    public void TrackAmbienceAndSoundEventsPlayAtTheirAnchors()
    {
        // The track's ambience: a loop at each of its locations while the race runs.
        var track = new GameObject("Track");
        var waterfall = Child(track, "Waterfall");
        var mill = Child(track, "Mill");
        var ambience = Child(track, "Ambience").AddComponent<MultiLoopingSFXController>();
        Set(ambience, "m_LoopingSoundsLocations", new List<GameObject> { waterfall, mill });
        Set(ambience, "m_AudioTag", "Falls");
        Set(ambience, "m_Loop", AudioManager.Instance.GetSFXClip("GGT2_AMB_RDocks_LOOP"));
        var handler = track.AddComponent<TrackSFXHandler>();
        Set(handler, "m_SFX", new List<MultiLoopingSFXController> { ambience });
        handler.Initialize();
        EngineHost.Frames(1);
        Assert.True(AudioManager.Instance.IsLooping3DSFXPlaying("FallsWaterfall", waterfall));
        Assert.True(AudioManager.Instance.IsLooping3DSFXPlaying("FallsMill", mill));
        Assert.Equal(2, Playing("GGT2_AMB_RDocks_LOOP").Count());
        Assert.Contains(Playing("GGT2_AMB_RDocks_LOOP"), s => s.transform.IsChildOf(waterfall.transform));

        // A bell at a crossing rings at its anchor when the human's train passes; the AI's train does not ring it.
        var crossing = Event(track, "Crossing");
        var bellAnchor = Child(crossing.gameObject, "Bell").transform;
        var bell = crossing.gameObject.AddComponent<SingleSFXTrackAttachedEventComponent>();
        Set(bell, "m_SFXAnchor", bellAnchor);
        Set(bell, "m_AudioClip", AudioManager.Instance.GetSFXClip("GGT2_IG_Lap"));
        Components(crossing).Add(bell);
        crossing.Init();
        crossing.Trigger(m_Right.GetComponent<VehicleBase>());
        Assert.Empty(Playing("GGT2_IG_Lap"));
        crossing.Trigger(m_Left.GetComponent<VehicleBase>());
        Assert.Single(Playing("GGT2_IG_Lap"), s => s.transform.IsChildOf(bellAnchor));

        // A tunnel's rumble loops from its entrance to its exit event.
        var entrance = Event(track, "TunnelIn");
        var exit = Event(track, "TunnelOut");
        Set(entrance, "m_EndTrackAttachedEvent", exit);
        var rumble = entrance.gameObject.AddComponent<LoopingSFXTrackAttachedEventComponent>();
        Set(rumble, "m_UniqueId", "Tunnel");
        Set(rumble, "m_BeginAudioClip", AudioManager.Instance.GetSFXClip("GGT2_AMB_FTunnels_START"));
        Set(rumble, "m_LoopingAudioClip", AudioManager.Instance.GetSFXClip("GGT2_AMB_FTunnels_LOOP"));
        Set(rumble, "m_EndAudioClip", AudioManager.Instance.GetSFXClip("GGT2_AMB_FTunnels_END"));
        Components(entrance).Add(rumble);
        entrance.Init();
        exit.Init();
        entrance.Trigger(m_Left.GetComponent<VehicleBase>());
        EngineHost.Wait(1.5f);
        Assert.Single(Playing("GGT2_AMB_FTunnels_LOOP"), s => s.transform.IsChildOf(entrance.transform));
        exit.Trigger(m_Left.GetComponent<VehicleBase>());
        EngineHost.Frames(1);
        Assert.Empty(Playing("GGT2_AMB_FTunnels_LOOP"));
        Assert.Single(Playing("GGT2_AMB_FTunnels_END"));

        // The race's end stops the ambience.
        handler.CleanUp();
        Assert.False(AudioManager.Instance.IsLooping3DSFXPlaying("FallsWaterfall", waterfall));
        Assert.False(AudioManager.Instance.IsLooping3DSFXPlaying("FallsMill", mill));
    }

    // ----- The laid-out scene ----- //

    static TrainController Train(string name, Vector3 position, bool isHuman)
    {
        var train = new GameObject(name);
        train.SetActive(false);
        train.transform.position = position;
        var controller = train.AddComponent<TrainController>();
        controller.IsHuman = isHuman;
        train.AddComponent<VehicleBase>();
        train.SetActive(true);
        return controller;
    }

    static TrackAttachedEvent Event(GameObject track, string name)
    {
        return Child(track, name).AddComponent<TrackAttachedEvent>();
    }

    static List<TrackAttachedEventComponent> Components(TrackAttachedEvent trackEvent)
    {
        return (List<TrackAttachedEventComponent>)Get(trackEvent, "m_TrackAttachedEventComponents");
    }

    static GameObject Child(GameObject parent, string name)
    {
        var child = new GameObject(name);
        child.transform.SetParent(parent.transform, false);
        return child;
    }

    static FieldInfo Field(object target, string field)
    {
        for (var type = target.GetType(); type != null; type = type.BaseType)
        {
            var info = type.GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            if (info != null) return info;
        }
        throw new System.MissingFieldException(field);
    }

    static void Set(object target, string field, object value) { Field(target, field).SetValue(target, value); }

    static object Get(object target, string field) { return Field(target, field).GetValue(target); }

    static IEnumerable<AudioSource> Playing(string clipName)
    {
        return Object.FindObjectsOfType<AudioSource>().Where(s => s.isPlaying && s.clip != null && s.clip.name == clipName);
    }
}
