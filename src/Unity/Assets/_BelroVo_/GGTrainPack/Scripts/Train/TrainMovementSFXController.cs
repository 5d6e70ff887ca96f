/*
 * Manages the looping movement sounds of one train. Each sound is made of start, loop and end
 * clips that play under the train's transform, with a pitch tied to speed. Initialize stores the
 * controller and registers three named sound sets, later looked up by key. UpdateLoopingTrainSFX
 * starts, stops and repitches a set from the current velocity and then notifies listeners. The
 * Stop methods silence one set, all but one, or all of them. Clips are resolved through the audio
 * manager when each set is built, so Initialize needs the manager instance to exist.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class TrainMovementSFXController : MonoBehaviour
{
    #region Structs
    /// <summary>
    /// The set's name is the identifier passed to the audio calls; together with this game object
    /// it finds the playing loop to repitch or stop.
    /// </summary>
    public struct Looping3DSFXWithPitch
    {
        public AudioClip m_StartSFX;
        public AudioClip m_LoopingSFX;
        public AudioClip m_EndSFX;
        public string m_SFXName;

        public Looping3DSFXWithPitch(string startSFX, string loopSFX, string endSFX, string sfxName)
        {
            this.m_StartSFX = AudioManager.Instance.GetSFXClip(startSFX);
            this.m_LoopingSFX = AudioManager.Instance.GetSFXClip(loopSFX);
            this.m_EndSFX = AudioManager.Instance.GetSFXClip(endSFX);
            this.m_SFXName = sfxName;
        }

        public void ClearAudioClips()
        {
            m_StartSFX = null;
            m_LoopingSFX = null;
            m_EndSFX = null;
        }
    }
    #endregion

    #region Members

    public Action<TrainController> m_OnLoopingSFXUpdate;

    protected TrainController m_TrainController;

    /// <summary>
    /// Keyed by loop name; in every registered set the key equals m_SFXName, and
    /// StopAllLoopingTrainSFX_Except compares against m_SFXName.
    /// </summary>
    private Dictionary<string, Looping3DSFXWithPitch> m_TrainLoopingSFX = new Dictionary<string, Looping3DSFXWithPitch>();
    #endregion

    #region Unity
    public void OnDestroy()
    {
        m_OnLoopingSFXUpdate = null;

        foreach (Looping3DSFXWithPitch loopingSFX in m_TrainLoopingSFX.Values)
        {
            loopingSFX.ClearAudioClips();
        }
    }
    #endregion

    #region API

    public void Initialize(TrainController trainController)
    {
        m_TrainController = trainController;
        // Dictionary.Add throws on a duplicate key, so Initialize can run only once per instance.
        m_TrainLoopingSFX.Add("GGT2_IG_TrainNormalSpeed", new Looping3DSFXWithPitch ( "GGT2_IG_NormalWind_START"
                                                                                    , "GGT2_IG_TrainNormalSpeed"
                                                                                    , "GGT2_IG_NormalWind_END"
                                                                                    , "GGT2_IG_TrainNormalSpeed"));
        m_TrainLoopingSFX.Add("GGT2_IG_SpeedBoost_LOOP", new Looping3DSFXWithPitch ( "GGT2_IG_SpeedBoost_START"
                                                                                    , "GGT2_IG_SpeedBoost_LOOP"
                                                                                    , "GGT2_IG_SpeedBoost_END"
                                                                                    , "GGT2_IG_SpeedBoost_LOOP"));
        m_TrainLoopingSFX.Add("GGT2_IG_NormalWind_LOOP", new Looping3DSFXWithPitch ( "GGT2_IG_NormalWind_START"
                                                                                    , "GGT2_IG_NormalWind_LOOP"
                                                                                    , "GGT2_IG_NormalWind_END"
                                                                                    , "GGT2_IG_NormalWind_LOOP"));
    }

    public void UpdateLoopingTrainSFX(Looping3DSFXWithPitch loopingSFX, float pitchBase, float pitchMin, float pitchMax, float pitchDivider)
    {
        // Any NaN input skips all audio work, but listeners are still notified at the end.
        if (!float.IsNaN(pitchBase) && !float.IsNaN(pitchDivider) && !float.IsNaN(pitchMin) && !float.IsNaN(pitchMax))
        {
            if (m_TrainController != null && !AudioManager.IsInstanceNull)
            {
                // Zero or negative velocity stops the loop; once the train moves again, the check
                // below starts it anew.
                if (m_TrainController.CurrentVelocity <= 0)
                {
                    GameSceneServices.Instance.GameSceneAudioService.Stop3DLoopingSFX(loopingSFX.m_SFXName, gameObject);
                }
                else
                {
                    // Starting only when the loop is not already playing lets this run every frame
                    // without replaying the start clip.
                    if (!AudioManager.Instance.IsLooping3DSFXPlaying(loopingSFX.m_SFXName, gameObject))
                    {
                        GameSceneServices.Instance.GameSceneAudioService.Play3DLoopingSFXUnderTransform( gameObject
                                                                                                       , AudioManager.eSfxType.SFX
                                                                                                       , gameObject.transform
                                                                                                       , loopingSFX.m_StartSFX
                                                                                                       , loopingSFX.m_LoopingSFX
                                                                                                       , loopingSFX.m_EndSFX
                                                                                                       , loopingSFX.m_SFXName);
                    }

                    // At 1 and above, the pitch rises with speed and is clamped: base 1, divider
                    // 100 and velocity 50 give 1.5, which is then limited to the given range.
                    // Between 0 and 1, the velocity itself is used as the pitch.
                    if (m_TrainController.CurrentVelocity >= 1)
                    {
                        AudioManager.Instance.SetPitchLoopingSFX(loopingSFX.m_SFXName, gameObject, Mathf.Clamp(pitchBase + (m_TrainController.CurrentVelocity / pitchDivider), pitchMin, pitchMax));
                    }
                    else if (m_TrainController.CurrentVelocity <= 1)
                    {
                        AudioManager.Instance.SetPitchLoopingSFX(loopingSFX.m_SFXName, gameObject, m_TrainController.CurrentVelocity);
                    }
                }
            }
        }

        // Runs on every call, including when audio was skipped or stopped.
        if (m_OnLoopingSFXUpdate != null)
        {
            m_OnLoopingSFXUpdate(m_TrainController);
        }
    }

    public void StopLoopingTrainSFX(Looping3DSFXWithPitch loopingSFX)
    {
        // Does nothing when the audio manager instance is gone.
        if (!AudioManager.IsInstanceNull)
        {
            AudioManager.Instance.StopLooping3DSFX(loopingSFX.m_SFXName, gameObject);
        }
    }

    public void StopLoopingTrainSFX(string loopingSFXName)
    {
        if (!AudioManager.IsInstanceNull)
        {
            // The name must be one of the keys registered in Initialize; an unknown key throws
            // KeyNotFoundException.
            AudioManager.Instance.StopLooping3DSFX(m_TrainLoopingSFX[loopingSFXName].m_SFXName, gameObject);
        }
    }

    public void StopAllLoopingTrainSFX_Except(string exception)
    {
        foreach (Looping3DSFXWithPitch loopingSFXWithPitch in m_TrainLoopingSFX.Values)
        {
            if (loopingSFXWithPitch.m_SFXName != exception)
            {
                StopLoopingTrainSFX(loopingSFXWithPitch);
            }
        }
    }

    public void StopAllLoopingTrainSFX()
    {
        foreach (Looping3DSFXWithPitch loopingSFXWithPitch in m_TrainLoopingSFX.Values)
        {
            StopLoopingTrainSFX(loopingSFXWithPitch);
        }
    }

    public Looping3DSFXWithPitch GetLoopingSFX(string name)
    {
        if (m_TrainLoopingSFX.ContainsKey(name))
        {
            return m_TrainLoopingSFX[name];
        }

        Debug.LogError(name + " is not a train looping sfx");
        // A missing name logs an error and returns a default set whose clips and name are all
        // null.
        return new Looping3DSFXWithPitch();
    }
    #endregion
}
