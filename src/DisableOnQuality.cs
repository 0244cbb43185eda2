using UnityEngine;
using dalreno;

/// <summary>
/// Disables a game object if quality level is lower than a certain level
/// </summary>
public class DisableOnQuality : MonoBehaviour
{
	public int qualityLevel = 1;
	void Start()
	{
		// Checked once at start; an equal quality level keeps the object active.
		if (Singleton<QualityManager>.Instance.CurrentQuality.qualityLevel < qualityLevel)
			gameObject.SetActive(false);
	}
}
