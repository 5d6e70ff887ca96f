using System.Collections.Generic;
using UnityEngine;

namespace TelraTia.BelnoTra.Views.Dialogs
{
    /// <summary>
    /// The dialog popup that a DialogBuilder shows: the builder's message and button texts, a confirm button, and a
    /// cancel button only when the builder names one. It calls Confirmed or Cancelled for the button pressed, then
    /// Closed once it is gone.
    /// </summary>
    public class DialogPromptView : BUIView
    {
        #region Members

        [SerializeField] private BUIText m_MessageText = default;
        [SerializeField] private BUIButton m_ConfirmButton = default;
        [SerializeField] private BUIText m_ConfirmButtonText = default;
        [SerializeField] private BUIButton m_CancelButton = default;
        [SerializeField] private BUIText m_CancelButtonText = default;

        private DialogBuilder m_Builder;

        #endregion

        #region View

        public override void OnViewLoaded(Dictionary<string, object> parameters)
        {
            base.OnViewLoaded(parameters);

            m_Builder = (DialogBuilder)m_Parameters[DialogBuilder.DIALOG_BUILDER_PARAMETER_KEY];
            SetText(m_MessageText, m_Builder.MessageText);
            SetText(m_ConfirmButtonText, m_Builder.ConfirmButtonText);
            SetText(m_CancelButtonText, m_Builder.CancelButtonText);
            m_CancelButton.gameObject.SetActive(!string.IsNullOrEmpty(m_Builder.CancelButtonText));

            m_ConfirmButton.Released += OnConfirmButtonReleased;
            m_CancelButton.Released += OnCancelButtonReleased;
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();

            m_Builder?.Closed?.Invoke();
        }

        #endregion

        #region Private

        private void SetText(BUIText text, string value)
        {
            if (m_Builder.IsLocalized)
            {
                text.LocalizationKey = value;
            }
            else
            {
                text.Value = value;
            }
        }

        private void OnConfirmButtonReleased(IBUIButton button)
        {
            m_Builder.Confirmed?.Invoke();
        }

        private void OnCancelButtonReleased(IBUIButton button)
        {
            m_Builder.Cancelled?.Invoke();
        }

        #endregion
    }
}
