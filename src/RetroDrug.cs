/*
 * Makes cars drivable through CarManager while active and pixelates the screen. The pixel effect's
 * Scale eases from 1024 down to 100 over one second, then back to 1024 before the effect is
 * disabled.
 */
using UnityEngine;
using VacuumShaders.CurvedWorld;

public class RetroDrug : Drug
{
	public override void TakeDrug(int quantity, NPC npc)
    {
		// Assigned, not added: a new dose resets the clock to wearOffTime × quantity instead of
		// stacking onto the time left.
		timeRemaining = wearOffTime * quantity;

        dalreno.Singleton<CarManager>.Instance.drivable = true;

		base.TakeDrug(quantity, npc);
	}

	public override void WearOff()
    {
        dalreno.Singleton<CarManager>.Instance.drivable = false;

		base.WearOff();
	}

	public override void StartFX()
    {
		LeanTween.cancel(gameObject);
        dalreno.Singleton<FXManager>.Instance.fxPixel.enabled = true;
		LeanTween.value(gameObject, 1024, 100, 1).setOnUpdate(SetValue);

		base.StartFX();
	}

	public override void StopFX()
    {
		LeanTween.cancel(gameObject);
		// Starting from the current Scale means stopping during the fade-in does not jump.
		LeanTween.value(gameObject, dalreno.Singleton<FXManager>.Instance.fxPixel.Scale, 1024, 1).setOnUpdate(SetValue).setOnComplete(DisableFx);

		base.StopFX();
	}

	private void SetValue(float value)
    {
        dalreno.Singleton<FXManager>.Instance.fxPixel.Scale = value;
	}

	private void DisableFx()
    {
        dalreno.Singleton<FXManager>.Instance.fxPixel.enabled = false;
	}
}
