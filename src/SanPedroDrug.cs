/*
 * Makes its NPC invisible, stacking duration per dose, and toggles the funk screen effect. WearOff
 * restores visibility on the NPC stored by TakeDrug and does nothing if none was stored.
 */
using UnityEngine;

public class SanPedroDrug : Drug
{
    NPC npc;

    public override void TakeDrug(int quantity, NPC npc)
    {
        this.npc = npc;

        timeRemaining += wearOffTime * quantity;

        npc.settings.invisible = true;

        base.TakeDrug(quantity, npc);
    }

    public override void WearOff()
    {
        if (npc == null) return;

        npc.settings.invisible = false;

        base.WearOff();
    }

    public override void StartFX()
    {
        base.StartFX();
        dalreno.Singleton<FXManager>.Instance.fxFunk.enabled = true;
    }

    public override void StopFX()
    {
        base.StopFX();
        dalreno.Singleton<FXManager>.Instance.fxFunk.enabled = false;
    }
}
