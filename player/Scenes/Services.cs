// The boot services' scene data (the game-related initializer's scene): the ramp texture of each card evolution,
// and the train visual prefabs, each holding the id of its train and the stunt its body plays.
using System;
using System.Collections.Generic;
using UnityEngine;

public static partial class Scenes
{
    static void Services(GameObject root)
    {
        var ramps = new List<CharactersService.CardEvolutionTextureMap>();
        foreach (CharacterCard.eCharacterEvolution evolution in Enum.GetValues(typeof(CharacterCard.eCharacterEvolution)))
        {
            var ramp = new CharactersService.CardEvolutionTextureMap();
            Set(ramp, "m_Evolution", evolution);
            Set(ramp, "m_EvolutionRampTexturePath", "Textures/CardRamps/" + evolution);
            ramps.Add(ramp);
        }
        Set(root.GetComponentInChildren<CharactersService>(true), "m_CardEvolutionTextureMap", ramps);

        foreach (KeyValuePair<GameEnums.eTrainIDs, string> pair in GameConstants.TRAIN_IDS_TO_TRAIN_VISUALS_PREFAB_PATH)
        {
            TrainVisual visual = Resources.Load<TrainVisual>(pair.Value);
            Set(visual, "m_TrainID", pair.Key);
            foreach (TrainBodyAnimationController body in visual.GetComponentsInChildren<TrainBodyAnimationController>(true))
            {
                Set(body, "m_PossibleStunts", new List<TrainBodyAnimationController.eStuntType> { TrainBodyAnimationController.eStuntType.FRONT_FLIP });
            }
        }
    }
}
