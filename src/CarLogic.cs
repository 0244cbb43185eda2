/*
 * Holds car gas and damage settings and a running damage total: SustainDamage adds to it and
 * FixDamage sets it back to zero.
 */
using UnityEngine;
using DarkTonic.MasterAudio;

public class CarLogic : MonoBehaviour {

    public AwesomeCarPhysics acp;

    [Header("CAR SETTINGS")]
    public bool useGas;
    public bool useDamage;
    public float gasCap;
    public float gasConsumption;
    public float maxDamage;

    private float gasRemaining;
    private float currentDamage;

	public void Update () {
	
	}

    public void SustainDamage(float damage){
        currentDamage += damage;
    }

    public void FixDamage(){
        currentDamage = 0;
    }
        
    public void Explode(){
    }

    public void RefillTank(){
    }
}
