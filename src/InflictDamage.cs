/*
 * Subtracts damage from an NPC's Health every interval seconds, looking the NPC up by GameObject
 * name when none is assigned.
 */
using UnityEngine;
using System.Collections;

public class InflictDamage : MonoBehaviour {
	public string npcName;
	public NPC npc;
	public float damage = 1f;
	public float interval = 1f;

	void Start () {
		if(npc==null){
			GameObject go = GameObject.Find(npcName);
			if(go!=null){
				npc = go.GetComponent<NPC>();
			}
		}
		StartCoroutine("Damage");
		
	}

	IEnumerator Damage(){
		// The enabled check runs before each wait, so one more hit lands if the component is
		// disabled mid-wait.
		while(enabled == true){
			yield return new WaitForSeconds(interval); 
			npc.Health -=damage;
		}
	}

}
