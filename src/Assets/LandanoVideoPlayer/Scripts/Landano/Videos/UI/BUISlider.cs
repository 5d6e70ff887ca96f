using System;
using UnityEngine;
using UnityEngine.UI;

namespace TelraTia.BelnoTra
{
    /// <summary>
    /// A BelnoTra slider: a finger on it drags its handle, and its value (0 to 1) follows the finger between its
    /// left and right edges. Its listeners are told when a drag starts and when it ends.
    /// It takes its touches from the TouchManager, through the collider of its GameObject.
    /// </summary>
    [RequireComponent(typeof(RectTransform))]
    public class BUISlider : Slider, ITouchable
    {
        [SerializeField]
        [Tooltip("The Image of the slider's handle.")]
        private Image m_HandleImage = null;

        [SerializeField]
        [Tooltip("The Image of the slider's background.")]
        private Image m_BackgroundImage = null;

        [SerializeField]
        [Tooltip("The Image filling the slider up to its value.")]
        private Image m_FillImage = null;

        // End inspector variables.

        private TouchableComponent m_TouchableComponent = null;
        private bool m_IsDragged = false;

        private event Action<bool> m_HandleDragged = null;
        public event Action<bool> HandleDragged { add { m_HandleDragged += value; } remove { m_HandleDragged -= value; } }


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
            if (m_TouchableComponent != null)
            {
                m_TouchableComponent.UnregisterTouchComponent();
                m_TouchableComponent = null;
            }

            SetDragged(false);
        }


        //----------------------------------------------------------
        public void SetHandleImage(Sprite sprite)
        {
            SetSprite(m_HandleImage, sprite);
        }

        public void SetBackgroundImage(Sprite sprite)
        {
            SetSprite(m_BackgroundImage, sprite);
        }

        public void SetFillImage(Sprite sprite)
        {
            SetSprite(m_FillImage, sprite);
        }


        //----------------------------------------------------------
        public bool OnTouchBegan(TouchEvent evt)
        {
            SetDragged(true);
            SetValueAt(evt.position);

            return true;
        }

        public void OnTouchMoved(TouchEvent evt)
        {
            if (m_IsDragged)
            {
                SetValueAt(evt.position);
            }
        }

        public void OnTouchEnded(TouchEvent evt)
        {
            SetDragged(false);
        }


        //----------------------------------------------------------
        private static void SetSprite(Image image, Sprite sprite)
        {
            if (image != null)
            {
                image.sprite = sprite;
            }
        }

        private void SetDragged(bool isDragged)
        {
            if (m_IsDragged != isDragged)
            {
                m_IsDragged = isDragged;

                if (m_HandleDragged != null)
                {
                    m_HandleDragged(isDragged);
                }
            }
        }

        // The value under a screen position: where it falls between the slider's left and right edges, as the GUI camera shows them.
        private void SetValueAt(Vector2 screenPosition)
        {
            Camera camera = CameraManager.Instance.GUICamera;
            RectTransform rectTransform = transform as RectTransform;

            if (camera != null && rectTransform != null)
            {
                Rect rect = rectTransform.rect;
                float left = camera.WorldToScreenPoint(transform.TransformPoint(new Vector3(rect.xMin, 0.0f, 0.0f))).x;
                float right = camera.WorldToScreenPoint(transform.TransformPoint(new Vector3(rect.xMax, 0.0f, 0.0f))).x;

                value = Mathf.InverseLerp(left, right, screenPosition.x);
            }
        }
    }
}
