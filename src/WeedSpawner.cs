/*
 * Spawns and saves weed plants. Start recreates each WeedInfo saved under "MJ_" through ASS, then
 * starts PlantNewWeed. Every 60 seconds, that coroutine adds a plant from a random preset at a
 * random point in a random spawn area. It does so only while the WL level is above 1 and the
 * growing count is at most level plus one. Each addition and each RemovePlant call saves the whole
 * list.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Collections;
using dalreno;

public class WeedSpawner : Singleton<WeedSpawner>
{
	public BoxCollider[] spawnAreas;
	public WeedInfo[] weedPresets;
	public WeedPlant weedPrefab;
	List<WeedInfo> growingWeed = new List<WeedInfo> ();

	// Use this for initialization
	void Start ()
	{
		List<WeedInfo> ws = ASS.Instance.GetList<WeedInfo> ("MJ_", new List<WeedInfo>());
		foreach (var w in ws) {
			var wp = Instantiate (weedPrefab, w.position, Quaternion.identity);
			wp.transform.SetParent (transform);
			wp.growOnInit = true;
			wp.Init (w);
			growingWeed.Add (wp.weed);
		}

		StartCoroutine ("PlantNewWeed");
	}

	IEnumerator PlantNewWeed ()
	{
		yield return new WaitForSeconds (1f);

		while (true) {
			// At level 3, a plant is added while four or fewer are growing, so up to five can
			// exist.
			if (WL.Instance.Level > 1 && growingWeed.Count <= WL.Instance.Level + 1) {
				WeedInfo w = GetWeedInfo ();
				
				var wp = Instantiate (weedPrefab, w.position, Quaternion.identity);
				wp.transform.SetParent (transform);
				wp.growOnInit = true;
				wp.Init (w);
				growingWeed.Add (wp.weed);
	
				OnSave ();
			}

			yield return new WaitForSeconds (60f);
		}
	}

	//called when player harvest the weed
	public void RemovePlant (WeedInfo weed)
	{
		growingWeed.Remove (weed);
		OnSave ();
	}
	
	public void OnSave ()
	{
		ASS.Instance.SetList<WeedInfo> ("MJ_", growingWeed);
	}

	WeedInfo GetWeedInfo ()
	{
		WeedInfo preset = weedPresets [UnityEngine.Random.Range (0, weedPresets.Length)];
		WeedInfo w = new WeedInfo ();
		w.strain = preset.strain;
		w.weedHarvest = preset.weedHarvest;
		w.growTime = preset.growTime;
		w.scale = preset.scale;
		// The preset's fields are copied into a new object, so a plant's Init writes into its own
		// copy and not into the preset.
		w.startTime = preset.startTime;
		w.position = GetSpawnPosition ();

		return w;
	}

	Vector3 GetSpawnPosition ()
	{
		var area = spawnAreas [UnityEngine.Random.Range (0, spawnAreas.Length)];

		var r = new Vector3 (UnityEngine.Random.value, UnityEngine.Random.value, UnityEngine.Random.value);
		// Each axis takes its own random value, so the position lies anywhere in the box.
		var p = area.center - area.extents + Vector3.Scale (2f * area.extents, r); // Pick pos in 3D
		var v = area.transform.TransformPoint (p); // Transform to world position

		// Height is set to zero, so every spawn sits at world y 0 whatever the box's height.
		v.y = 0f;
		return v;
	}
}
