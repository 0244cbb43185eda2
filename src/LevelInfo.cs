using UnityEngine;

/// <summary>
/// A story level: its missions are inactive Mission children that MissionManager.StartMission
/// clones. The entries of MissionManager.levelList are templates (prefabs or inactive objects);
/// the clone that InitLevelResource makes registers itself in activeLevels when it wakes.
/// </summary>
public class LevelInfo : MonoBehaviour
{
	public int level;

	public Mission[] missions
	{
		get { return GetComponentsInChildren<Mission>(true); }
	}

	void Awake()
	{
		// The indexer replaces a level rebuilt by MissionReset, whose old object is removed
		// from the dictionary before it is destroyed.
		dalreno.Singleton<MissionManager>.Instance.activeLevels[level] = this;
	}
}
