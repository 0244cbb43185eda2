// Fights, NPCs, gangs and police as the scene holds them: the clips' events of the fighters'
// Animators, the player's fight pose, the NPC prefabs (a gangster of each gang, a customer, a
// police officer), the police, the spawners and the simulator, and in the fights' district (FightsAt)
// the fight ground: two gangsters, four pedestrians, explosive barrels, a parked car before a hydrant;
// east of it a crew zone where a homie joins the player and a passer-by turns on him.
using System.Collections.Generic;
using DMM;
using PathologicalGames;
using PixelCrushers.DialogueSystem;
using RAIN.Core;
using RAIN.Entities;
using RAIN.Navigation.Waypoints;
using RootMotion.FinalIK;
using UnityEngine;
using GangName = GanglandManager.GangName;

namespace GameHost
{
	public static partial class GameScene
	{
		public static GameObject FightGround;
		public static NPCGangster Blood, Crip, Homie, Rival;
		public static NPCCustomer[] Pedestrians;
		public static GameObject FightCar, Hydrant;
		public static ExplosiveObject[] Barrels;
		/// <summary>The NPC prefabs: a gangster of each gang, the customer, the police officer.</summary>
		public static Dictionary<string, GameObject> NPCPrefabs = new Dictionary<string, GameObject>();
		public static SpawnerManager Spawner;
		public static HoodSpawner HoodSpawn;
		public static GangSpawner GangSet;
		static Dictionary<string, AnimationEvent[]> clips;

		static partial void BuildFights()
		{
			// The attack clips turn a hand, a foot or the weapon's collider on, then off.
			clips = new Dictionary<string, AnimationEvent[]>();
			foreach (KeyValuePair<string, int> c in new Dictionary<string, int> { { "PunchLeft", 0 }, { "PunchRight", 1 }, { "Hook", 1 }, { "Kick", 3 }, { "Swing", -1 } })
				clips[c.Key] = new[] { new AnimationEvent { time = 0.15f, functionName = "EnableWeaponCollider", intParameter = c.Value }, new AnimationEvent { time = 0.35f, functionName = "DisableWeaponCollider" } };
			Player.GetComponent<Animator>().clipEvents = clips;
			Pose(Player.GetComponent<Body>());
			// The spawners and the simulator find the player by the "Player" tag on his model.
			Kit.Obj("Model", Player).tag = "Player";
			// Blasts reach the player, the NPCs, the cars and the props (NPC.OnExplosion shakes the
			// player's camera; explosive props set each other off).
			Manager.targetLayers = LayerMask.GetMask("Player", "NPCs", "Props", "Traffic AI");
			Manager.burntColor = Color.black;
			// The game-over panel's Hide clip ends with the panel off.
			UIRoot.deadUI.GetComponent<Animator>().clipEvents["Hide"] = new[] { new AnimationEvent { time = 0.5f } };
			// The HUD's weapon button (icon and ammo); the shop's part may have made it already.
			if (Weapons.bulletCount == null)
			{
				UnityEngine.UI.Button weapon = Kit.Button("Weapon", Hud.gameObject, null, Player.GetComponent<Combat>().SwitchWeapon);
				Weapons.weaponIcon = weapon.image;
				Weapons.bulletCount = Kit.Text("Ammo", weapon.gameObject);
			}
			// The wanted bars start with none shown (level 0).
			foreach (WantedBar bar in new[] { Gangland.policeBar, Gangland.cripBar, Gangland.bloodBar, Gangland.cholloBar })
				foreach (UnityEngine.UI.Image step in bar.bars) step.gameObject.SetActive(false);
			foreach (string fx in new[] { "bloodSpatterShot", "MetalHole", "DirtHole", "ConcreteHole", "WaterFountain", "bloodSpatter" })
				FxPool.CreatePrefabPool(new PrefabPool(Kit.Blank(fx)));

			GameObject fists = Weapons.weaponInventory[0].weaponPrefab, pistol = Weapons.transform.Find("Pistol").GetComponent<WeaponItem>().weaponPrefab;
			foreach (GangName g in new[] { GangName.BLOOD, GangName.CRIP, GangName.CHOLLO })
				NPCPrefab(g + " Gangster", typeof(NPCGangster), NPC.AIType.GangsterAI, g, fists);
			NPCPrefab("Customer", typeof(NPCCustomer), NPC.AIType.CustomerAI, GangName.NONE, null);
			NPCPrefab("Police", typeof(NPCGangster), NPC.AIType.PoliceAI, GangName.POLICE, pistol);
			NPCPrefab("Hood Gangster", typeof(NPCGangster), NPC.AIType.GangsterAI, GangName.BLOOD, fists).AddComponent<NPCDespawn>();

			Police = Manage("PoliceManager").AddComponent<PoliceManager>();
			GameObject[] cops = { NPCPrefabs["Police"] };
			Police.wantedLevel = new[] { new PoliceManager.WantedLevel { police = new GameObject[0] }, new PoliceManager.WantedLevel { police = cops, maxPolice = 2 }, new PoliceManager.WantedLevel { police = cops, maxPolice = 3 } };

			NPCSimulator sim = Kit.Obj("NPC Simulator", NPCs, typeof(AIRig)).AddComponent<NPCSimulator>();
			sim.aiRig = sim.GetComponent<AIRig>();
			sim.colliderLayer = LayerMask.GetMask("Default", "Props");

			// Pedestrians come from spawn points 40 to 80 m from the player (the helper's rings).
			// The one SpawnerManager (a singleton): the dealing part's, when it made one.
			Spawner = Object.FindObjectOfType<SpawnerManager>();
			if (Spawner == null)
			{
				Spawner = Kit.Add<SpawnerManager>("Spawner Manager", NPCs);
				Spawner.poolName = "NPCs";
				Spawner.npcs = new[] { NPCPrefabs["Customer"] };
				Spawner.helper = Kit.Add<SpawnerHelper>("Spawner Helper", NPCs);
				Spawner.helper.gameObject.AddComponent<Rigidbody>().isKinematic = true;
				Spawner.helper.enableTrigger = Ring("Enable");
				Spawner.helper.disableTrigger = Ring("Disable");
			}
			Spawner.maxActiveNPC = 8;
			int i = 0;
			foreach (Vector3 p in new[] { new Vector3(55f, 0f, 0f), new Vector3(-55f, 0f, 5f), new Vector3(0f, 0f, 60f), new Vector3(5f, 0f, -60f) })
			{
				GameObject point = Kit.Obj("Spawn Point " + ++i, Spawner.gameObject, typeof(NPCSpawner));
				point.layer = 2;
				point.transform.position = FightsAt + p;
				point.AddComponent<SphereCollider>().isTrigger = true;
			}
			// The hood's own gangsters, from points (off until near) it turns on within 70 m of the player.
			HoodSpawn = Kit.Add<HoodSpawner>("Hood", NPCs);
			HoodSpawn.poolName = "Hood";
			HoodSpawn.npcs = new[] { NPCPrefabs["Hood Gangster"] };
			HoodSpawn.maxActiveNPC = 3;
			foreach (Vector3 p in new[] { new Vector3(-45f, 0f, -45f), new Vector3(-50f, 0f, -40f) })
			{
				NPCSpawner point = Kit.Add<NPCSpawner>("Hood Point", HoodSpawn.gameObject);
				point.transform.position = FightsAt + p;
				point.enabled = false;
			}
			// A gang's set: its members walk the waypoint network named after it.
			GangSet = Kit.Add<GangSpawner>("Blood Set", NPCs);
			GangSet.poolName = "Gangs";
			GangSet.npcs = new[] { NPCPrefabs["BLOOD Gangster"] };
			GangSet.totalNumber = 3;
			WaypointSet set = GangSet.gameObject.AddComponent<WaypointRig>().WaypointSet;
			for (int w = 0; w < 4; w++)
				set.Waypoints.Add(new Waypoint { position = FightsAt + new Vector3(-40f + 6f * (w % 2), 0f, 40f + 6f * (w / 2)), connections = new List<int> { (w + 1) % 4 } });

			FightGround = Kit.Obj("Fight Ground");
			Blood = Place<NPCGangster>("BLOOD Gangster", "Blood", -20f, 0f, 90f);
			Crip = Place<NPCGangster>("CRIP Gangster", "Crip", -20f, 4f, 90f);
			// Their deaths count as the gangsters the missions ask for.
			Blood.gameObject.AddComponent<OnDieTrigger>();
			Crip.gameObject.AddComponent<OnDieTrigger>();
			Pedestrians = new NPCCustomer[4];
			for (int n = 0; n < 4; n++) Pedestrians[n] = Place<NPCCustomer>("Customer", "Pedestrian " + (n + 1), -22f, -13f - 2f * n, 0f);
			FightCar = Prop("Parked Car", -30f, -10f, new Vector3(1.8f, 1.5f, 4f), typeof(Rigidbody), typeof(MeshFilter), typeof(MeshRenderer), typeof(ImpactDeformable), typeof(AwesomeTrafficAI), typeof(AwesomeController));
			FightCar.tag = "TrafficCar";
			FightCar.layer = LayerMask.NameToLayer("Traffic AI");
			FightCar.GetComponent<Rigidbody>().mass = 1200f;
			FightCar.GetComponent<ImpactDeformable>().Hardness = 10f;
			AwesomeController drive = FightCar.GetComponent<AwesomeController>();
			drive.ai = FightCar.GetComponent<AwesomeTrafficAI>();
			drive.ai.enabled = false;
			drive.m_rigidbody = FightCar.GetComponent<Rigidbody>();
			// Parked: its wheels' controller is off.
			drive.unc = Kit.Add<UniCar>("UniCar", FightCar);
			drive.unc.enabled = false;
			FightCar.AddComponent<CarDamage>().carName = "Parked Car";
			// The hydrant sits two below its root (it removes the root), just west of the car.
			Hydrant = Kit.Obj("Hydrant", Kit.Obj("Hydrant Base", Kit.Obj("Hydrant Root", FightGround)), typeof(Rigidbody), typeof(MeshRenderer));
			Hydrant.transform.position = FightsAt + new Vector3(-31.2f, 0f, -10f);
			Hydrant.layer = LayerMask.NameToLayer("Props");
			BoxCollider h = Hydrant.AddComponent<BoxCollider>();
			h.center = new Vector3(0f, 0.4f, 0f);
			h.size = new Vector3(0.3f, 0.8f, 0.3f);
			Hydrant.AddComponent<Hydrant>().rigid = Hydrant.GetComponent<Rigidbody>();
			Hydrant.GetComponent<Rigidbody>().isKinematic = true;
			Barrels = new[] { Barrel("Barrel", -29f, -14f), Barrel("Barrel 2", -29f, -18f) };

			// Entering the crew zone: the homie comes over and protects the player; the passer-by
			// turns Blood and goes for him.
			GameObject zone = Prop("Crew Zone", 20f, 0f, new Vector3(4f, 2f, 4f));
			zone.layer = 2;
			zone.GetComponent<BoxCollider>().isTrigger = true;
			Homie = Place<NPCGangster>("CHOLLO Gangster", "Homie", 26f, 0f, -90f);
			Rival = Place<NPCGangster>("CHOLLO Gangster", "Rival", 27f, 3f, -90f);
			Rival.settings.ownGangName = GangName.NONE;
			MoveNPC move = zone.AddComponent<MoveNPC>();
			move.initialize = MoveNPC.Init.OnTriggerEnter;
			move.type = MoveNPC.Type.SetPosition;
			move.npc = Homie;
			move.targetWaypoint = Kit.Obj("Meet Point", zone).transform;
			move.targetWaypoint.position = FightsAt + new Vector3(21f, 0f, -1.5f);
			Follow(zone, NPCGangster.FollowType.Protect, Homie, 2f);
			Follow(zone, NPCGangster.FollowType.Attack, Rival, 1f);
			SetGang gang = zone.AddComponent<SetGang>();
			gang.initialize = SetGang.Init.OnTriggerEnter;
			gang.gangName = GangName.BLOOD;
			gang.npcs = new NPC[] { Rival };
		}

		/// <summary>Hands and the right foot as the fight clips hold them: reaching forward.</summary>
		static void Pose(Body body)
		{
			body.references.rightHand.localPosition = new Vector3(0.15f, 1.3f, 0.2f);
			body.references.rightHand.localRotation = Quaternion.Euler(0f, 90f, 0f);
			body.references.leftHand.localPosition = new Vector3(-0.15f, 1.3f, 0.2f);
			body.references.leftHand.localRotation = Quaternion.Euler(0f, -90f, 0f);
			body.references.rightFoot.localPosition = new Vector3(0.1f, 0.4f, 0.75f);
		}

		static SphereCollider Ring(string name)
		{
			SphereCollider s = Kit.Obj(name, Spawner.helper.gameObject, typeof(TriggerEvent)).AddComponent<SphereCollider>();
			s.isTrigger = true;
			s.gameObject.layer = 2;
			s.GetComponent<TriggerEvent>().helper = Spawner.helper;
			return s;
		}

		static GameObject NPCPrefab(string name, System.Type type, NPC.AIType ai, GangName gang, GameObject weapon)
		{
			GameObject g = Engine.Prefab(name, typeof(Rigidbody), typeof(Animator), typeof(NavMeshAgent), typeof(Body), typeof(BipedIK),
				typeof(SetupBody), typeof(Usable), typeof(BarkStarter), typeof(DMMapIcon), typeof(NPCSDN));
			g.layer = LayerMask.NameToLayer("NPCs");
			g.GetComponent<Rigidbody>().mass = 70f;
			CapsuleCollider c = g.AddComponent<CapsuleCollider>();
			Kit.Person(c);
			g.GetComponent<Animator>().layerCount = 3;
			g.GetComponent<Animator>().clipEvents = clips;
			Body body = g.GetComponent<Body>();
			foreach (string bone in new[] { "head", "leftHand", "rightHand", "leftFoot", "rightFoot" })
				typeof(RootMotion.BipedReferences).GetField(bone).SetValue(body.references, Kit.Obj(bone, g).transform);
			body.references.head.localPosition = new Vector3(0f, 1.7f, 0f);
			body.references.leftFoot.localPosition = new Vector3(-0.1f, 0.05f, 0f);
			Pose(body);
			g.GetComponent<SetupBody>().weapon = weapon;
			g.GetComponent<DMMapIcon>().iconName = gang == GangName.POLICE ? "Police" : gang == GangName.NONE ? "Customer" : "Gangster";
			Kit.Obj("AI", g, typeof(AIRig), typeof(EntityRig));
			if (type == typeof(NPCCustomer)) g.AddComponent<CustomerLogic>();
			NPC npc = (NPC)g.AddComponent(type);
			npc.aiType = ai;
			npc.settings = new NPCSettings { ownGangName = gang, isMale = true, fleeHealth = 30f, combat = 8f, waypointNetwork = "Blood Set" };
			return NPCPrefabs[name] = g;
		}

		/// <summary>A prefab's NPC placed on the fight ground (it sets itself up where it stands).</summary>
		static T Place<T>(string prefab, string name, float x, float z, float turn) where T : NPC
		{
			GameObject g = Object.Instantiate(NPCPrefabs[prefab], FightsAt + new Vector3(x, 0f, z), Quaternion.Euler(0f, turn, 0f), FightGround.transform);
			g.name = name;
			if (g.GetComponent<T>() is NPCGangster gangster) gangster.selfInit = true;
			return g.GetComponent<T>();
		}

		static GameObject Prop(string name, float x, float z, Vector3 size, params System.Type[] types)
		{
			GameObject g = Kit.Obj(name, FightGround, types);
			g.transform.position = FightsAt + new Vector3(x, 0f, z);
			BoxCollider b = g.AddComponent<BoxCollider>();
			b.center = new Vector3(0f, size.y * 0.5f, 0f);
			b.size = size;
			return g;
		}

		/// <summary>An explosive barrel: shots reach it through its Target; it blows at 25 damage.</summary>
		static ExplosiveObject Barrel(string name, float x, float z)
		{
			GameObject g = Prop(name, x, z, new Vector3(0.8f, 1.4f, 0.8f), typeof(Rigidbody), typeof(MeshRenderer), typeof(DMMapIcon));
			g.tag = "Target";
			g.layer = LayerMask.NameToLayer("Props");
			g.GetComponent<Rigidbody>().isKinematic = true;
			g.GetComponent<DMMapIcon>().iconName = "Barrel";
			g.GetComponent<DMMapIcon>().visibleOnFullMap = true;
			ExplosiveObject e = g.AddComponent<ExplosiveObject>();
			e.explosionRadius = 6f;
			e.explosionDamage = 100f;
			e.explosionForce = 50000f;
			e.explosionFX = Engine.Prefab("Blast");
			g.AddComponent<Target>().heightOffset = 0.7f;
			return e;
		}

		static void Follow(GameObject zone, NPCGangster.FollowType type, NPCGangster npc, float distance)
		{
			SetTargetNPC s = zone.AddComponent<SetTargetNPC>();
			s.initialize = SetTargetNPC.Init.OnTriggerEnter;
			s.type = type;
			s.npc = npc;
			s.targetName = "Player";
			s.followDistance = distance;
		}
	}
}
