/*
 * Wraps a BUIButton for the video controls: Awake resolves the button, taking one from the same
 * object if none is assigned, and while this component is enabled the button's Released is
 * forwarded as a parameterless Released event. Sprite setters change the idle image and pressed
 * sprite, and fading in or out comes from the VideoPlayerControl base.
 */
using System;
using TelraTia.BelnoTra;
using UnityEngine;
using UnityEngine.UI;

namespace TelraTia.Videos.UI
{
    public class VideoPlayerButton : VideoPlayerControl
    {
        [Header("Video Player Button")]
        [Tooltip("The BUIButton used to handle the actual \"button\" functionality.")]
        [SerializeField]
        private BUIButton m_Button = null;

        // End inspector variables.

        private event Action m_Released = null;
        public event Action Released { add { m_Released += value; } remove { m_Released -= value; } }

        public Sprite IdleSprite { set { SetIdleSprite(value); } }
        public Sprite PressedSprite { set { SetPressedSprite(value); } }


        //----------------------------------------------------------
        private void Awake()
        {
            // Awake runs before the first OnEnable, so the fallback lookup is done before the
            // subscription there.
            InitializeButton();
        }

        private void OnDisable()
        {
            if (m_Button != null)
            {
                // Pairs with OnEnable so each enable adds one handler and disabling removes it;
                // while disabled, releases are not forwarded.
                m_Button.Released -= OnReleased;
            }
        }

        private void OnEnable()
        {
            if (m_Button != null)
            {
                m_Button.Released += OnReleased;
            }
        }


        //----------------------------------------------------------
        private void InitializeButton()
        {
            if (m_Button == null)
            {
                m_Button = GetComponent<BUIButton>();
            }
        }

        /// <summary>
        /// The button argument is dropped; subscribers only learn that a release happened.
        /// </summary>
        private void OnReleased(IBUIButton button)
        {
            if (m_Released != null)
            {
                m_Released();
            }
        }

        private void SetIdleSprite(Sprite sprite)
        {
            if (m_Button != null)
            {
                Image buttonImage = m_Button.image;

                // Make sure the Image the button has changed. (It can be null when the object is disabled.)
                if (buttonImage != null && sprite != null)
                {
                    buttonImage.sprite = sprite;
                }
            }
        }

        private void SetPressedSprite(Sprite sprite)
        {
            if (m_Button != null)
            {
                // SpriteState is a struct, so this is a copy that must be assigned back below or
                // the change is lost; a null sprite writes the state back unchanged.
                SpriteState spriteState = m_Button.spriteState;

                if (sprite != null)
                {
                    spriteState.pressedSprite = sprite;
                }

                m_Button.spriteState = spriteState;
            }
        }
    }
}
