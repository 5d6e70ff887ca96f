/*
 * Wraps AudioManager's 3D one-shot and looping sound calls for the game scene and keeps its own
 * lists of the handlers it started, so it can prune, mute and re-level them. Each Play method
 * fills in default source data when none is given, sets spatialBlend to 2D or 3D from
 * OnlyPlay2DSfx, and registers the handler once. Update runs at most once per
 * PROCESS_UPDATE_INTERVAL seconds: it drops finished handlers and, in 2D-only mode, sets every
 * tracked volume from the distance to the nearer of the two trains. Pause and resume mute and
 * restore only the looping handlers. Reset resets and empties both lists, while CleanUp sets them
 * to null.
 */
using System.Collections.Generic;
using UnityEngine;

public class GameSceneAudioService : GGTGameService
{
    /// <summary>
    /// Seconds between bookkeeping passes in Update; at 60 frames per second, roughly one frame in
    /// eighteen does the work.
    /// </summary>
    private const float PROCESS_UPDATE_INTERVAL = 0.3f;

    #region Members

    /// <summary>
    /// Time.time of the last pass; it starts at 0, so the first pass runs once Time.time exceeds
    /// 0.3.
    /// </summary>
    private float m_LastProcessUpdateTime;

    /// <summary>
    /// One-shot handlers started through this service; entries are pruned once they are neither
    /// playing nor paused, and the list is null after CleanUp.
    /// </summary>
    private List<AudioSourceHandler> m_SFX3DAudioSourceHandlers = new List<AudioSourceHandler>();
    /// <summary>
    /// Looping handlers started through this service; besides Update's pruning, these are the only
    /// sources that ManuallyMute and ManuallyUnmute touch.
    /// </summary>
    private List<LoopingSFX3DHandler> m_LoopingSFX3DHanders = new List<LoopingSFX3DHandler>();
    private bool m_OnlyPlay2DSfx;
    #endregion

    /// <summary>
    /// When true, new sounds get spatialBlend 0 (fully 2D) and their volume comes from train
    /// distance instead; changing it does not re-blend sounds that are already playing.
    /// </summary>
    public bool OnlyPlay2DSfx
    {
        get { return m_OnlyPlay2DSfx; }
        set
        {
            m_OnlyPlay2DSfx = value;
        }
    }

    #region DriverBaseClass Methods

    /// <summary>
    /// Returns early when the one-shot list is null, which is its state after CleanUp, or when no
    /// more than 0.3 seconds have passed; the test is &lt;=, so exactly 0.3 seconds still waits.
    /// </summary>
    private void Update()
    {
        // Handle lowering resource usage and save performance
        if (m_SFX3DAudioSourceHandlers == null || Time.time - m_LastProcessUpdateTime <= PROCESS_UPDATE_INTERVAL)
        {
            return;
        }

        m_LastProcessUpdateTime = Time.time;

        // Pruning runs before the volume pass so that finished handlers are not re-leveled.
        CleanCurrentlyPlayingAudioSourceHandlers();
        CleanCurrentlyPlayingLooping3DSFXHandlers();

        if (m_OnlyPlay2DSfx)
        {
            UpdateMultiplayerVolume();
        }
    }

    // Override to add more functionality when the game scene is destroyed because the player wants to quit the game
    public override void CleanUp()
    {
        // Both lists are emptied and dropped without calling ResetHandler, unlike Reset; the null
        // one-shot list is what makes Update return early from then on.
        base.CleanUp();

        if (m_SFX3DAudioSourceHandlers != null)
        {
            m_SFX3DAudioSourceHandlers.Clear();
            m_SFX3DAudioSourceHandlers = null;
        }

        if (m_LoopingSFX3DHanders != null)
        {
            m_LoopingSFX3DHanders.Clear();
            m_LoopingSFX3DHanders = null;
        }
    }

    // Override to add more functionality when the game is closed but not destroyed
    public override void Reset()
    {
        base.Reset();

        // Each tracked handler gets ResetHandler before its list is emptied; the list objects stay
        // allocated, so the service keeps working afterwards, unlike after CleanUp.
        if (m_SFX3DAudioSourceHandlers != null)
        {
            for (int i = 0; i < m_SFX3DAudioSourceHandlers.Count; i++)
            {
                m_SFX3DAudioSourceHandlers[i].ResetHandler();
            }

            m_SFX3DAudioSourceHandlers.Clear();
        }

        if (m_LoopingSFX3DHanders != null)
        {
            for (int i = 0; i < m_LoopingSFX3DHanders.Count; i++)
            {
                m_LoopingSFX3DHanders[i].ResetHandler();
            }

            m_LoopingSFX3DHanders.Clear();
        }
    }

    public override void OnPause()
    {
        base.OnPause();

        // Pausing mutes only the looping handlers; one-shots in m_SFX3DAudioSourceHandlers keep
        // their volume.
        ManuallyMute();
    }

    public override void OnResume()
    {
        base.OnResume();

        ManuallyUnmute();
    }

    #endregion

    #region Public Methods

    /// <summary>
    /// Returns AudioManager's handler, or null when none was started, in which case nothing is
    /// registered; the spatial blend set here overrides anything in audioSourceData.
    /// </summary>
    public AudioSourceHandler Play3DSFXAtPosition(GameObject sfxId, AudioManager.eSfxType sfxType, Vector3 sourcePosition, AudioClip audioclip, AudioManager.AudioSourceData audioSourceData = null)
    {
        if (audioSourceData == null)
        {
            audioSourceData = GameConstants.DEFAULT_3D_AUDIO_SOURCE_DATA;
        }

        AudioSourceHandler audioSourceHandler = AudioManager.Instance.Play3DSFXAtPosition(sfxId, sfxType, sourcePosition, audioclip, audioSourceData);

        if (audioSourceHandler != null)
        {
            audioSourceHandler.AudioSource.spatialBlend = m_OnlyPlay2DSfx ? 0.0f : 1.0f;
            TryToRegisterAudioSourceHandlerToList(audioSourceHandler);

            if (m_OnlyPlay2DSfx)
            {
                // In 2D-only mode the volume is set at once, rather than waiting up to 0.3 seconds
                // for the next Update pass.
                UpdateMultiplayerVolume(audioSourceHandler);
            }
        }

        return audioSourceHandler;
    }

    /// <summary>
    /// Same flow as Play3DSFXAtPosition, except that AudioManager places the source under
    /// parentTransform, so in 2D-only mode the volume pass follows that transform as it moves.
    /// </summary>
    public AudioSourceHandler Play3DSFXUnderTransform(GameObject sfxId, AudioManager.eSfxType sfxType, Transform parentTransform, AudioClip audioclip, AudioManager.AudioSourceData audioSourceData = null)
    {
        if (audioSourceData == null)
        {
            audioSourceData = GameConstants.DEFAULT_3D_AUDIO_SOURCE_DATA;
        }

        AudioSourceHandler audioSourceHandler = AudioManager.Instance.Play3DSFXUnderTransform(sfxId, sfxType, parentTransform, audioclip, audioSourceData);

        if (audioSourceHandler != null)
        {
            audioSourceHandler.AudioSource.spatialBlend = m_OnlyPlay2DSfx ? 0.0f : 1.0f;
            TryToRegisterAudioSourceHandlerToList(audioSourceHandler);

            if (m_OnlyPlay2DSfx)
            {
                UpdateMultiplayerVolume(audioSourceHandler);
            }
        }

        return audioSourceHandler;
    }

    /// <summary>
    /// Looping variant: the begin, loop and end sources all get the same blend, and the handler
    /// joins the looping list that pause and resume act on.
    /// </summary>
    public LoopingSFX3DHandler Play3DLoopingSFXAtPosition(GameObject sfxId, AudioManager.eSfxType sfxType, Vector3 sourcePosition, AudioClip beginClip, AudioClip loopClip, AudioClip endClip, string loopingSFXName, AudioManager.AudioSourceData audioSourceData = null)
    {
        if (audioSourceData == null)
        {
            audioSourceData = GameConstants.DEFAULT_3D_AUDIO_SOURCE_DATA;
        }

        LoopingSFX3DHandler loopingSFXHandler = AudioManager.Instance.Play3DLoopingSFXAtPosition(sfxId, sfxType, sourcePosition, beginClip, loopClip, endClip, loopingSFXName, audioSourceData);

        if (loopingSFXHandler != null)
        {
            loopingSFXHandler.BeginAudioSource.spatialBlend = m_OnlyPlay2DSfx ? 0.0f : 1.0f;
            loopingSFXHandler.LoopingAudioSource.spatialBlend = m_OnlyPlay2DSfx ? 0.0f : 1.0f;
            loopingSFXHandler.EndAudioSource.spatialBlend = m_OnlyPlay2DSfx ? 0.0f : 1.0f;
            TryToRegisterLoopingSFX3DHandlerToList(loopingSFXHandler);

            if (m_OnlyPlay2DSfx)
            {
                UpdateMultiplayerVolume(loopingSFXHandler);
            }
        }

        return loopingSFXHandler;
    }

    /// <summary>
    /// Transform-parented form of Play3DLoopingSFXAtPosition, with the same blend, registration and
    /// volume steps.
    /// </summary>
    public LoopingSFX3DHandler Play3DLoopingSFXUnderTransform(GameObject sfxId, AudioManager.eSfxType sfxType, Transform parentTransform, AudioClip beginClip, AudioClip loopClip, AudioClip endClip, string loopingSFXName, AudioManager.AudioSourceData audioSourceData = null)
    {
        if (audioSourceData == null)
        {
            audioSourceData = GameConstants.DEFAULT_3D_AUDIO_SOURCE_DATA;
        }

        LoopingSFX3DHandler loopingSFXHandler = AudioManager.Instance.Play3DLoopingSFXUnderTransform(sfxId, sfxType, parentTransform, beginClip, loopClip, endClip, loopingSFXName, audioSourceData);

        if (loopingSFXHandler != null)
        {
            loopingSFXHandler.BeginAudioSource.spatialBlend = m_OnlyPlay2DSfx ? 0.0f : 1.0f;
            loopingSFXHandler.LoopingAudioSource.spatialBlend = m_OnlyPlay2DSfx ? 0.0f : 1.0f;
            loopingSFXHandler.EndAudioSource.spatialBlend = m_OnlyPlay2DSfx ? 0.0f : 1.0f;
            TryToRegisterLoopingSFX3DHandlerToList(loopingSFXHandler);

            if (m_OnlyPlay2DSfx)
            {
                UpdateMultiplayerVolume(loopingSFXHandler);
            }
        }

        return loopingSFXHandler;
    }

    /// <summary>
    /// The stop calls forward straight to AudioManager and leave the local lists alone; stopped
    /// handlers drop out on the next pruning pass.
    /// </summary>
    public void Stop3DSFX(string audioName, GameObject sfxId)
    {
        AudioManager.Instance.Stop3DSFX(audioName, sfxId);
    }

    public void Stop3DLoopingSFX(string loopSFXName, GameObject sfxId)
    {
        AudioManager.Instance.StopLooping3DSFX(loopSFXName, sfxId);
    }

    public void StopAll3DLoopingSFXUnderTransform(Transform parentTransform)
    {
        AudioManager.Instance.StopAllLooping3DSFXUnderTransform(parentTransform);
    }

    public void StopAllLoopingSFX()
    {
        AudioManager.Instance.StopAllLoopingSFX();
    }

    /// <summary>
    /// Runs the same pruning as Update right away, with no interval check and no volume pass.
    /// </summary>
    public void ForceClean3DAudioHandlers()
    {
        CleanCurrentlyPlayingAudioSourceHandlers();
        CleanCurrentlyPlayingLooping3DSFXHandlers();
    }

    /// <summary>
    /// Saves the loop source's current volume in VolumeBeforeMute and zeroes all three sources; a
    /// second call before ManuallyUnmute would save 0.0, so the two calls need to be paired.
    /// </summary>
    public void ManuallyMute()
    {
        for (int i = 0; i < m_LoopingSFX3DHanders.Count; i++)
        {
            LoopingSFX3DHandler currentLoopingSFX3DHandler = m_LoopingSFX3DHanders[i];
            if (currentLoopingSFX3DHandler != null)
            {
                currentLoopingSFX3DHandler.VolumeBeforeMute = m_LoopingSFX3DHanders[i].LoopingAudioSource.volume;
                currentLoopingSFX3DHandler.BeginAudioSource.volume = 0.0f;
                currentLoopingSFX3DHandler.LoopingAudioSource.volume = 0.0f;
                currentLoopingSFX3DHandler.EndAudioSource.volume = 0.0f;
            }
        }
    }

    /// <summary>
    /// Puts the one saved volume back on the begin, loop and end sources alike, so any difference
    /// between their volumes before muting is lost.
    /// </summary>
    public void ManuallyUnmute()
    {
        for (int i = 0; i < m_LoopingSFX3DHanders.Count; i++)
        {
            LoopingSFX3DHandler currentLoopingSFX3DHandler = m_LoopingSFX3DHanders[i];
            if (currentLoopingSFX3DHandler != null)
            {
                float muteVolume = m_LoopingSFX3DHanders[i].VolumeBeforeMute;
                currentLoopingSFX3DHandler.BeginAudioSource.volume = muteVolume;
                currentLoopingSFX3DHandler.LoopingAudioSource.volume = muteVolume;
                currentLoopingSFX3DHandler.EndAudioSource.volume = muteVolume;
            }
        }
    }

    #endregion

    #region Private Methods

    /// <summary>
    /// Adds a handler only if that instance is not already in the list; Contains is a linear
    /// search, so the same handler returned twice is tracked once.
    /// </summary>
    private void TryToRegisterAudioSourceHandlerToList(AudioSourceHandler audioSourceHandler)
    {
        if (audioSourceHandler != null)
        {
            AudioSourceHandler foundAudioSourceHandler = audioSourceHandler;

            // ONLY ADD TO LIST IF INSTANCE CREATED IS NOT PRESENT ON THE LIST ALREADY
            if (foundAudioSourceHandler != null)
            {
                if (!m_SFX3DAudioSourceHandlers.Contains(foundAudioSourceHandler))
                {
                    m_SFX3DAudioSourceHandlers.Add(foundAudioSourceHandler);
                }
            }
        }
    }

    /// <summary>
    /// Same once-only registration as for one-shots, applied to the looping list.
    /// </summary>
    private void TryToRegisterLoopingSFX3DHandlerToList(LoopingSFX3DHandler loopingSFXHandler)
    {
        if (loopingSFXHandler != null)
        {
            LoopingSFX3DHandler foundLoopingSFXHandler = loopingSFXHandler;

            // ONLY ADD TO LIST IF INSTANCE CREATED IS NOT PRESENT ON THE LIST ALREADY
            if (foundLoopingSFXHandler != null)
            {
                if (!m_LoopingSFX3DHanders.Contains(foundLoopingSFXHandler))
                {
                    m_LoopingSFX3DHanders.Add(foundLoopingSFXHandler);
                }
            }
        }
    }

    /// <summary>
    /// Walks backwards so that RemoveAt does not shift entries still to be checked; null entries
    /// and handlers that are neither playing nor paused are removed.
    /// </summary>
    private void CleanCurrentlyPlayingAudioSourceHandlers()
    {
        for (int i = m_SFX3DAudioSourceHandlers.Count - 1; i >= 0; i--)
        {
            if (m_SFX3DAudioSourceHandlers[i] == null
                || (!m_SFX3DAudioSourceHandlers[i].IsPlayingOrPaused))
            {
                m_SFX3DAudioSourceHandlers.RemoveAt(i);
            }
        }
    }

    /// <summary>
    /// A looping handler is removed when it is null, when its loop is neither playing nor paused,
    /// or when it still counts as playing but its end clip has started; so a sound in its end phase
    /// is no longer muted or re-leveled.
    /// </summary>
    private void CleanCurrentlyPlayingLooping3DSFXHandlers()
    {
        for (int i = m_LoopingSFX3DHanders.Count - 1; i >= 0; i--)
        {
            if (m_LoopingSFX3DHanders[i] == null
                || (!m_LoopingSFX3DHanders[i].IsLoopingSFXPlayingOrPaused)
                || ((m_LoopingSFX3DHanders[i].IsLoopingSFXPlayingOrPaused)
                    && m_LoopingSFX3DHanders[i].IsEndAudioSourcePlaying))
            {
                m_LoopingSFX3DHanders.RemoveAt(i);
            }
        }
    }
    
    /// <summary>
    /// Re-levels every tracked one-shot and looping handler; Update calls it on each pass only
    /// while OnlyPlay2DSfx is true.
    /// </summary>
    private void UpdateMultiplayerVolume()
    {
        for (int i = 0; i < m_SFX3DAudioSourceHandlers.Count; i++)
        {
            UpdateMultiplayerVolume(m_SFX3DAudioSourceHandlers[i]);
        }

        for (int i = 0; i < m_LoopingSFX3DHanders.Count; i++)
        {
            UpdateMultiplayerVolume(m_LoopingSFX3DHanders[i]);
        }
    }

    /// <summary>
    /// Uses the handler's m_MaxDistance as the audible range, measured from the nearer train rather
    /// than from the audio listener.
    /// </summary>
    private void UpdateMultiplayerVolume(AudioSourceHandler audioSourceHandler)
    {
        float maxRange = audioSourceHandler.AudioSourceData.m_MaxDistance;
        Vector3 currentAudioSourcePosition = audioSourceHandler.AudioSource.transform.position;
        float volume = CalculateAudioVolumeFromNearestTrainPosition(currentAudioSourcePosition, maxRange);
        audioSourceHandler.AudioSource.volume = volume;
    }

    /// <summary>
    /// The begin source's position is used for all three sources, and all three get the same
    /// volume.
    /// </summary>
    private void UpdateMultiplayerVolume(LoopingSFX3DHandler loopingSFX3DHandler)
    {
        float maxRange = loopingSFX3DHandler.AudioSourceData.m_MaxDistance;
        Vector3 currentAudioSourcePosition = loopingSFX3DHandler.BeginAudioSource.transform.position;
        float volume = CalculateAudioVolumeFromNearestTrainPosition(currentAudioSourcePosition, maxRange);
        loopingSFX3DHandler.BeginAudioSource.volume = volume;
        loopingSFX3DHandler.LoopingAudioSource.volume = volume;
        loopingSFX3DHandler.EndAudioSource.volume = volume;
    }

    /// <summary>
    /// Compares squared distances to avoid square roots and returns 1 - d²/r² clamped to 0..1.
    /// Example: with the nearer train 5 units away and maxRange 10, 25/100 = 0.25 gives volume
    /// 0.75. At half range the volume is 0.75, not 0.5, and at 10 units or more it is 0.
    /// </summary>
    private float CalculateAudioVolumeFromNearestTrainPosition(Vector3 sfxPosition, float maxRange)
    {
        float squaredDistanceTrain1 = (GameSceneServices.Instance.RaceController.TrainControllerLeft.transform.position - sfxPosition).sqrMagnitude;
        float squaredDistanceTrain2 = (GameSceneServices.Instance.RaceController.TrainControllerRight.transform.position - sfxPosition).sqrMagnitude;
        float shortestDistance = Mathf.Min(squaredDistanceTrain1, squaredDistanceTrain2);
        return (1.0f - Mathf.Clamp01(shortestDistance / (maxRange * maxRange)));
    }

    #endregion
}
