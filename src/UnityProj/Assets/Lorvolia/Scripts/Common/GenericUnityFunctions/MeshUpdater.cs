using UnityEngine;
using System.Collections.Generic;
using System.Linq;

public class MeshUpdater : MonoBehaviour
{
	[System.Serializable]
	public class NameToMesh
	{
		public string m_Name;

		public Mesh m_Mesh;
	}

	[SerializeField]
	protected List<NameToMesh> m_NameToMesh;

	[ContextMenu("Update all missing meshes")]
	public void UpdateAllMeshes()
	{
		Dictionary<string, Mesh> dictionary = new Dictionary<string, Mesh>();
		foreach (NameToMesh item in m_NameToMesh)
		{
			if (!dictionary.ContainsKey(item.m_Name))
			{
				dictionary.Add(item.m_Name, item.m_Mesh);
			}
		}
		List<MeshFilter> list = FindObjectsOfType<MeshFilter>().ToList();
		foreach (MeshFilter item2 in list)
		{
			if (item2.sharedMesh == null)
			{
				string text = item2.gameObject.name;
				if (text.Contains("("))
				{
					int num = text.IndexOf("(");
					int num2 = text.LastIndexOf(")") + 2;
					text = text.Remove(num - 1, num2 - num);
				}
				if (dictionary.ContainsKey(text))
				{
					item2.sharedMesh = dictionary[text];
					item2.gameObject.SetActive(true);
				}
				else
				{
					Debug.Log("Missing Mesh On " + item2.gameObject.name);
				}
			}
		}
	}
}
