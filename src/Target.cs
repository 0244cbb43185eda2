/*
 * Forwards shot damage to an ExplosiveObject on the same object when one exists; the attacker
 * argument is ignored.
 */
using UnityEngine;

public class Target : MonoBehaviour {
    public float heightOffset = 1.0f;
    ExplosiveObject expl;

    void Awake() {

        expl = GetComponent<ExplosiveObject>();  
    }

    public void OnShot(float damage) {

        if (expl != null)
            expl.OnDamage(damage);
    }

    public void OnShot(NPC attacker, float damage) {

        if (expl != null)
            expl.OnDamage(damage);
    }
}
