using System;
using System.Collections;
using System.Globalization;

namespace TelraTia
{
	public static class HashtableExtensions
	{
		/// <summary>
		/// The value under the key, converted to T (numbers to the asked number type, names or numbers
		/// to enums), or the default when the key is missing or its value is of another kind.
		/// </summary>
		public static T GetValue<T>(this Hashtable hashtable, string key, T defaultValue = default(T))
		{
			if (hashtable == null || !hashtable.ContainsKey(key))
			{
				return defaultValue;
			}

			object value = hashtable[key];
			if (value is T)
			{
				return (T)value;
			}

			Type type = typeof(T);
			if (type.IsEnum)
			{
				if (value is string)
				{
					return (T)Enum.Parse(type, (string)value, true);
				}
				return (T)Enum.ToObject(type, Convert.ToInt64(value, CultureInfo.InvariantCulture));
			}

			if (value is IConvertible && typeof(IConvertible).IsAssignableFrom(type))
			{
				return (T)Convert.ChangeType(value, type, CultureInfo.InvariantCulture);
			}

			return defaultValue;
		}
	}
}
