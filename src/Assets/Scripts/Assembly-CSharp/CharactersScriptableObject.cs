/*
 * Holds per-character settings as an editable asset: a serialized list of entries, each with a
 * train ID, textures and maximum cog stats. Init copies that list into a dictionary keyed by ID,
 * and GetData reads only from the dictionary. GetData therefore returns null for every ID until
 * Init has run on this asset instance.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(fileName = "NewCharacter", menuName = "ScriptableObjects/Character")]
public class CharactersScriptableObject : ScriptableObject
{
    /// <summary>
    /// Marked serializable so Unity can save the list entries with the asset; outside code reads
    /// them only through the getter properties.
    /// </summary>
    [System.Serializable]
    public class CharacterScriptableObjectData
    {
        [SerializeField] string m_CharacterName;

        [SerializeField, Header("")]
        GameEnums.eTrainIDs m_CharacterID;

        [SerializeField, Header("Textures")]
        Texture m_MainColorRampTexture;
        [SerializeField]
        Texture m_OffColorRampTexture;
        [SerializeField]
        Texture m_NameColorRampTexture;
        [SerializeField]
        Texture m_CharacterImageTexture;
        [SerializeField]
        Texture m_CharacterFullFaceImageTexture;
        [SerializeField]
        Texture m_BoostIconTexture;
        [Header("Maximum Stats"), SerializeField]
        int m_MaximumStartingSpeedCogStat;
        [SerializeField]
        int m_MaximumAccelerationCogStat;
        [SerializeField]
        int m_MaximumBoostCogStat;

        public string CharacterName { get { return m_CharacterName; } }
        public GameEnums.eTrainIDs CharacterID { get { return m_CharacterID; } }

        public Texture MainColorRampTexture { get { return m_MainColorRampTexture; } }
        public Texture OffColoRampTexture { get { return m_OffColorRampTexture; } }
        public Texture NameColorRampTexture { get { return m_NameColorRampTexture; } }
        public Texture CharacterFullFaceImageTexture { get { return m_CharacterFullFaceImageTexture; } }
        public Texture CharacterImageTexture { get { return m_CharacterImageTexture; } }
        public Texture BoostIconTexture { get { return m_BoostIconTexture; } }

        public int MaximumStartingSpeedStat { get { return m_MaximumStartingSpeedCogStat; } }
        public int MaximumAccelerationStat { get { return m_MaximumAccelerationCogStat; } }
        public int MaximumBoostStat { get { return m_MaximumBoostCogStat; } }
    }

    [SerializeField]
    List<CharacterScriptableObjectData> m_CharacterScriptableObjectDatas = new List<CharacterScriptableObjectData>();

    /// <summary>
    /// Unity does not serialize this dictionary, so it starts empty whenever the asset loads and is
    /// filled only by Init.
    /// </summary>
    Dictionary<GameEnums.eTrainIDs, CharacterScriptableObjectData> ID_TO_SCRIPTABLE_OBJECT_DATA = new Dictionary<GameEnums.eTrainIDs, CharacterScriptableObjectData>();

    public void Init()
    {
        for (int index = 0; index < m_CharacterScriptableObjectDatas.Count; ++index)
        {
            // The indexer assignment means a repeated CharacterID does not throw; the later list
            // entry replaces the earlier one. Calling Init again also just overwrites entries.
            ID_TO_SCRIPTABLE_OBJECT_DATA[m_CharacterScriptableObjectDatas[index].CharacterID] = m_CharacterScriptableObjectDatas[index];
        }
    }

    public CharacterScriptableObjectData GetData(GameEnums.eTrainIDs id)
    {
        // An ID with no list entry yields null rather than an exception, so callers must check the
        // result.
        if(ID_TO_SCRIPTABLE_OBJECT_DATA.ContainsKey(id))
        {
            return ID_TO_SCRIPTABLE_OBJECT_DATA[id];
        }

        return null;
    }
}
