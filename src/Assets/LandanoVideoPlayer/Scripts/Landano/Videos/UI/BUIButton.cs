using System;
using UnityEngine.UI;

namespace TelraTia.BelnoTra
{
    /// <summary>
    /// A BelnoTra button: touched, then lifted over it, it tells its listeners it was released.
    /// It takes its touches from the TouchManager, through the collider of its GameObject.
    /// </summary>
    public class BUIButton : Button, IBUIButton, ITouchable
    {
        private TouchableComponent m_TouchableComponent = null;
        private bool m_IsPressed = false;

        private event Action<IBUIButton> m_Released = null;
        public event Action<IBUIButton> Released { add { m_Released += value; } remove { m_Released -= value; } }


        //----------------------------------------------------------
        private void OnEnable()
        {
            if (m_TouchableComponent == null)
            {
                m_TouchableComponent = new TouchableComponent(this, true);
                m_TouchableComponent.RegisterTouchComponent(TouchHandler.Priority.Interface);
            }
        }

        private void OnDisable()
        {
            m_IsPressed = false;

            if (m_TouchableComponent != null)
            {
                m_TouchableComponent.UnregisterTouchComponent();
                m_TouchableComponent = null;
            }
        }


        //----------------------------------------------------------
        public bool OnTouchBegan(TouchEvent evt)
        {
            m_IsPressed = true;

            return true;
        }

        public void OnTouchMoved(TouchEvent evt)
        {
        }

        public void OnTouchEnded(TouchEvent evt)
        {
            if (!m_IsPressed)
            {
                return;
            }

            m_IsPressed = false;

            // Released only if the finger is lifted over the button.
            bool isOver = false;
            foreach (sTouchHit hit in TouchManager.Instance.GetRaycastHitsList(evt.fingerId))
            {
                isOver |= hit.ColliderTransform == transform;
            }

            if (isOver && m_Released != null)
            {
                m_Released(this);
            }
        }
    }
}
