/*
 * Holds the gang records and looks them up by enum name. Once at start and then every 0.99
 * seconds, it writes the player's hatred from four gangs into their wanted bars. ClearHate resets
 * only gangs named MISSION, and ClearHeat only POLICE; both redraw the bars at once.
 */
using UnityEngine;
using dalreno;

public class GanglandManager : Singleton<GanglandManager> {
	public enum GangName {
		PLAYER, NONE, DEALER, POLICE, BLOOD, CRIP, CHOLLO, MISSION
	}

	public Gang[] gangs;

	[Header("UI Update")]
	public WantedBar policeBar;
	public WantedBar cripBar;
	public WantedBar bloodBar;
	public WantedBar cholloBar;

	void Start() {
		InvokeRepeating( "UpdateUI", 0, 0.99F );
	}

	/// <summary>
	/// Linear search that returns the first match, or null when no gang carries that name.
	/// </summary>
	public Gang GetGangInfo( GangName gangName ) {
		for( int i = 0; i < gangs.Length; i++ ) {
			if( gangs[i].gangName == gangName ) return gangs[i];
		}
		return null;
	}

	public void ClearHate() {
		foreach( Gang g in gangs ) {
			if( g.gangName == GangName.MISSION ) g.ClearAllHate();
		}
		UpdateUI();
	}

	public void ClearHeat() {
		foreach( Gang g in gangs ) {
			if( g.gangName == GangName.POLICE ) g.ClearPlayerHeat();
		}
		UpdateUI();
	}

	/// <summary>
	/// Requires POLICE, CRIP, BLOOD and CHOLLO entries, because a null lookup throws here. Hatred
	/// is floored, so 2.7 shows as level 2.
	/// </summary>
	public void UpdateUI() {
		policeBar.UpdateLevel( Mathf.FloorToInt( GetGangInfo( GangName.POLICE ).GetHatredForPlayer() ) );
		cripBar.UpdateLevel( Mathf.FloorToInt( GetGangInfo( GangName.CRIP ).GetHatredForPlayer() ) );
		bloodBar.UpdateLevel( Mathf.FloorToInt( GetGangInfo( GangName.BLOOD ).GetHatredForPlayer() ) );
		cholloBar.UpdateLevel( Mathf.FloorToInt( GetGangInfo( GangName.CHOLLO ).GetHatredForPlayer() ) );
	}
}
