/*
 * Tracks a car's light objects, which can be broken one at a time by name, and switches the
 * working ones on or off. It registers with LightingManager while enabled. When the lights turn on
 * and quality is above the lowest level, it spawns pooled flares: head flares for names containing
 * F, tail flares otherwise. Flares go back to the pool when the lights turn off or the component
 * is disabled.
 */
using UnityEngine;
using System.Collections.Generic;
using dalreno;

[System.Serializable]
public class CarLight{
	public GameObject carLight;
	public bool busted;

    /// <summary>
    /// Hides the light at once; TurnOnLight skips busted lights, so it stays off until Restore.
    /// </summary>
    public void SetBusted(){
		busted = true;

		if (busted)
			carLight.SetActive (false);
	}

	public void Restore(){
		busted = false;
	}
}

public class CarLights : MonoBehaviour {

	public CarLight[] lights;

    private UniCar uniCar;
	private bool lightsOn;

	/// <summary>
	/// Spawned flare transforms; AddFlares does nothing while any exist, so repeated
	/// TurnOnLight(true) calls do not stack them.
	/// </summary>
	List<Transform> flares = new List<Transform> ();

    private void OnEnable()
    {
        Singleton<LightingManager>.Instance.AddLight(this);
    }

    private void OnDisable()
    {
        Singleton<LightingManager>.Instance.RemoveLight(this);

        RemoveFlares();
    }

    public void TurnOnLight(bool turnOn){
		lightsOn = turnOn;
		for(int i = 0; i < lights.Length; i++){
			if (!lights [i].busted) {
				lights [i].carLight.SetActive (turnOn);
			}
		}
		if(turnOn){
			AddFlares ();
		} else {
			RemoveFlares ();
		}
	}

	public void Hit(string lightName){
		for (int i = 0; i < lights.Length; i++) {
			if (lights [i].carLight.name == lightName) {
				lights [i].SetBusted ();
				break;
			}
		}
	}

	public void Restore(){
		for (int i = 0; i < lights.Length; i++) {
				lights [i].Restore ();
				if (TOD_Sky.Instance.IsNight) {
					TurnOnLight (true);
				}
		}
	}

	void AddFlares(){
        if(Singleton<QualityManager>.Instance.CurrentQuality.qualityLevel > 0 && flares.Count < 1)
        {
		for (int i = 0; i < lights.Length; i++) {
			if (lights[i].carLight.name.Contains ("F")) {
				AddFlare ("HeadFlare", lights[i].carLight.transform);
			} else {
				AddFlare ("TailFlare", lights[i].carLight.transform);
			}
		}
		}
	}

	void AddFlare(string flare, Transform flareParent){

		Transform lightP = Singleton<LightingManager>.Instance.pool.Spawn (flare, flareParent.position, flareParent.rotation, flareParent);
		if(lightP != null){
			flares.Add (lightP);
		}

	}

	void RemoveFlares(){

		if (flares.Count < 1)
			return;

		for(int i = 0; i < flares.Count; i++){
			if(flares[i] != null)
            	Singleton<LightingManager>.Instance.pool.Despawn (flares[i], Singleton<LightingManager>.Instance.transform);
         }
		flares.Clear ();
	}
}
