/*
 * Despawns a pooled NPC back to its SpawnPool once it is more than the quality setting's NPC
 * distance plus 10 from the player. The check runs once a second from OnSpawned until OnDespawned
 * or CancelDespawn, and ResumeDespawn restarts it.
 */
using UnityEngine;

public class NPCDespawn : MonoBehaviour
{
	private float disableDistance;

	private Transform player;
	private PathologicalGames.SpawnPool spawnPool;

	void Start()
	{
		player = QualityManager.Instance.Player;
		disableDistance = QualityManager.Instance.CurrentQuality.npcDistance + 10f;
	}

	public void ResumeDespawn()
	{
		InvokeRepeating("CheckDistance", 0f, 1f);
	}

	public void CancelDespawn()
	{
		CancelInvoke("CheckDistance");
	}

	/// <summary>
	/// The pool passed here is the one CheckDistance returns the object to.
	/// </summary>
	void OnSpawned(PathologicalGames.SpawnPool pool)
	{
		spawnPool = pool;
		InvokeRepeating("CheckDistance", 0f, 1f);
	}

	void OnDespawned()
	{
		CancelInvoke("CheckDistance");
	}

	/// <summary>
	/// The NPC is despawned when it is more than npcDistance + 10 from the player.
	/// </summary>
	void CheckDistance()
	{
		// No player yet means the check is skipped but keeps repeating.
		if (player == null) {
			return;
		}
		if (gameObject == null) {
			CancelInvoke("CheckDistance");
			return;
		}
		float distance = Vector3.Distance(transform.position, player.position);
		bool isWithinRange = distance <= (QualityManager.Instance.CurrentQuality.npcDistance + 10f);
		if (!isWithinRange) {
			spawnPool.Despawn(transform);
		}
	}
}
