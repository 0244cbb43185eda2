/*
 * Keeps one of a set of objects active according to a quality level, registering with
 * QualityManager for its lifetime and applying the current quality on Start.
 */
using UnityEngine;

public class ObjectSwitcher : MonoBehaviour
{
	public GameObject[] objects;

	int index;

	void OnDestroy()
	{
		dalreno.Singleton<QualityManager>.Instance.RemoveObject(this);
	}

	void Awake()
	{
		index = objects.Length - 1;
		dalreno.Singleton<QualityManager>.Instance.AddObject(this);
	}

	void Start()
	{
		if (dalreno.Singleton<QualityManager>.Instance.CurrentQuality != null)
		{
			Switch(dalreno.Singleton<QualityManager>.Instance.CurrentQuality.qualityLevel);
		}
	}

	public void Switch(int enableNo)
	{
		// Levels above the last index clamp to it.
		if (enableNo > index)
		{
			enableNo = index;
		}
		if (!objects[enableNo].activeInHierarchy)
		{
			for (int i = 0; i <= index; i++)
			{
				objects[i].SetActive(false);
			}
		}
		objects[enableNo].SetActive(true);
	}
}
