using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Holds the trains' visual prefabs while the menus that show them are open, and makes instances of them.
/// </summary>
public class TrainResourcesService : GGTService
{
    private Dictionary<GameEnums.eTrainIDs, TrainVisual> m_TrainVisualPrefabs = new Dictionary<GameEnums.eTrainIDs, TrainVisual>();

    public override void CleanUp()
    {
        base.CleanUp();
        UnloadAllTrainResources();
    }

    public void LoadAllTrainResources()
    {
        foreach (GameEnums.eTrainIDs id in GameConstants.TRAIN_IDS_TO_TRAIN_VISUALS_PREFAB_PATH.Keys)
        {
            LoadTrainResources(id);
        }
    }

    public void UnloadAllTrainResources()
    {
        m_TrainVisualPrefabs.Clear();
        Resources.UnloadUnusedAssets();
    }

    public TrainVisual GetTrainVisualInstance(GameEnums.eTrainIDs id)
    {
        TrainVisual prefab = LoadTrainResources(id);
        return prefab != null ? Instantiate(prefab) : null;
    }

    private TrainVisual LoadTrainResources(GameEnums.eTrainIDs id)
    {
        TrainVisual prefab = null;
        string path;

        if (!m_TrainVisualPrefabs.TryGetValue(id, out prefab) && GameConstants.TRAIN_IDS_TO_TRAIN_VISUALS_PREFAB_PATH.TryGetValue(id, out path))
        {
            prefab = Resources.Load<TrainVisual>(path);
            m_TrainVisualPrefabs[id] = prefab;
        }

        return prefab;
    }
}
