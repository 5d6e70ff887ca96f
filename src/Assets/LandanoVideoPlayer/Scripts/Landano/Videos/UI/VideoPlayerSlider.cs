/*
 * Wraps a BUISlider as a seek control: Awake resolves the slider, taking one from the same object
 * if none is assigned, and subscribes to its HandleDragged event until OnDestroy, re-raising each
 * value as SliderDragged. Value reads and writes the slider position directly, and the sprite
 * setters pass images to the slider's handle, background and fill.
 */
using System;
using TelraTia.BelnoTra;
using UnityEngine;

namespace TelraTia.Videos.UI
{
    public class VideoPlayerSlider : VideoPlayerControl
    {
        [SerializeField]
        [Header("Video Player Slider")]
        private BUISlider m_Slider = null;

        // End inspector variables.


        private event Action<bool> m_SliderDragged = null;
        public event Action<bool> SliderDragged { add { m_SliderDragged += value; } remove { m_SliderDragged -= value; } }

        public float Value { get { return m_Slider.value; } set { m_Slider.value = value; } }

        public Sprite HandleSprite { set { SetHandleSprite(value); } }
        public Sprite BackgroundSprite { set { SetBackgroundSprite(value); } }
        public Sprite FillSprite { set { SetFillSprite(value); } }


        //----------------------------------------------------------
        private void Awake()
        {
            // The lookup must come before the subscription below, or an unassigned slider would
            // never be wired up.
            InitializeSlider();

            if (m_Slider != null)
            {
                // Subscribed for the whole lifetime rather than per enable, so drag events are
                // still forwarded while this component is disabled.
                m_Slider.HandleDragged += OnHandleDragged;
            }
        }

        /// <summary>
        /// Removes the handler added in Awake so the slider keeps no reference to this destroyed
        /// component.
        /// </summary>
        private void OnDestroy()
        {
            if (m_Slider != null)
            {
                m_Slider.HandleDragged -= OnHandleDragged;
            }
        }


        //----------------------------------------------------------
        private void InitializeSlider()
        {
            if (m_Slider == null)
            {
                m_Slider = GetComponent<BUISlider>();
            }
        }

        private void SetHandleSprite(Sprite sprite)
        {
            if (m_Slider != null)
            {
                m_Slider.SetHandleImage(sprite);
            }
        }

        private void SetBackgroundSprite(Sprite sprite)
        {
            if (m_Slider != null)
            {
                m_Slider.SetBackgroundImage(sprite);
            }
        }

        private void SetFillSprite(Sprite sprite)
        {
            if (m_Slider != null)
            {
                m_Slider.SetFillImage(sprite);
            }
        }


        //----------------------------------------------------------
        private void OnHandleDragged(bool dragged)
        {
            if (m_SliderDragged != null)
            {
                m_SliderDragged(dragged);
            }
        }
    }
}
