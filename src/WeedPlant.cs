/*
 * A plant whose size follows elapsed world time from TM. InitWeed back-dates the start time by any
 * preset progress and calls Init, which fills defaults into the WeedInfo, sizes and rotates the
 * plant, and starts GrowWeed if growOnInit is set. GrowWeed refreshes progress and the Usable
 * label once a second until it reaches 1, then toggles the completion components. OnUse harvests
 * only a mature plant.
 */
using UnityEngine;

using System;
using System.Collections;
using System.Collections.Generic;

using PixelCrushers.DialogueSystem;

[Serializable]
public class WeedInfo
{
	public string strain;
	public int weedHarvest;
	public float growTime;

	[HideInInspector] public Vector3 position;
	public float scale = -1f;
	[HideInInspector] public float startTime = -1f;
}

public class WeedPlant : MonoBehaviour
{
	public WeedInfo weed;
	public GameObject plant;
	public float progress;
	public bool initOnStart;
	public bool growOnInit;

	public MonoBehaviour[] enableOnComplete;
	public MonoBehaviour[] disableOnComplete;

	private Usable usable;

	void Start ()
	{
		usable = GetComponent<Usable> ();
		if (initOnStart) {
			InitWeed ();
		}
	}

	public void StartGrowing ()
	{
		growOnInit = true;
		InitWeed ();
	}

	public void InitWeed ()
	{
		if (progress != 0) {
			// With growTime 100 and progress 0.4, the start moves 40 units back, so growth resumes
			// at 40%.
			weed.startTime = TM.Instance.TimeWorld - weed.growTime * progress;
		} else {
			weed.startTime = TM.Instance.TimeWorld;
		}
		Init (weed);
	}

	public void Init (string strain, int weedHarvest, float scale, float growTime, float startTime)
	{
		if (string.IsNullOrEmpty (strain)) {
			weed.strain = "Weed Plant";
		} else {
			weed.strain = strain;
		}

		// -1 means no scale was set, so a random scale from 0.8 to 1.2 is chosen.
		if (scale == -1) {
			weed.scale = UnityEngine.Random.Range (0.8f, 1.2f);
		} else {
			weed.scale = scale;
		}

		if (startTime == -1) {
			weed.startTime = TM.Instance.TimeWorld;
		} else {
			weed.startTime = startTime;
		}

		weed.growTime = growTime;
		weed.weedHarvest = weedHarvest;

		// Size is multiplied by progress, so a plant with progress 0 starts at zero size.
		plant.transform.localScale = Vector3.one * weed.scale * progress;
		plant.transform.RotateAround (Vector3.up, UnityEngine.Random.Range (0, 360));

		if (growOnInit) {
			StartCoroutine ("GrowWeed");
		}
	}

	public void Init (WeedInfo weed)
	{
		// The object is kept by reference, so the spawner's list entry and this plant share the
		// same WeedInfo.
		this.weed = weed;
		Init (weed.strain, weed.weedHarvest, weed.scale, weed.growTime, weed.startTime);
	}

	IEnumerator GrowWeed ()
	{
		// A random delay of up to one second makes plants started together update at different
		// moments.
		yield return new WaitForSeconds (UnityEngine.Random.Range (0, 1f));

		while (progress < 1) {
			yield return new WaitForSeconds (1);
			progress = (TM.Instance.TimeWorld - weed.startTime) / weed.growTime;
			if (progress > 1) {
				progress = 1;
			}
			plant.transform.localScale = Vector3.one * weed.scale * progress;

			if (usable != null) {
				usable.overrideName = weed.strain + " [" + (int)(progress * 100) + "%]";
			}
		}

		foreach (var comp in enableOnComplete) {
			comp.enabled = true;
		}

		foreach (var comp in disableOnComplete) {
			comp.enabled = false;
		}
	}

	public void OnUse ()
	{
		if (progress < 1) {
			DialogueManager.ShowAlert ("Can't harvest immature weed plants!", 3);
		} else {
			TaskManager.Instance.UpdateTask (Task.Track.HARVEST, 1, weed.strain);
			// The harvest is rounded up: weedHarvest 5 at scale 0.9 gives ceil(4.5) = 5.
			WL.Instance.Weed += Mathf.CeilToInt (weed.weedHarvest * weed.scale);
		
			if (weed != null) {
				WeedSpawner.Instance.RemovePlant (weed);
			}

			Destroy (gameObject);
		}
	}
}
