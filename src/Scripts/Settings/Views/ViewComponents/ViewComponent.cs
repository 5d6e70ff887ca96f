using UnityEngine;

namespace TelraTia.NorneFen.Views.ViewComponents
{
    /// <summary>
    /// A part of a view that refreshes itself each time its view opens or gains the focus back.
    /// </summary>
    public class ViewComponent : MonoBehaviour, IObserver
    {
        private View m_View = null;

        protected virtual void Awake()
        {
            m_View = GetComponentInParent<View>();
            if (m_View != null)
            {
                m_View.RegisterObserver(this);
            }
        }

        protected virtual void OnDestroy()
        {
            if (m_View != null)
            {
                m_View.UnregisterObserver(this);
            }
        }

        public void OnNotify(ISubject subject, System.Object args)
        {
            if (args is View.eStateId && ((View.eStateId)args == View.eStateId.OPENING || (View.eStateId)args == View.eStateId.FOCUS_GAINING))
            {
                OnFocusGain();
            }
        }

        public virtual void OnFocusGain()
        {
        }
    }
}
