/*
 * Holds character data and the card evolution rules. Init builds the CharacterDatas that
 * GetRivalLevel reads, so it must run before that call; the characters asset is instead loaded
 * lazily on first access. Static helpers turn cog piece counts into a card evolution. They also
 * decide, from pack ownership and saved flags, whether a character is unlocked or has a card
 * waiting to flip.
 */
using TelraTia.PackDefinitionModule;
using System.Collections.Generic;
using UnityEngine;

public class CharactersService : GGTService
{
    [System.Serializable]
    public class CardEvolutionTextureMap
    {
        [SerializeField]
        private CharacterCard.eCharacterEvolution m_Evolution;
        [SerializeField]
        private string m_EvolutionRampTexturePath;

        public CharacterCard.eCharacterEvolution Evolution
        {
            get { return m_Evolution; }
        }

        public string EvolutionRampTexturePath
        {
            get { return m_EvolutionRampTexturePath; }
        }
    }

    /// <summary>
    /// Minimum cog pieces for each evolution; GetCharacterEvolution relies on these rising from
    /// COPPER to FOIL.
    /// </summary>
    private static readonly Dictionary<CharacterCard.eCharacterEvolution, int> CARD_EVOLUTION_TO_COG_PIECES_REQUIRED = new Dictionary<CharacterCard.eCharacterEvolution, int>() { { CharacterCard.eCharacterEvolution.COPPER, 0 }, { CharacterCard.eCharacterEvolution.SILVER, 12 }, { CharacterCard.eCharacterEvolution.GOLD, 36 }, { CharacterCard.eCharacterEvolution.FOIL, 72 } };
    private const string CHARACTER_SCRIPTABLEOBJECT_PATH = "ScriptableObjects/CharactersScriptableObject";
    
    [SerializeField]
    private List<CardEvolutionTextureMap> m_CardEvolutionTextureMap;

    private CharactersScriptableObject m_CharacterScriptableObject;
    private CharacterDatas m_CharacterDatas;

    public CharactersScriptableObject CharacterScriptableObject
    {
        get
        {
            // Loaded and initialised on first read, and again on the next read after
            // CleanUpCharacterScriptableObject clears it.
            if (m_CharacterScriptableObject == null)
            {
                LoadCharacterScriptableObject();
                m_CharacterScriptableObject.Init();
            }

            return m_CharacterScriptableObject;
        }
    }

    public CharacterDatas CharacterDatas
    {
        get { return m_CharacterDatas; }
    }

    public override void Init()
    {
        base.Init();

        m_CharacterDatas = new CharacterDatas();
        m_CharacterDatas.Init();
    }

    public void CleanUpCharacterScriptableObject()
    {
        m_CharacterScriptableObject = null;
    }

    public string GetEvolutionRampTexturePath(CharacterCard.eCharacterEvolution evolution)
    {
        // Linear search that returns the first entry for the evolution, or null when the list has
        // none.
        for (int i = 0; i < m_CardEvolutionTextureMap.Count; i++)
        {
            if (m_CardEvolutionTextureMap[i].Evolution == evolution)
            {
                return m_CardEvolutionTextureMap[i].EvolutionRampTexturePath;
            }
        }

        return null;
    }

    public static CharacterCard.eCharacterEvolution GetCharacterEvolution(int cogPiecesCollected)
    {
        // Thresholds are tested from highest down, so the first one met wins. Example: 40 pieces
        // fails FOIL's 72 but meets GOLD's 36 and returns GOLD, while 11 pieces returns COPPER.
        if (cogPiecesCollected >= CARD_EVOLUTION_TO_COG_PIECES_REQUIRED[CharacterCard.eCharacterEvolution.FOIL])
        {
            return CharacterCard.eCharacterEvolution.FOIL;
        }
        else if (cogPiecesCollected >= CARD_EVOLUTION_TO_COG_PIECES_REQUIRED[CharacterCard.eCharacterEvolution.GOLD])
        {
            return CharacterCard.eCharacterEvolution.GOLD;
        }
        else if (cogPiecesCollected >= CARD_EVOLUTION_TO_COG_PIECES_REQUIRED[CharacterCard.eCharacterEvolution.SILVER])
        {
            return CharacterCard.eCharacterEvolution.SILVER;
        }
        else
        {
            return CharacterCard.eCharacterEvolution.COPPER;
        }
    }

    public static bool IsCharacterUnlocked(GameEnums.eTrainIDs id)
    {
        // Every pack that lists the character's name is checked; an empty list leaves the
        // character locked.
        IList<Pack> packList = PackDefinition.Instance.GetPacksForItem(GameConstants.TRAIN_IDS_TO_CHARACTER_NAME[id], false);

        for (int i = 0; i < packList.Count; i++)
        {
            // One purchased or free pack is enough to unlock the character.
            if (PackStoreUtility.IsProductPurchased(packList[i].Name) ||
                packList[i].IsFree)
            {
                return true;
            }

            // For packs not in the old single-store list, the pack that in turn contains this one
            // is looked up. If that containing pack is UltimateBundle and the unlock-all
            // simulation check passes, the character is unlocked.
            if (!GameConstants.OLD_SINGLE_STORE_PACK.Contains(packList[i].Name))
            {
                Pack containingPack = PackDefinition.Instance.GetPackForItem(packList[i].Name, false);
                if (containingPack != null &&
                    containingPack.Name == "UltimateBundle" &&
                    LorvoliaStoreUtility.AreUnlockAllSimulatedAsUnlocked())
                {
                    return true;
                }
            }
        }
        return false;
    }

    public static bool IsCharacterFlippable(GameEnums.eTrainIDs id)
    {
        // LORVOLIA never has a card to flip, whatever its unlock state.
        if (id == GameEnums.eTrainIDs.LORVOLIA)
        {
            return false;
        }

        // The flag is saved per character name with a fixed suffix and defaults to false. An
        // unlocked character therefore stays flippable until that flag is saved as true.
        return IsCharacterUnlocked(id) && !SaveManager.Instance.Load(GameConstants.TRAIN_IDS_TO_CHARACTER_NAME[id] + "_CARD_HAS_FLIPPED", false);
    }

    public static string GetFoilUpSellCharacterName()
    {
        return SaveManager.Instance.Load("FOIL_UPSELL_CHARACTER_NAME", string.Empty);
    }

    public int GetRivalLevel(GameEnums.eTrainIDs id)
    {
        // Returns one less than the first level, from 2 to 7, whose required cog pieces the count
        // has not reached. That gives 1 below the level-2 requirement and 7 once the level-7
        // requirement is met; CharacterDatas must already exist from Init.
        var data = m_CharacterDatas.GetData(id);

        if (data.CogPiecesCollected < RivalDataService.RIVAL_LEVEL_TO_COG_PIECES_REQUIRED[2])
        {
            return 1;
        }

        if (data.CogPiecesCollected < RivalDataService.RIVAL_LEVEL_TO_COG_PIECES_REQUIRED[3])
        {
            return 2;
        }

        if (data.CogPiecesCollected < RivalDataService.RIVAL_LEVEL_TO_COG_PIECES_REQUIRED[4])
        {
            return 3;
        }

        if (data.CogPiecesCollected < RivalDataService.RIVAL_LEVEL_TO_COG_PIECES_REQUIRED[5])
        {
            return 4;
        }

        if (data.CogPiecesCollected < RivalDataService.RIVAL_LEVEL_TO_COG_PIECES_REQUIRED[6])
        {
            return 5;
        }

        if (data.CogPiecesCollected < RivalDataService.RIVAL_LEVEL_TO_COG_PIECES_REQUIRED[7])
        {
            return 6;
        }

        return 7;
    }

    protected void LoadCharacterScriptableObject()
    {
        m_CharacterScriptableObject = Resources.Load<CharactersScriptableObject>(CHARACTER_SCRIPTABLEOBJECT_PATH);
    }
}
