/*
 * Makes a dealer whose hostility toward an attacker builds with each hit and decays over time.
 * Each hit adds 0.1 hate, makes the attacker the AI's person of interest and restarts a CoolDown
 * cycle. After a delay, that cycle clears the target and drains hate until it reaches zero.
 */
using UnityEngine;
using PathologicalGames;
using PixelCrushers.DialogueSystem;


public class NPCDealer : NPCGangster
{
	public DealerLogic logic;

	public float hate;
	
	public float coolDownSpeed = 0.01f;
	public float coolDownStartTime = 5f;
	private float coolDownTimer;

	public override void Awake ()
	{
		logic = GetComponent< DealerLogic >();

		base.Awake();
	}
	
	void Start()
	{
		aiRig.AI.WorkingMemory.SetItem<Vector3>("originalPosition", transform.position);
	}

	public override void IncurDamage(NPC attacker, float damage)
	{
		base.IncurDamage(attacker, damage);
		CancelInvoke("CoolDown");
		hate += 0.1f;
		coolDownTimer = coolDownStartTime;
		if (hate > 0f && attacker != null) {
			aiRig.AI.WorkingMemory.SetItem<GameObject>("personOfInterest", attacker.gameObject);
		}

		// CoolDown starts after coolDownStartTime and repeats every coolDownSpeed seconds,
		// restarting on each hit.
		InvokeRepeating("CoolDown", coolDownStartTime, coolDownSpeed);
	}

	void CoolDown()
	{
		if (hate > 0f) {
			// With defaults, coolDownTimer 5 falls by 0.01 per tick, so 500 ticks pass before hate
			// drains by 0.01 per tick; hate of 0.1 then lasts about 10 more ticks.
			coolDownTimer -= coolDownSpeed;
			if (coolDownTimer <= 0f) {
				hate -= coolDownSpeed;
				aiRig.AI.WorkingMemory.SetItem<GameObject>("personOfInterest", null);
			}
		} else {
			CancelInvoke("CoolDown");
		}
	}

	public void FollowPlayer(bool follow)
	{
		aiRig.AI.WorkingMemory.SetItem<bool>("follow", follow);
	}

	public void OnConversationStart(Transform actor)
	{
		MissionManager.Instance.bossName = usable.GetName();
	}

}
