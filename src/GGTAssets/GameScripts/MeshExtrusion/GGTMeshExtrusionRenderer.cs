/*
 * Extruded-mesh renderer that builds meshes through the base class in the editor but, while
 * playing, uses a prebaked mesh loaded from Resources. On a HIGH tier device, Initialize starts an
 * async load of the HD mesh. MeshLoaded then puts that mesh on the MeshFilter and in m_Mesh, which
 * is what CreateMesh returns in play mode. Load paths combine the track name, the definition
 * folder and the serialized mesh name.
 */
using System;
using UnityEngine;
using UnityEngine.SceneManagement;

public class GGTMeshExtrusionRenderer : MeshExtrusionRenderer
{
    private const string OTHER_RESOURCES_DIRECTORY_NAME = "OtherResources";
    private const string OTHER_RESOURCES_PATH = "Assets/" + OTHER_RESOURCES_DIRECTORY_NAME + "/";
    private const string RESOURCES_DIRECTORY_NAME = "Resources";
    private const string RESOURCES_PATH = "Assets/" + RESOURCES_DIRECTORY_NAME + "/";
    private const string TRACK_MESH_FORMAT = "Assets/{0}/Meshes/Tracks/{1}/";

    [LandanoHideInInspector]
    [SerializeField]
    private string m_MeshName;

    [LandanoHideInInspector]
    [SerializeField]
    private string m_TrackName;

    [LandanoHideInInspector]
    [SerializeField]
    private string m_HashCode;

    private string HashCode
    {
        get
        {
            // The first call stores the object's hash code as text, and because the field is
            // serialized the name stays fixed afterwards. Example: a hash code of 12345 gives
            // MESH_NAME followed by 12345.
            if (string.IsNullOrEmpty(m_HashCode))
            {
                m_HashCode = GetHashCode().ToString();
            }

            return MESH_NAME + m_HashCode;
        }
    }

    protected override void Awake()
    {
        ProcessSilhouetteShape();
        Initialize();
    }

    public override void Initialize()
    {
        base.Initialize();

        // Requires play mode plus a present ApplicationServices and TierService; otherwise the
        // mesh already on the object stays.
        if (Application.isPlaying && !ApplicationServices.IsInstanceNull && ApplicationServices.Instance.TierService != null)
        {
            TierService.eDeviceTier tier = ApplicationServices.Instance.TierService.GetTierForFeature(TierService.eFeatureID.TRACK_DEFINITION);
            
            if (tier == TierService.eDeviceTier.HIGH)
            {
                LoadHD();
            }
        }
    }

    public override void SaveMesh(string definitionName)
    {
        // Overwrite this so as to do nothing, to prevent any creation of newly saved meshes.
    }

    public string GetMeshesPath(string definitionName)
    {
        string path = string.Empty;

        return path;
    }

    private static bool IsSD(string definitionName)
    {
        return definitionName == "SD";
    }

    protected override Mesh CreateMesh(int quadCount)
    {
        // In edit mode, mark the track for baking, turn off secondary UVs and build the mesh
        // normally. In play mode, return m_Mesh as it stands, which MeshLoaded sets once a load
        // finishes.
        if (!Application.isPlaying)
        {
            RaceUtilities.Instance.SetEditorTrackDefinition();
            RaceUtilities.Instance.RequiresBake = true;
            m_UseSecondaryUVsAsFirstUVSet = false;

            return base.CreateMesh(quadCount);
        }

        return m_Mesh;
    }

    protected override string GetMeshName()
    {
        return HashCode;
    }

    [ContextMenu("Load SD")]
    private void LoadSD()
    {
        LoadMesh("SD");
    }

    [ContextMenu("Load HD")]
    private void LoadHD()
    {
        LoadMesh("HD");
    }

    [ContextMenu("Clear Mesh")]
    private void ClearMesh()
    {
        MeshFilter meshFilter = GetComponent<MeshFilter>();

        if (meshFilter != null)
        {
            meshFilter.sharedMesh = null;
            m_Mesh = null;
        }
    }

    private void LoadMesh(string definitionName)
    {
        bool isSD = IsSD(definitionName);
        // Example for a scene named Track01 with HD: Assets/Resources/Meshes/Tracks/Track01/HD/
        // plus the mesh name. Removing the root path leaves Meshes/Tracks/Track01/HD/ plus the
        // mesh name, the relative form that Resources.LoadAsync takes.
        string path = GetPathWithTrackName(isSD) + definitionName + "/" + m_MeshName;
        string rootPath = isSD ? OTHER_RESOURCES_PATH : RESOURCES_PATH;
        string test = path.Replace(rootPath, string.Empty);
        ResourceRequest resourceRequest = Resources.LoadAsync(test);
        // The mesh is not loaded yet when this method returns; MeshLoaded applies it later.
        resourceRequest.completed += MeshLoaded;
    }

    private void MeshLoaded(AsyncOperation request)
    {
        ResourceRequest resourceRequest = request as ResourceRequest;

        if (resourceRequest != null)
        {
            Mesh mesh = resourceRequest.asset as Mesh;

            // A failed load or an asset of another type leaves the current mesh as it is.
            if (mesh != null)
            {
                MeshFilter meshFilter = GetComponent<MeshFilter>();

                if (meshFilter != null)
                {
                    meshFilter.sharedMesh = mesh;
                    m_Mesh = mesh;
                }
            }
        }
    }

    public static string GetPath(bool isSD)
    {
        string trackName = SceneManager.GetActiveScene().name;
        string resourcePath = isSD ? OTHER_RESOURCES_DIRECTORY_NAME : RESOURCES_DIRECTORY_NAME;

        // Unlike GetPathWithTrackName, this always uses the active scene name and ends in SD or HD
        // with no trailing slash.
        return string.Format(TRACK_MESH_FORMAT, resourcePath, trackName) + (isSD ? "SD" : "HD");
    }

    private string GetPathWithTrackName(bool isDefault)
    {
        string trackName = SceneManager.GetActiveScene().name;

        // In play mode a stored track name is used. Otherwise the active scene name is written to
        // the serialized field, so a name captured in the editor is the one a later runtime load
        // uses.
        if (Application.isPlaying && !string.IsNullOrEmpty(m_TrackName))
        {
            trackName = m_TrackName;
        }
        else
        {
            m_TrackName = SceneManager.GetActiveScene().name;
        }

        string resourcePath = isDefault ? OTHER_RESOURCES_DIRECTORY_NAME : RESOURCES_DIRECTORY_NAME;

        return string.Format(TRACK_MESH_FORMAT, resourcePath, trackName);
    }
}
