/*
 * Hitscan gun shared by NPCs and the player. While attack is held and the NPC is not down, Update
 * blends aim IK and the layer weight up and calls Shoot. ShootRoutine fires one ShootAction at
 * once, then one per 1/roundsPerSecond, stamping lastShotTime before each wait. When the magazine
 * empties under a held trigger, it starts ReloadRoutine, which refills from remainingBullets.
 * ShootAction raycasts, applies range falloff and the handicap, and spawns impact effects, while
 * the shooting and reloading flags keep the routines from overlapping.
 */
using UnityEngine;
using System.Collections;
using DarkTonic.MasterAudio;

public class WeaponGunBase : Weapon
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
	/// <summary>
	/// Scales both the accuracy threshold and non-player damage by 0.7.
	/// </summary>
	private float handicap = 0.7f;
	private float shootTime;
 	private Renderer renderer;
	private PlaySoundResult sound;
    /// <summary>
    /// Stamped just before each wait between automatic shots; WeaponProjectile reads it to work out
    /// how charged a released shot is.
    /// </summary>
    public float lastShotTime = 0;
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

		this.transform.localPosition = rightHandPosition;
		this.transform.localRotation = Quaternion.Euler(weaponRotation);

		if (npc.ik != null)
		{
			npc.ik.solvers.aim.transform = aimIKTransform;
			
			if (leftHandTransfrom)
			{
				npc.ik.solvers.leftHand.target = leftHandTransfrom;
			}
		}
		// NPCs get a full magazine on each Setup. The player keeps the carried-over count and, if
		// it is empty, begins reloading straight away.
		if (!npc.isPlayer)
		{
			remainingInMagazine = magazineCapacity;
		}
		else if ( remainingInMagazine <= 0 && !reloading)
		{
			StopCoroutine("ReloadRoutine");
			StartCoroutine("ReloadRoutine");
		}

	}

	void Update () 
	{
		if (this.npc == null || !isActive)
			return;

		if(attack && !npc.IsDown)
		{
			// if we're reloading, we cannot shoot, but when
			// we release the attack button, we need to stop the last shot
			if(!reloading)
			{
				SetAimWeight(1f);
				Shoot();
				SetLeftHandWeight(1f, 1f);
			}
			else
			{
				SetLeftHandWeight(0f, 2f);
			}

		}
		else
		{

			// stop shooting if any shots are lingering
			StopCoroutine("ShootRoutine");
			
			// A projectile weapon fires one more shot on release, so a charged shot goes out when
			// the button is let go, if one is loaded.
			if (shooting && type == WeaponType.Projectile && remainingInMagazine > 0)
				ShootAction();
			shooting = false;

			if(!reloading)
			{
				// stop shooting sound if any
				if(sound != null)
					sound.ActingVariation.Stop();
				sound = null;

				SetAimWeight(0f);
				SetLeftHandWeight(0f, 1f);
			}
		}
	}

	void AutoAimPlayer()
	{
		if (npc.isPlayer && npc.combat != null && npc.combat.target != null)
		{
			Vector3 targetPos = npc.combat.target.position;
			targetPos.y = npc.transform.position.y;
			npc.transform.LookAt(targetPos);
		}
	}
	
	/// <summary>
	/// Each call moves the weights a fraction of the way toward the goal, so successive frames
	/// approach it smoothly. When rising, the layer uses twice targetSpeed: with targetSpeed 5 and
	/// a 0.02 s frame, t is 0.2, taking the layer from 0 to 0.2 and then 0.36. The aim and look-at
	/// IK weights use single speed.
	/// </summary>
	void SetAimWeight(float weight)
	{
		float speedMult = 2f;
		if (weight == 0)
			speedMult = 1f;
		
		SetLayerWeight(Mathf.Lerp(npc.anim.GetLayerWeight(animLayer), weight, targetSpeed * speedMult * Time.deltaTime));
		
		if (npc.ik == null)
			return;
		
		if (npc.ik.solvers.aim.IKPositionWeight != weight)
		{
			npc.ik.solvers.aim.IKPositionWeight = Mathf.Lerp(npc.ik.solvers.aim.IKPositionWeight, weight, 
			                                                 targetSpeed * Time.deltaTime);
			npc.ik.solvers.lookAt.IKPositionWeight = Mathf.Lerp(npc.ik.solvers.lookAt.IKPositionWeight, weight, 
			                                                    targetSpeed * Time.deltaTime);
		}
	}

	/// <summary>
	/// Moves the left-hand IK weight only on two-handed weapons; speedMultiplier scales the blend
	/// rate.
	/// </summary>
	void SetLeftHandWeight(float weight, float speedMultiplier)
	{
		if (npc.ik == null)
			return;

		if (twoHanded && npc.ik.solvers.leftHand.IKPositionWeight != weight)
		{
			npc.ik.solvers.leftHand.IKPositionWeight = Mathf.Lerp(npc.ik.solvers.leftHand.IKPositionWeight, weight, 
				targetSpeed * speedMultiplier * Time.deltaTime);
		}
	}

	void Shoot()
	{
		// if we are not shooting and not reloading we can shoot

		if((npc.ik != null && npc.ik.solvers.aim.IKPositionWeight > 0.9f 
		    && !shooting && !reloading) || (npc.ik == null && !shooting && !reloading))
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

		if (this.attack && remainingInMagazine > 0)
		{
			ShootAction();
		}
		// lastShotTime is set before the wait, so if Update stops this routine on release, the
		// time since the last stamp tells how far the next shot had charged.
		while (this.attack && remainingInMagazine > 0)
		{
			lastShotTime = Time.realtimeSinceStartup;
			yield return new WaitForSeconds(1f/roundsPerSecond);
			ShootAction();
		}

		if (this.sound != null)
			this.sound.ActingVariation.Stop();

		// if we're out of ammo, we need to reload
		if(this.attack && !reloading && remainingInMagazine < 1)
		{

			StopCoroutine("ReloadRoutine");
			StartCoroutine("ReloadRoutine");
		}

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

			yield return new WaitForSeconds(reloadTime - 0.3f);

			// With remainingBullets 25 and magazineCapacity 10, the magazine becomes 10 and 15
			// stay in reserve; with 4 left, all 4 go in and the reserve becomes 0.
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

	public virtual void ShootAction()
	{
		remainingInMagazine--;

		if (npc.isPlayer)
			WeaponInventory.Instance.UpdateUI();

		if (!loopAudio)
		{
			if (this.sound != null)
				this.sound.ActingVariation.Stop();
			this.sound = MasterAudio.PlaySound3DAtTransform (this.shootFX, this.transform);
		}

		if(renderer.isVisible && fireFX != null)
			fireFX.ShootFX(npc.isPlayer);


		RaycastHit hit;

		// The player fires along the muzzle unless the current target is close (UT.SqrDistance at
		// most 1). In that case, and for every NPC, the ray starts 1 unit up and 0.5 forward from
		// the body along its facing, and the shot must also pass an accuracy roll.
		if(npc.isPlayer == true && (npc.CurrentTarget == null || UT.SqrDistance (npc.transform.position, npc.CurrentTarget.transform.position) > 1))
		{
			if(Physics.Raycast(shootFrom.position, shootFrom.forward, out hit, maxRange) == false)
				return;
		}
		else
		{
			// Integer Random.Range excludes the upper bound, so the roll is 0 to 100. Accuracy 80
			// gives a threshold of 56, so 57 of 101 rolls go on, and a failed roll or a miss
			// returns before any damage or effect.
			if(Physics.Raycast(npc.transform.position + Vector3.up + npc.transform.forward*0.5f, npc.transform.forward, out hit, maxRange) == false || Random.Range(0, 101) > accuracy * handicap)
				return;
		}


		NPC target = hit.transform.GetComponent 

		(typeof(NPC)) as NPC;

		if(target != null)
		{
			float damage = maxDamage;
			
			// Beyond optimalRange, damage falls in inverse proportion to distance: maxDamage 40,
			// optimalRange 20 and a hit at 40 give 20, and an NPC shooter then deals 14.
			if (hit.distance > optimalRange)
			{
				damage = (maxDamage * optimalRange / hit.distance);
			}
			if (!npc.isPlayer)
			{
				damage *= handicap;
			}
			
			target.OnShot(npc, damage);
		}
        else if (hit.transform.tag == "TrafficCar")
        {
            // Reached only when the hit object has no NPC; cars take the same falloff and handicap
            // as people.
            CarDamage carDamage = hit.transform.GetComponent(typeof(CarDamage)) as CarDamage;
            if(carDamage!= null)
            {

                float damage = maxDamage;


                if (hit.distance > optimalRange)
                {
                    damage = (maxDamage * optimalRange / hit.distance);
                }
                if (!npc.isPlayer)
                {
                    damage *= handicap;
                }

                carDamage.OnShot(npc, damage);
            }
        }
        else
        {
		// Anything else with a Target component takes the same damage, and a rigidbody on it is
		// also pushed by an explosion force of damage times 1000 at the hit point.
		Target hitTarget = hit.transform.GetComponent 
			(typeof(Target)) as Target;
        
        
		if(hitTarget != null)
        {
			float damage = maxDamage;

			if (hit.distance > optimalRange)
			{	
				damage = (maxDamage * optimalRange / hit.distance);
			}
			if (!npc.isPlayer)
			{
				damage *= handicap;
			}

			hitTarget.OnShot (damage);

			if (hit.rigidbody != null)
				hit.rigidbody.AddExplosionForce(damage*1000, hit.point, 1f);
		}
        
        }

		// Effects appear only within the quality setting's propDistance. Blood and car holes
		// appear for any shooter, and surface holes only for the player's shots, chosen by the hit
		// object's tag.
		if(hit.distance < QualityManager.Instance.CurrentQuality.propDistance)
		{
		if(target!= null)
		{

				// impact happened on some humanoid standing around 
				ParticleManager.Instance.SpawnFX("bloodSpatterShot", hit.point, Quaternion.FromToRotation(Vector3.forward, hit.normal), target.body.references.head);
				MasterAudio.PlaySound3DAtVector3AndForget("bulletFlesh", hit.point);


		}
        else if (hit.transform.tag == "TrafficCar")
        {
            ParticleManager.Instance.SpawnFX("MetalHole", hit.point, Quaternion.FromToRotation(Vector3.forward, hit.normal), hit.transform);
            MasterAudio.PlaySound3DAtVector3AndForget("bulletMetal", hit.point);
        }
		else if(this.npc.isPlayer)
		{
			// impact happens on some solid structure
			switch(hit.transform.tag)
			{
				case "Concrete":							
					ParticleManager.Instance.SpawnFX("ConcreteHole", hit.point, Quaternion.FromToRotation(Vector3.forward, hit.normal), 10f);
					MasterAudio.PlaySound3DAtVector3AndForget("bulletConcrete", hit.point);
					break;
				case "Metal":
					ParticleManager.Instance.SpawnFX("MetalHole", hit.point, Quaternion.FromToRotation(Vector3.forward, hit.normal), 10f);
					MasterAudio.PlaySound3DAtVector3AndForget("bulletMetal", hit.point);
					break;
				case "Target":
						ParticleManager.Instance.SpawnFX("MetalHole", hit.point, Quaternion.FromToRotation(Vector3.forward, hit.normal), hit.transform, 10f);
						MasterAudio.PlaySound3DAtVector3AndForget("bulletMetal", hit.point);
						break;
				default:
					ParticleManager.Instance.SpawnFX("DirtHole", hit.point, Quaternion.FromToRotation(Vector3.forward, hit.normal), 10f);
					MasterAudio.PlaySound3DAtVector3AndForget("bulletDirt", hit.point);
					break;
			}
		}
		}
	}
}
