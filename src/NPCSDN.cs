using UnityEngine;
using PathologicalGames;
using RAIN.Core;
using RAIN.Navigation.Waypoints;

/// <summary>
/// Handles far-away crowd NPCs: despawns them, disables them, or hands them to NPCSimulator.
/// </summary>
public class NPCSDN : MonoBehaviour {
	public bool initOnStart;
	[HideInInspector]
	public AIRig aiRig;
	MovementData md;
	public Type simulationType = Type.Despawn;
	string waypointNetwork;
	NavMeshAgent agent;
	Transform player;
	SpawnPool spawnPool;

	void Awake() {
		player = QualityManager.Instance.Player;
	}
	void Start() {
		if (initOnStart) {
			Init();
		}
	}
	void OnSpawned(SpawnPool pool) {
		spawnPool = pool;
		Init();
	}
	void OnDespawned() {
		switch (simulationType) {
		case Type.Simulate:
			NPCSimulator.Instance.UnregisterNPC(md);
			break;
		case Type.Despawn:
			CancelInvoke("CheckDistance");
			break;
		case Type.Disable:
			CancelInvoke("CheckDistance");
			break;
		}
	}
	/**
	 * called for Despawn and Disable types. If npc is Despawn Type and is too far, despawn it 
	 */
	void CheckDistance() {
		if (player == null) { return; }
		if (gameObject == null) {
			CancelInvoke("CheckDistance");
			return;
		}
		// Compares UT.SqrDistance against the squared npcDistance.
		bool inRange = UT.SqrDistance(transform.position, player.position) <= UT.Sqr(QualityManager.Instance.CurrentQuality.npcDistance);
		if (simulationType == NPCSDN.Type.Despawn) {
			if (!inRange) {
				if (spawnPool) {
					spawnPool.Despawn(transform);
				} else {
					Destroy(gameObject);
				}
			}
		} else if (simulationType == NPCSDN.Type.Disable) {
			// Disable mode hides far NPCs and shows near ones again.
			gameObject.SetActive(inRange);
		}
	}
	/**
	 * Three types of Sim, Despawn, Disable.
	 * Sim NPCs are only grabbed into the NPCSimulator's list. Not really "inited" it.
	 */
	public void Init() {
		switch (simulationType) {
		case Type.Simulate:
			if (initOnStart) {
				InitSim(transform.position, aiRig.AI.WorkingMemory.GetItem<string>("waypointNetwork"));
			}
			break;
		case Type.Despawn:
			// The random start spreads distance checks across frames; they then repeat once per
			// second.
			InvokeRepeating("CheckDistance", Random.Range(0f, 0.5f), 1f);
			break;
		case Type.Disable:
			InvokeRepeating("CheckDistance", Random.Range(0f, 0.5f), 1f);
			break;
		}
	}
	/**
	 * same as DIsable but used by NPC kill to Disable it completely until revived.
	 */
	public void Disable() {
		CancelInvoke();
	}
	/**
	 * sim type has only minimum to make it work. 1. works almoet identically to a normal spawned npc.
	 */
	public void InitSim(Vector3 position, string waypointNetwork) {
		if (agent == null) {
			agent = gameObject.GetComponent<NavMeshAgent>();
		}
		aiRig = gameObject.GetComponentInChildren<AIRig>();
		simulationType = NPCSDN.Type.Simulate;
		// The agent is disabled while the position changes, so it is not pulled back to its old
		// spot on the NavMesh.
		if (agent != null) { agent.enabled = false; }
		transform.position = position;
		if (agent != null) { agent.enabled = true;}

		aiRig.AI.WorkingMemory.SetItem<string>("waypointNetwork", waypointNetwork);
		this.waypointNetwork = waypointNetwork;
		aiRig.AI.IsActive = true;
		md = new MovementData();
		md.npcSimulate = this;
		md.transform = transform;
		md.waypointNetwork = this.waypointNetwork;
		NPCSimulator.Instance.RegisterNPC(md);
	}
	public void SwitchType(Type type) {
		// The old type's registration or invoke is removed before the new type is set, so none is
		// left running twice.
		OnDespawned();
		simulationType = type;
		switch (simulationType) {
		case Type.Simulate:
			InitSim(transform.position, waypointNetwork);
			break;
		case Type.Despawn:
			InvokeRepeating("CheckDistance", Random.Range(0f, 0.5f), 1f);
			break;
		case Type.Disable:
			InvokeRepeating("CheckDistance", Random.Range(0f, 0.5f), 1f);
			break;
		}
	}
	public enum Type {
		Simulate,
		Despawn,
		Disable,
		None
	}
}
/**
 * has what is needed by NPCSimulator to control simulated NPCs.
 */
[System.Serializable]
public class MovementData {
	public NPCSDN npcSimulate;
	public string waypointNetwork;
	public float movementSpeed;
	public float closeEnough;
	public Vector3 currentPosition;
	public Vector3 targetPosition;
	public Transform transform;
	public RAIN.Motion.MoveLookTarget moveTarget = new RAIN.Motion.MoveLookTarget();
	public int currentWaypoint = -1;
	public int lastWaypoint = -1;
	public bool patrol = true;
	public WaypointSet lastWaypointSet;
}
