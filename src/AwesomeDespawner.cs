using UnityEngine;
using PathologicalGames;

/// <summary>
/// Returns a pooled car to its pool once it is beyond the quality's car distance and no camera
/// sees it, so CarManager can spawn new ones. A car the player drives is kept.
/// </summary>
public class AwesomeDespawner : MonoBehaviour
{
	[HideInInspector]
	public SpawnPool spawnPool;
	public float checkInterval = 1f;

	private AwesomeController controller;

	void Awake()
	{
		controller = GetComponent<AwesomeController>();
	}

	void OnSpawned(SpawnPool pool)
	{
		spawnPool = pool;
		EnableDespawner(true);
	}

	void OnDespawned()
	{
		CancelInvoke("CheckDespawn");
	}

	public void EnableDespawner(bool enable)
	{
		CancelInvoke("CheckDespawn");
		if (enable)
		{
			InvokeRepeating("CheckDespawn", checkInterval, checkInterval);
		}
	}

	void CheckDespawn()
	{
		if (spawnPool == null || !gameObject.activeInHierarchy || (controller != null && controller.playerControlled))
		{
			return;
		}

		// UT.SqrDistance is compared against the squared car distance.
		Transform player = QualityManager.Instance.Player;
		if (UT.SqrDistance(transform.position, player.position) < UT.Sqr(QualityManager.Instance.CurrentQuality.carDistance))
		{
			return;
		}

		foreach (Renderer r in GetComponentsInChildren<Renderer>())
		{
			if (r.isVisible)
			{
				return;
			}
		}

		CancelInvoke("CheckDespawn");
		spawnPool.Despawn(transform);
	}
}
