/*
 * Builds a name-to-prefab lookup from the inspector list in Awake and returns prefabs by name, or
 * null when the name is unknown.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

[System.Serializable]
public class PrefabInfo
{
	public string prefabName;
	public GameObject prefabObject;
}

public class PrefabSpawner : dalreno.Singleton<PrefabSpawner>
{
	public PrefabInfo[] prefabs;

	public Dictionary<string, GameObject> prefabDic = new Dictionary<string, GameObject>();

	void Awake()
	{
		foreach(PrefabInfo p in prefabs)
		{
			// Dictionary.Add throws on a repeated prefabName, so names in the list must be unique.
			prefabDic.Add(p.prefabName, p.prefabObject);
		}
	}

	public GameObject GetPrefab(string prefabName)
	{
		GameObject prefab = null;
		prefabDic.TryGetValue(prefabName, out prefab);
		return prefab;
	}
}
