// The player's weapons after the fists, as the WeaponInventory holds them in the scene: a bat, a
// pistol and a launcher, each a shop item (WeaponItem) with its weapon prefab, blank art.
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
			Arm(melee, Weapon.WeaponType.Melee, 1.5f, 2f, 25f);
			melee.melee = true;
			melee.animTriggers = new[] { "Swing" };
			melee.hitFX = "batHit";
			melee.hitsPerSecond = 1.5f;
			BoxCollider blade = bat.AddComponent<BoxCollider>();
			blade.center = new Vector3(0f, 0.4f, 0f);
			blade.size = new Vector3(0.1f, 0.8f, 0.1f);
			bat.tag = "Melee";
			melee.collider = blade;

			WeaponGunBase pistol = Gun("Pistol", Engine.Prefab("Pistol").AddComponent<WeaponGunBase>(), Weapon.WeaponType.Gun, 20f, 3f, 12, 96);
			FireFX fx = pistol.fireFX = pistol.gameObject.AddComponent<FireFX>();
			fx.flash = Kit.Obj("Flash", pistol.gameObject);
			fx.playerLight = Kit.Obj("Light", pistol.gameObject, typeof(Light));

			WeaponProjectile launcher = (WeaponProjectile)Gun("Launcher", Engine.Prefab("Launcher").AddComponent<WeaponProjectile>(), Weapon.WeaponType.Projectile, 50f, 0.5f, 1, 10);
			GameObject rocket = Engine.Prefab("Rocket", typeof(Rigidbody), typeof(SphereCollider), typeof(MeshRenderer));
			Projectile p = rocket.AddComponent<Projectile>();
			p.explosionRadius = 5f;
			p.explosionDamage = 50f;
			p.detonationImpactVelocity = 1f;
			p.m_Renderer = rocket.GetComponent<MeshRenderer>();
			p.explosionFX = Engine.Prefab("Explosion");
			rocket.GetComponent<SphereCollider>().radius = 0.1f;
			launcher.projectiles = new[] { rocket.GetComponent<Rigidbody>() };
			launcher.force = new Vector3(20f, 5f, 0f);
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

		static WeaponGunBase Gun(string name, WeaponGunBase gun, Weapon.WeaponType type, float damage, float rate, int magazine, int max)
		{
			Arm(gun, type, 10f, 30f, damage);
			gun.gameObject.AddComponent<MeshRenderer>();
			gun.shootFrom = Kit.Obj("Muzzle", gun.gameObject).transform;
			gun.shootFrom.localPosition = new Vector3(0f, 0f, 0.3f);
			gun.animTrigger = "Shoot";
			gun.accuracy = 0.9f;
			gun.roundsPerSecond = rate;
			gun.reloadTime = 1.5f;
			gun.magazineCapacity = magazine;
			gun.maxCapacity = max;
			gun.shootFX = name.ToLowerInvariant();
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
