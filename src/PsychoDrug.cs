/*
 * Makes its NPC invincible, stacking duration per dose, and toggles the psycho screen effect.
 * WearOff clears invincibility on the NPC stored by TakeDrug and skips everything if none was
 * stored.
 */
using UnityEngine;

public class PsychoDrug : Drug
{
	NPC npc;

	public override void TakeDrug(int quantity, NPC npc)
    {
		this.npc = npc;

		timeRemaining += wearOffTime * quantity;

        npc.settings.invincible = true;

		base.TakeDrug(quantity, npc);
	}

	public override void WearOff()
    {
		if (npc == null) return;

        npc.settings.invincible = false;

		base.WearOff();
	}

	public override void StartFX()
    {
		base.StartFX();
        dalreno.Singleton<FXManager>.Instance.fxPsycho.enabled = true;
	}

	public override void StopFX()
    {
		base.StopFX();
        dalreno.Singleton<FXManager>.Instance.fxPsycho.enabled = false;
	}
}
