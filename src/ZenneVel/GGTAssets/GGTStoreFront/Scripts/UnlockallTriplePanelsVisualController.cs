/*
 * Rotating showcase of panels, each with a dot button. A timer moves to the next panel every 4
 * seconds and wraps to the first, and pressing a panel's button jumps to that panel. Every call to
 * GoToPanel restarts the timer, so auto-advance always waits a full interval after the last
 * change.
 */
using System.Collections.Generic;
using UnityEngine;

public class UnlockallTriplePanelsVisualController : MonoBehaviour, IObserver
{
    protected const float TIMER_DELAY = 4;
    protected const string BUTTON_SELECTED = "Dot01";
    protected const string BUTTON_UNSELECTED = "Dot02";

    [SerializeField]
    protected List<VisualPanels> m_VisualPanels = null;
    protected int m_CurrentPanel = 0;

    protected Timer m_SwapVisualTimer = new Timer(TIMER_DELAY);


    // Unity Callbacks -------------------------------------------------------------------
    protected void Awake()
    {
        // The timer is ticked from Update. GoToPanel(0) below restarts it, so this first Start is
        // replaced at once.
        m_SwapVisualTimer.m_OnDone += GoToNextPanel;
        m_SwapVisualTimer.Start(TIMER_DELAY);


        for (int i = 0; i < m_VisualPanels.Count; i++)
        {
            m_VisualPanels[i].PanelButton.RegisterObserver(this);
        }

        GoToPanel(0);
    }

    protected void Update()
    {
        m_SwapVisualTimer.Update();
    }

    protected void OnDestroy()
    {
        m_SwapVisualTimer.Stop();
        m_SwapVisualTimer.m_OnDone -= GoToNextPanel;

        for (int i = 0; i < m_VisualPanels.Count; i++)
        {
            m_VisualPanels[i].PanelButton.UnregisterObserver(this);
        }
    }

    // IObserver -------------------------------------------------------------------------
    public void OnNotify(ISubject aSubject, object aArgs)
    {
        int targetPanelIndex = -1;

        for (int i = 0 ; i < m_VisualPanels.Count ; i++)
        {
            // Matches by reference against each panel's button; a subject that is not a UIButton
            // casts to null.
            if (aSubject as UIButton == m_VisualPanels[i].PanelButton )
            {
                targetPanelIndex = i;
                break;
            }
        }

        // aArgs is cast to ButtonState only after a match, so subjects with no matching button are
        // ignored without the cast. Button states other than ButtonDown are also ignored.
        if (targetPanelIndex > -1 && (ButtonComponent.ButtonState)aArgs == ButtonComponent.ButtonState.ButtonDown)
        {
            GoToPanel(targetPanelIndex);
        }
    }


    // Public Methods ---------------------------------------------------------------------
    public void GoToPanel(int panelIndex)
    {
        // An index at or past the count leaves the panels and m_CurrentPanel unchanged but still
        // restarts the timer. A negative index such as -1 passes this check, hides every panel and
        // is stored; GoToNextPanel then turns -1 into 0.
        if (panelIndex < m_VisualPanels.Count)
        {
            for (int i = 0; i < m_VisualPanels.Count; i++)
            {
                if (i == panelIndex)
                {
                    m_VisualPanels[i].Visual.SetActive(true);
                    m_VisualPanels[i].PanelButton.SwitchSprite(BUTTON_SELECTED);
                }
                else
                {
                    m_VisualPanels[i].Visual.SetActive(false);
                    m_VisualPanels[i].PanelButton.SwitchSprite(BUTTON_UNSELECTED);
                }
            }

            m_CurrentPanel = panelIndex;
        }

        m_SwapVisualTimer.Start(TIMER_DELAY);
    }

    // timer function
    public void SetTimerTime(float time)
    {
        // Only this run uses the given time; the next GoToPanel restarts the timer with
        // TIMER_DELAY.
        m_SwapVisualTimer.Start(time);
    }

    protected void GoToNextPanel()
    {
        m_CurrentPanel++;
        // Example with three panels: from index 2 the increment gives 3, which wraps to 0.
        if (m_CurrentPanel >= m_VisualPanels.Count)
        {
            m_CurrentPanel = 0;
        }

        GoToPanel(m_CurrentPanel);
    }

    // Serialized Classes ---------------------------------------------------------------
    [System.Serializable]
    protected class VisualPanels
    {
        public UIButton PanelButton = null;
        public GameObject Visual = null;
    }
}
