/*
 * Dealer NPC: OnUse passes this dealer to WeedDialogue. The first-meeting flag and last-sale time
 * are stored under keys built from the GameObject's name, so dealers with the same name share
 * state. GotWeed reports stock once replenishTime has passed since the last sale. SellWeed records
 * the sale time, deducts the price and spawns a weed pickup one unit in front. Conversation start
 * and end messages set and clear the player's IsDealing.
 */
using dalreno;
using UnityEngine;

public class DealerLogic : MonoBehaviour {

	public bool firstTime = true;
	public string buyWeedDialogue;

	public int dealLevel;

	public int weedQuantity;
	public int weedPrice;
	public int replenishTime;

	NPCDealer npc;

	void Start () {
		npc = GetComponent<NPCDealer>();
	}

	public bool IsFirstTime()
	{
		return Singleton<ASS>.Instance.GetInt("FT_" + name, 0) < 1;
	}

	public void AlreadyMet()
	{
		Singleton<ASS>.Instance.SetInt("FT_" + name, 1);
	}

	public bool GotWeed()
	{
		// The -1000 default gives a dealer with no recorded sale stock when TimeWorld + 1000
		// exceeds replenishTime; for example, with replenishTime 60 at time 0, 1000 > 60 is true.
		return Singleton<TM>.Instance.TimeWorld - Singleton<ASS>.Instance.GetFloat(name + "_Deal", -1000) > replenishTime;
	}

	public void SellWeed()
	{
		Singleton<ASS>.Instance.SetFloat(name + "_Deal", Singleton<TM>.Instance.TimeWorld);
		Singleton<WL>.Instance.Cash -= weedPrice;
		Singleton<PickupManager>.Instance.Spawn(gameObject.transform.position + gameObject.transform.forward, PickupObject.Type.Weed, weedQuantity);
	}

	public void OnUse (Transform target) {
		Singleton<WeedDialogue>.Instance.Init(this);
	}

	void OnConversationStart(Transform actor)
	{
		NPCPlayer player = actor.gameObject.GetComponent<NPCPlayer>();
		if (player)
		{
			player.IsDealing = true;
		}
	}

	void OnConversationEnd(Transform actor)
	{
		NPCPlayer player = actor.gameObject.GetComponent<NPCPlayer>();
		if (player)
		{
			player.IsDealing = false;
		}
	}
}
