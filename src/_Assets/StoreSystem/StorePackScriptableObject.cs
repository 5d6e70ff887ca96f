/*
 * Holds store presentation settings for each pack, such as color ramps, still frame, video and
 * title prefixes, in an editor-made asset. The controller loads this asset from Resources and
 * looks up an entry by the pack's item id. StorePackData exposes its serialized fields read-only,
 * and GetStorePackData returns the matching entry.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using TelraTia.Videos.VideoResources;

[CreateAssetMenu(fileName = "StorePackScriptableObject", menuName = "ScriptableObjects/StorePackScriptableObject")]
public class StorePackScriptableObject : ScriptableObject
{
    [Serializable]
    public class StorePackData
    {
        public string PackName;

        [SerializeField]
        protected Texture m_VideoBorderColorRamp;

        [SerializeField]
        protected Texture m_BoxColorRamp;

        [SerializeField]
        protected Texture m_StillFrame;

        [SerializeField]
        protected VideoResource m_VideoResource;

        /// <summary>
        /// Prefixes that get the current language appended to form the title atlas collection id
        /// and the sprite id.
        /// </summary>
        [SerializeField]
        protected string m_TitleCollectionPrefix;

        [SerializeField]
        protected string m_TitleIdPrefix;



        public Texture VideoBorderColorRamp
        {
            get
            {
                return m_VideoBorderColorRamp;
            }
        }

        public Texture BoxColorRamp
        {
            get
            {
                return m_BoxColorRamp;
            }
        }

        public Texture StillFrame
        {
            get
            {
                return m_StillFrame;
            }
        }

        public VideoResource VideoResource
        {
            get
            {
                return m_VideoResource;
            }
        }

        public string TitleCollectionPrefix
        {
            get
            {
                return m_TitleCollectionPrefix;
            }
        }

        public string TitleIdPrefix
        {
            get
            {
                return m_TitleIdPrefix;
            }
        }
    }



    [SerializeField]
    private List<StorePackData> m_StorePackDatas = new List<StorePackData>();



    /// <summary>
    /// Linear search on exact, case-sensitive name match. The first match wins when names repeat,
    /// and null is returned when nothing matches or the list is empty.
    /// </summary>
    public StorePackData GetStorePackData(string packName)
    {
        for (int i = 0; i < m_StorePackDatas.Count; i++)
        {
            if (m_StorePackDatas[i].PackName == packName)
            {
                return m_StorePackDatas[i];
            }
        }
        return null;
    }
}
