// The player's weapons after the fists, as the WeaponInventory holds them in the scene: a bat, a
// pistol and a launcher, each a shop item (WeaponItem) with its weapon prefab and blank art. They
// sit in the right hand, which the fight pose (GameScene.Fights.cs) turns a quarter to the right:
// the weapons turn back a quarter so they point where the player faces.
using System.Linq;
using UnityEngine;

namespace GameHost
{
	public static partial class GameScene
	{
		static partial void BuildWeapons()
		{
			GameObject bat = Engine.Prefab("Bat");
			WeaponMelee melee = bat.AddComponent<WeaponMelee>();
			Arm(melee, Weapon.WeaponType.Melee, 1.5f, 2.5f, 25f);
			melee.melee = true;
			melee.animTriggers = new[] { "Swing" };
			melee.hitFX = "batHit";
			melee.hitsPerSecond = 1.5f;
			melee.weaponRotation = new Vector3(0f, -90f, 0f);
			// The bat's length, along its forward, is the collider the swing's clip turns on.
			BoxCollider blade = bat.AddComponent<BoxCollider>();
			blade.center = new Vector3(0f, 0f, 0.6f);
			blade.size = new Vector3(0.15f, 0.15f, 1f);
			bat.tag = "Melee";
			melee.collider = blade;

			WeaponGunBase pistol = Gun(Engine.Prefab("Pistol").AddComponent<WeaponGunBase>(), Weapon.WeaponType.Gun, 25f, 4f, 8, 64);
			pistol.reloadTime = 1.2f;
			FireFX fx = pistol.fireFX = pistol.gameObject.AddComponent<FireFX>();
			fx.flash = Kit.Obj("Flash", pistol.gameObject);
			fx.playerLight = Kit.Obj("Light", pistol.gameObject, typeof(Light));

			WeaponProjectile launcher = (WeaponProjectile)Gun(Engine.Prefab("Launcher").AddComponent<WeaponProjectile>(), Weapon.WeaponType.Projectile, 100f, 1f, 1, 10);
			launcher.reloadTime = 2f;
			GameObject rocket = Engine.Prefab("Rocket", typeof(Rigidbody), typeof(SphereCollider), typeof(MeshRenderer));
			Projectile p = rocket.AddComponent<Projectile>();
			p.explosionRadius = 6f;
			p.explosionDamage = 100f;
			p.explosionForce = 600000f;
			p.detonationImpactVelocity = 2f;
			p.m_Renderer = rocket.GetComponent<MeshRenderer>();
			p.explosionFX = Engine.Prefab("Explosion");
			rocket.GetComponent<SphereCollider>().radius = 0.1f;
			launcher.projectiles = new[] { rocket.GetComponent<Rigidbody>() };
			launcher.force = new Vector3(30f, 2f, 0f);
			launcher.projectileSound = "rocket";

			Weapons.weaponInventory = Weapons.weaponInventory.Concat(new[]
			{
				Item("Bat", "BAT", melee, 100, 0),
				Item("Pistol", "PISTOL", pistol, 250, 50),
				Item("Launcher", "LAUNCHER", launcher, 1000, 200),
			}).ToArray();
		}

		static void Arm(Weapon w, Weapon.WeaponType type, float optimal, float max, float damage)
		{
			w.type = type;
			w.animLayer = 2;
			w.optimalRange = optimal;
			w.maxRange = max;
			w.maxDamage = damage;
			w.targetSpeed = 5f;
			w.weaponIcon = Kit.Sprite(w.name);
		}

		/// <summary>A gun: its body (a renderer), the muzzle it fires from, its magazine and its sounds.</summary>
		static WeaponGunBase Gun(WeaponGunBase gun, Weapon.WeaponType type, float damage, float rate, int magazine, int max)
		{
			Arm(gun, type, 15f, 40f, damage);
			gun.gameObject.AddComponent<MeshRenderer>();
			gun.weaponRotation = new Vector3(0f, -90f, 0f);
			gun.shootFrom = Kit.Obj("Muzzle", gun.gameObject).transform;
			gun.shootFrom.localPosition = new Vector3(0f, 0f, 0.3f);
			gun.animTrigger = "Shoot";
			// A percentage: other shooters hit when a roll of 0 to 100 is within 70% of it.
			gun.accuracy = 80f;
			gun.roundsPerSecond = rate;
			gun.magazineCapacity = magazine;
			gun.maxCapacity = max;
			gun.shootFX = gun.name.ToLowerInvariant();
			gun.reloadFX = "reload";
			gun.cockFX = "cock";
			gun.emptyFX = "empty";
			return gun;
		}

		static WeaponItem Item(string name, string title, Weapon w, int price, int ammoPrice)
		{
			WeaponItem item = Kit.Add<WeaponItem>(name, Weapons.gameObject);
			item.title = title;
			item.description = "A " + title.ToLowerInvariant() + ".";
			item.icon = Kit.Sprite(name);
			item.weaponPrefab = w.gameObject;
			item.price = price;
			item.ammoPrice = ammoPrice;
			return item;
		}
	}
}
