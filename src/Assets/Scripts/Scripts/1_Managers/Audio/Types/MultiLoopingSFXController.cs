/*
 * Starts and stops one looping 3D effect at each listed location through the scene audio service.
 * Each location gets the tag m_AudioTag plus its object name. End builds the same tag to stop it,
 * so each location needs a unique name.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Audio;

public class MultiLoopingSFXController : MonoBehaviour
{
    [Header("Each Location needs a unique name")]
    [SerializeField] protected List<GameObject> m_LoopingSoundsLocations;
    [Space]
    [SerializeField] protected string m_AudioTag;
    
    [Header("AudioClips")]
    [SerializeField] protected AudioClip m_LoopStart;
    [SerializeField] protected AudioClip m_Loop;
    [SerializeField] protected AudioClip m_LoopEnd;
    [SerializeField] protected float m_MaxRange = 350.0f;

    protected AudioManager.AudioSourceData m_AudioSourceData;
    
    /*--------------------------------------
	METHODS
	--------------------------------------*/
    public void Init() {
        // A single AudioSourceData with linear rolloff up to m_MaxRange is shared by every
        // location.
        m_AudioSourceData = new AudioManager.AudioSourceData(true, 1.0f, 1.0f, 1.0f,m_MaxRange, AudioRolloffMode.Linear);
        // Nothing plays when GameSceneServices has no instance.
        if (!GameSceneServices.IsInstanceNull)
        {
            for (var i = 0; i < m_LoopingSoundsLocations.Count; i++)
            {
                GameSceneServices.Instance.GameSceneAudioService.Play3DLoopingSFXUnderTransform(m_LoopingSoundsLocations[i], AudioManager.eSfxType.SFX, m_LoopingSoundsLocations[i].transform, m_LoopStart, m_Loop, m_LoopEnd, m_AudioTag + m_LoopingSoundsLocations[i].name, m_AudioSourceData);
            }
        }
    }

    public void End()
    {
        if (!GameSceneServices.IsInstanceNull)
        {
            for (var i = 0; i < m_LoopingSoundsLocations.Count; i++)
            {
                // The tag and object must match those given to Play3DLoopingSFXUnderTransform in
                // Init.
                GameSceneServices.Instance.GameSceneAudioService.Stop3DLoopingSFX(m_AudioTag + m_LoopingSoundsLocations[i].name, m_LoopingSoundsLocations[i]);
            }
        }

        // Cleared even when the service is missing, so the next Init builds it again.
        m_AudioSourceData = null;
    }
}
