using UnityEngine;

[System.Serializable]
public class HiredInfo {
	public string leader;
	public float remainingHealth;
}
/// <summary>
/// Hired crew member that slowly regenerates and leaves the crew inventory when it dies.
/// </summary>
public class NPCHired : NPCGangster {
	Vector3 position;

	/**
	 * On dying, remove himself from collection, so he cannot be pulled out for use.
	 */
	public override void AfterDeathRoutine() {
		// Removing the crew item before the base routine keeps a dead hire from being pulled out
		// again. The crew item is the shop entry this hire was spawned for (it is not on the NPC).
		CrewItem crew = System.Array.Find(CrewInventory.Instance.crewInventory, c => c.npc == this);
		if (crew != null) {
			CrewInventory.Instance.CrewDead(crew);
		}
		base.AfterDeathRoutine();
	}
	void Update() {
		if (!IsDead && settings.remainingHealth < settings.health) {
			// Regenerates 0.1 health per second, up to full health.
			Health += Time.deltaTime * 0.1f;
		}
	}
}
