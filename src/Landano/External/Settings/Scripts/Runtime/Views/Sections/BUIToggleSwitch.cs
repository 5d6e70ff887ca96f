using System;
using UnityEngine;

namespace TelraTia.BelnoTra
{
    /// <summary>
    /// An on/off switch: a BelnoTra button that flips when it is released. Each time it is flipped, its listeners hear
    /// the new value.
    /// </summary>
    public class BUIToggleSwitch : BUIButton
    {
        [SerializeField] private bool m_IsOn = false;

        public event Action<bool> ValueChanged;

        public bool isOn
        {
            get { return m_IsOn; }
            set
            {
                if (m_IsOn != value)
                {
                    m_IsOn = value;

                    if (ValueChanged != null)
                    {
                        ValueChanged(m_IsOn);
                    }
                }
            }
        }

        private void Awake()
        {
            Released += button => isOn = !isOn;
        }
    }
}
