/*
 * Shows a character card with a defeated-rivals counter and a vertical progress bar. Init loads
 * and parents the card and hooks the card button to a per-tier voice-over. It also moves the bar
 * renderer onto a private material copy. SetupText then stores the counts, writes both text pairs
 * and moves the bar's fill edge. Init must run before SetupText; otherwise the fill value is
 * written to the shared material asset. OnDestroy frees the material copy.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class MissionSelectionUI : MonoBehaviour
{
    /// <summary>
    /// Race-win count tied to each evolution tier, rising from 6 for COPPER to 36 for FOIL.
    /// </summary>
    public static readonly Dictionary<CharacterCard.eCharacterEvolution, int> EVOLUTION_TO_REQUIRED_RACES_WON = new Dictionary<CharacterCard.eCharacterEvolution, int>()
    {
        { CharacterCard.eCharacterEvolution.COPPER, 06 },
        { CharacterCard.eCharacterEvolution.SILVER, 12 },
        { CharacterCard.eCharacterEvolution.GOLD, 18 },
        { CharacterCard.eCharacterEvolution.FOIL, 36 },
    };

    [SerializeField] protected TextWithShadow m_DefeatedRivalsText = null;
    [SerializeField] protected TextWithShadow m_RivalPoolText = null;
    [SerializeField] protected Transform m_CardAnchor = null;
    [SerializeField] protected UIButton m_CardButton = null;
    [SerializeField] protected Renderer m_ProgressBarRenderer = null;
    [SerializeField] protected Transform m_ProgressBarTopAnchor = null;
    [SerializeField] protected Transform m_ProgressBarBottomAnchor = null;

    protected CharacterCard m_Card = null;
    /// <summary>
    /// Per-instance clone of the bar material, created in Init and destroyed in OnDestroy, so fill
    /// changes stay on this bar.
    /// </summary>
    protected Material m_ProgressBarMaterialCopy = null;
    protected int m_RivalsDefeated = 0;
    protected int m_TotalRivals = 0;
    protected float m_CompletionRatio = 0;

    #region public properties
    public CharacterCard Card { get { return m_Card; } }
    public TextWithShadow DefeatedRivalText { get { return m_DefeatedRivalsText; } }
    public TextWithShadow RivalPoolText { get { return m_RivalPoolText; } }
    public int RivalsDefeated { get { return m_RivalsDefeated; } }
    public int TotalRivals { get { return m_TotalRivals; } }
    #endregion

    #region unity functions
    private void OnDestroy()
    {
        if(m_ProgressBarMaterialCopy != null) 
        {
            Destroy(m_ProgressBarMaterialCopy);
            m_ProgressBarMaterialCopy = null;
        }
    }
    #endregion

    #region public function
    public void Init(GameEnums.eTrainIDs id, bool showNextEvolution)
    {
        CharacterCard characterCardPrefab = Resources.Load<CharacterCard>("Prefabs/CharacterCard/CharacterCard");
        // The card is parented under m_CardAnchor, so ReparentCard moving the anchor carries the
        // card along with it.
        m_Card = Instantiate<CharacterCard>(characterCardPrefab, m_CardAnchor);

        m_Card.Initalize(id, false);
        m_Card.SetupMissionMapCardVisuals(showNextEvolution);
        m_Card.transform.localScale = Vector3.one;

        // Removing before adding keeps a single CardTapped subscription if Init runs more than
        // once.
        m_CardButton.ButtonFiredResponse -= CardTapped;
        m_CardButton.ButtonFiredResponse += CardTapped;

        // Cloning the material and assigning the clone back means later sharedMaterial writes in
        // UpdateProgressBar hit only this bar's copy.
        m_ProgressBarMaterialCopy = new Material(m_ProgressBarRenderer.sharedMaterial);
        m_ProgressBarMaterialCopy.name += "_Copy";
        m_ProgressBarRenderer.sharedMaterial = m_ProgressBarMaterialCopy;
    }

    public void SetupText(int defeated, int total)
    {
        m_RivalsDefeated = defeated;
        m_TotalRivals = total;

        m_DefeatedRivalsText.SetText(defeated.ToString());
        // The pool text carries the slash, so the pair reads like 3 and /12.
        m_RivalPoolText.SetText("/" + total.ToString());
        UpdateProgressBar();
    }

    public void ReparentCard(Transform parent)
    {
        m_CardAnchor.transform.SetParent(parent);
    }

    public void SetCardActive(bool isActive)
    {
        m_Card.gameObject.SetActive(isActive);
    }
    #endregion

    #region protected functions
    protected void CardTapped()
    {
        // Only SILVER, GOLD and FOIL play a voice-over; COPPER and any other tier fall through and
        // do nothing.
        switch (m_Card.CurrentEvolution)
        {
            case CharacterCard.eCharacterEvolution.SILVER:
                VOController.PlayVoiceOver("WORLD_MAP_SILVER_PRESSED");
                break;
            case CharacterCard.eCharacterEvolution.GOLD:
                VOController.PlayVoiceOver("WORLD_MAP_GOLD_PRESSED");
                break;
            case CharacterCard.eCharacterEvolution.FOIL:
                VOController.PlayVoiceOver("WORLD_MAP_FOIL_PRESSED");
                break;
        }
    }

    [Serializable]
    public class TextWithShadow
    {
        public TextMesh m_Text;
        public TextMesh m_TextShadow;

        /// <summary>
        /// Both meshes get the same string, so the shadow keeps matching the text.
        /// </summary>
        public void SetText(string text)
        {
            m_Text.text = text;
            m_TextShadow.text = text;
        }

        public void SetShadowActive(bool isActive)
        {
            m_TextShadow.gameObject.SetActive(isActive);
        }
    }

    protected void UpdateProgressBar()
    {
        // The ratio is not clamped: 3 of 12 gives 0.25, a total of 0 gives NaN or infinity, and
        // more defeated than total places the edge past the top anchor.
        m_CompletionRatio = m_RivalsDefeated / (float)m_TotalRivals;
        // Interpolates in world space from the bottom anchor to the top anchor and keeps only Y:
        // bottom y 0, top y 4 and ratio 0.25 give 1.
        float progressionPosition = (m_ProgressBarBottomAnchor.position + (m_ProgressBarTopAnchor.position - m_ProgressBarBottomAnchor.position) * m_CompletionRatio).y;
        m_ProgressBarRenderer.sharedMaterial.SetFloat("_PositionTopVertical", progressionPosition);
    }
    #endregion
}
