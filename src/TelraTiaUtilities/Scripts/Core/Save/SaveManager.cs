using System;
using System.Collections.Generic;
using System.Globalization;
using System.Security.Cryptography;
using System.Text;
using UnityEngine;

/// <summary>
/// The game's saved data: values by key on PlayerPrefs, written to disk on every change so they
/// survive the next run. Booleans are kept as 1 / 0. Keys added with AddEncryptedKey keep their
/// value encrypted.
/// </summary>
public class SaveManager : SingletonComponent<SaveManager>
{
	#region Constants

	private const string DEBUG_TAG = "SaveManager";

	#endregion

	#region Members

	private readonly HashSet<string> m_EncryptedKeys = new HashSet<string>();

	private readonly object m_ThreadSafeLock = new object();
	private readonly List<KeyValuePair<string, string>> m_ThreadSafeSaves = new List<KeyValuePair<string, string>>();

	private static byte[] m_EncryptionKey;

	#endregion

	#region Unity Interface

	// The saved data is there from the start, before any scene asks for it.
	[RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.BeforeSceneLoad)]
	private static void PrewarmSaveManager()
	{
		PrewarmInstance();
	}

	private void Update()
	{
		List<KeyValuePair<string, string>> saves = null;
		lock (m_ThreadSafeLock)
		{
			if (m_ThreadSafeSaves.Count > 0)
			{
				saves = new List<KeyValuePair<string, string>>(m_ThreadSafeSaves);
				m_ThreadSafeSaves.Clear();
			}
		}

		if (saves != null)
		{
			for (int i = 0; i < saves.Count; i++)
			{
				Save(saves[i].Key, saves[i].Value);
			}
		}
	}

	#endregion

	#region Public Methods

	public void AddEncryptedKey(string key)
	{
		m_EncryptedKeys.Add(key);
	}

	public bool ContainsKey(string key)
	{
		return PlayerPrefs.HasKey(key);
	}

	public void Remove(string key)
	{
		PlayerPrefs.DeleteKey(key);
		PlayerPrefs.Save();
	}

	public void Save<T>(string key, T value)
	{
		object boxedValue = value;

		if (m_EncryptedKeys.Contains(key))
		{
			PlayerPrefs.SetString(key, Encrypt(ToText(boxedValue)));
		}
		else if (boxedValue is bool)
		{
			PlayerPrefs.SetInt(key, (bool)boxedValue ? 1 : 0);
		}
		else if (boxedValue is int)
		{
			PlayerPrefs.SetInt(key, (int)boxedValue);
		}
		else if (boxedValue is float)
		{
			PlayerPrefs.SetFloat(key, (float)boxedValue);
		}
		else
		{
			PlayerPrefs.SetString(key, ToText(boxedValue));
		}

		PlayerPrefs.Save();
	}

	/// <summary>
	/// Saves from any thread: the value is written on the main thread's next frame.
	/// </summary>
	public void SaveThreadSafe(string key, string value)
	{
		lock (m_ThreadSafeLock)
		{
			m_ThreadSafeSaves.Add(new KeyValuePair<string, string>(key, value));
		}
	}

	public T Load<T>(string key, T defaultValue)
	{
		if (!PlayerPrefs.HasKey(key))
		{
			return defaultValue;
		}

		object value;
		Type type = typeof(T);

		if (m_EncryptedKeys.Contains(key))
		{
			string text = Decrypt(PlayerPrefs.GetString(key, null));
			if (text == null)
			{
				Debudge.LogWarning(DEBUG_TAG, "Could not decrypt the value saved under " + key);
				return defaultValue;
			}
			value = FromText(text, type);
		}
		else if (type == typeof(bool))
		{
			value = PlayerPrefs.GetInt(key, (bool)(object)defaultValue ? 1 : 0) != 0;
		}
		else if (type == typeof(int))
		{
			value = PlayerPrefs.GetInt(key, (int)(object)defaultValue);
		}
		else if (type == typeof(float))
		{
			value = PlayerPrefs.GetFloat(key, (float)(object)defaultValue);
		}
		else
		{
			value = FromText(PlayerPrefs.GetString(key, ToText(defaultValue)), type);
		}

		return (T)value;
	}

	#endregion

	#region Private Methods

	private static string ToText(object value)
	{
		if (value is bool)
		{
			return (bool)value ? "1" : "0";
		}
		return Convert.ToString(value, CultureInfo.InvariantCulture);
	}

	private static object FromText(string text, Type type)
	{
		if (type == typeof(string))
		{
			return text;
		}
		if (type == typeof(bool))
		{
			return text == "1" || string.Equals(text, bool.TrueString, StringComparison.OrdinalIgnoreCase);
		}
		if (type.IsEnum)
		{
			return Enum.Parse(type, text);
		}
		return Convert.ChangeType(text, type, CultureInfo.InvariantCulture);
	}

	private static byte[] EncryptionKey
	{
		get
		{
			if (m_EncryptionKey == null)
			{
				using (SHA256 sha = SHA256.Create())
				{
					m_EncryptionKey = sha.ComputeHash(Encoding.UTF8.GetBytes(Application.identifier + "." + DEBUG_TAG));
				}
			}
			return m_EncryptionKey;
		}
	}

	private static string Encrypt(string text)
	{
		using (Aes aes = Aes.Create())
		{
			aes.Key = EncryptionKey;
			byte[] iv = aes.IV;
			byte[] cipher = aes.EncryptCbc(Encoding.UTF8.GetBytes(text), iv);
			byte[] data = new byte[iv.Length + cipher.Length];
			Buffer.BlockCopy(iv, 0, data, 0, iv.Length);
			Buffer.BlockCopy(cipher, 0, data, iv.Length, cipher.Length);
			return Convert.ToBase64String(data);
		}
	}

	private static string Decrypt(string encrypted)
	{
		try
		{
			byte[] data = Convert.FromBase64String(encrypted);
			using (Aes aes = Aes.Create())
			{
				aes.Key = EncryptionKey;
				int ivLength = aes.BlockSize / 8;
				byte[] iv = new byte[ivLength];
				Buffer.BlockCopy(data, 0, iv, 0, ivLength);
				byte[] cipher = new byte[data.Length - ivLength];
				Buffer.BlockCopy(data, ivLength, cipher, 0, cipher.Length);
				return Encoding.UTF8.GetString(aes.DecryptCbc(cipher, iv));
			}
		}
		catch (Exception)
		{
			return null;
		}
	}

	#endregion
}
