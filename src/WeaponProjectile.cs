/*
 * Overrides the gun's ShootAction to launch a rigidbody instead of raycasting, scaling its upward
 * impulse by how long the trigger was held since the last automatic shot.
 */
using UnityEngine;
using DarkTonic.MasterAudio;

public class WeaponProjectile : WeaponGunBase
{
    #region Custom properties for projectiles

    [Header("Projectile")]
	public Rigidbody [] projectiles;
	public Vector3 force;
	public string projectileSound;

    private PlaySoundResult sound;

    #endregion

    public override void ShootAction()
    {
        remainingInMagazine--;

        if (npc.isPlayer)
            WeaponInventory.Instance.UpdateUI();

        if (!loopAudio)
        {
            if (this.sound != null)
                this.sound.ActingVariation.Stop();
            this.sound = MasterAudio.PlaySound3DAtTransform(this.shootFX, this.transform);
        }

        Vector3 rot = shootFrom.rotation.eulerAngles;
        rot.z = 0;


        float power = GetPower();

        if (power < 0.5f)
        {
            power = 0.5f;
        }
        else if(power > 1)
        {
            power = 1f;
        }

      Rigidbody bullet = Instantiate(projectiles[Random.Range(0, projectiles.Length)], shootFrom.position, Quaternion.Euler(rot));

        // Only the upward part scales with power; the forward push is always force.x.
        bullet.AddRelativeForce(Vector3.forward * force.x + Vector3.up * force.y * power, ForceMode.Impulse);
        MasterAudio.PlaySound3DAtTransformAndForget(this.projectileSound, bullet.transform);
    }

    public float GetPower()
    {
        // Ratio of elapsed time to the shot interval: at 2 rounds per second, 0.2 s gives 0.4,
        // which ShootAction raises to 0.5, and 0.6 s gives 1.2, clamped to 1. A value of 0 means
        // no shot has been stamped yet and returns full power.
        if (lastShotTime == 0)
            return 1f;
        else
        return (Time.realtimeSinceStartup - lastShotTime) / (1f/roundsPerSecond); 
    }
}
