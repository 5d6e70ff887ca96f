/*
 * Editor context-menu tool that restores missing meshes on MeshFilters found in the loaded scenes.
 * It matches each object's name against an inspector name-to-mesh list.
 */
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
		Dictionary<string, Mesh> nameToMesh = new Dictionary<string, Mesh>();
		foreach (NameToMesh item in m_NameToMesh)
		{
			// If a name repeats in the list, the first entry is kept.
			if (!nameToMesh.ContainsKey(item.m_Name))
			{
				nameToMesh.Add(item.m_Name, item.m_Mesh);
			}
		}
		List<MeshFilter> meshFilters = FindObjectsOfType<MeshFilter>().ToList();
		foreach (MeshFilter meshFilter in meshFilters)
		{
			if (meshFilter.sharedMesh == null)
			{
				string meshName = meshFilter.gameObject.name;
				// Strips a duplicate suffix that follows a space. For Rock (1), IndexOf gives 5
				// and LastIndexOf gives 7, so Remove(4, 4) drops " (1)" and leaves Rock.
				if (meshName.Contains("("))
				{
					int suffixStart = meshName.IndexOf("(");
					int suffixEnd = meshName.LastIndexOf(")") + 2;
					meshName = meshName.Remove(suffixStart - 1, suffixEnd - suffixStart);
				}
				if (nameToMesh.ContainsKey(meshName))
				{
					meshFilter.sharedMesh = nameToMesh[meshName];
					meshFilter.gameObject.SetActive(true);
				}
				else
				{
					Debug.Log("Missing Mesh On " + meshFilter.gameObject.name);
				}
			}
		}
	}
}
