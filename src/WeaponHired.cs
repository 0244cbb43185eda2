/*
 * Pointing command weapon: while attack is held, it sets the animation layer to fightWeight and,
 * once the layer weight is above 0.8, triggers PointAt once per press, with a spoken cue for the
 * player. Releasing clears attacking and tweens the layer back to 0 over 0.5 s.
 */
using UnityEngine;
using DarkTonic.MasterAudio;

public class WeaponHired : Weapon
{

	public string hitFX;

	private bool attacking;
	float fightWeight = 0.9f;

	
	private PlaySoundResult sound;
	
	public override void Setup(NPC npc)
	{
		base.Setup(npc);
		
		if (npc.ik != null)
		{
			npc.ik.solvers.aim.IKPositionWeight = 0f;
			npc.ik.solvers.lookAt.IKPositionWeight = 0f;
		}
	}
	
	void Update () 
	{

		if(this.npc == null || !isActive)
			return;
		
		
		if(attack)
		{
			if(!attacking)
			{
				
				// Cancels a running fade-out so it cannot pull the weight back down.
				LeanTween.cancel(this.gameObject);
				SetLayerWeight(fightWeight);
				Attack();
			}
		}
		else
		{
			// if we're not finished with the previous attack animation, we need
			// to cancel it.
			if(attacking)
			{
				attacking = false;
				
				
				
				LeanTween.value(this.gameObject, SetLayerWeight, npc.anim.GetLayerWeight(animLayer), 0f, 0.5f);
			}
		}
	}
	
	void Attack()
	{
		if(npc.anim.GetLayerWeight(animLayer) > fightWeight-0.1f)
		{
			attacking = true;
			this.AttackAction();
		}
	}
	
	void AttackAction()
	{
		
		
		if (this.sound != null)
			this.sound.ActingVariation.Stop();
		
		if(this.npc.isPlayer)
			this.sound =MasterAudio.PlaySound3DAtTransform ("sickEm", this.transform);
		
		
		npc.anim.SetTrigger("PointAt");
	}
}
