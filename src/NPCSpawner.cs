/*
 * Spawns NPCs at a fixed point in one of two modes: for a SpawnerManager through the Spawn
 * coroutine, or for a HoodSpawner through SpawnHood, which asks before each spawn whether more are
 * wanted.
 */
using UnityEngine;
using System.Collections;

public class NPCSpawner : MonoBehaviour {
	SpawnerManager manager;
	HoodSpawner hood;
	public Vector3 position;
	new Renderer renderer;

	void Awake() {
		position = transform.position;
		renderer = GetComponent<Renderer>();
	}
	void Start() {
	}
	public void StartSpawning(SpawnerManager sm) {
		manager = sm;
		// The coroutine is started by name so that StopSpawning can stop it by that name.
		StartCoroutine("Spawn", 0);
	}
	public void StartSpawningDelayed(SpawnerManager sm) {
		manager = sm;
		StartCoroutine("Spawn", 5);
	}
	public void StopSpawning() {
		manager = null;
		StopCoroutine("Spawn");
	}
	IEnumerator Spawn(float delay) {
		yield return new WaitForSeconds(delay);
		manager.SpawnNPCAt(position);
		while (enabled) {
			// The integer overload of Random.Range leaves out its upper bound, so the wait is 10
			// to 19 seconds.
			yield return new WaitForSeconds(Random.Range(10, 20));
			manager.SpawnNPCAt(position);
		}
	}
	public void Enable(HoodSpawner hs) {
		hood = hs;
		enabled = true;
		StartCoroutine("SpawnHood");
	}
	IEnumerator SpawnHood() {
		// A random first delay staggers many spawners enabled in the same frame.
		yield return new WaitForSeconds(Random.Range(0.1f, 0.99f));
		while(enabled) {
			if (hood.IsSpawnMore(position)) {
				hood.SpawnNPCAt(position);
				yield return new WaitForSeconds(Random.Range(5, 10));
			} else {
				// When no more NPCs are wanted, it checks again every second.
				yield return new WaitForSeconds(1f);
			}
		}
	}
}
