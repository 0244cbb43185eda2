/*
 * Every 0.9 seconds, for as long as this object is active, calls DisableDealer on each DealerZone
 * found among its children at Awake.
 */
using UnityEngine;
using System.Collections;
public class DealerManager : MonoBehaviour {
	private DealerZone[] zones;

	void Awake() {
		zones = GetComponentsInChildren<DealerZone>();
	}

	void Start() {
		StartCoroutine( "DisableDealers" );
	}

	IEnumerator DisableDealers() {
		while( true ) {
			foreach( var z in zones ) {
				z.DisableDealer();
			}
			yield return new WaitForSeconds( 0.9F );
		}
	}
}
