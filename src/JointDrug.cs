/*
 * Adds health per dose, stacks duration, and drives the shared wiggle effect at frequency 12. Its
 * amplitude eases from 0 to 0.02 over 2 seconds, then back to 0 over 3 seconds before the effect
 * is disabled.
 */
using UnityEngine;
using VacuumShaders.CurvedWorld;

public class JointDrug : Drug
{
    public float healthUp = 25;

	public override void TakeDrug(int quantity, NPC npc)
    {
		timeRemaining += wearOffTime * quantity;

        // With healthUp 25, a dose of 2 adds 50 health and 2 × wearOffTime seconds to whatever
        // time remains.
        npc.Health += healthUp * quantity;

		base.TakeDrug(quantity, npc);
	}

	public override void WearOff()
    {
		base.WearOff();
	}

	public override void StartFX()
    {
		// Cancelling this object's tweens first keeps a running fade-out from fighting the new
		// fade-in.
		LeanTween.cancel(gameObject);

	    dalreno.Singleton<FXManager>.Instance.fxWiggle.enabled = true;
	    dalreno.Singleton<FXManager>.Instance.fxWiggle.Frequency = 12;
        LeanTween.value(gameObject, SetValue, 0, 0.02f, 2f);

		base.StartFX();
	}

	public override void StopFX()
    {
        LeanTween.cancel(gameObject);
	    // Fading from the current amplitude avoids a jump when the effect is stopped mid fade-in;
	    // the effect is disabled only once this tween completes.
	    LeanTween.value(gameObject, SetValue, dalreno.Singleton<FXManager>.Instance.fxWiggle.Amplitude, 0, 3f).setOnComplete(DisableFx);

		base.StopFX();
	}

	private void SetValue(float value)
    {
        dalreno.Singleton<FXManager>.Instance.fxWiggle.Amplitude = value;
	}

	private void DisableFx()
    {
        dalreno.Singleton<FXManager>.Instance.fxWiggle.enabled = false;
	}
}
