// The black market's goods as the scene holds them: the six skills (Carjack's page previews the
// car class its next level unlocks, on the Car Anchor of its own preview), two gang outfits, a crew member
// (his NPC prefab and the weapon slot that counts the crew), the HUD's weapon button (icon and
// ammo; a tap switches weapons), and three pickups in the street west of the district's start (cash,
// weed, a level) that the wallet and the shop run on. Blank art.
using System.Linq;
using RAIN.Core;
using UnityEngine;
using UnityEngine.UI;
using GangName = GanglandManager.GangName;

namespace GameHost
{
	public static partial class GameScene
	{
		static partial void BuildShop()
		{
			GameObject dude = Outfits.outfits[0].previewPrefab;
			GameObject carjack = Engine.Prefab("Carjack Preview", typeof(Animator));
			Kit.Add<CarAnchor>("Car Anchor", carjack);
			Skills.skillInventory = new[] { Skill("Capacity", "CAPACITY", Skillz.SkillType.Capacity, 100, dude), Skill("Health", "HEALTH", Skillz.SkillType.Health, 150, dude),
				Skill("Speed", "SPEED", Skillz.SkillType.Speed, 150, dude), Skill("Combat", "COMBAT", Skillz.SkillType.Combat, 200, dude),
				Skill("Hustle", "HUSTLE", Skillz.SkillType.Hustle, 200, dude), Skill("Carjack", "CARJACK", Skillz.SkillType.Carjack, 300, carjack) };

			OutfitItem[] outfits = { Outfit("Crip", GangName.CRIP, 200, dude), Outfit("Blood", GangName.BLOOD, 300, dude) };
			Outfits.outfits = Outfits.outfits.Concat(outfits).ToArray();
			Outfits.textures = Outfits.textures.Concat(outfits.Select(o => o.texture)).ToArray();

			CrewItem homie = Kit.Add<CrewItem>("Homie", Crew.gameObject);
			homie.title = "HOMIE";
			homie.description = "Has your back.";
			homie.icon = Kit.Sprite("Homie");
			homie.price = 300;
			homie.followDistance = 2f;
			// He turns up here when hired.
			homie.transform.position = ShopAt + new Vector3(2f, 0f, -2f);
			homie.crewPrefab = CrewPrefab("Homie Gangster");
			homie.npc = homie.crewPrefab.GetComponent<NPCHired>();
			homie.previewPrefab = dude;
			Crew.crewInventory = new[] { homie };

			// The weapon slot of the crew: a tap on the weapon button with it points the crew at a target.
			GameObject hired = Engine.Prefab("Hired");
			WeaponHired point = hired.AddComponent<WeaponHired>();
			point.type = Weapon.WeaponType.Hired;
			point.animLayer = 2;
			point.weaponIcon = Kit.Sprite("Crew");
			WeaponItem crewSlot = Kit.Add<WeaponItem>("Crew", Weapons.gameObject);
			crewSlot.title = "CREW";
			crewSlot.weaponPrefab = hired;
			crewSlot.hidden = true;
			Weapons.weaponInventory = Weapons.weaponInventory.Concat(new[] { crewSlot }).ToArray();

			Weapons.weaponInventory[0].weaponPrefab.GetComponent<Weapon>().weaponIcon = Kit.Sprite("Fists");
			Button weapon = Kit.Button("Weapon", Hud.gameObject, null, Player.GetComponent<Combat>().SwitchWeapon);
			Weapons.weaponIcon = weapon.image;
			Weapons.bulletCount = Kit.Text("Ammo", weapon.gameObject);

			Pickup("Cash Pickup", PickupObject.Type.Cash, 1000, -30f);
			Pickup("Weed Pickup", PickupObject.Type.Weed, 50, -33f);
			Pickup("Level Pickup", PickupObject.Type.LevelUp, 1, -36f);
		}

		static SkillItem Skill(string name, string title, Skillz.SkillType type, int price, GameObject preview)
		{
			SkillItem s = Kit.Add<SkillItem>(name, Skills.gameObject);
			s.title = title;
			s.description = "Upgrade your " + name.ToLowerInvariant() + ".";
			s.icon = Kit.Sprite(name);
			s.skill = type;
			s.price = price;
			s.previewPrefab = preview;
			s.scale = 1f;
			return s;
		}

		static OutfitItem Outfit(string name, GangName gang, int price, GameObject preview)
		{
			OutfitItem o = Kit.Add<OutfitItem>(name, Outfits.gameObject);
			o.title = name.ToUpperInvariant();
			o.description = "Colours of the " + name + "s.";
			o.icon = Kit.Sprite(name);
			o.texture = new Texture { name = name };
			o.gangName = gang;
			o.price = price;
			o.previewPrefab = preview;
			o.scale = 1f;
			return o;
		}

		/// <summary>A gangster who follows the player: an NPCHired with a body, his fists and a RAIN rig.</summary>
		static GameObject CrewPrefab(string name)
		{
			GameObject g = Engine.Prefab(name, typeof(Rigidbody), typeof(CapsuleCollider), typeof(Animator), typeof(NavMeshAgent), typeof(Body), typeof(SetupBody));
			g.layer = LayerMask.NameToLayer("NPCs");
			g.GetComponent<Rigidbody>().mass = 80f;
			CapsuleCollider c = g.GetComponent<CapsuleCollider>();
			Kit.Person(c);
			g.GetComponent<Animator>().layerCount = 3;
			Kit.Obj("Mesh", g, typeof(SkinnedMeshRenderer));
			Kit.Obj("AI", g, typeof(AIRig));
			Body body = g.GetComponent<Body>();
			body.references.head = Limb("Head", g, 0f, 1.7f);
			body.references.leftHand = Limb("LeftHand", g, -0.4f, 1f);
			body.references.rightHand = Limb("RightHand", g, 0.4f, 1f);
			body.references.leftFoot = Limb("LeftFoot", g, -0.15f, 0.05f);
			body.references.rightFoot = Limb("RightFoot", g, 0.15f, 0.05f);
			g.GetComponent<SetupBody>().weapon = Weapons.weaponInventory[0].weaponPrefab;
			g.GetComponent<SetupBody>().npcTexture = new Texture { name = name };
			NPCHired npc = g.AddComponent<NPCHired>();
			npc.aiType = NPC.AIType.GangsterAI;
			npc.settings = new NPCSettings { isMale = true, health = 120f, remainingHealth = 120f, combat = 40f, speed = 0.6f, fleeHealth = 20f };
			return g;
		}

		static Transform Limb(string name, GameObject parent, float x, float y)
		{
			Transform t = Kit.Obj(name, parent).transform;
			t.localPosition = new Vector3(x, y, 0f);
			return t;
		}

		static void Pickup(string name, PickupObject.Type type, int amount, float x)
		{
			GameObject g = Kit.Obj(name, null, typeof(SphereCollider));
			g.layer = LayerMask.NameToLayer("Ignore Raycast");
			g.transform.position = ShopAt + new Vector3(x, 0f, 0f);
			SphereCollider c = g.GetComponent<SphereCollider>();
			c.isTrigger = true;
			// At chest height: the body's capsule takes it, not the feet's walk sphere as well.
			c.center = new Vector3(0f, 1.2f, 0f);
			c.radius = 0.5f;
			PickupObject p = g.AddComponent<PickupObject>();
			p.type = type;
			p.amount = amount;
		}
	}
}
