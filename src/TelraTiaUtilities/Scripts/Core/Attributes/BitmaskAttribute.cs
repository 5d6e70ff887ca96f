using System;
using UnityEngine;

namespace TelraTia.Utilities.Attributes
{
	/// <summary>
	/// Edits a [Flags] enum field in the inspector as a set of checkboxes, one per value of the enum type.
	/// </summary>
	[AttributeUsage(AttributeTargets.Field)]
	public class BitmaskAttribute : PropertyAttribute
	{
		public readonly Type PropertyType;

		public BitmaskAttribute(Type propertyType)
		{
			PropertyType = propertyType;
		}
	}
}
