using System;
using UnityEngine;

/// <summary>
/// Attribute used to make a serialized field visible in the Editor only when
/// others match a certain condition.
/// </summary>
namespace TelraTia.Videos.VideoResources.Attributes.ConditionalHide {

    /// <summary>
    /// Derives from PropertyAttribute, which is what lets Unity pair it with a property drawer. The
    /// attribute itself only stores the condition.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property | AttributeTargets.Class | AttributeTargets.Struct, Inherited = true)]
    public class ConditionalHideAttribute : PropertyAttribute {

        /// <summary>
        /// Stays null when the first constructor is used. Readers of ValidIntValues must treat null
        /// as "no integer condition", not as an empty set.
        /// </summary>
        private int[] m_ValidIntValues;
        private bool m_HideInInspector;
        private bool m_Inverse;
        /// <summary>
        /// The first constructor defaults its argument to an empty string as well, so an attribute
        /// given no arguments carries an empty source field name.
        /// </summary>
        private string m_ConditionalSourceField = string.Empty;

        /// <summary>
        /// Constructor with conditional options.
        /// </summary>
        /// <param name="conditionalSourceField">Comparison property.</param>
        /// <param name="hideInInspector">Whether or not the property should be hidden in the Unity Editor.</param>
        /// <param name="inverse">Whether or not to invert the comparison.</param>
        public ConditionalHideAttribute(string conditionalSourceField = "", bool hideInInspector = true, bool inverse = false) {
            // The source is referenced by field name as a string. Renaming the referenced
            // serialized field requires updating every attribute that names it.
            m_ConditionalSourceField = conditionalSourceField;
            m_HideInInspector = hideInInspector;
            m_Inverse = inverse;
        }

        /// <summary>
        /// Constructor with conditional options.
        /// </summary>
        /// <param name="conditionalSourceField">Comparison property.</param>
        /// <param name="validValue">Integer that the property must match to be valid/visible.</param>
        /// <param name="hideInInspector">Whether or not the property should be hidden in the Unity Editor.</param>
        /// <param name="inverse">Whether or not to invert the comparison.</param>
        public ConditionalHideAttribute(string conditionalSourceField, int validValue, bool hideInInspector = true, bool inverse = false) {
            m_ConditionalSourceField = conditionalSourceField;
            // A single value is wrapped in a one-element array, so every constructor exposes the
            // same ValidIntValues shape.
            m_ValidIntValues = new int[] { validValue };
            m_HideInInspector = hideInInspector;
            m_Inverse = inverse;
        }

        /// <summary>
        /// Constructor with conditional options.
        /// </summary>
        /// <param name="conditionalSourceField">Comparison property.</param>
        /// <param name="validValues">Integers that the property can match to be valid/visible.</param>
        /// <param name="hideInInspector">Whether or not the property should be hidden in the Unity Editor.</param>
        /// <param name="inverse">Whether or not to invert the comparison.</param>
        public ConditionalHideAttribute(string conditionalSourceField, int[] validValues, bool hideInInspector = true, bool inverse = false) {
            m_ConditionalSourceField = conditionalSourceField;
            // The caller's array is stored by reference. A null argument leaves the same state as
            // the first constructor.
            m_ValidIntValues = validValues;
            m_HideInInspector = hideInInspector;
            m_Inverse = inverse;
        }

        /// <summary>
        /// The integers that the property value can match to be valid/visible.
        /// </summary>
        public int[] ValidIntValues {
            // Returns the stored array itself, so a caller that modifies its elements changes the
            // condition for every use of this attribute.
            get { return m_ValidIntValues; }
        }

        /// <summary>
        /// Comparison property.
        /// </summary>
        public string ConditionalSourceField {
            get { return m_ConditionalSourceField; }
        }

        /// <summary>
        /// Whether or not the property should be hidden in the Unity Editor.
        /// </summary>
        public bool HideInInspector {
            get { return m_HideInInspector; }
        }

        /// <summary>
        /// Whether or not to invert the comparison.
        /// </summary>
        public bool Inverse {
            get { return m_Inverse; }
        }
    }
}
