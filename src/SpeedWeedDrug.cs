/*
 * Raises the player character's drug speed to 1.5 whichever NPC takes it, and drives the wiggle
 * effect at frequency 5. The amplitude eases to 0.2 over 2 seconds, then back to 0 over 3 seconds
 * before the effect is disabled.
 */
using UnityEngine;

public class SpeedWeedDrug : Drug
{
	public override void TakeDrug(int quantity, NPC npc)
    {
		// A new dose resets the time to wearOffTime × quantity rather than adding to it.
		timeRemaining = wearOffTime * quantity;

        dalreno.Singleton<Manager>.Instance.stoner.m_Character.m_DrugSpeed = 1.5f;

		base.TakeDrug(quantity, npc);
	}

	public override void WearOff()
    {
        dalreno.Singleton<Manager>.Instance.stoner.m_Character.m_DrugSpeed = 1;

		base.WearOff();
	}

	public override void StartFX()
    {
		LeanTween.cancel(gameObject);

	    // fxWiggle is also driven by JointDrug with other values, so whichever effect starts or
	    // stops last sets its frequency and amplitude.
	    dalreno.Singleton<FXManager>.Instance.fxWiggle.enabled = true;
	    dalreno.Singleton<FXManager>.Instance.fxWiggle.Frequency = 5;
        LeanTween.value(gameObject, SetValue, 0, 0.2f, 2f);

		base.StartFX();
	}

	public override void StopFX()
    {
        LeanTween.cancel(gameObject);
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
