/*
 * Wraps one AudioSource so it can be pooled and reused. ResetHandler reparents it, zeroes its
 * local transform and clears clip, data and id, and ApplyAudioSourceData copies looping, volume
 * and 3D falloff settings onto the source.
 */
using UnityEngine;
using UnityEngine.Audio;

[RequireComponent(typeof(AudioSource))]
public class AudioSourceHandler : MonoBehaviour 
{
   /// <summary>
   /// Assigned in the inspector. RequireComponent only makes sure some AudioSource exists on the
   /// object.
   /// </summary>
   [SerializeField] protected AudioSource m_AudioSource;

   protected GameObject m_SfxId;
   
   protected AudioManager.AudioSourceData m_CurrentAudioSourceData;
   protected AudioManager.eSfxType m_SFXType;

   protected float m_VolumeBeforeMute;

   public AudioSource AudioSource { get { return m_AudioSource; } }
   public GameObject SfxId { get { return m_SfxId; } set { m_SfxId = value; } }

   public bool IsPlayingOrPaused
   {
      get
      {
         // A stopped source with timeSamples above 0 counts as paused. A null clip always gives
         // false.
         return m_AudioSource.clip != null && (m_AudioSource.isPlaying || m_AudioSource.timeSamples > 0);
      }
   }
   
   public AudioManager.AudioSourceData AudioSourceData { get { return m_CurrentAudioSourceData; }}
   public AudioManager.eSfxType SFXType { get { return m_SFXType; } set { m_SFXType = value; } }
   public float VolumeBeforeMute { get { return m_VolumeBeforeMute;} set { m_VolumeBeforeMute = value; }}
   
   #region Unity Methods
   
   protected void OnDestroy()
   {
      m_SfxId = null;
   }
   #endregion //UNITY METHODS
   
   public void ResetHandler(Transform parentTransform = null)
   {
      // Passing false makes the parent's space the reference for the local resets below, and a
      // null parent moves the object to the scene root.
      transform.SetParent(parentTransform, false);
      transform.localPosition = Vector3.zero;
      transform.localScale = Vector3.one;
      transform.localEulerAngles = Vector3.zero;

      m_AudioSource.Stop();
      // Clearing the clip makes IsPlayingOrPaused false whatever timeSamples holds.
      m_AudioSource.clip = null;
      
      m_CurrentAudioSourceData = null;
      m_SfxId = null;
   }

   public void ApplyAudioSourceData(AudioManager.AudioSourceData audioSourceData)
   {
      // Keeps the data that was applied so AudioSourceData can return it until the next
      // ResetHandler.
      m_CurrentAudioSourceData = audioSourceData;

      m_AudioSource.loop = audioSourceData.m_IsLooping;
      m_AudioSource.volume = audioSourceData.m_Volume;

      m_AudioSource.rolloffMode = audioSourceData.m_VolumeRolloffMode;
      m_AudioSource.minDistance = audioSourceData.m_MinDistance;
      m_AudioSource.maxDistance = audioSourceData.m_MaxDistance;
      m_AudioSource.spatialBlend = audioSourceData.m_SpatialBlend;
   }
}
