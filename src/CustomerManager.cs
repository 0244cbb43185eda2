/*
 * Creates a named spawn pool on Awake, then switches on each customer area whose areaLevel the
 * player's level has reached, first at Start and again on every level-up event from WL.
 */
using UnityEngine;
using PathologicalGames;
using System.Collections.Generic;
using dalreno;
public class CustomerManager : Singleton<CustomerManager> {
	public string poolName;
	public SpawnerManager spawner;
	public CustomerArea[] areas;

	[HideInInspector]
	public SpawnPool pool;

	public List<CustomerArea> activeAreas = new List<CustomerArea>();

	public bool IsAreaActive {
		get {
			return activeAreas.Count > 0;
		}
	}

	void Awake() {
		pool = PoolManager.Pools.Create( poolName );
	}

	void Start () {
		EnableAreas( WL.Instance.Level );
	}

	void OnEnable () {
		WL.Instance.onLevelUp += EnableAreas;
	}

	void OnDisable () {
		WL.Instance.onLevelUp -= EnableAreas;
	}

	/// <summary>
	/// This only activates areas and never deactivates them: at level 3, areas with areaLevel 1 to
	/// 3 are switched on and any higher area is left unchanged.
	/// </summary>
	public void EnableAreas ( int level ) {
		foreach ( CustomerArea a in areas ) {
			if ( a.areaLevel <= level ) a.gameObject.SetActive ( true );
		}
	}
}
