/*
 * Static helpers that measure the geometry and materials under a GameObject hierarchy. Each query
 * passes false for includeInactive, so only active objects count. The unique counts and name lists
 * deduplicate by Unity instance ID, but the vertex total does not: one mesh used by three filters
 * is summed three times there and counted once as a unique mesh.
 */
using System.Collections.Generic;
using UnityEngine;
using System;

[ExecuteInEditMode]
public class TrackStats : MonoBehaviour
{
	#region Methods - Public

	public static int GetVertexCount(GameObject root)
	{
		// Vertices are summed per filter, so a shared mesh adds its vertices once for each use;
		// filters with no mesh are skipped.
		var meshFilters = root.GetComponentsInChildren<MeshFilter>(false);
		int vertexCount = 0;

		foreach (MeshFilter meshFilter in meshFilters)
		{
			if (meshFilter.sharedMesh != null)
			{
				vertexCount += meshFilter.sharedMesh.vertexCount;
			}
		}

		return vertexCount;
	}

	public static int GetUniqueMaterialCount(GameObject root)
	{
		var renderers = root.GetComponentsInChildren<Renderer>(false);
		// Instance IDs go into a list checked with Contains, a linear scan for each renderer.
		// sharedMaterial is only the renderer's first material, so materials on further submeshes
		// are not counted.
		List<int> uniqueMaterials = new List<int>();

		foreach (Renderer renderer in renderers)
		{
			if (renderer.sharedMaterial != null)
			{
				int instanceId = renderer.sharedMaterial.GetInstanceID();

				if (!uniqueMaterials.Contains(instanceId))
				{
					uniqueMaterials.Add(instanceId);
				}
			}
		}

		return uniqueMaterials.Count;
	}

	public static int GetUniqueMeshCount(GameObject root)
	{
		List<int> uniqueMeshes = new List<int>();
		var meshFilters = root.GetComponentsInChildren<MeshFilter>(false);

		foreach (MeshFilter meshFilter in meshFilters)
		{
			if (meshFilter.sharedMesh != null)
			{
				int instanceId = meshFilter.sharedMesh.GetInstanceID();

				if (!uniqueMeshes.Contains(instanceId))
				{
					uniqueMeshes.Add(instanceId);
				}
			}
		}

		return uniqueMeshes.Count;
	}

	public static IList<string> GetUniqueMaterialNames(GameObject root)
	{
		IList<string> names = new List<string>();
		var renderers = root.GetComponentsInChildren<Renderer>(false);
		List<int> uniqueMaterials = new List<int>();

		foreach (Renderer renderer in renderers)
		{
			if (renderer.sharedMaterial == null)
			{
				continue;
			}

			int instanceId = renderer.sharedMaterial.GetInstanceID();

			if (!uniqueMaterials.Contains(instanceId))
			{
				uniqueMaterials.Add(instanceId);
				// Names are added in first-seen order. Two distinct materials with the same name
				// each add an entry, so the list can hold repeated strings.
				names.Add(renderer.sharedMaterial.name);
			}
		}

		return names;
	}

	public static IList<string> GetUniqueMeshNames(GameObject root)
	{
		IList<string> names = new List<string>();
		var meshFilters = root.GetComponentsInChildren<MeshFilter>(false);
		List<int> uniqueMeshes = new List<int>();

		foreach (MeshFilter meshFilter in meshFilters)
		{
			if (meshFilter.sharedMesh != null)
			{
				int instanceId = meshFilter.sharedMesh.GetInstanceID();

				if (!uniqueMeshes.Contains(instanceId))
				{
					uniqueMeshes.Add(instanceId);
					names.Add(meshFilter.sharedMesh.name);
				}
			}
		}

		return names;
	}

	#endregion Methods - Public
}
