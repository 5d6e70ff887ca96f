/*
 * Holds the game scene's seven services as serialized references, exposes them through a singleton
 * that is looked up on first use, and passes each lifecycle call to all of them in one fixed
 * order. Init must run first, because it fills the list that Reset, OnPause, OnResume and CleanUp
 * walk; before Init those calls reach no service. CleanUp ends the object's life by clearing the
 * static reference and destroying the GameObject.
 */
using UnityEngine;

using System.Collections.Generic;

public class GameSceneServices : MonoBehaviour
{
    #region static fields and properties

    /// <summary>
    /// Cached by the Instance getter; CleanUp sets it back to null so the next access searches the
    /// scene again.
    /// </summary>
    static protected GameSceneServices m_Instance = null;
    static public GameSceneServices Instance
    {
        get
        {
            if(m_Instance == null)
            {
                m_Instance = GameObject.FindObjectOfType<GameSceneServices>();

                // A found object that is already marked destroyed is dropped. Unity defers Destroy
                // to the end of the frame, so the search can still return an object that is going
                // away.
                if(m_Instance != null && m_Instance.m_IsDestroyed)
                {
                    m_Instance = null;
                }
            }

            return m_Instance;
        }
    }

    /// <summary>
    /// Reads only the cached field and never searches the scene, so it can be true while a findable
    /// instance exists.
    /// </summary>
    static public bool IsInstanceNull
    {
        get { return m_Instance == null; }
    }

    #endregion

    #region protected fields and properties

    [SerializeField]
    [Header("Game Services - Services")]
    protected RaceController m_RaceController = null;
    [SerializeField]
    protected TimeScaleService m_TimeScaleService = null;
    [SerializeField]
    protected GameUIService m_GameUIService = null;
    [SerializeField]
    protected GameCamerasController m_GameCamerasController = null;
    [SerializeField]
    protected GameSceneAudioService m_GameSceneAudioService = null;
    [SerializeField]
    protected PlayerEvaluationService m_PlayerEvaluationService = null;
    [SerializeField]
    protected ReflectionService m_ReflectionService = null;

    /// <summary>
    /// Set by OnDestroy and by CleanUp; the Instance getter uses it to refuse an object that is
    /// being destroyed.
    /// </summary>
    protected bool m_IsDestroyed = false;

    protected List<GGTGameService> m_GameServices = new List<GGTGameService>(6);

    #endregion

    #region public properties

    public RaceController RaceController { get { return m_RaceController; } }
    public TimeScaleService TimeScaleService { get { return m_TimeScaleService; } }
    public GameUIService GameUIService { get { return m_GameUIService; } }
    public GameCamerasController GameCamerasController { get { return m_GameCamerasController; } }
    public GameSceneAudioService GameSceneAudioService { get { return m_GameSceneAudioService; } }
    public PlayerEvaluationService PlayerEvaluationService { get { return m_PlayerEvaluationService; } }
    public ReflectionService ReflectionService { get { return m_ReflectionService; } }

    #endregion
    
    #region protected functions

    protected void OnDestroy()
    {
        m_IsDestroyed = true;
    }

    #endregion

    #region public functions    
   
    public void Init()
    {
        // Cleared first so that calling Init again does not add each service a second time, which
        // would make every later lifecycle call reach it twice.
        m_GameServices.Clear();

        m_GameServices.Add(m_RaceController);
        m_GameServices.Add(m_TimeScaleService);
        m_GameServices.Add(m_GameUIService);
        m_GameServices.Add(m_GameCamerasController);
        m_GameServices.Add(m_GameSceneAudioService);
        m_GameServices.Add(m_PlayerEvaluationService);
        m_GameServices.Add(m_ReflectionService);

        // Services are initialised in the order they were added above, and every other lifecycle
        // call uses the same order.
        for (int i = 0; i < m_GameServices.Count; ++i)
        {
            m_GameServices[i].Init();
        }
    }

    public void CleanUp()
    {
        // Flagged before destruction so the Instance getter rejects this object while Destroy is
        // still pending.
        m_IsDestroyed = true;

        if(m_GameServices != null)
        {
            for (int i = 0; i < m_GameServices.Count; ++i)
            {
                m_GameServices[i].CleanUp();
            }
        }

        m_Instance = null;

        GameObject.Destroy(gameObject);
    }

    public void Reset()
    {
        for(int i = 0; i < m_GameServices.Count; ++i)
        {
            m_GameServices[i].Reset();
        }
    }

    public void OnPause()
    {
        if (m_GameServices != null)
        {
            for (int i = 0; i < m_GameServices.Count; ++i)
            {
                m_GameServices[i].OnPause();
            }
        }
    }

    public void OnResume()
    {
        if (m_GameServices != null)
        {
            for (int i = 0; i < m_GameServices.Count; ++i)
            {
                m_GameServices[i].OnResume();
            }
        }
    }

	#endregion
}
