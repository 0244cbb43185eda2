/*
 * Spawns and despawns effect prefabs by name from a shared "fxPool" spawn pool, which Awake
 * creates if no pool of that name exists. It follows the current QualitySetting through
 * QualityManager's change event, subscribing on enable and unsubscribing on disable, so the
 * quality-gated overload sees the latest level.
 */
using UnityEngine;
using PathologicalGames;

public class ParticleManager : dalreno.Singleton<ParticleManager> 
{
	QualitySetting quality;
	
	SpawnPool pool;

	void OnEnable()
	{
		QualityManager.Instance.onQualityChanged += QualityChanged;
		quality = QualityManager.Instance.CurrentQuality;
	}
	
	void OnDisable()
	{
		QualityManager.Instance.onQualityChanged -= QualityChanged;
	}

	void QualityChanged(QualitySetting setting)
	{
		quality = setting;
	}
	
	void Awake()
	{
		if(!PoolManager.Pools.TryGetValue("fxPool", out pool))
		{
			pool = PoolManager.Pools.Create("fxPool");
		}
	}

	public Transform SpawnFX(string fx, Vector3 position, Quaternion rotation, float despawnTime)
	{
		return SpawnFX (fx, position, rotation, null, despawnTime);
	}
	
	public Transform SpawnFX(string fx, Vector3 position, Quaternion rotation, Transform parent, float despawnTime)
	{
		// Effects spawn only above quality level 0 and within propDistance of the player;
		// otherwise null is returned and nothing is pooled.
		if(quality.qualityLevel > 0 && QualityManager.Instance.IsWithinDistance(position, quality.propDistance))
		{
			Transform instance = pool.Spawn(fx, position, rotation);
			if(instance != null && parent != null)
			{
				instance.SetParent(parent, true);
			}
			
			// A despawnTime of -1 leaves the instance spawned; any other value schedules its
			// return to the pool.
			if(instance != null && despawnTime != -1)
			{
				pool.Despawn(instance, despawnTime, transform);
			}
			
			return instance;
		}
		
		return null;
	}

	/// <summary>
	/// Unlike the overload above, this one ignores quality and distance and never schedules a
	/// despawn.
	/// </summary>
	public Transform SpawnFX(string fx, Vector3 position, Quaternion rotation, Transform parent)
	{
		Transform instance = pool.Spawn(fx, position, rotation);
		if(instance != null && parent != null)
		{
			instance.SetParent(parent, true);
		}
		
		return instance;
	}
	
	public void DespawnFX(Transform fx)
	{
		if(fx != null)
		{
			pool.Despawn(fx, transform);
		}
	}
}
