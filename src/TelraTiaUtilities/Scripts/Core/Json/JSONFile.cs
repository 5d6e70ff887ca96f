using System.Collections;
using Newtonsoft.Json.Linq;

namespace TelraTia.JsonUtilities
{
	/// <summary>
	/// A JSON document read into plain collections: objects become Hashtables, arrays ArrayLists,
	/// whole numbers longs, other numbers doubles, and strings, booleans and nulls stay as they are.
	/// </summary>
	public class JSONFile
	{
		#region Members

		private readonly Hashtable m_Values;

		#endregion

		#region Constructors

		public JSONFile(string json)
		{
			m_Values = ToValue(JToken.Parse(json)) as Hashtable;
		}

		#endregion

		#region Properties

		/// <summary>
		/// The root object of the document.
		/// </summary>
		public Hashtable Values
		{
			get { return m_Values; }
		}

		#endregion

		#region Methods

		public bool ContainsKey(string key)
		{
			return m_Values != null && m_Values.ContainsKey(key);
		}

		public object GetObjectValue(string key, object defaultValue = null)
		{
			return ContainsKey(key) ? m_Values[key] : defaultValue;
		}

		private static object ToValue(JToken token)
		{
			switch (token.Type)
			{
				case JTokenType.Object:
					Hashtable hashtable = new Hashtable();
					foreach (JProperty property in ((JObject)token).Properties())
					{
						hashtable[property.Name] = ToValue(property.Value);
					}
					return hashtable;

				case JTokenType.Array:
					ArrayList list = new ArrayList();
					foreach (JToken item in (JArray)token)
					{
						list.Add(ToValue(item));
					}
					return list;

				case JTokenType.Integer:
					return token.Value<long>();

				case JTokenType.Float:
					return token.Value<double>();

				case JTokenType.Boolean:
					return token.Value<bool>();

				case JTokenType.Null:
				case JTokenType.Undefined:
					return null;

				default:
					return token.ToString();
			}
		}

		#endregion
	}
}
