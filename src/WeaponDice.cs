/*
 * Mounts a throwing weapon on the NPC's head and, while attack is held, spawns rigidbodies from
 * projectiles and pushes each toward Manager.Instance.stoner. Update calls Shoot, which starts
 * ShootRoutine only when neither shooting nor reloading is set. ShootRoutine spends
 * remainingInMagazine through ShootAction and, if the magazine empties while attack is still held,
 * starts ReloadRoutine. The shared sound field lets each new sound cut off the previous one.
 */
using UnityEngine;
using System.Collections;
using DarkTonic.MasterAudio;

public class WeaponDice : Weapon
{
	#region Custom properties for weapon type

	[Header("Gun Properties")]
	public string animTrigger;
	public float accuracy;
	public float roundsPerSecond;
	public float reloadTime;
	public int magazineCapacity;
	public int maxCapacity;

	[Header("Hand Positioning")]
	public bool twoHanded;
	public Vector3 rightHandPosition;
	public Vector3 weaponRotation;
	public Transform leftHandTransfrom;
	public Transform aimIKTransform;

	[Header("Shoot FX")]
	public Transform shootFrom;
	public FireFX fireFX;
	public string shootFX;
	public string reloadFX;
	public string cockFX;
	public string emptyFX;
	public bool loopAudio;
	public int remainingInMagazine;

	private bool shooting;
	private bool reloading;
	private float handicap = 0.7f;
	private float shootTime;
	private Renderer renderer;
	private PlaySoundResult sound;
	#endregion

	#region Custom properties for projectiles

	[Header("Projectile")]
	public Rigidbody [] projectiles;
	public Vector3 force;
	public string projectileSound;

	#endregion

	void Awake () 
	{
		renderer = GetComponent<Renderer>();
	}

	public override void Setup(NPC npc)
	{
		base.Setup(npc);
		npc.EnableMelee(false);
		
		shooting = false;
		reloading = false;
		
		// Parented to the head rather than a hand, so rightHandPosition and weaponRotation are
		// offsets from the head.
		this.transform.SetParent(npc.body.references.head);
		this.transform.localPosition = rightHandPosition;
		this.transform.localRotation = Quaternion.Euler(weaponRotation);
		
		// Every Setup refills the magazine, whatever was left in it before.
		remainingInMagazine = magazineCapacity;
	}

	void Update () 
	{
		if (this.npc == null || !isActive)
			return;
		
		if(attack)
		{
			// if we're reloading, we cannot shoot, but when
			// we release the attack button, we need to stop the last shot
			if(!reloading)
			{
				Shoot();
			}
		}
		else
		{
			// stop shooting if any shots are lingering
			StopCoroutine("ShootRoutine");
			shooting = false;
			
			if(!reloading)
			{
				// stop shooting sound if any
				if(sound != null)
					sound.ActingVariation.Stop();
				sound = null;
			}
		}
	}

	void Shoot()
	{
		if(!shooting && !reloading)
		{
			StopCoroutine("ShootRoutine");
			shooting = true;
			StartCoroutine("ShootRoutine");
		}
	}
	
	IEnumerator ShootRoutine()
	{
		if (loopAudio && remainingInMagazine > 0)
			this.sound = MasterAudio.PlaySound3DAtTransform(this.shootFX, this.transform);
		
		yield return new WaitForSeconds(0.05f);
		
		if (this.npc.combat != null)
			this.npc.combat.SpookPedestrians();
		
		while (this.attack && remainingInMagazine > 0)
		{
			ShootAction();
			// The interval is the reciprocal of the rate: 4 rounds per second waits 0.25 s between
			// shots.
			yield return new WaitForSeconds(1f/roundsPerSecond);
		}
		
		if (this.sound != null)
			this.sound.ActingVariation.Stop();
		
		// if we're out of ammo, we need to reload
		if(this.attack && remainingInMagazine < 1)
		{
			
			StopCoroutine("ReloadRoutine");
			StartCoroutine("ReloadRoutine");
		}

		// Cleared last so that Update's next Shoot call can start a new burst.
		shooting = false;
	}
	
	IEnumerator ReloadRoutine()
	{
		reloading = true;
		
		if(remainingBullets > 0)
		{
			// trigger reload anim
			npc.anim.SetTrigger("Reload");
			
			yield return new WaitForSeconds(0.3f);
			
			// play reload sound here
			sound = MasterAudio.PlaySound3DAtTransform (this.reloadFX, this.transform);
			
			// The reload sound starts 0.3 s in, so the two waits add up to reloadTime before the
			// magazine is filled.
			yield return new WaitForSeconds(reloadTime - 0.3f);
			
			// Assigns to the magazine rather than adding to it. With remainingBullets 25 and
			// magazineCapacity 10, the magazine becomes 10 and 15 remain; with 4 left, the
			// magazine gets 4 and the reserve drops to 0.
			if(remainingBullets > 0 && remainingBullets >= magazineCapacity)
			{
				remainingInMagazine = magazineCapacity;
				remainingBullets -= magazineCapacity;
			}
			else
			{
				remainingInMagazine = remainingBullets;
				remainingBullets = 0;
			}
			// play cock sound here
			sound = MasterAudio.PlaySound3DAtTransform (this.cockFX, this.transform);
			
			if (sound != null)
			{
				// Keeps reloading set until the cock sound ends, then for 0.1 s more.
				while (this.sound.ActingVariation.IsPlaying)
					yield return new WaitForSeconds(0.05f);
			}
			
			yield return new WaitForSeconds(0.1f);
		}
		// play empty sound
		else
		{
			MasterAudio.PlaySound3DAtTransformAndForget(this.emptyFX, this.transform);
			yield return new WaitForSeconds(0.5f);
		}

		if (npc.isPlayer)
			WeaponInventory.Instance.UpdateUI();
		
		reloading = false;
	}
	
	public void ShootAction()
	{
		remainingInMagazine--;
		
		npc.anim.SetTrigger (animTrigger);
		
		if (npc.isPlayer)
			WeaponInventory.Instance.UpdateUI();
		
		if (!loopAudio)
		{
			if (this.sound != null)
				this.sound.ActingVariation.Stop();
			this.sound = MasterAudio.PlaySound3DAtTransform (this.shootFX, this.transform);
		}
		
		Rigidbody bullet = Instantiate(projectiles[Random.Range(0, projectiles.Length)], shootFrom.position, shootFrom.rotation);
		
		// The offset to the target is not normalized, so the impulse grows with distance: a target
		// 10 units away with force.x 2 gives an impulse of 20.
		bullet.AddForce((Manager.Instance.stoner.transform.position - bullet.transform.position) * force.x, ForceMode.Impulse);
		
		MasterAudio.PlaySound3DAtTransformAndForget (this.projectileSound, bullet.transform);
	}
}
