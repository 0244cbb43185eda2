// Issue 7, dealing: the usable selector on the player and its label (the HUD's action button),
// the customers (prefab, spawner, pool, the hood and a higher area), the deal panel, the dealer in
// his zone, pickups, the weed field, a gas pump, a map sign and the scene's dialogue helpers.
// In its district (DealingAt): west lies the hood (customers come from its far end), north-west
// the dealer, east the gas pump and its sign, south-east the weed field, far south a street of passers-by.
using System.Linq;
using DMM;
using PixelCrushers.DialogueSystem;
using RAIN.Core;
using UnityEngine;
using UnityEngine.UI;

namespace GameHost
{
	public static partial class GameScene
	{
		public static CustomerManager Customers;
		public static CustomerArea Hood;
		public static DealUI Deal;
		public static NPCDealer Dealer;
		public static WeedSpawner WeedField;
		public static GasStationUsable GasPump;

		static partial void BuildDealing() => Dealing.Build();

		/// <summary>The builders of this part, apart from the other parts' helpers.</summary>
		static class Dealing
		{
			static int NPCLayer => LayerMask.NameToLayer("NPCs");

			internal static void Build()
			{
				Selector(LayerMask.GetMask("Default", "NPCs", "Props", "Traffic AI"));

				NameGenerator names = Manage("NameGenerator").AddComponent<NameGenerator>();
				names.maleAsset = new TextAsset { text = "MARCUS\nDEVON\nTYRELL\nJAMAL" };
				names.femaleAsset = new TextAsset { text = "KEISHA\nMONIQUE\nTASHA" };
				names.lastAsset = new TextAsset { text = "JOHNSON\nWILLIAMS\nBROWN\nJACKSON" };
				DealDialogue deal = Manage("DealDialogue").AddComponent<DealDialogue>();
				deal.hellos = new[] { "Yo, you holding? I need #g." };
				deal.success = new[] { "Good stuff. Pleasure doing business." };
				deal.fails = new[] { "Nah, that's robbery. Forget it." };
				deal.notEnoughs = new[] { "You ain't even got #g? Waste of my time." };
				Manage("WeedDialogue", typeof(WeedDialogue));
				PickupManager pickups = Manage("PickupManager").AddComponent<PickupManager>();
				pickups.pickups = new[] { Pickup("Cash", PickupObject.Type.Cash, 0, null), Pickup("Weed", PickupObject.Type.Weed, 0, null) };

				BuildDealPanel();
				BuildCustomers();
				BuildDealer();
				BuildWorldPickups();
				BuildWeedField();

				GasPump = Spot("Gas Pump", DealingAt + new Vector3(20f, 0f, 0f), null).AddComponent<GasStationUsable>();
				GasPump.GetComponent<Usable>().showDriving = true;
				DMMapIcon pumpIcon = GasPump.gameObject.AddComponent<DMMapIcon>();
				pumpIcon.enabled = false;
				// The sign puts the gas station on the map: its own icon is copied onto the pump's.
				GameObject sign = Spot("Map Sign", DealingAt + new Vector3(12f, 0f, 2f), "Map");
				DMMapIcon signIcon = sign.AddComponent<DMMapIcon>();
				signIcon.iconName = "Gas Station";
				signIcon.visibleOnFullMap = true;
				SetMapIcon setIcon = sign.AddComponent<SetMapIcon>();
				setIcon.initialize = SetMapIcon.Init.OnUse;
				setIcon.targetMapIcon = pumpIcon;
			}

			static void BuildDealPanel()
			{
				GameObject panel = Kit.UI("DealUI", Canvas);
				Deal = panel.AddComponent<DealUI>();
				Deal.percentage = Kit.Text("Deal Chance", panel);
				Deal.price = Kit.Text("Deal Price", panel);
				Deal.quantity = Kit.Text("Deal Quantity", panel);
				Deal.trust = Kit.Text("Deal Trust", panel);
				Deal.fillImage = Kit.Image("Deal Fill", panel);
				Deal.slider = Kit.UIAdd<Slider>("DealSlider", panel);
				Deal.slider.onValueChanged.AddListener(v => Deal.OnSliderMove());
				Kit.Button("Deal", panel, "DEAL", Deal.DealButton);
				Kit.Button("CancelDeal", panel, "CANCEL", Deal.CancelButton);
				panel.SetActive(false);
			}

			/// <summary>An NPC prefab with the parts NPC looks up, an AI rig child, and a bark.</summary>
			static GameObject NPCBody(GameObject g, string iconName)
			{
				g.layer = NPCLayer;
				g.GetComponent<Rigidbody>().mass = 70f;
				CapsuleCollider c = g.GetComponent<CapsuleCollider>();
				Kit.Person(c);
				Kit.Obj("AI", g, typeof(AIRig));
				Usable u = g.GetComponent<Usable>();
				u.maxUseDistance = 3f;
				u.offset = Vector3.up * 2f;
				DMMapIcon icon = g.GetComponent<DMMapIcon>();
				icon.iconName = iconName;
				icon.enabled = false;
				return g;
			}

			static readonly System.Type[] NPCParts = { typeof(Rigidbody), typeof(CapsuleCollider), typeof(Animator), typeof(NavMeshAgent),
				typeof(Body), typeof(SetupBody), typeof(Usable), typeof(BarkStarter), typeof(DMMapIcon) };

			static void BuildCustomers()
			{
				GameObject customer = NPCBody(Engine.Prefab("Customer", NPCParts), "Customer");
				customer.GetComponent<BarkStarter>().conversation = "Game/Bark";
				customer.AddComponent<NPCSDN>();
				customer.AddComponent<CustomerLogic>();
				NPCCustomer npc = customer.AddComponent<NPCCustomer>();
				npc.aiType = NPC.AIType.CustomerAI;
				npc.settings = new NPCSettings { isMale = true, aggressive = false, speed = 0.5f };

				SpawnerManager spawner = Kit.Obj("Spawner Manager", NPCs).AddComponent<SpawnerManager>();
				spawner.poolName = "NPC";
				spawner.npcs = new[] { customer };
				// Spawners start between 40 and 80 m from the player (the quality's NPC distance).
				spawner.helper = Kit.Obj("Spawner Helper", spawner.gameObject, typeof(Rigidbody)).AddComponent<SpawnerHelper>();
				spawner.helper.GetComponent<Rigidbody>().isKinematic = true;
				spawner.helper.enableTrigger = Zone<SphereCollider>("Enable", spawner.helper.gameObject, Vector3.zero);
				spawner.helper.disableTrigger = Zone<SphereCollider>("Disable", spawner.helper.gameObject, Vector3.zero);
				foreach (SphereCollider t in new[] { spawner.helper.enableTrigger, spawner.helper.disableTrigger })
					t.gameObject.AddComponent<TriggerEvent>().helper = spawner.helper;
				foreach (Vector3 at in new[] { new Vector3(-104f, 0f, 0f), new Vector3(0f, 0f, -100f) })
				{
					// A point: what spawns at the edge of the NPC distance is not at once beyond it.
					SphereCollider point = Zone<SphereCollider>(at.x < 0f ? "Hood Spawner" : "Street Spawner", spawner.gameObject, DealingAt + at);
					point.radius = 0.01f;
					point.gameObject.AddComponent<NPCSpawner>();
				}

				Customers = Kit.Obj("Customer Manager", NPCs).AddComponent<CustomerManager>();
				Customers.poolName = "Customers";
				Customers.spawner = spawner;
				BoxCollider hood = Zone<BoxCollider>("Hood", Customers.gameObject, DealingAt + new Vector3(-65f, 0f, 0f));
				hood.size = new Vector3(90f, 4f, 16f);
				Hood = hood.gameObject.AddComponent<CustomerArea>();
				Hood.zoneCollider = hood;
				ShowDialogue welcome = hood.gameObject.AddComponent<ShowDialogue>();
				welcome.initialize = ShowDialogue.Init.OnTriggerEnter;
				welcome.type = ShowDialogue.Type.Alert;
				welcome.message = "The hood. Customers find you here.";
				LuaOnTrigger(hood.gameObject, SetLuaValue.Init.OnTriggerEnter, "true");
				LuaOnTrigger(hood.gameObject, SetLuaValue.Init.OnTriggerExit, "false");
				BoxCollider uptown = Zone<BoxCollider>("Uptown", Customers.gameObject, DealingAt + new Vector3(-60f, 0f, -200f));
				uptown.size = new Vector3(60f, 4f, 60f);
				CustomerArea up = uptown.gameObject.AddComponent<CustomerArea>();
				up.zoneCollider = uptown;
				up.areaLevel = 3;
				up.maxPrice = 40;
				up.marketQuantity = 4;
				Customers.areas = new[] { Hood, up };
				foreach (CustomerArea a in Customers.areas) a.gameObject.SetActive(false);
			}

			static void LuaOnTrigger(GameObject g, SetLuaValue.Init when, string value)
			{
				SetLuaValue set = g.AddComponent<SetLuaValue>();
				set.initialize = when;
				set.type = SetLuaValue.Type.Bool;
				set.variable = "InHood";
				set.value = value;
			}

			static void BuildDealer()
			{
				GameObject manager = Kit.Obj("Dealer Manager", NPCs, typeof(DealerManager));
				GameObject g = NPCBody(Kit.Obj("Dre", manager, NPCParts), "Dealer");
				g.transform.position = DealingAt + new Vector3(-30f, 0f, 30f);
				g.GetComponent<Usable>().overrideName = "Dre";
				g.GetComponent<DMMapIcon>().visibleOnFullMap = true;
				DealerLogic logic = g.AddComponent<DealerLogic>();
				logic.weedQuantity = 10;
				logic.weedPrice = 100;
				logic.replenishTime = 600;
				// After DealerLogic, so the dealer is stored before his conversation starts.
				g.AddComponent<ConversationTrigger>().conversation = "Game/Dealer";
				Dealer = g.AddComponent<NPCDealer>();
				Dealer.aiType = NPC.AIType.DealerAI;
				Dealer.selfInit = true;
				Dealer.settings = new NPCSettings { isMale = true, speed = 1f };
				BoxCollider zone = Zone<BoxCollider>("Dealer Zone", manager, g.transform.position);
				zone.size = new Vector3(12f, 4f, 12f);
				zone.gameObject.AddComponent<DealerZone>().dealer = Dealer;
				ShowDialogue bark = zone.gameObject.AddComponent<ShowDialogue>();
				bark.initialize = ShowDialogue.Init.OnTriggerEnter;
				bark.type = ShowDialogue.Type.Bark;
				bark.actor = g;
				bark.message = "Game/DealerBark";
			}

			/// <summary>Pickups along the way to the weed field; those of the shop's goods when it has a gun and pills.</summary>
			static void BuildWorldPickups()
			{
				Pickup("Level Up", PickupObject.Type.LevelUp, 2, DealingAt + new Vector3(30f, 0f, -12f));
				Weapon gun = Weapons.weaponInventory.Select(i => i.weaponPrefab != null ? i.weaponPrefab.GetComponent<Weapon>() : null).FirstOrDefault(w => w != null && !w.melee);
				if (gun != null)
				{
					Pickup("Gun", PickupObject.Type.Weapon, 0, DealingAt + new Vector3(30f, 0f, -16f)).weapon = gun;
					Pickup("Ammo", PickupObject.Type.Ammo, 24, DealingAt + new Vector3(30f, 0f, -18f)).weapon = gun;
				}
				if (Drugs.drugInventory.Any(d => d.drugName == "Pills")) Pickup("Pills", PickupObject.Type.Health, 2, DealingAt + new Vector3(30f, 0f, -20f));
			}

			static void BuildWeedField()
			{
				WeedField = Kit.Obj("Weed Field").AddComponent<WeedSpawner>();
				BoxCollider area = Zone<BoxCollider>("Weed Area", WeedField.gameObject, DealingAt + new Vector3(30f, 0f, -30f));
				area.size = new Vector3(2f, 1f, 2f);
				WeedField.spawnAreas = new[] { area };
				WeedField.weedPresets = new[] { new WeedInfo { strain = "Kush", weedHarvest = 10, growTime = 30f, scale = 1f } };
				GameObject plant = Engine.Prefab("Weed Plant", typeof(CapsuleCollider), typeof(Usable));
				plant.GetComponent<CapsuleCollider>().isTrigger = true;
				plant.GetComponent<Usable>().maxUseDistance = 3f;
				WeedField.weedPrefab = plant.AddComponent<WeedPlant>();
				WeedField.weedPrefab.plant = Kit.Obj("Plant", plant, typeof(MeshRenderer));
				// Stepping into the field: the sign's line.
				BoxCollider entry = Zone<BoxCollider>("Field Sign", WeedField.gameObject, DealingAt + new Vector3(30f, 0f, -26f));
				entry.size = new Vector3(6f, 4f, 2f);
				ShowDialogue line = entry.gameObject.AddComponent<ShowDialogue>();
				line.initialize = ShowDialogue.Init.OnTriggerEnter;
				line.type = ShowDialogue.Type.Dialogue;
				line.actor = entry.gameObject;
				line.message = "Game/WeedField";
			}

			/// <summary>A trigger collider on its own object, on the Ignore Raycast layer.</summary>
			static T Zone<T>(string name, GameObject parent, Vector3 position) where T : Collider
			{
				T c = Kit.Obj(name, parent).AddComponent<T>();
				c.isTrigger = true;
				c.gameObject.layer = 2;
				c.transform.position = position;
				return c;
			}

			static GameObject Spot(string name, Vector3 position, string label)
			{
				GameObject g = Kit.Obj(name, null, typeof(BoxCollider), typeof(Usable));
				g.transform.position = position;
				BoxCollider c = g.GetComponent<BoxCollider>();
				c.isTrigger = true;
				c.center = Vector3.up;
				c.size = new Vector3(1f, 2f, 1f);
				Usable u = g.GetComponent<Usable>();
				u.overrideName = label;
				u.maxUseDistance = 3f;
				return g;
			}

			/// <summary>A pickup: a prefab when no position is given, else one placed in the world. It floats at
			/// chest height, so only the player's body touches it.</summary>
			static PickupObject Pickup(string name, PickupObject.Type type, int amount, Vector3? position)
			{
				GameObject g = position == null ? Engine.Prefab(name + " Pickup") : Kit.Obj(name + " Pickup");
				g.layer = 2;
				if (position != null) g.transform.position = position.Value;
				SphereCollider c = g.AddComponent<SphereCollider>();
				c.isTrigger = true;
				c.center = Vector3.up;
				c.radius = 0.3f;
				Kit.Obj("Mesh", g, typeof(MeshRenderer));
				PickupObject p = g.AddComponent<PickupObject>();
				p.type = type;
				p.amount = amount;
				return p;
			}
		}
	}
}
