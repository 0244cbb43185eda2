/*
 * Moves an aim point (targetTransform) and a crosshair (uiTransform) for the current weapon.
 * Follow stores the player, target, weapon and mode, and picks a height offset by target kind.
 * Update eases the aim point either toward a spot ahead of the player at weapon range, or toward
 * the target until within one unit, then locks on and snaps. UpdateCross places the crosshair on
 * the target or on whatever a line or ray hits, turns it to the camera, spins it and colours it by
 * target health.
 */
using UnityEngine;
using UnityEngine.UI;

public class VisualTargetSystem : MonoBehaviour {
    public Transform targetTransform, uiTransform;
    public Image crossImage;
    public Transform target;
    float targetSpeed = 1f;
    /// <summary>
    /// Height above the target's pivot, along the target's up axis, where the aim point settles.
    /// </summary>
    float heightOffset = 1f;
    public Vector3 offset;
    public LayerMask ignoreLayer;

    Camera mainCam;

    Transform player;

    NPC targetNPC;
    CarDamage targetCar;
    Target targetG;
    Weapon weapon;

    bool lockedOn, follow;
    RG_GameCamera.Modes.UniversalCameraMode cam;

    void Start () {
        mainCam = Camera.main;
        cam = FindObjectOfType<RG_GameCamera.Modes.UniversalCameraMode>();
    }

    public void Follow(Transform player, Transform target, Weapon weapon, bool follow)
    {
        this.player = player;
        this.target = target;
        this.weapon = weapon;
        this.follow = follow;
        
        // A null weapon returns before lockedOn and the target lookups are reset, and Update does
        // nothing while weapon is null.
        if (weapon == null)
            return;

        targetSpeed = weapon.targetSpeed;
       
        lockedOn = false;
        
        if (cam != null)
            cam.AimAt = target;

        if (!follow || weapon.melee)
        {
            // Returning here skips the component lookups, so targetNPC, targetCar and targetG keep
            // the values from an earlier call.
            uiTransform.gameObject.SetActive(false);
           return;
        }

        if (target != null)
        {
            targetNPC = target.GetComponent<NPC>();
            // The car component is read from the target's parent, so a target passed here needs a
            // parent.
            targetCar = target.parent.GetComponent<CarDamage>();
            targetG = target.GetComponent<Target>();
        }
        else
        {
            targetNPC = null;
            targetCar = null;
            targetG = null;
        }

        // NPCs get 1.7 and cars 1.5, and a Target supplies its own offset; any other target keeps
        // the previous heightOffset.
        if (targetNPC != null)
        {
            heightOffset = 1.7f;
        }
        else if (targetCar != null)
        {
          heightOffset = 1.5f;
        }
        else if (targetG != null)
            heightOffset = targetG.heightOffset;
    }

    void Update () 
    {
        if (player == null || weapon == null)
            return;

        if (!follow)
        {
            // The lerp factor is targetSpeed times the frame time: speed 5 at 60 frames per second
            // moves about 8 percent of the remaining gap each frame.
            targetTransform.position = Vector3.Lerp(targetTransform.position, (player.position + player.forward * weapon.maxRange + offset), targetSpeed * Time.deltaTime);
            return;
        }

        UpdateCross();

        if (target != null)
        {
            if (lockedOn)
            {
                targetTransform.position = target.position + target.up * heightOffset;
            }
            else
            {
                targetTransform.position = Vector3.Lerp(targetTransform.position, target.position + target.up * heightOffset, targetSpeed * Time.deltaTime);

               // A squared distance below 1 means within one unit. From then until the next
               // Follow, the aim point sticks to the target exactly.
               if (UT.SqrDistance(targetTransform.position, target.position + target.up * heightOffset) < 1f )
                {
                    lockedOn = true;
                }
            }
        }
        else
        {
            targetTransform.position = Vector3.Lerp(targetTransform.position, (player.position + player.forward * weapon.maxRange + offset), targetSpeed * Time.deltaTime);
        }
    }

    void UpdateCross()
    {
        if (weapon.melee)
            return;

        if (targetNPC != null)
        {
                // An NPC gets the crosshair directly on it, with no line-of-sight check.
                uiTransform.position = target.position + target.up * heightOffset;
        }
        else if (target != null)
        {
            RaycastHit hit;

            // Other targets get the crosshair at the first blocking hit on the line from just
            // ahead of the player; when nothing is hit it stays where it was.
            if (Physics.Linecast(player.position + offset + player.forward, target.position + target.up * heightOffset, out hit, ignoreLayer))
            {
                uiTransform.position = hit.point;
            }
        }
        else
        {
            RaycastHit hit;

            if (Physics.Raycast(player.position + offset + player.forward, player.forward, out hit, weapon.maxRange, ignoreLayer))
            {
                uiTransform.position = hit.point;
            }
            else
            {
                // With no target and no hit within range, the crosshair sits at full weapon range
                // ahead.
                uiTransform.position = (player.position + player.forward * weapon.maxRange + offset);
            }
        }

        if (mainCam != null)
        {
            uiTransform.LookAt(mainCam.transform.position);
        }

        if (crossImage == null)
            return;

        float r = 100;

        if (weapon.type == Weapon.WeaponType.Projectile)
        {
            WeaponProjectile proj = weapon as WeaponProjectile;
            r = r * 2f * proj.GetPower();
        }

        // Spins 100 degrees per second around the view axis.
        crossImage.rectTransform.Rotate(Vector3.forward * Time.deltaTime * 100f);

        // -999 marks that the target has no health to show.
        float health = -999f;

        if (targetNPC != null)
        {
            health = (targetNPC.settings.remainingHealth / targetNPC.settings.health);
        }
        else if(targetCar != null)
        {
            health = 1 - targetCar.damaged;
        }

        if (health != -999f)
        {
            // For example, 0.6 is yellow, and exactly 0.75 is also yellow, because each band is a
            // strict greater-than.
            if (health > 0.75f)
                crossImage.color = Color.green;
            else if (health > 0.5f)
                crossImage.color = Color.yellow;
            else if (health > 0.25f)
                crossImage.color = Color.red;
            else
                crossImage.color = Color.black;
        }
        else
        {
            crossImage.color = Color.white;
        }

        // Shows the crosshair again on the first following frame after Follow hid it.
        if (!uiTransform.gameObject.activeInHierarchy)
        {
            uiTransform.gameObject.SetActive(true);
        }
    }
}
