/*
 * Slows its target to 0.8 speed and doubles its combat setting, also slowing the player character
 * when the target is the player, and toggles the drunk screen effect. WearOff restores both values
 * to 1.
 */
using UnityEngine;

public class MaltDrug : Drug
{
	/// <summary>
	/// Remembered so WearOff can undo the changes on the same NPC; while null, WearOff does
	/// nothing, including the base timer and fade handling.
	/// </summary>
	NPC npc;

	public override void TakeDrug(int quantity, NPC npc)
    {
		this.npc = npc;

		timeRemaining += wearOffTime * quantity;

		if (npc.isPlayer)
        {
			dalreno.Singleton<Manager>.Instance.stoner.m_Character.m_DrugSpeed = 0.8f;
		}

		npc.settings.dSpeed = 0.8f;
        npc.settings.dCombat = 2f;

		base.TakeDrug(quantity, npc);
	}

	public override void WearOff()
    {
		if (npc == null) return;

        if (npc.isPlayer)
        {
			dalreno.Singleton<Manager>.Instance.stoner.m_Character.m_DrugSpeed = 1;
		}

        npc.settings.dSpeed = 1;
        npc.settings.dCombat = 1f;

		base.WearOff();
	}

	public override void StartFX()
    {
	    base.StartFX();
        dalreno.Singleton<FXManager>.Instance.fxDrunk.enabled = true;
	}

	public override void StopFX()
    {
	    base.StopFX();
        dalreno.Singleton<FXManager>.Instance.fxDrunk.enabled = false;
	}
}
