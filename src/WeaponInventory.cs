/*
 * Tracks which weapons the player owns and the ammo each holds, persisting both per weapon through
 * ASS, and cycles an NPC's equipped weapon in slot order. Slot 0 is the unarmed entry: it is
 * marked owned on load and skipped by RemoveInventory. The Hired slot's owned count mirrors the
 * crew list size. RemoveInventory and RestoreInventory take away and give back everything beyond
 * slot 0.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
using DarkTonic.MasterAudio;
using dalreno;

public class WeaponInventory : Singleton<WeaponInventory> {
    public WeaponItem[] weaponInventory;
    private Vector2[] cache;

    [HideInInspector]
    public WeaponItem activeWeapon;
    private WeaponGunBase activeGun;
    private int activeWeaponNo = -1;

    public int crewCount;

    [Header("UI Elements")]
    public Text bulletCount;
    public Image weaponIcon;

    private Weapon weapon;
    private List<NPCGangster> crewList = new List<NPCGangster>();

    void Awake() {
        for( int i = 0; i < weaponInventory.Length; i++ ) {
            // Each slot gets its own instantiated, inactive weapon object. Saved data is an int
            // pair of owned count and total bullets, defaulting to {0, 0}.
            Weapon w = Instantiate( weaponInventory[i].weaponPrefab ).GetComponent<Weapon>();
            weaponInventory[i].weapon = w;
            weaponInventory[i].previewPrefab = weaponInventory[i].weaponPrefab;
            int[] inventoryPerWeapon = ASS.Instance.GetArray<int>( w.name, new int[] { 0, 0 } );
            if( i == 0 ) {
                //Player's unarmed
                weaponInventory[i].owned = 1;
            } else {
                weaponInventory[i].owned = inventoryPerWeapon[0];
            }
            // The saved total is loaded entirely into the reserve, so ammo that was in the
            // magazine at save time comes back as reserve ammo.
            weaponInventory[i].weapon.remainingBullets = inventoryPerWeapon[1];
            w.gameObject.SetActive( false );
        }
        // The crew slot counts the members who join this run (hires rejoin as they spawn).
        SetCrewCount( crewList.Count );
    }

    /// <summary>
    /// Guns store magazine plus reserve, so 30 loaded and 90 spare save as 120; melee weapons store
    /// 0. The key is the instantiated weapon's name, the same one Awake reads.
    /// </summary>
    public void OnSave() {
        for( int i = 0; i < weaponInventory.Length; i++ ) {
            WeaponItem item = weaponInventory[i];
            int[] inventoryPerWeapon = new int[] { item.owned, 0 };
            if( !item.weapon.melee ) {
                WeaponGunBase iGun = item.weapon as WeaponGunBase;
                if( iGun != null )
                    inventoryPerWeapon[1] = iGun.remainingInMagazine + iGun.remainingBullets;
            }
            ASS.Instance.SetIntArray( item.weapon.name, inventoryPerWeapon );
        }
    }

    /// <summary>
    /// Text is assigned only when it differs. Guns show reserve then magazine, for example "90 -
    /// 30", and the Hired slot shows the crew size.
    /// </summary>
    public void UpdateUI() {
        if( weapon == null || bulletCount == null ) return;

        if( weapon.melee && bulletCount.text != string.Empty ) {
            bulletCount.text = string.Empty;
        } else if( weapon.type == Weapon.WeaponType.Hired ) {
            if( bulletCount.text != crewList.Count.ToString() )
                bulletCount.text = crewList.Count.ToString();
        } else if( activeGun ) {
            string weaponText = GetRemainingBullets();
            if( bulletCount.text != weaponText )
                bulletCount.text = weaponText;
        }
    }

    void SetUIIcon() {
        if( weaponIcon == null || weapon.weaponIcon == null ) return;

        weaponIcon.sprite = weapon.weaponIcon;
    }

    string GetRemainingBullets() {
        return activeGun.remainingBullets + " - " + activeGun.remainingInMagazine;
    }

    public Weapon GetUnarmed( NPC npc ) {
        activeWeaponNo = 0;
        activeWeapon = weaponInventory[0];
        weaponInventory[0].weapon.Setup( npc );
        return activeWeapon.weapon;
    }

    public Weapon GetNextWeapon( NPC npc ) {
        // The search starts after the current slot. From the last slot, it restarts at slot 0.
        if( activeWeaponNo >= weaponInventory.Length - 1 ) activeWeaponNo = -1;

        for( int i = activeWeaponNo + 1; i < weaponInventory.Length; i++ ) {
            if( weaponInventory[i].owned > 0 ) {
                activeWeaponNo = i;
                activeWeapon = weaponInventory[i];
                weaponInventory[i].weapon.Setup( npc );

                return weaponInventory[i].weapon;
            }
        }

        // Nothing owned was found after the current slot, so the index resets to -1 and the search
        // repeats from slot 0, which Awake marks as owned.
        activeWeaponNo = -1;
        return GetNextWeapon( npc );
    }

    public void SetActiveWeapon( Weapon w ) {
        weapon = w;
        GetWeaponGunBase();
        SetUIIcon();
        UpdateUI();
    }

    void GetWeaponGunBase() {
        if( !weapon.melee ) {
            try {
                activeGun = weapon as WeaponGunBase;
            } catch( System.Exception ) {
                activeGun = null;
            }
        } else activeGun = null;
    }

    /// <summary>
    /// Slots are matched by prefab name. Bullets are added to the reserve and clamped to
    /// maxCapacity, so 110 plus 30 with a cap of 120 gives 120. The owned value only applies to an
    /// unowned slot, so it never lowers ownership.
    /// </summary>
    public void AddWeapon( string name, int owned, int bulletCount ) {
        for( int i = 0; i < weaponInventory.Length; i++ ) {
            if( weaponInventory[i].weaponPrefab.name == name ) {
                if( !weaponInventory[i].weapon.melee ) {
                    WeaponGunBase gun = weaponInventory[i].weapon as WeaponGunBase;
                    if( gun != null ) {
                        gun.remainingBullets += bulletCount;
                        if( gun.remainingBullets > gun.maxCapacity ) gun.remainingBullets = gun.maxCapacity;
                    }
                }

                if( weaponInventory[i].owned == 0 && owned > 0 )
                    weaponInventory[i].owned = owned;

                UpdateUI();
                OnSave();
                break;
            }
        }
    }

    public void RemoveInventory() {
        // The owned count and reserve ammo of slots 1 and up are parked as floats in a Vector2 per
        // slot, then zeroed. Slot 0 keeps its state, and each crew member runs AfterDeathRoutine.
        cache = new Vector2[weaponInventory.Length];

        for( int i = 1; i < weaponInventory.Length; i++ ) {
            cache[i] = new Vector2( weaponInventory[i].owned, weaponInventory[i].weapon.remainingBullets );
            weaponInventory[i].owned = 0;
            weaponInventory[i].weapon.remainingBullets = 0;
        }

        foreach( var i in crewList ) {
            i.AfterDeathRoutine();
        }

        OnSave();
        UpdateUI();
    }

    public void RestoreInventory() {
        // Without an earlier RemoveInventory the cache is null, and only the save and UI refresh
        // happen.
        if( cache != null ) {
            for( int i = 1; i < cache.Length; i++ ) {
                weaponInventory[i].owned = (int)cache[i].x;
                weaponInventory[i].weapon.remainingBullets = (int)cache[i].y;
            }
        }

        OnSave();
        UpdateUI();
    }

    public void AddToCrew( NPCGangster crewNPC ) {
        // Duplicates are ignored. Because the Hired slot's owned count follows the list size,
        // GetNextWeapon skips that slot while the crew is empty.
        if( !crewList.Contains( crewNPC ) ) crewList.Add( crewNPC );
        SetCrewCount( crewList.Count );
        UpdateUI();
    }

    public void RemoveFromCrew( NPCGangster crewNPC ) {
        crewList.Remove( crewNPC );
        SetCrewCount( crewList.Count );
        UpdateUI();
    }

    /// <summary>
    /// Only the first slot of type Hired is updated.
    /// </summary>
    void SetCrewCount( int count ) {
        for (int i = 0; i < weaponInventory.Length; i++) {
            if (weaponInventory[i].weapon.type == Weapon.WeaponType.Hired) {
                weaponInventory[i].owned = count;
                break;
            }
        }
    }
}
