/*
 * Keeps one in-memory record of upgrade stats and cog progress per character, persisted through
 * SaveManager and mirrored to telemetry user properties. Init builds the records by walking every
 * eTrainIDs value that has an entry in TRAIN_IDS_TO_CHARACTER_NAME and loading each one from saved
 * values. Init must run before any other method, because the list stays null until then. Callers
 * then look records up by id, save one or all of them, or reset all of them; a reset also pushes
 * the zeroed values to telemetry. Each record forms its save keys from the character's mapped name
 * plus a fixed suffix.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using static GameEnums;

public class CharacterDatas
{
    /// <summary>
    /// Filled only by Init; holds at most one entry per mapped id, in enum declaration order.
    /// </summary>
    List<CharacterData> m_CharaterDatas;

    public CharacterDatas()
    {
        
    }

    public void Init()
    {
        // The capacity is the map's count, which is the most entries the loop can add.
        m_CharaterDatas = new List<CharacterData>( GameConstants.TRAIN_IDS_TO_CHARACTER_NAME.Count );
        foreach(eTrainIDs eChar in Enum.GetValues( typeof(eTrainIDs) ))
        {
            // The map check matters because every save, load and remove in CharacterData indexes
            // the map with the id, so an unmapped id would throw KeyNotFoundException there.
            if( eChar != eTrainIDs.INVALID && GameConstants.TRAIN_IDS_TO_CHARACTER_NAME.ContainsKey(eChar) )
            {
                CharacterData data = new CharacterData( eChar );
                // Missing keys load as 0, so a character with no save data starts with every stat
                // and cog count at zero.
                data.LoadAll();
                m_CharaterDatas.Add( data );
            }
        }
    }

    /// <summary>
    /// Linear search by id; returns null for INVALID or for any id that has no map entry.
    /// </summary>
    public CharacterData GetData(eTrainIDs id)
    {
        for( int i = 0; i < m_CharaterDatas.Count; i++ )
        {
            if( m_CharaterDatas[i].CharacterId == id )
            {
                return m_CharaterDatas[i];
            }
        }
        return null;
    }

    public void SaveCharacter( eTrainIDs id )
    {
        CharacterData data = GetData(id);
        // An unknown id is ignored without error.
        if( data != null ) { data.SaveAll(); }
    }

    public void SaveAllCharacterDatas()
    {
        for( int i = 0; i < m_CharaterDatas.Count; i++ )
        {
            // Each SaveAll also sends that character's telemetry and flushes it, so this flushes
            // once per character.
            m_CharaterDatas[i].SaveAll();
        }
    }

    public void ResetAllCharacterDatas()
    {
        // ResetAll deletes the stored keys rather than writing zeros; a later LoadAll still reads
        // 0 through its default.
        for( int i = 0; i < m_CharaterDatas.Count; i++ )
        {
            m_CharaterDatas[i].ResetAll();
        }
        // Refreshes telemetry so the reported values match the zeroed records.
        SetAllCharacterCustomUserProperties();
    }

    /// <summary>
    /// Sets the same five properties as CharacterData.SaveAll for every character, but calls
    /// UpdateUserProperties only once, at the end.
    /// </summary>
    public void SetAllCharacterCustomUserProperties()
    {
        for( int i = 0; i < m_CharaterDatas.Count; i++ )
        {
            if( m_CharaterDatas[i] != null )
            {
                // Property names are the enum member name, alone for cog progression or with a
                // suffix such as ".boost"; all values are sent as strings.
                LandanoTelemetryWrapper.Instance.SetUserProperty(m_CharaterDatas[i].CharacterId.ToString(), m_CharaterDatas[i].CogWheelProgression.ToString());
                LandanoTelemetryWrapper.Instance.SetUserProperty(m_CharaterDatas[i].CharacterId + ".acceleration", m_CharaterDatas[i].CurrentAccelerationStat.ToString());
                LandanoTelemetryWrapper.Instance.SetUserProperty(m_CharaterDatas[i].CharacterId + ".boost", m_CharaterDatas[i].CurrentBoostStat.ToString());
                LandanoTelemetryWrapper.Instance.SetUserProperty(m_CharaterDatas[i].CharacterId + ".initialboost", m_CharaterDatas[i].CurrentStartingSpeedStat.ToString());
                // The card value is not stored; it is computed from the collected cog pieces on
                // each call.
                LandanoTelemetryWrapper.Instance.SetUserProperty(m_CharaterDatas[i].CharacterId + ".card", m_CharaterDatas[i].GetCurrentCharacterEvolution().ToString());
            }
        }
        LandanoTelemetryWrapper.Instance.UpdateUserProperties();
    }

    /// <summary>
    /// Per-character record made of plain int fields with public accessors, plus methods that
    /// write, read or delete each field under the mapped name followed by one of the suffixes
    /// below. The setters change memory only; nothing is persisted until a Save method runs.
    /// </summary>
    public class CharacterData
    {
        /// <summary>SAVE KEYS</summary>
        const string CURRENT_STARTING_SPEED_STAT_SAVE_KEY = "_CURRENT_STARTING_SPEED_STAT";
        const string CURRENT_ACCELERATION_STAT_SAVE_KEY = "_CURRENT_ACCELERATION_STAT";
        const string CURRENT_BOOST_STAT_SAVE_KEY = "_CURRENT_BOOST_STAT";
        const string COG_PROGRESSION_SAVE_KEY = "_COG_PROGRESSION";
        /// <summary>
        /// For example, a character mapped to name N stores its pieces under
        /// "N_COG_PIECES_COLLECTED".
        /// </summary>
        const string COG_PIECES_COLLECTED_SAVE_KEY = "_COG_PIECES_COLLECTED";

        private eTrainIDs m_CharacterId;
        private int m_CurrentStartingSpeedStat;
        private int m_CurrentAccelerationStat;
        private int m_CurrentBoostStat;
        private int m_CogWheelProgression;
        private int m_CogPiecesCollected;

        public CharacterData(eTrainIDs id )
        {
            // Only the id is set; every stat stays 0 until LoadAll or a setter assigns it.
            m_CharacterId = id;
        }

        public eTrainIDs CharacterId
        {
            get { return m_CharacterId; }
        }

        public int CurrentStartingSpeedStat
        {
            get { return m_CurrentStartingSpeedStat; }
            set { m_CurrentStartingSpeedStat = value; }
        }

        public int CurrentAccelerationStat
        {
            get { return m_CurrentAccelerationStat; }
            set { m_CurrentAccelerationStat = value; }
        }

        public int CurrentBoostStat
        {
            get { return m_CurrentBoostStat; }
            set { m_CurrentBoostStat = value; }
        }
        public int CogWheelProgression
        {
            get { return m_CogWheelProgression; }
            set { m_CogWheelProgression = value; }
        }

        public int CogPiecesCollected
        {
            get { return m_CogPiecesCollected; }
            set { m_CogPiecesCollected = value; }
        }

        public void SaveStartingSpeedStat()
        {
            SaveManager.Instance.Save(GameConstants.TRAIN_IDS_TO_CHARACTER_NAME[m_CharacterId] + CURRENT_STARTING_SPEED_STAT_SAVE_KEY, m_CurrentStartingSpeedStat);
        }

        public void SaveAccelerationStat()
        {
            SaveManager.Instance.Save(GameConstants.TRAIN_IDS_TO_CHARACTER_NAME[m_CharacterId] + CURRENT_ACCELERATION_STAT_SAVE_KEY, m_CurrentAccelerationStat);
        }

        public void SaveBoostStat()
        {
            SaveManager.Instance.Save(GameConstants.TRAIN_IDS_TO_CHARACTER_NAME[m_CharacterId] + CURRENT_BOOST_STAT_SAVE_KEY, m_CurrentBoostStat);
        }

        public void SaveCogProgression()
        {
            SaveManager.Instance.Save(GameConstants.TRAIN_IDS_TO_CHARACTER_NAME[m_CharacterId] + COG_PROGRESSION_SAVE_KEY, m_CogWheelProgression);
        }

        public void SaveCogPiecesCollected()
        {
            SaveManager.Instance.Save(GameConstants.TRAIN_IDS_TO_CHARACTER_NAME[m_CharacterId] + COG_PIECES_COLLECTED_SAVE_KEY, m_CogPiecesCollected);
        }

        /// <summary>
        /// Writes all five values, then reports them to telemetry and flushes; the single-field
        /// Save methods skip telemetry.
        /// </summary>
        public void SaveAll()
        {
            SaveStartingSpeedStat();
            SaveAccelerationStat();
            SaveBoostStat();
            SaveCogProgression();
            SaveCogPiecesCollected();

            LandanoTelemetryWrapper.Instance.SetUserProperty(m_CharacterId.ToString(), CogWheelProgression.ToString());
            LandanoTelemetryWrapper.Instance.SetUserProperty(m_CharacterId + ".acceleration", CurrentAccelerationStat.ToString());
            LandanoTelemetryWrapper.Instance.SetUserProperty(m_CharacterId + ".boost", CurrentBoostStat.ToString());
            LandanoTelemetryWrapper.Instance.SetUserProperty(m_CharacterId + ".initialboost", CurrentStartingSpeedStat.ToString());
            LandanoTelemetryWrapper.Instance.SetUserProperty(m_CharacterId + ".card", GetCurrentCharacterEvolution().ToString());
            LandanoTelemetryWrapper.Instance.UpdateUserProperties();
        }

        public void LoadAll()
        {
            // Each load falls back to 0 when the key has never been saved or has been removed.
            m_CurrentStartingSpeedStat = SaveManager.Instance.Load(GameConstants.TRAIN_IDS_TO_CHARACTER_NAME[m_CharacterId] + CURRENT_STARTING_SPEED_STAT_SAVE_KEY, 0);
            m_CurrentAccelerationStat = SaveManager.Instance.Load(GameConstants.TRAIN_IDS_TO_CHARACTER_NAME[m_CharacterId] + CURRENT_ACCELERATION_STAT_SAVE_KEY, 0);
            m_CurrentBoostStat = SaveManager.Instance.Load(GameConstants.TRAIN_IDS_TO_CHARACTER_NAME[m_CharacterId] + CURRENT_BOOST_STAT_SAVE_KEY, 0);

            m_CogWheelProgression = SaveManager.Instance.Load(GameConstants.TRAIN_IDS_TO_CHARACTER_NAME[m_CharacterId] + COG_PROGRESSION_SAVE_KEY, 0);
            m_CogPiecesCollected = SaveManager.Instance.Load(GameConstants.TRAIN_IDS_TO_CHARACTER_NAME[m_CharacterId] + COG_PIECES_COLLECTED_SAVE_KEY, 0);
        }

        public void ResetAll()
        {
            SaveManager.Instance.Remove(GameConstants.TRAIN_IDS_TO_CHARACTER_NAME[m_CharacterId] + CURRENT_STARTING_SPEED_STAT_SAVE_KEY);
            SaveManager.Instance.Remove(GameConstants.TRAIN_IDS_TO_CHARACTER_NAME[m_CharacterId] + CURRENT_ACCELERATION_STAT_SAVE_KEY);
            SaveManager.Instance.Remove(GameConstants.TRAIN_IDS_TO_CHARACTER_NAME[m_CharacterId] + CURRENT_BOOST_STAT_SAVE_KEY);
            SaveManager.Instance.Remove(GameConstants.TRAIN_IDS_TO_CHARACTER_NAME[m_CharacterId] + COG_PROGRESSION_SAVE_KEY);
            SaveManager.Instance.Remove(GameConstants.TRAIN_IDS_TO_CHARACTER_NAME[m_CharacterId] + COG_PIECES_COLLECTED_SAVE_KEY);

            // The in-memory values are zeroed to match what LoadAll would return for the
            // now-missing keys.
            m_CurrentStartingSpeedStat = 0;
            m_CurrentAccelerationStat = 0;
            m_CurrentBoostStat = 0;
            m_CogWheelProgression = 0;
            m_CogPiecesCollected = 0;
        }

        public CharacterCard.eCharacterEvolution GetCurrentCharacterEvolution()
        {
            // Evolution depends only on cog pieces collected, not on progression or stats.
            return CharactersService.GetCharacterEvolution( m_CogPiecesCollected );
        }
    }
}
