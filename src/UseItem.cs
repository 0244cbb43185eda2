using UnityEngine;
using System.Collections;

/// <summary>
/// The prop and animation of taking a drug. Animation events move the prop through
/// DrugInventory.PositionItem; it is put away after useTime in any case.
/// </summary>
public class UseItem : MonoBehaviour
{
	public GameObject itemPrefab;
	public string animTrigger = "UseItem";
	public Vector3 handOffset;
	public Vector3 mouthOffset;
	public float useTime = 3f;

	private NPC npc;
	private GameObject item;

	public void UseOnce(NPC npc)
	{
		this.npc = npc;
		if (item == null && itemPrefab != null)
		{
			item = Instantiate(itemPrefab);
		}
		if (npc.anim != null)
		{
			npc.anim.SetTrigger(animTrigger);
		}
		PositionItem(1);
		StopCoroutine("PutAway");
		StartCoroutine("PutAway");
	}

	/// <summary>
	/// 0 hides the prop, 1 puts it in the right hand, 2 at the mouth.
	/// </summary>
	public void PositionItem(int no)
	{
		if (item == null || npc == null)
		{
			return;
		}
		item.SetActive(no > 0);
		if (no <= 0)
		{
			return;
		}
		Transform bone = no == 1 ? npc.body.references.rightHand : npc.body.references.head;
		item.transform.SetParent(bone != null ? bone : npc.transform, false);
		item.transform.localPosition = no == 1 ? handOffset : mouthOffset;
	}

	IEnumerator PutAway()
	{
		yield return new WaitForSeconds(useTime);
		PositionItem(0);
	}
}
