/*
 * Tracks a car's damage and fuel, saves them under keys built from carName, and runs the
 * burn-and-explode sequence. Hull crashes, shots and explosions all add to Damage, and its setter
 * calls OnDamaged. OnDamaged scales smoke, lowers the controller's health and, once damage reaches
 * maxDamage, starts ExplosionTimer. That coroutine deletes the car's saved keys, damages and
 * pushes nearby colliders, and chars the paint; RepairDamage reverses the visible effects and
 * saves again. Awake copies carName from CarItem, so it must run before LoadData or SaveData build
 * their keys.
 */
using UnityEngine;
using System.Collections;
using PixelCrushers.DialogueSystem;
using System.Linq;
using DarkTonic.MasterAudio;
using dalreno;

public class CarDamage : MonoBehaviour {

    public string carName;
    public int carClass;
    public ImpactDeformable hull;

    private CarItem carItem;
    private AwesomeController controller;
    private Usable usable;
    /// <summary>
    /// Raw accumulated damage; damaged below holds the ratio damage / maxDamage, which can exceed 1
    /// when hits keep coming.
    /// </summary>
    private float damage;
    public float damaged;
    private float gas;
    [HideInInspector]
    public int colorNo;

    /// <summary>
    /// Damage at which damaged reaches 1 and the explosion timer starts.
    /// </summary>
    public float maxDamage = 50;
    public float gasCapacity = 100;
    /// <summary>
    /// Gas used per second at full throttle, where accel magnitude is 1.
    /// </summary>
    public float gasConsumption = 10;
    /// <summary>
    /// Radius of the blast search, and the distance at which GetDamage falls to zero; the physical
    /// push uses twice this radius.
    /// </summary>
    public float explosionDistance = 15;
    public float explosionForce = 150000;
    private ParticleSystem smoke;
    private ParticleSystem fire;
    private MeshRenderer meshRenderer;
    
    /// <summary>
    /// Keeps further damage from starting a second ExplosionTimer; only RepairDamage clears it.
    /// </summary>
    private bool timerStarted;

    [Header("INIT DATA")]
    public bool initOnStart;
    public float gasOnStart;
    private CarLights carLights;
    private Transform thisTransform;
    private Floater floater;

    /// <summary>
    /// Subscribes OnCrash and OnDisable unsubscribes it, so a re-enabled car is never subscribed
    /// twice.
    /// </summary>
    void OnEnable(){
		if (hull == null) {
			hull = transform.GetComponent<ImpactDeformable> ();
			meshRenderer = hull.MeshFilter.GetComponent<MeshRenderer> ();
		}

		hull.OnCrash += OnCrash;
	}

    void OnDisable(){
		hull.OnCrash -= OnCrash;
	}

    /// <summary>
    /// Caches components; only cars with both a Usable and a CarItem take their name and paint from
    /// CarItem.
    /// </summary>
    void Awake(){

		thisTransform = transform;
		if (hull == null) {
			hull = transform.GetComponent<ImpactDeformable> ();
		}

        controller = GetComponent<AwesomeController>();
        usable = GetComponentInChildren<Usable>();
        carItem = GetComponent<CarItem>();

        carLights = GetComponentInChildren<CarLights>();
        if(usable != null && carItem != null)
        {
            carName = carItem.title;
            meshRenderer = hull.MeshFilter.GetComponent<MeshRenderer>();
            SetColor(colorNo);
            usable.showName = true;
            usable.overrideName = carItem.title;
            carItem.UpdateUsable();
        }        

        // controller is fetched above because the Gas setter reads controller.playerControlled.
        if (initOnStart) {
            Gas = gasOnStart;
        }
    }
    
    /// <summary>
    /// Fallback for cars that Awake skipped, so the paint and burn code has a renderer.
    /// </summary>
    void Start(){
		if (meshRenderer == null && hull != null) {
			meshRenderer = hull.MeshFilter.GetComponent<MeshRenderer> ();
		}
    }

    /// <summary>
    /// Only owned inventory cars load; each missing key falls back to a full tank, the current
    /// damage, pose or colour. Setting Damage reruns OnDamaged, so loaded damage shows smoke and
    /// lower health at once.
    /// </summary>
    public void LoadData(){

		if (carItem == null || carItem.owned <= 0)
			return;
        
        Gas = Singleton<ASS>.Instance.GetFloat (carName + "_Gas", gasCapacity);
        Damage = Singleton<ASS>.Instance.GetFloat (carName + "_Damage", Damage);

        // Pose is stored as two vectors: index 0 is position, index 1 is Euler rotation.
        Vector3[] posRot = Singleton<ASS>.Instance.GetArray<Vector3> (carName + "_PR", new Vector3[]{ transform.position, transform.rotation.eulerAngles});
        transform.position = posRot [0];
        transform.rotation = Quaternion.Euler (posRot[1]);

        // A negative dot of up with down-vector means the car is tilted past 90 degrees (upside
        // down); a height above 10 also hands it to carItem.PositionCar.
        if (Vector3.Dot(transform.up, Vector3.down) > 0 || transform.position.y > 10)
        {
            carItem.PositionCar();
        }

        colorNo = Singleton<ASS>.Instance.GetInt(carName + "_Color", colorNo);

        SetColor(colorNo);

        GetComponentInChildren<UsableCar>().ShowOnMap(true);
        carItem.UpdateUsable();
    }

    /// <summary>
    /// Writes four keys that LoadData reads back; DestroyCar deletes them plus the _Vert and _Index
    /// keys.
    /// </summary>
    public void SaveData()
    {
        Singleton<ASS>.Instance.SetFloat (carName + "_Gas", Gas);
        Singleton<ASS>.Instance.SetFloat(carName + "_Damage", Damage);
        Singleton<ASS>.Instance.SetArray<Vector3> (carName + "_PR", new Vector3[]{ transform.position, transform.rotation.eulerAngles});
        Singleton<ASS>.Instance.SetInt (carName + "_Color", colorNo);
    }

    public void OnSave()
    {
        if (carItem == null)
            return;
        SaveData();
    }

    /// <summary>
    /// Prepares a newly bought car: repairs it, fills the tank, shows it on the map and makes it
    /// usable.
    /// </summary>
    public void BuyInit()
    {
        RepairDamage();
        Gas = gasCapacity;
        GetComponentInChildren<UsableCar>().ShowOnMap(true);
        usable.enabled = true;
    }

    void OnCrash(ImpactDeformable impactDeformable, Vector3 force){
        // Impact size divided by hull hardness; a force of magnitude 200 on Hardness 10 adds 20.
        Damage += force.magnitude / impactDeformable.Hardness;
    }

    public void OnShot(NPC attacker, float damage)
    {
        // Shots count half, scaled by hardness: 40 damage at Hardness 2 adds 10. OnShotAt goes to
        // other components on this object, with no error if none listens.
        Damage += damage / hull.Hardness * 0.5f;
        SendMessage("OnShotAt", attacker, SendMessageOptions.DontRequireReceiver);
    }

    public void OnExplosion(float damage)
    {
        Damage += damage / hull.Hardness * 0.5f;
    }

    /// <summary>
    /// Every assignment, even of the same value, reruns OnDamaged.
    /// </summary>
    public float Damage
    {
        get
        {
            return this.damage;
        }
        set
        {
            this.damage = value;
            OnDamaged();
        }
    }

	void OnDamaged(){

        damaged = damage / maxDamage;

		if (damaged > 0.5f) {
            if (smoke == null) {
                smoke = Singleton<ParticleManager>.Instance.SpawnFX("carSmoke", transform.position, Quaternion.identity, transform).GetComponent<ParticleSystem>();
                smoke.transform.localPosition = new Vector3(0, 1, 2);
            }
            
            if (smoke != null){
                // Maps damaged 0.5–1 to 0–1, so emission runs 8 to 50; at 0.75 it is 29, and above
                // 1 Lerp clamps it at 50.
                float per = (damaged - 0.5f) / 0.5f;
				smoke.emissionRate = Mathf.Lerp (8, 50, per);
			}


			// Health falls twice as fast as damage rises, floored at 0.4: damaged 0.6 gives 0.8,
			// and from 0.8 on it stays 0.4.
			float health = (1 - damaged)*2;
			if (health < 0.4f)
				health = 0.4f;

			controller.unc.health = health;
            
			if (damaged >= 1 && !timerStarted) {
				StartCoroutine ("ExplosionTimer");
			}
        } else {

			// At half damage or less, any smoke and fire are returned to the pool and full health
			// restored, as happens after a repair.
			if (smoke != null) {
                Singleton<ParticleManager>.Instance.DespawnFX(smoke.transform);
				smoke = null;
			}

			if (fire != null) {
                Singleton<ParticleManager>.Instance.DespawnFX(fire.transform);
				fire = null;
			}

			controller.unc.health = 1f;
		}

		// Service warning only for the player's car, above 70 percent damage.
		if (controller.playerControlled) {
			if (damaged > 0.7f)
                Singleton<UI>.Instance.carUI.ServiceWarning(true);
			else
                Singleton<UI>.Instance.carUI.ServiceWarning(false);
		}

	}

	/// <summary>
	/// Burns for five seconds, then wipes the car's save data, plays the blast and throws the car.
	/// It then damages and pushes everything in range, breaks all four lights and fades the paint
	/// to the burnt colour.
	/// </summary>
	IEnumerator ExplosionTimer(){

		timerStarted = true;

        fire = Singleton<ParticleManager>.Instance.SpawnFX("carFire", transform.position + Vector3.up + Vector3.forward, transform.rotation, transform).GetComponent<ParticleSystem>();
        fire.transform.localRotation = Quaternion.Euler (new Vector3 (0, 0, 0));
        fire.transform.localPosition = new Vector3 (0, 1, 2);

        yield return new WaitForSeconds(5f);
        
        DestroyCar();

        Singleton<ParticleManager>.Instance.SpawnFX("carExplode", transform.position, transform.rotation, 10f);

        MasterAudio.PlaySound3DAtTransformAndForget("carExplode", transform, 1f);

        // The blast centre sits behind the car with a random sideways offset of up to 1.5 units,
        // so the car is pushed forward and off its axis.
        controller.m_rigidbody.AddExplosionForce(explosionForce, transform.position - transform.forward + transform.right * Random.Range(-1.5f, 1.5f), explosionDistance*2);

        if(controller.driver != null){
			controller.driver.Kill ();
		}

        controller.ai.enabled = false;
        controller.unc.Destroyed(true);
        SendMessage("DestroyMessage", SendMessageOptions.DontRequireReceiver);

        Collider[] hits = Physics.OverlapSphere(transform.position, explosionDistance, Singleton<Manager>.Instance.targetLayers);
        foreach (Collider hit in hits)
        {
            // TrafficCar colliders pass OnExplosion up to their parents; all others broadcast it
            // down to their children. Each gets GetDamage with a maximum of 100.
            if (hit.tag == "TrafficCar")
            {
                hit.gameObject.SendMessageUpwards("OnExplosion", GetDamage(100, hit.transform), SendMessageOptions.DontRequireReceiver);
            }
            else
            {
                hit.gameObject.BroadcastMessage("OnExplosion", GetDamage(100, hit.transform), SendMessageOptions.DontRequireReceiver);
            }

            // Force is applied once per collider, so a body with several colliders in range is
            // pushed several times.
            if (hit.attachedRigidbody != null)
                hit.attachedRigidbody.AddExplosionForce(explosionForce, transform.position, explosionDistance * 2);
        }

        if (carLights != null)
        {
            carLights.Hit("FR");
            carLights.Hit("FL");
            carLights.Hit("RR");
            carLights.Hit("RL");
        }

        if (meshRenderer != null) {

			float t = 0;
			// t grows by frame time, so the fade takes about a second. Each frame lerps the
			// current colour by t, and at t of 1 or more the colour lands exactly on burntColor.
			while(t < 1){

				t += Time.deltaTime;

				foreach(Material mat in meshRenderer.materials){
                    mat.color = Color.Lerp(mat.color, Singleton<Manager>.Instance.burntColor, t);
				}

				yield return new WaitForEndOfFrame ();
			}
		}


	}

	/// <summary>
	/// Makes the car unusable; for inventory cars, tells CarInventory and deletes all six keys
	/// stored under carName.
	/// </summary>
	void DestroyCar(){

		if (usable != null) {
			usable.enabled = false;
        }

        if (carItem != null) {
            Singleton<CarInventory>.Instance.CarDestroyed(carItem);

			Singleton<ASS>.Instance.Delete (carName + "_Vert");
			Singleton<ASS>.Instance.Delete (carName + "_Index");
			Singleton<ASS>.Instance.Delete (carName + "_Gas");
            Singleton<ASS>.Instance.Delete(carName + "_Damage");
			Singleton<ASS>.Instance.Delete (carName + "_PR");
			Singleton<ASS>.Instance.Delete (carName + "_Color");

		}

	}

	float GetDamage(float maxDamage, Transform targetTrans){
		float distance = Vector3.Distance(transform.position, targetTrans.position);
		// Full damage at 5 units, falling linearly to zero at explosionDistance. With 15, a target
		// 10 away takes 50; one at 0 gets 150; one whose body reaches in from beyond 15, none.
		float falloff = 1 - (distance - 5f) / (explosionDistance - 5f);
		return Mathf.Max(0f, maxDamage * falloff);
	}

	/// <summary>
	/// Restores a wrecked or damaged car. Body materials get the saved colour, or a random palette
	/// colour for cars without a CarItem, and the rest go white. The hull is repaired and Damage
	/// reset, any floater and broken lights are restored, and the result is saved.
	/// </summary>
	public void RepairDamage(){

		if (usable != null) {
			usable.enabled = true;
		}

		controller.unc.Destroyed (false);

		if (meshRenderer != null) {
			foreach (Material mat in meshRenderer.materials) {

				if (mat.name.Contains ("body")) {
					if(carItem != null)
                        mat.color = carItem.availableColors[colorNo];
                    else
                        mat.color = Singleton<CarManager>.Instance.carColors[Random.Range(0, Singleton<CarManager>.Instance.carColors.Length)];
				} else {
					mat.color = Color.white;
				}


			}
		}

        // Cleared before Damage is reset, so the car can explode again later.
        timerStarted = false;

        hull.Repair(1f);

        // The setter runs OnDamaged, which despawns smoke and fire and sets health back to 1.
        Damage = 0f;

        if (floater != null) {
			Destroy (floater);
		}

		if (carLights != null) {
			carLights.Restore ();
		}

		OnSave ();

	}

    public void MechanicRepair()
    {
        // Tweens hull repair from 0 to 1 over one second, then runs the full RepairDamage.
        LeanTween.value(gameObject, SetRepair, 0, 1, 1).setOnComplete(RepairDamage);
    }

    void SetRepair(float value)
    {
        hull.Repair(value);
    }

	/// <summary>
	/// Pooled cars are repaired when despawned; OnSpawned gives them 20–100 percent of capacity, so
	/// 20 to 100 with a capacity of 100.
	/// </summary>
	public void OnDespawned(){
		RepairDamage ();
	}

	public void OnSpawned(){
        Gas = gasCapacity * Random.Range(0.2f, 1f);
    }

	/// <summary>
	/// Stores the value as given; only the player's car updates the fuel meter, as a fraction of
	/// capacity.
	/// </summary>
	public float Gas {
		get {
			return this.gas;
		}
		set {
			this.gas = value;
			if (controller.playerControlled) {
                Singleton<UI>.Instance.carUI.UpdateMeter(this.gas / gasCapacity);
			}
		}
	}

	public void ConsumeGas(float accel){
		accel = Mathf.Abs (accel);
		// Called per frame; consumption 10, accel -0.5 and a 0.02 s frame use 0.1.
		Gas -= gasConsumption * accel * Time.deltaTime;
	}

	public void FillUp(float amount){

		// The target is capped at capacity: 70 plus 50 with capacity 100 tweens 70 to 100 over one
		// second, then saves.
		float target = Gas + amount;
        if (target > gasCapacity)
            target = gasCapacity;

        LeanTween.value (gameObject, SetGas, Gas, target, 1).setOnComplete (SaveData);

        MasterAudio.PlaySound3DAtTransformAndForget("carFillUp", transform, 1);

    }

    void SetGas(float value)
    {
        Gas = value;
    }

    /// <summary>
    /// Tints each material whose name contains "body" with carItem.availableColors at colorNo, so
    /// callers set colorNo first, as Repaint does.
    /// </summary>
    public void SetColor(int index){
		if (meshRenderer != null) {
			foreach (Material mat in meshRenderer.materials) {

				if (mat.name.Contains ("body")) {
					mat.color = carItem.availableColors [colorNo];
				}
			}
		}
	}

	/// <summary>
	/// Looks the renderer up lazily, since it can run before Awake or Start has cached it.
	/// </summary>
	public void SetColor(Color color){
        if (meshRenderer == null)
        {
            meshRenderer = hull.MeshFilter.GetComponent<MeshRenderer>();
        }

        if (meshRenderer != null) {
			foreach (Material mat in meshRenderer.materials) {

				if (mat.name.Contains ("body")) {
					mat.color = color;
				}
			}
		}
	}

	/// <summary>
	/// Unlike SetColor, also saves, so the new colour survives a reload.
	/// </summary>
	public void Repaint(int index){
		colorNo = index;
        SetColor(colorNo);
        SaveData();
    }

	public void Drown(){
        // Only one Floater is added while the car is in the water; OnTow and RepairDamage remove
        // it.
        if (floater == null){
            MasterAudio.PlaySound3DAtTransformAndForget("waterSplash", transform, 1f);
            floater = gameObject.AddComponent<Floater>();
            floater.amplitude = 0.2f;
            floater.transitionSpeed = 1f;
            floater.Init(-1.5f);
        }
    }

	public void OnTow(){
		if (floater != null) {
			Destroy (floater);
		}
		// Nulled explicitly, so that Drown's null check passes again on the next splash.
		floater = null;
	}

	void OnCollisionEnter(Collision collision){
		if (carLights != null) {
            // sqrMagnitude above 200 means a relative speed of about 14.1 or more.
            if (collision.relativeVelocity.sqrMagnitude > 200) {
				Vector3 collPos = collision.contacts [0].point - thisTransform.position;
				// Contact offset along forward: more than 0.5 units ahead breaks a front light,
				// more than 0.5 behind breaks a rear one, and side hits break none; the right-axis
				// sign picks R or L.
				float dot = Vector3.Dot (collPos, thisTransform.forward);
				if (dot > 0.5f) {
					if (Vector3.Dot (collPos, thisTransform.right) > 0)
						carLights.Hit ("FR");
					else
						carLights.Hit ("FL");
				} else if (dot < -0.5f) {
					if (Vector3.Dot (collPos, thisTransform.right) > 0)
						carLights.Hit ("RR");
					else
						carLights.Hit ("RL");
				}
			
			}
		}
	}

    void OnDestroy()
    {
        // If the player is driving, they leave the car before it goes away.
        if(controller.driver != null && controller.driver.isPlayer)
        {
            Singleton<Manager>.Instance.stoner.ExitCar();
        }
    }
}
