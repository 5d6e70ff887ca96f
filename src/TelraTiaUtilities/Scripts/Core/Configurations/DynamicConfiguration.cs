using System;
using TelraTia.JsonUtilities;
using UnityEngine;

namespace TelraTia.Configurations
{
	/// <summary>
	/// A configuration asset whose values are read from the JSON file the game ships under
	/// Resources/Configurations, named by the configuration's Key. Listeners hear Updated each
	/// time new values have been read.
	/// </summary>
	public abstract class DynamicConfiguration : ScriptableObject
	{
		#region Constants

		private const string DEBUG_TAG = "Configurations";
		private const string RESOURCES_FOLDER = "Configurations/";

		#endregion

		#region Events

		public event Action<DynamicConfiguration> Updated;

		#endregion

		#region Properties

		/// <summary>
		/// The name of the configuration's file.
		/// </summary>
		protected abstract string Key { get; }

		#endregion

		#region Methods

		public static T Create<T>() where T : DynamicConfiguration
		{
			return CreateInstance<T>();
		}

		/// <summary>
		/// Reads the configuration's file. Without one, the configuration keeps its defaults.
		/// </summary>
		public virtual void Load()
		{
			TextAsset file = Resources.Load<TextAsset>(RESOURCES_FOLDER + Key);
			if (file == null)
			{
				Debudge.Log(DEBUG_TAG, "No file for the configuration " + Key + ", its defaults stand.");
				return;
			}

			LoadFromJsonFile(new JSONFile(file.text));

			if (Updated != null)
			{
				Updated(this);
			}
		}

		protected abstract void LoadFromJsonFile(JSONFile jsonFile);

		#endregion
	}
}
