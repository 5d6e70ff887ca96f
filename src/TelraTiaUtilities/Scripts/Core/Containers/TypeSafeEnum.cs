/*
 * Base for string-backed enums: subclasses declare public static fields holding instances, and an
 * instance's value is the name of the field holding it, found by reflection. Every constructed
 * instance registers itself under its runtime type in a shared table, which the string lookups and
 * the distinct Values list read. Implicit conversions turn an instance into its name and a name
 * back into an instance, throwing InvalidCastException when nothing matches.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

/// <summary>
/// Marks a field with the TypeSafeEnum type it holds; as a PropertyAttribute it can be picked up by
/// a property drawer.
/// </summary>
[AttributeUsageAttribute(AttributeTargets.Field)]
public class TypeSafeEnumAttribute : PropertyAttribute
{
	public readonly Type Type;
	public TypeSafeEnumAttribute(Type type)
	{  
		Type = type;
	}
}

public class TypeSafeEnum
{
	static Dictionary<Type, List<TypeSafeEnum>> m_Values = new Dictionary<Type, List<TypeSafeEnum>>();
	static Dictionary<Type, List<TypeSafeEnum>> m_DistinctValues = new Dictionary<Type, List<TypeSafeEnum>>();

	private string m_Value;

	// List of all values registered as part of this type safe enum
	public List<TypeSafeEnum> Values
	{
		get
		{
			InitializeDistinctValues();
			return m_DistinctValues[this.GetType()];
		}
	}

	// What is the value of this TypeSafeEnum
	public string Value
	{
		get
		{
			// An empty result is not cached, so an instance held by no public static field repeats
			// the reflection scan on every read.
			if (string.IsNullOrEmpty(m_Value))
			{
				m_Value = GetValue();
			}
			return m_Value;
		}
	}

	public override string ToString()
	{
		return Value;
	}

	protected TypeSafeEnum() 
	{
		if (!m_Values.ContainsKey(this.GetType())) 
		{
			m_Values.Add(this.GetType(), new List<TypeSafeEnum>());
		}
		m_Values[this.GetType()].Add(this);
	}

	public static implicit operator string(TypeSafeEnum typeSafeEnum)  
	{
		return typeSafeEnum.Value;                
	}

	public static implicit operator TypeSafeEnum(string value) 
	{
		return ImplicitOperator(value);
	}

	public static TypeSafeEnum ImplicitOperator(string value)
	{
		TypeSafeEnum typeSafeEnum;
		if (TryGetValue(value, out typeSafeEnum))
		{
			return typeSafeEnum;
		}
		throw new InvalidCastException();
	}

	public static T CastedImplicitOperator<T>(string value) where T : TypeSafeEnum
	{
		T type;
		if (TryGetCastedValue(value, out type))
		{
			return type;
		}
		throw new InvalidCastException();
	}

	protected string GetValue() 
	{
		string value = string.Empty;
		FieldInfo[] fields = this.GetType().GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.FlattenHierarchy);
		for (int j = 0; j < fields.Length; j++) 
		{
			if (fields[j].FieldType.IsSubclassOf(typeof(TypeSafeEnum)) || fields[j].FieldType == typeof(TypeSafeEnum)) 
			{
				if (fields[j].GetValue(null) != null && fields[j].GetValue(null).Equals(this)) 
				{
					value = fields[j].Name;
					break;
				}
			}
		}
		return value;
	}

	protected static bool TryGetValue(string value, out TypeSafeEnum typeSafeEnum) 
	{
		bool success = false;
		typeSafeEnum = null;
		for (int i = 0; i < m_Values.Values.Count; i++) 
		{
			var curValues = m_Values.Values.ElementAt(i);
			for (int j = 0; j < curValues.Count; j++) 
			{
				// There is no break, so when registered instances of several types share a name,
				// the last one scanned wins.
				if (curValues[j].Value == value) 
				{
					typeSafeEnum = curValues[j];
					success = true;
				}
			}
		}
		return success;
	}

	protected static bool TryGetCastedValue<T>(string value, out T typeSafeEnum) where T : TypeSafeEnum
	{
		typeSafeEnum = null;
		var type = typeof(T);
		// Only instances whose runtime type is exactly T are searched; instances of subclasses of
		// T sit under their own type.
		if (m_Values.ContainsKey(type))
		{
			var values = m_Values[type];
			for (int i = 0; i < values.Count; i++)
			{
				if (values[i].Value == value)
				{
					typeSafeEnum = (T)values[i];
					return true;
				}
			}
		}
		return false;
	}

	private void InitializeDistinctValues() 
	{
		if (!m_DistinctValues.ContainsKey(this.GetType())) 
		{
			List<TypeSafeEnum> distinctValues = new List<TypeSafeEnum>(m_Values[this.GetType()]);
			// For each pair sharing a name the earlier instance is removed, keeping the last:
			// instances X, Y, X give [Y, second X]. The result is cached per type, so instances
			// created after the first Values read are left out.
			for (int i = 0; i < m_Values[this.GetType()].Count - 1; i++) 
			{
				for (int j = i + 1; j < m_Values[this.GetType()].Count; j++) 
				{
					if (m_Values[this.GetType()][i].ToString() == m_Values[this.GetType()][j].ToString()) 
					{
						distinctValues.Remove(m_Values[this.GetType()][i]);
					}
				}
			}
			m_DistinctValues.Add(this.GetType(), distinctValues);
		}
	}
}
