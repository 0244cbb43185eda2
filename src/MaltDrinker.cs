/*
 * About three NPCs in ten become drinkers, with roughly 30% odds. A drinker is made aggressive
 * with 80 health, fleeing at 10. When it dies it drops a malt liquor bottle beside itself and
 * plays a bottle sound.
 */
using DarkTonic.MasterAudio;
using UnityEngine;
using dalreno;

public class MaltDrinker : MonoBehaviour
{
    public bool isDrinker;

    // Use this for initialization
    void Start()
    {
        isDrinker = Random.Range(0f, 1f) > 0.7f;

        if (isDrinker)
        {
            NPC npc = gameObject.GetComponent<NPC>();
            npc.settings.aggressive = true;
            npc.settings.fleeHealth = 10;
            npc.settings.health = 80;
            npc.settings.remainingHealth = 80;
        }
    }

    public void DeadMessage()
    {
        if (isDrinker)
        {
            Vector3 side = Random.Range(0f, 1f) > 0.5f ? transform.right : -transform.right;
            // 270 degrees on x lays the bottle over; y spins it randomly.
            Vector3 angle = new Vector3(270f, Random.Range(0, 360), 0f);
            Instantiate(Singleton<PrefabSpawner>.Instance.GetPrefab("maltLiquor"), transform.position + side, Quaternion.Euler(angle));

            MasterAudio.PlaySound3DAtTransformAndForget("kickBottle", transform);
        }
    }
}
