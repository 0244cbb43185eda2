/*
 * Healing effect that first calls WearOff on DrugInventory, then stacks duration and adds health
 * per dose. It tints the screen through the chromatic effect's red, green and blue refraction
 * values, with healthFxOn keeping overlapping doses from restarting the tint.
 */
using UnityEngine;
using VacuumShaders.CurvedWorld;

public class PillsDrug : Drug
{
	public float healthUp = 25;

	bool healthFxOn = false;
		
	public override void TakeDrug(int quantity, NPC npc)
    {
	    dalreno.Singleton<DrugInventory>.Instance.WearOff();

        timeRemaining += wearOffTime * quantity;

        // With healthUp 25, a dose of 3 adds 75 health and 3 × wearOffTime seconds.
        npc.Health += healthUp * quantity;

		base.TakeDrug(quantity, npc);
	}

	public override void WearOff()
    {
		base.WearOff();
	}

	public override void StartFX()
    {
		LeanTween.cancel(gameObject);
		
		// healthFxOn is cleared when the fade-out starts, so a new dose taken during that fade
		// (whose tweens were just cancelled) tints again; one taken while tinted does not restart it.
		if(!healthFxOn)
		{
			healthFxOn = true;
	        dalreno.Singleton<FXManager>.Instance.fxChromatic.enabled = true;
            // Each channel eases from its current value to its target over 2 seconds, so a fade-in
            // that interrupts a fade-out continues from where that left off.
            LeanTween.value(gameObject, dalreno.Singleton<FXManager>.Instance.fxChromatic.RedRefraction, 1.04f, 2f).setOnUpdate(ChromaticRed);
	        LeanTween.value(gameObject, dalreno.Singleton<FXManager>.Instance.fxChromatic.GreenRefraction, 0.985f, 2f).setOnUpdate(ChromaticGreen);
	        LeanTween.value(gameObject, dalreno.Singleton<FXManager>.Instance.fxChromatic.BlueRefraction, 0.945f, 2f).setOnUpdate(ChromaticBlue);
		}
		
		base.StartFX();
	}

	public override void StopFX()
    {
        LeanTween.cancel(gameObject);
		healthFxOn = false;
	    // Red runs 0.1 seconds longer than green and blue, so DisableFx, attached only to red,
	    // turns the effect off after all three channels have reached 1. Each channel restarts from
	    // its full-strength value rather than its current one.
	    LeanTween.value(gameObject, 1.04f, 1f, 2.1f).setOnUpdate(ChromaticRed).setOnComplete(DisableFx);
        LeanTween.value(gameObject, 0.985f, 1f, 2f).setOnUpdate(ChromaticGreen);
        LeanTween.value(gameObject, 0.945f, 1f, 2f).setOnUpdate(ChromaticBlue);

		base.StopFX();
	}

	private void ChromaticRed(float value)
    {
        dalreno.Singleton<FXManager>.Instance.fxChromatic.RedRefraction = value;
	}

	private void ChromaticBlue(float value)
    {
        dalreno.Singleton<FXManager>.Instance.fxChromatic.BlueRefraction = value;
	}

	private void ChromaticGreen(float value)
    {
        dalreno.Singleton<FXManager>.Instance.fxChromatic.GreenRefraction = value;
	}

	private void DisableFx()
    {
        dalreno.Singleton<FXManager>.Instance.fxChromatic.enabled = false;
		healthFxOn = false;
	}
}
