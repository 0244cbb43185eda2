// Stand-in for PoolManager (PathologicalGames: PoolManager.Pools, SpawnPool, PrefabPool). A SpawnPool
// keeps, per prefab, its spawned and despawned instances: Spawn reuses a despawned one (else makes a
// new one, up to limitAmount when limitInstances), places it, activates it and sends "OnSpawned"
// with the pool; Despawn sends "OnDespawned" and deactivates it. Spawned instances go under the pool
// unless a parent is given. A pool registers in PoolManager.Pools under its poolName in Awake and
// leaves it when destroyed; the registry is cleared on Engine.ResetHooks.
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace PathologicalGames
{
	public static class PoolManager
	{
		public static readonly SpawnPoolsDict Pools = new SpawnPoolsDict();

		static PoolManager()
		{
			Engine.ResetHooks += () => Pools.pools.Clear();
		}
	}

	public class SpawnPoolsDict
	{
		internal readonly Dictionary<string, SpawnPool> pools = new Dictionary<string, SpawnPool>();

		/// <summary>A new pool on a new GameObject named poolName + "Pool".</summary>
		public SpawnPool Create(string poolName)
		{
			if (TryGetValue(poolName, out SpawnPool old))
			{
				Debug.LogError("PoolManager: a pool named " + poolName + " already exists");
				return old;
			}
			SpawnPool pool = new GameObject(poolName + "Pool").AddComponent<SpawnPool>();
			pool.poolName = poolName;
			Add(pool);
			return pool;
		}

		public bool TryGetValue(string poolName, out SpawnPool pool)
		{
			if (pools.TryGetValue(poolName, out pool) && pool != null)
			{
				return true;
			}
			pool = null;
			return false;
		}

		public bool ContainsKey(string poolName) => TryGetValue(poolName, out SpawnPool pool);

		public SpawnPool this[string poolName]
		{
			get
			{
				if (!TryGetValue(poolName, out SpawnPool pool))
				{
					throw new KeyNotFoundException("PoolManager: no pool named " + poolName);
				}
				return pool;
			}
		}

		internal void Add(SpawnPool pool)
		{
			if (TryGetValue(pool.poolName, out SpawnPool other) && !ReferenceEquals(other, pool))
			{
				Debug.LogError("PoolManager: a pool named " + pool.poolName + " already exists");
				return;
			}
			pools[pool.poolName] = pool;
		}

		internal void Remove(SpawnPool pool)
		{
			if (pools.TryGetValue(pool.poolName, out SpawnPool p) && ReferenceEquals(p, pool))
			{
				pools.Remove(pool.poolName);
			}
		}
	}

	/// <summary>The options and instances of one prefab in a pool.</summary>
	public class PrefabPool
	{
		public Transform prefab;
		public int preloadAmount;
		public bool limitInstances;
		public int limitAmount = 100;
		public bool cullDespawned;
		public int cullAbove = 50;
		public float cullDelay = 60f;
		public int cullMaxPerPass = 5;
		internal readonly List<Transform> spawned = new List<Transform>(), despawned = new List<Transform>();
		internal bool culling;

		public PrefabPool(Transform prefab)
		{
			this.prefab = prefab;
		}

		internal int Total
		{
			get
			{
				spawned.RemoveAll(t => t == null);
				despawned.RemoveAll(t => t == null);
				return spawned.Count + despawned.Count;
			}
		}
	}

	public class SpawnPool : MonoBehaviour
	{
		public string poolName = "";
		readonly List<PrefabPool> prefabPools = new List<PrefabPool>();
		// Spawns per instance, so a delayed despawn skips an instance spawned again meanwhile.
		readonly Dictionary<Transform, int> lives = new Dictionary<Transform, int>(ReferenceEqualityComparer.Instance);

		void Awake()
		{
			if (string.IsNullOrEmpty(poolName))
			{
				poolName = name.EndsWith("Pool") ? name.Substring(0, name.Length - 4) : name;
			}
			PoolManager.Pools.Add(this);
		}

		void OnDestroy()
		{
			PoolManager.Pools.Remove(this);
		}

		/// <summary>The instances now spawned.</summary>
		public int Count
		{
			get
			{
				int n = 0;
				foreach (PrefabPool pp in prefabPools)
				{
					n += pp.Total - pp.despawned.Count;
				}
				return n;
			}
		}

		public void CreatePrefabPool(PrefabPool prefabPool)
		{
			if (prefabPools.Exists(p => p.prefab == prefabPool.prefab))
			{
				Debug.LogError("SpawnPool " + poolName + ": a prefab pool for " + prefabPool.prefab.name + " already exists");
				return;
			}
			prefabPools.Add(prefabPool);
			while (prefabPool.Total < prefabPool.preloadAmount)
			{
				Transform t = Instantiate(prefabPool.prefab, transform);
				t.gameObject.SetActive(false);
				prefabPool.despawned.Add(t);
			}
		}

		public Transform Spawn(Transform prefab) => Spawn(prefab, Vector3.zero, Quaternion.identity, null);
		public Transform Spawn(Transform prefab, Vector3 pos, Quaternion rot) => Spawn(prefab, pos, rot, null);
		public Transform Spawn(GameObject prefab) => Spawn(prefab.transform, Vector3.zero, Quaternion.identity, null);
		public Transform Spawn(GameObject prefab, Vector3 pos, Quaternion rot) => Spawn(prefab.transform, pos, rot, null);
		public Transform Spawn(string prefabName) => Spawn(prefabName, Vector3.zero, Quaternion.identity, null);
		public Transform Spawn(string prefabName, Vector3 pos, Quaternion rot) => Spawn(prefabName, pos, rot, null);

		/// <summary>By the name of a prefab this pool has; null when it has none.</summary>
		public Transform Spawn(string prefabName, Vector3 pos, Quaternion rot, Transform parent)
		{
			PrefabPool pp = prefabPools.Find(p => p.prefab != null && p.prefab.name == prefabName);
			if (pp == null)
			{
				Debug.LogError("SpawnPool " + poolName + ": no prefab named " + prefabName);
				return null;
			}
			return Spawn(pp, pos, rot, parent);
		}

		/// <summary>A prefab this pool does not have yet gets a prefab pool of its own.</summary>
		public Transform Spawn(Transform prefab, Vector3 pos, Quaternion rot, Transform parent)
		{
			PrefabPool pp = prefabPools.Find(p => p.prefab == prefab);
			if (pp == null)
			{
				pp = new PrefabPool(prefab);
				CreatePrefabPool(pp);
			}
			return Spawn(pp, pos, rot, parent);
		}

		// Null when limitInstances caps the prefab.
		Transform Spawn(PrefabPool pp, Vector3 pos, Quaternion rot, Transform parent)
		{
			Transform t;
			if (pp.Total > 0 && pp.despawned.Count > 0)
			{
				t = pp.despawned[0];
				pp.despawned.RemoveAt(0);
				t.SetParent(parent != null ? parent : transform, true);
				t.position = pos;
				t.rotation = rot;
				t.gameObject.SetActive(true);
			}
			else if (pp.limitInstances && pp.Total >= pp.limitAmount)
			{
				return null;
			}
			else
			{
				t = Instantiate(pp.prefab, pos, rot, parent != null ? parent : transform);
			}
			pp.spawned.Add(t);
			lives[t] = lives.TryGetValue(t, out int n) ? n + 1 : 1;
			t.gameObject.SendMessage("OnSpawned", this, SendMessageOptions.DontRequireReceiver);
			return t;
		}

		public bool IsSpawned(Transform instance)
		{
			return prefabPools.Exists(p => p.spawned.Exists(t => ReferenceEquals(t, instance)));
		}

		public void Despawn(Transform instance) { Despawn(instance, null); }

		/// <summary>Sends "OnDespawned", moves the instance under parent when one is given, deactivates it.</summary>
		public void Despawn(Transform instance, Transform parent)
		{
			PrefabPool pp = prefabPools.Find(p => p.spawned.Exists(t => ReferenceEquals(t, instance)));
			if (pp == null || instance == null)
			{
				if (instance != null)
				{
					Debug.LogWarning("SpawnPool " + poolName + ": " + instance.name + " is not spawned here");
				}
				return;
			}
			pp.spawned.RemoveAll(t => ReferenceEquals(t, instance));
			pp.despawned.Add(instance);
			instance.gameObject.SendMessage("OnDespawned", SendMessageOptions.DontRequireReceiver);
			if (parent != null)
			{
				instance.SetParent(parent, false);
			}
			instance.gameObject.SetActive(false);
			if (pp.cullDespawned && !pp.culling && pp.Total > pp.cullAbove && isActiveAndEnabled)
			{
				StartCoroutine(Cull(pp));
			}
		}

		public void Despawn(Transform instance, float seconds) { Despawn(instance, seconds, null); }

		public void Despawn(Transform instance, float seconds, Transform parent)
		{
			if (instance != null && lives.TryGetValue(instance, out int life))
			{
				StartCoroutine(DespawnLater(instance, seconds, parent, life));
			}
		}

		IEnumerator DespawnLater(Transform instance, float seconds, Transform parent, int life)
		{
			yield return new WaitForSeconds(seconds);
			if (instance != null && lives[instance] == life && IsSpawned(instance))
			{
				Despawn(instance, parent);
			}
		}

		// Destroys despawned instances above cullAbove, cullMaxPerPass every cullDelay seconds.
		IEnumerator Cull(PrefabPool pp)
		{
			pp.culling = true;
			while (pp.Total > pp.cullAbove && pp.despawned.Count > 0)
			{
				yield return new WaitForSeconds(pp.cullDelay);
				for (int i = 0; i < pp.cullMaxPerPass && pp.Total > pp.cullAbove && pp.despawned.Count > 0; i++)
				{
					Transform t = pp.despawned[0];
					pp.despawned.RemoveAt(0);
					lives.Remove(t);
					Destroy(t.gameObject);
				}
			}
			pp.culling = false;
		}
	}
}
