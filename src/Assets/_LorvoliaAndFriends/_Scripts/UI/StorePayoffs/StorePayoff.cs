/*
 * Plays the purchase payoff animation for a store pack. The frame stretches first, then one of two
 * paths runs: a single pack's presentation controller prepares its own cards, or, for a pack id
 * absent from the scroll data, every still-locked train reachable through the pack tree is
 * instantiated and shown in batches of one per track. In each round, cards fly from their anchors
 * into the cards collection panel. When the last card's sequence completes, the trains leave their
 * tracks, and each removal callback is counted until all have left. The unlock-all path loops back
 * for the next batch until no trains are pending, then the tracks hide and m_OnPayoffDone fires;
 * Init must run before StartPayoff because it wires the delay timer and snapshots the locked
 * trains.
 */
using System;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;

public class StorePayoff : MonoBehaviour
{
	/// <summary>
	/// Wait before the first unlock-all batch, also reused as the card drop-in duration and as the
	/// base of the flight timing in PlayCardsPayoff.
	/// </summary>
	protected const float UNLOCK_ALL_PAYOFF_DELAY = 0.7f;
	protected const float FRAME_END_SCALE = 1.5f;
	protected const float WHEEL_ROTATION_SPEED = 3f;

	/// <summary>
	/// Raised after the tracks report hidden, or directly when a single pack ends with no
	/// presentation controller.
	/// </summary>
	public Action m_OnPayoffDone;

	[SerializeField]
	protected List<StoreCharacterPreviewTrackController> m_UnlockAllPayoffTrackController = new List<StoreCharacterPreviewTrackController>();
	[SerializeField]
	protected EliteUIPanel m_UnlockAllPanel;
	[SerializeField]
	protected EliteUIPanel m_FramePanel;
	[SerializeField]
	protected EliteUIPanel m_CloseButtonPanel;
	[SerializeField]
	protected EliteUIPanel m_CardsCollectionPanel;
	[SerializeField]
	protected EliteUIPanel m_TitlePanel;
	[SerializeField]
	protected Transform m_CardFinalDestinationAnchor;
	[SerializeField]
	protected List<Transform> m_SinglePackCardAnchors = new List<Transform>();
	[SerializeField]
	protected List<Transform> m_UnlockAllCardAnchors = new List<Transform>();

	/// <summary>
	/// Local start position of unlock-all cards above their anchor; PlayCardsPayoff then moves them
	/// down to the anchor with a z offset.
	/// </summary>
	protected readonly Vector3 INITIAL_CARDS_OFFSET = new Vector3(0, 400, 0);
	
	protected LorvoliaStoreScrollItemController m_LorvoliaStoreScrollItemController;
	protected bool m_IsPlayingUnlockAllPayoff;

	/// <summary>
	/// Anchor set in use, pointed at the single-pack or unlock-all list by StartPayoff or
	/// PlayUnlockAllPayoff; cards index it by position, so it needs at least as many entries as
	/// cards.
	/// </summary>
	protected List<Transform> m_CardAnchors = new List<Transform>();
	/// <summary>
	/// Cards of the current round; in the single pack path this becomes the presentation
	/// controller's own list, which is why only the unlock-all path destroys and clears it.
	/// </summary>
	protected List<CharacterCard> m_CurrentCards = new List<CharacterCard>(4);
	protected CharacterCard m_CharacterCardResource;
	protected Tweener m_ScaleTweener;
	protected Timer m_UnlockAllPayoffDelayTimer = new Timer(UNLOCK_ALL_PAYOFF_DELAY, false);

	/// <summary>
	/// Snapshot taken in Init, so unlocks that happen later do not shrink it; only trains in it are
	/// instantiated for the unlock-all payoff.
	/// </summary>
	protected List<GameEnums.eTrainIDs> m_LockedTrainsBeforeUnlockAllPayoff;
	/// <summary>
	/// Trains still waiting to be shown; each batch removes its entries, and an empty dictionary
	/// ends the unlock-all loop.
	/// </summary>
	protected Dictionary<GameEnums.eTrainIDs,TrainVisual> m_UnlockAllTrainsDictionary = new Dictionary<GameEnums.eTrainIDs, TrainVisual>();
	protected List<TrainVisual> m_CurrentUnlockAllTrainsForWork = new List<TrainVisual>(4);
	protected StorePackPresentationController m_CurrentStorePackPresentationController;
	/// <summary>
	/// OnTrainRemoved compares these two counters to know when every train of the current round has
	/// left.
	/// </summary>
	protected int m_CurrentTrainsRemoved;
	protected int m_TotalTrainsToRemove;

	public List<Transform> CardAnchors
	{
		get
		{
			return m_CardAnchors;
		}
	}

	protected void OnDestroy()
	{
		m_OnPayoffDone = null;
		m_CurrentStorePackPresentationController = null;

		if(m_UnlockAllPayoffDelayTimer != null)
		{
			m_UnlockAllPayoffDelayTimer.Stop();
		}

		if(m_ScaleTweener != null)
		{
			// Kill(false) stops the frame stretch without jumping it to its end value.
			m_ScaleTweener.Kill(false);
			m_ScaleTweener = null;
		}

		if(m_LockedTrainsBeforeUnlockAllPayoff != null)
		{
			m_LockedTrainsBeforeUnlockAllPayoff.Clear();
			m_LockedTrainsBeforeUnlockAllPayoff = null;
		}
	}

	protected void Update()
	{
		if(m_UnlockAllPayoffDelayTimer != null)
		{
			// The delay timer is advanced only from here, once per frame, so its m_OnDone fires
			// from within Update.
			m_UnlockAllPayoffDelayTimer.Update();
		}
	}
	
	public void Init(LorvoliaStoreScrollItemController lorvoliaStoreScrollItemController)
	{
		m_LorvoliaStoreScrollItemController = lorvoliaStoreScrollItemController;

		for(int trackIndex = 0; trackIndex < m_UnlockAllPayoffTrackController.Count; trackIndex ++)
		{
			m_UnlockAllPayoffTrackController[trackIndex].Init();
			m_UnlockAllPayoffTrackController[trackIndex].Hide(true, null);
		}

		m_CardsCollectionPanel.Initialize();

		m_UnlockAllPayoffDelayTimer.IsHandlingPauseManager = true;
		// When the 0.7 s delay ends, the first unlock-all batch is shown.
		m_UnlockAllPayoffDelayTimer.m_OnDone = ShowNextUnlockAllTrains;
		
		//Create this list here because ProcessUnlockAllPack is recursive and can't have variables create with each call
		m_LockedTrainsBeforeUnlockAllPayoff = GGTTrainCollectionData.s_IntegratedTrainIds.FindAll((t) => 
																																				{
																																					return !CharactersService.IsCharacterUnlocked(t);
																																				});
	}
	
	public void StartPayoff(string packId)
	{
		//Make panels disappear
		m_UnlockAllPanel.Hide(false, true);
		m_FramePanel.Hide(false, true);
		m_CloseButtonPanel.Hide(false, true);
		m_TitlePanel.Hide(false, true);

		if(m_ScaleTweener != null)
		{
			m_ScaleTweener.Kill(false);
			m_ScaleTweener = null;
		}

		// Stretches the frame vertically to 1.5 over 0.35 s; any earlier stretch was killed above
		// so two tweens never drive the same scale.
		m_ScaleTweener = m_FramePanel.transform.DOScaleY(FRAME_END_SCALE, 0.35f);

		// A pack id not found in the scroll data, index -1, is treated as the unlock-all pack.
		int packIndex = m_LorvoliaStoreScrollItemController.ScrollData.GetIndex(packId);

		if(packIndex == -1)
		{
			//Launching unlock all sequence
			PlayUnlockAllPayoff(packId);
		}
		else
		{
			//Unlocking a single pack
			m_CardAnchors = m_SinglePackCardAnchors;
			m_CurrentStorePackPresentationController = m_LorvoliaStoreScrollItemController.StartPackPayoff(packId);

			if(m_CurrentStorePackPresentationController != null)
			{
				m_CurrentStorePackPresentationController.m_OnPayoffReadyToStart = OnPackPayoffReadyToStart;
				// Cards start only when the controller calls back through m_OnPayoffReadyToStart.
				m_CurrentStorePackPresentationController.PrepareForPayoff();
			}
		}
	}

	protected void PlayUnlockAllPayoff(string packId)
	{
		m_IsPlayingUnlockAllPayoff = true;

		//Hide all unlock pack item for this store category
		m_LorvoliaStoreScrollItemController.HideAll();

		//Show all store track sequences
		for (int index = 0; index < m_UnlockAllPayoffTrackController.Count; index ++)
		{
			m_UnlockAllPayoffTrackController[index].Show(false);
			m_UnlockAllPayoffTrackController[index].PrepareForPayoff();
		}

		InstantiateAllUnlockAllPackTrains(packId);

		// The card prefab is loaded only on this path because unlock-all cards are created per
		// train, while single packs bring their own cards.
		m_CharacterCardResource = Resources.Load<CharacterCard>("Prefabs/CharacterCard/CharacterCard");
		m_CardAnchors = m_UnlockAllCardAnchors;

		//Now lets wait a bit
		m_UnlockAllPayoffDelayTimer.Start();
	}
	
	protected void ShowNextUnlockAllTrains()
	{
		// Takes up to one pending train per track, removing them from the dictionary.
		List<TrainVisual> currentTrains = GetNextUnlockAllTrains();

		m_CurrentCards.Clear();

		AudioManager.Instance.PlaySFX("GGT2_Purchase_TrainsIn");

		//Instantiate cards and prepare initial state
		for(int index = 0; index < currentTrains.Count; index ++)
		{
			CharacterCard characterCard = (CharacterCard) GameObject.Instantiate(m_CharacterCardResource);
			GenericFunctions.SetLayerRecursively( characterCard.gameObject, LayerMask.NameToLayer( "Train" ));
			
			characterCard.Initalize(currentTrains[index].TrainID, false);
			// Card i sits on anchor i, so the unlock-all anchor list must hold at least as many
			// entries as there are tracks.
			characterCard.transform.parent = m_CardAnchors[index];
			characterCard.transform.localPosition = INITIAL_CARDS_OFFSET;
			characterCard.transform.localEulerAngles = new Vector3(0, 180, 0);
			characterCard.transform.localScale = Vector3.one;

			m_CurrentCards.Add(characterCard);
		}

		//Set animations
		for(int index = 0; index < currentTrains.Count; index ++)
		{
			// Train i goes to track i, pairing each train with the card created for it above.
			m_UnlockAllPayoffTrackController[index].SetTrainToAppearanceAnchor(currentTrains[index]);
			currentTrains[index].TrainAnimationController.WheelController.StartWheelAnimation();
			currentTrains[index].TrainAnimationController.WheelController.UpdateSpeedMultiplier(WHEEL_ROTATION_SPEED);
		}
		
		PlayCardsPayoff(m_CurrentCards);
	}

	/// <summary>
	/// Builds the next batch by moving, for each track, the first entry the dictionary enumerates
	/// into the shared work list. Example: 4 tracks and 10 pending trains give batches of 4, 4 and
	/// 2. The same list instance is returned every call and is cleared at the start of the next
	/// one.
	/// </summary>
	protected List<TrainVisual> GetNextUnlockAllTrains()
	{
		m_CurrentUnlockAllTrainsForWork.Clear();

		for (int index = 0; index < m_UnlockAllPayoffTrackController.Count; index ++)
		{
			if(m_UnlockAllTrainsDictionary.Count > 0)
			{
				TrainVisual trainVisual = null;

				foreach(KeyValuePair<GameEnums.eTrainIDs,TrainVisual> kvp in m_UnlockAllTrainsDictionary)
				{
					trainVisual = kvp.Value;
					m_CurrentUnlockAllTrainsForWork.Add(trainVisual);
					// The break ends the enumeration before Remove changes the dictionary, which
					// would otherwise invalidate the enumerator.
					break;
				}

				if(trainVisual != null)
				{

					m_UnlockAllTrainsDictionary.Remove(trainVisual.TrainID);
				}
			}
		}

		return m_CurrentUnlockAllTrainsForWork;
	}

	protected void OnPackPayoffReadyToStart()
	{
		// Single-pack cards come from the presentation controller and play the same sequence as
		// unlock-all cards.
		PlayCardsPayoff(m_CurrentStorePackPresentationController.StorePackCardsController.Cards);
	}

	protected void PlayCardsPayoff(List<CharacterCard> cards)
	{
		// Each card's sequence: drop to its anchor, wait, spin, fly to the collection anchor while
		// squashing to zero, then punch the collection panel.
		float cardYAngle = -20f;

		float cardMoveInitialDuration = UNLOCK_ALL_PAYOFF_DELAY;
		float cardToCardDelay = 0.5f;
		float cardRotationDuration = 1f;

		float cardInBetweenStepsSpeedMultiplier = 0.5f; //Higher number equals slower sequence
		float animDistanceToTravelForTheTansitionFromA = 0.35f;
		float cardTotalEndTimeDuration = UNLOCK_ALL_PAYOFF_DELAY;

		m_CurrentCards = cards;

		m_CardsCollectionPanel.Show(false, true);

		AudioManager.Instance.PlaySFX("GGT2_Purchase_CardsDrop");

		for(int index = 0; index < m_CurrentCards.Count; index ++)
		{
			Sequence cardAnimSequence = DOTween.Sequence();

			//Setup the parent as the correct order
			m_CurrentCards[index].transform.parent = m_CardAnchors[index];

			// Earlier cards sit deeper on z: with 4 cards, index 0 gets z -60 and index 3 gets 0.
			float offsetAngleDirection = (m_CurrentCards.Count - 1 - index) * cardYAngle;
			cardAnimSequence.Append(m_CurrentCards[index].transform.DOLocalMove(new Vector3(0, 0, offsetAngleDirection), cardMoveInitialDuration).SetEase(Ease.InOutBack));
			cardAnimSequence.Join(m_CurrentCards[index].transform.DOLocalRotate(new Vector3(0, 180, 0), cardMoveInitialDuration, RotateMode.Fast).SetEase(Ease.InOutBack));
			cardAnimSequence.Join(m_CurrentCards[index].transform.DOScale(Vector3.one, cardMoveInitialDuration).SetEase(Ease.InOutBack));
			
			// With 4 cards, index 0 waits 1.5 s and index 3 waits 0 s; every other step has equal
			// length per card, so index 0's sequence ends last.
			float cardWaitDuration = (m_CurrentCards.Count - 1 - index) * cardToCardDelay;
			cardAnimSequence.AppendInterval(cardWaitDuration);
			
			//This way you have all cards starting the 360 spin together
			cardAnimSequence.Append(m_CurrentCards[index].transform.DOLocalRotate(new Vector3(0,180 + 360,0), cardRotationDuration, RotateMode.LocalAxisAdd).OnStart(() => 
																																													{AudioManager.Instance.PlaySFX("GGT2_Purchase_CardSpin");}
																																													).SetEase(Ease.InOutBack));

			//Calculate solution to make the card arrive at the same time as the animation finishes
			float firstAnimTime = cardInBetweenStepsSpeedMultiplier *  cardTotalEndTimeDuration;
			float secondAnimTime = cardInBetweenStepsSpeedMultiplier - firstAnimTime;

			Vector3 finalDestination = m_CardFinalDestinationAnchor.position;

			Sequence positionXAnim = DOTween.Sequence();
			Sequence positionYAnim = DOTween.Sequence();
			Sequence rotationAnim = DOTween.Sequence();
			Sequence scaleAnim = DOTween.Sequence();

			//MagicCode: calculate the offset direction
			positionXAnim.Append(m_CurrentCards[index].transform.DOMoveX(m_CardAnchors[index].position.x + (finalDestination.x - m_CardAnchors[index].position.x) * animDistanceToTravelForTheTansitionFromA, firstAnimTime).SetEase(Ease.OutSine));
			positionXAnim.Append(m_CurrentCards[index].transform.DOMoveX(finalDestination.x, secondAnimTime).SetEase(Ease.InQuart));

			//Up and down animation
			positionYAnim.Append(m_CurrentCards[index].transform.DOMoveY(m_CardAnchors[index].position.y + 75, firstAnimTime).SetEase(Ease.Linear));
			positionYAnim.Append(m_CurrentCards[index].transform.DOMoveY(finalDestination.y, secondAnimTime).SetEase(Ease.InQuart));
			
			//Z rotation
			rotationAnim.Append(m_CurrentCards[index].transform.DOLocalRotate(new Vector3(0, 0, -8), firstAnimTime * 0.5f).SetEase(Ease.InSine));
			rotationAnim.Append(m_CurrentCards[index].transform.DOLocalRotate(new Vector3(0, 0, 2), firstAnimTime * 0.5f).SetEase(Ease.OutSine));
			rotationAnim.Append(m_CurrentCards[index].transform.DOLocalRotate(new Vector3(0, 0, 8), secondAnimTime).SetEase(Ease.InQuart));
			
			//Foil Scale
			scaleAnim.Append(m_CurrentCards[index].transform.DOScale(new Vector3(0.9f,1.1f,0.9f), firstAnimTime * 0.5f).SetEase(Ease.InSine));
			scaleAnim.Append(m_CurrentCards[index].transform.DOScale(new Vector3(1.1f,0.9f,1.1f), firstAnimTime * 0.5f).SetEase(Ease.OutSine));
			// X shrinks over 90% of the phase, so it reaches zero slightly before y and z.
			scaleAnim.Append(m_CurrentCards[index].transform.DOScaleX(0, secondAnimTime * 0.90f).SetEase(Ease.InQuart));
			scaleAnim.Join(m_CurrentCards[index].transform.DOScaleY(0, secondAnimTime).SetEase(Ease.InQuart));
			scaleAnim.Join(m_CurrentCards[index].transform.DOScaleZ(0, secondAnimTime).SetEase(Ease.InQuart));
			
			cardAnimSequence.AppendCallback(() => {
				AudioManager.Instance.PlaySFX("GGT2_Purchase_CardWhoosh");
			});

			// Append followed by Join runs the four sub-sequences in parallel after the whoosh
			// callback.
			cardAnimSequence.Append(positionXAnim);
			cardAnimSequence.Join(positionYAnim);
			cardAnimSequence.Join(rotationAnim);
			cardAnimSequence.Join(scaleAnim);

			cardAnimSequence.AppendCallback(() => {
				AudioManager.Instance.PlaySFX("GGT2_Purchase_UIBounce");
			});

			//Punch the cards collection panel
			cardAnimSequence.Append(m_CardsCollectionPanel.transform.DOPunchScale(new Vector3(1.05f,1.05f,1.05f), cardToCardDelay, 3));

			// Only index 0 gets the completion callback since its sequence ends last, so the
			// callback fires once per round after every card has landed.
			if(index == 0)
			{
				cardAnimSequence.OnComplete(OnCardPayoffDone);
			}
		}
	}

	protected void OnCardPayoffDone()
	{
		RemoveTrainsFromCurrentTracks();
	}

	protected void RemoveTrainsFromCurrentTracks()
	{
		AudioManager.Instance.PlaySFX("GGT2_Purchase_TrainsOUT");

		//Make the train leave for all the current tracks
		List<StoreCharacterPreviewTrackController> characterPreviewTrackControllers = m_UnlockAllPayoffTrackController;

		// Unlock-all cards were created in ShowNextUnlockAllTrains and are destroyed here;
		// single-pack cards belong to the presentation controller and are left alone, and that
		// controller's tracks are used instead.
		if(m_IsPlayingUnlockAllPayoff)
		{
			//Destroy cards
			for(int index = m_CurrentCards.Count - 1; index >= 0; index --)
			{
				Destroy(m_CurrentCards[index].gameObject);
			}

			m_CurrentCards.Clear();
		}
		else
		{
			characterPreviewTrackControllers = m_CurrentStorePackPresentationController.StoreCharacterPreviewTrackControllers;
		}

		m_CurrentTrainsRemoved = 0;
		m_TotalTrainsToRemove = 0;

		// Each track holding a train adds one to the total and receives OnTrainRemoved as its
		// removal callback.
		for (int index = 0; index < characterPreviewTrackControllers.Count; index ++)
		{
			if(characterPreviewTrackControllers[index].ActiveTrain != null)
			{
				m_TotalTrainsToRemove ++;
				characterPreviewTrackControllers[index].RemoveTrain(characterPreviewTrackControllers[index].ActiveTrain, OnTrainRemoved);
			}
		}
	}

	protected void OnTrainRemoved()
	{
		m_CurrentTrainsRemoved ++;

		// Continues only after the last train of the round has left.
		if(m_CurrentTrainsRemoved == m_TotalTrainsToRemove)
		{
			// More pending trains start another round; the tracks stay shown between rounds.
			if(m_IsPlayingUnlockAllPayoff && m_UnlockAllTrainsDictionary.Count > 0)
			{
				ShowNextUnlockAllTrains();
			}
			else
			{
				m_CardsCollectionPanel.Hide(false, true);
				
				//Hide the track
				if(m_IsPlayingUnlockAllPayoff)
				{
					for (int index = 0; index < m_UnlockAllPayoffTrackController.Count; index ++)
					{
						//Only need one callback because they all animate together
						if(index == 0)
						{
							m_UnlockAllPayoffTrackController[index].Hide(false, OnTracksHidden);
						}
						else
						{
							m_UnlockAllPayoffTrackController[index].Hide(false, null);
						}
					}
				}
				else if(m_CurrentStorePackPresentationController != null)
				{
					List<StoreCharacterPreviewTrackController> characterPreviewTrackControllers = m_CurrentStorePackPresentationController.StoreCharacterPreviewTrackControllers;
					
					for (int index = 0; index < characterPreviewTrackControllers.Count; index ++)
					{
						//Only need one callback because they all animate together
						if(index == 0)
						{
							characterPreviewTrackControllers[index].Hide(false, OnTracksHidden);
						}
						else
						{
							characterPreviewTrackControllers[index].Hide(false, null);
						}
					}
				}
				else
				{
					// With no presentation controller there are no tracks to hide, so the payoff
					// ends at once.
					OnPayoffDone();
				}
			}
		}
	}

	/// <summary>
	/// Matches the Hide callback signature; both arguments are ignored.
	/// </summary>
	protected void OnTracksHidden(bool isHidden, EliteUIPanel eliteUIPanel)
	{
		OnPayoffDone();
	}

	protected void OnPayoffDone()
	{
		if(m_OnPayoffDone != null)
		{
			m_OnPayoffDone.Invoke();
		}
	}
	
	/// <summary>
	/// Resolves the root pack and walks its tree to fill the pending train dictionary.
	/// </summary>
	private void InstantiateAllUnlockAllPackTrains(string packId)
	{	
		TelraTia.PackDefinitionModule.Pack rootPack = Singleton<TelraTia.PackDefinitionModule.PackDefinition>.Instance.GetPack(packId);

		ProcessUnlockAllPack(rootPack);
	}
	
	/// <summary>
	/// Depth-first walk: items naming another pack recurse into it, and all other items are treated
	/// as leaves.
	/// </summary>
	private void ProcessUnlockAllPack(TelraTia.PackDefinitionModule.Pack pack)
	{
		if(pack != null)
		{
			foreach(TelraTia.PackDefinitionModule.PackItem packItem in pack.Items)
			{
				string packItemName = packItem.Name;
				TelraTia.PackDefinitionModule.Pack subPack = null;
				
				//Ignoring circular sub packs
				if(packItemName != pack.Name)
				{
					// An item carrying the pack's own name is never looked up, so it falls to the
					// leaf branch instead of recursing into the same pack.
					subPack = Singleton<TelraTia.PackDefinitionModule.PackDefinition>.Instance.GetPack(packItemName);
				}

				//If this pack is not other pack, its a pack item
				if(subPack != null)
				{
					ProcessUnlockAllPack(subPack);
				}
				else
				{
					ProcessUnlockAllPackItem(packItemName);
				}
			}
		}
	}
	
	private void ProcessUnlockAllPackItem(string packItemName)
	{
		// Only names mapped to a train id, locked at Init and not already pending are
		// instantiated, so a train listed in several sub packs appears once.
		if(GameConstants.TRAIN_PACK_ITEM_NAME_TO_TRAIN_IDS.ContainsKey(packItemName))
		{
			GameEnums.eTrainIDs trainId = GameConstants.TRAIN_PACK_ITEM_NAME_TO_TRAIN_IDS[packItemName];

			if(m_LockedTrainsBeforeUnlockAllPayoff.Contains(trainId) && !m_UnlockAllTrainsDictionary.ContainsKey(trainId))
			{
				TrainVisual instantiatedTrainVisual = ApplicationServices.Instance.TrainResourcesService.GetTrainVisualInstance(trainId);
				instantiatedTrainVisual.Init(null);
				instantiatedTrainVisual.InstantiateWagonsForMenus(trainId);
				instantiatedTrainVisual.transform.parent = this.transform;
				// Kept inactive under this object until ShowNextUnlockAllTrains hands it to a
				// track.
				instantiatedTrainVisual.gameObject.SetActive(false);

				m_UnlockAllTrainsDictionary.Add(trainId, instantiatedTrainVisual);
			}
		}
	}
}
