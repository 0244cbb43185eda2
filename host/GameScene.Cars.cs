// Issue 10, cars, as the scene holds them: the car prefab (a root with the physics, traffic AI,
// controller, damage, hull and lights; a UniCar child with its wheels, body mesh and hull collider),
// the dealership car for sale beside a gas pump, a street ahead of the lot (a pedestrian, a street
// light, a barrier, a bystander), a cruiser parked across the way out of the lot, a loop of traffic
// nodes with a light west of the lot, the traffic and cruiser prefabs of the car pool, the lighting
// and the camera button.
using System.Collections.Generic;
using PathologicalGames;
using PixelCrushers.DialogueSystem;
using UnityEngine;
using UnityEngine.UI;

namespace GameHost
{
	public static partial class GameScene
	{
		public static CarItem ShopCar;
		public static NPC Pedestrian;
		public static StreetLight Lamp;
		/// <summary>The fights part's PoliceManager (its officer gets out of a cruiser).</summary>
		public static PoliceManager Police;
		public static CruiserAI ParkedCruiser;

		static int Layer(string name) => LayerMask.NameToLayer(name);

		static partial void BuildCars()
		{
			// Effects the cars spawn from the fx pool (the flares come from the lighting pool).
			foreach (string fx in new[] { "carSmoke", "carFire", "carExplode", "carTires", "Electricity", "bloodSpatter" })
				FxPool.CreatePrefabPool(new PrefabPool(Engine.Prefab(fx, typeof(ParticleSystem)).transform));
			EnsureLighting();

			// The camera button cycles the camera modes.
			Kit.Button("Camera", Hud.gameObject, "CAM", MainCamera.GetComponent<GameCamera>().ToggleCameraModes);
			// Touch controls let go when hidden, so a held pedal or stick does not carry over.
			foreach (ETCButton b in UIRoot.carUI.GetComponentsInChildren<ETCButton>(true)) b.gameObject.AddComponent<OnDisableOnUp>();
			Hud.joystick.gameObject.AddComponent<OnDisableMoveEnd>();
			Selector(LayerMask.GetMask("Default", "Traffic AI"));

			// The dealership: one car for sale and a gas pump beside it.
			GameObject preview = Engine.Prefab("Sedan");
			Mesh(preview);
			GameObject shop = Car(Kit.Obj("Sedan Lot"), new Vector3(4f, 0f, 4f), true);
			// Its damage finds the hull on the car itself (the field is left unassigned).
			shop.GetComponent<CarDamage>().hull = null;
			shop.GetComponent<AwesomeTrafficAI>().enabled = false;
			shop.AddComponent<AutoSave>();
			DMM.DMMapIcon icon = shop.AddComponent<DMM.DMMapIcon>();
			icon.iconName = "Your Car";
			icon.enabled = false;
			ShopCar = shop.AddComponent<CarItem>();
			ShopCar.title = "SEDAN";
			ShopCar.description = "Four doors, four wheels.";
			ShopCar.icon = Kit.Sprite("Sedan");
			ShopCar.previewPrefab = preview;
			ShopCar.scale = 1f;
			ShopCar.price = 1000;
			ShopCar.speed = 6f;
			ShopCar.handling = 5f;
			ShopCar.durability = 4f;
			ShopCar.availableColors = new[] { Color.white, Color.red, Color.blue };
			ShopCar.purchaseSprite = Kit.Sprite("Buy");
			ShopCar.driveSprite = Kit.Sprite("Drive");
			CarShop.carInventory = new[] { ShopCar };
			CarShop.gasPrice = 50;
			CarShop.towPrice = 100;
			CarShop.paintPrice = 200;
			PaintRow row = Market.colorSelectRow.AddComponent<PaintRow>();
			row.paintSelectButtons = new PaintSelect[3];
			for (int i = 0; i < 3; i++)
			{
				Button b = Kit.Button("Paint" + i, Market.colorSelectRow, null, null);
				PaintSelect p = row.paintSelectButtons[i] = b.gameObject.AddComponent<PaintSelect>();
				p.bgr = b.image;
				p.owned = Kit.Image("Owned", b.gameObject);
				p.selected = Kit.Image("Selected", b.gameObject);
				b.onClick.AddListener(p.Select);
			}

			GameObject pump = Kit.Obj("Gas Pump", null, typeof(BoxCollider));
			pump.transform.position = new Vector3(9f, 0f, 4f);
			pump.GetComponent<BoxCollider>().center = new Vector3(0f, 1.5f, 4f);
			pump.GetComponent<BoxCollider>().size = new Vector3(2f, 3f, 8f);
			Usable pumpUse = pump.AddComponent<Usable>();
			pumpUse.maxUseDistance = 8f;
			pumpUse.showDriving = true;
			pump.AddComponent<GasStationUsable>();

			// The street ahead of the lot: someone standing in it, a street light, a barrier. The people
			// and the barrier stand under the street's object (a target the aim picks has a parent).
			GameObject street = Kit.Obj("Street");
			Pedestrian = Walker("Pedestrian", street, new Vector3(4f, 0f, 40f)).AddComponent<NPC>();
			Pedestrian.settings = new NPCSettings { health = 100f, remainingHealth = 100f };
			NPC bystander = Walker("Bystander", street, new Vector3(10f, 0f, 110f)).AddComponent<NPC>();
			bystander.settings = new NPCSettings { health = 100f, remainingHealth = 100f };
			GameObject lamp = Kit.Obj("Street Light", null, typeof(CapsuleCollider), typeof(MeshRenderer));
			lamp.transform.position = new Vector3(4f, 0f, 70f);
			Lamp = lamp.AddComponent<StreetLight>();
			Lamp.impulse = 6000f;
			Lamp.mainCollider = lamp.GetComponent<CapsuleCollider>();
			Lamp.mainCollider.center = new Vector3(0f, 2f, 0f);
			Lamp.mainCollider.radius = 0.2f;
			Lamp.mainCollider.height = 4f;
			Lamp.mainRenderer = lamp.GetComponent<MeshRenderer>();
			Lamp.deformedVersion = Kit.Obj("Bent Pole", lamp);
			Lamp.deformedVersion.SetActive(false);
			Lamp.lightObject = Kit.Obj("Lamp", lamp, typeof(Light));
			GameObject barrier = Kit.Obj("Barrier", street, typeof(BoxCollider));
			barrier.layer = Layer("Props");
			barrier.transform.position = new Vector3(4f, 0f, 100f);
			barrier.GetComponent<BoxCollider>().center = Vector3.up;
			barrier.GetComponent<BoxCollider>().size = new Vector3(8f, 2f, 1f);

			BuildTraffic();
		}

		/// <summary>The player's usable selector (one for the scene): the parts add the layers they need.</summary>
		static void Selector(int layers)
		{
			UsableSelectorHUD sel = Player.GetComponentInChildren<UsableSelectorHUD>();
			if (sel == null)
			{
				sel = Kit.Add<UsableSelectorHUD>("Usable Selector", Player);
				sel.radius = 5f;
				GameObject ui = Engine.Prefab("UsableUI", typeof(RectTransform), typeof(Canvas), typeof(CanvasGroup));
				sel.usableUI = ui.AddComponent<UsableUI>();
				sel.usableUI.namePanel = Kit.UI("Name Panel", ui);
				sel.usableUI.noNamePanel = Kit.UI("No Name Panel", ui);
				sel.usableUI.nameText = Kit.Text("Usable Name", sel.usableUI.namePanel);
			}
			sel.targetLayers |= layers;
		}

		static void Mesh(GameObject g)
		{
			g.AddComponent<MeshFilter>().sharedMesh = new Mesh { bounds = new Bounds(Vector3.up, new Vector3(1.8f, 1.4f, 4.2f)) };
			g.AddComponent<MeshRenderer>().sharedMaterials = new[] { new Material { name = "body" }, new Material { name = "glass" } };
		}

		/// <summary>A car on the root given: 1200 kg, rear wheel drive, 30 damage to wreck, 100 gas.</summary>
		static GameObject Car(GameObject root, Vector3 position, bool usable)
		{
			root.transform.position = position;
			root.tag = "TrafficCar";
			root.layer = Layer("Traffic AI");
			Rigidbody rb = root.AddComponent<Rigidbody>();
			rb.mass = 1200f;
			rb.drag = 0.3f;
			AwesomeTrafficAI ai = root.AddComponent<AwesomeTrafficAI>();
			ai.m_rigidbody = rb;
			ai.vehicleLayer = LayerMask.GetMask("Traffic AI");
			ai.obstacleLayers = LayerMask.GetMask("Player", "NPCs", "Traffic AI", "Props");
			ai.m_nextNodeThreshold = 4f;
			ai.m_obstacleCheckDistance = 4f;
			ai.m_obstacleCheckRadius = 1.5f;
			ai.m_vehicleCheckOffset = new Vector3(0f, 0.8f, 0f);
			ai.m_vehicleCheckDistLeftRayOffset = ai.m_vehicleCheckDistRightRayOffset = 0.5f;
			AwesomeController ac = ai.controller = root.AddComponent<AwesomeController>();
			ac.ai = ai;
			ac.m_rigidbody = rb;
			ac.engineSource = root.AddComponent<AudioSource>();
			ac.tireSource = root.AddComponent<AudioSource>();
			CarDamage damage = ac.car = root.AddComponent<CarDamage>();
			damage.maxDamage = 30f;
			damage.gasConsumption = 2f;
			damage.hull = root.AddComponent<ImpactDeformable>();
			CarLights lights = root.AddComponent<CarLights>();
			List<CarLight> list = new List<CarLight>();
			foreach (string n in new[] { "FL", "FR", "RL", "RR" })
			{
				GameObject l = Kit.Obj(n, root, typeof(Light));
				l.transform.localPosition = new Vector3(n[1] == 'L' ? -0.7f : 0.7f, 0.7f, n[0] == 'F' ? 2.1f : -2.1f);
				l.SetActive(false);
				list.Add(new CarLight { carLight = l });
			}
			lights.lights = list.ToArray();
			if (usable) root.AddComponent<Usable>().maxUseDistance = 5f;
			if (usable) root.AddComponent<UsableCar>();

			GameObject uni = Kit.Obj("UniCar", root);
			UniCar car = ac.unc = uni.AddComponent<UniCar>();
			car.driveType = UniCar.DriveType.RWD;
			car.engineTorque = 150f;
			car.brakingPower = 1000f;
			car.centerOfMassTransform = Kit.Obj("COM", uni).transform;
			GameObject body = Kit.Obj("Body", uni);
			Mesh(body);
			GameObject hull = Kit.Obj("Hull", Kit.Obj("Colliders", uni), typeof(BoxCollider));
			hull.tag = "TrafficCar";
			hull.layer = Layer("Traffic AI");
			hull.GetComponent<BoxCollider>().center = new Vector3(0f, 0.9f, 0f);
			hull.GetComponent<BoxCollider>().size = new Vector3(1.8f, 1.2f, 4.2f);
			foreach (string n in new[] { "FL", "FR", "RL", "RR" })
			{
				GameObject w = Kit.Obj("Wheel" + n, uni);
				w.transform.localPosition = new Vector3(n[1] == 'L' ? -0.8f : 0.8f, 0.35f, n[0] == 'F' ? 1.3f : -1.3f);
				WheelCollider wc = w.AddComponent<WheelCollider>();
				wc.radius = 0.35f;
				Kit.Obj("Tire", w).AddComponent<UniWheel>().CorrespondingCollider = wc;
				if (n == "FL") car.frontLeftWheel = wc;
				else if (n == "FR") car.frontRightWheel = wc;
				else if (n == "RL") car.rearLeftWheel = wc;
				else car.rearRightWheel = wc;
			}
			return root;
		}

		static GameObject Cruiser(GameObject root, Vector3 position)
		{
			Car(root, position, false).AddComponent<AwesomeDespawner>();
			root.AddComponent<CruiserAI>();
			ChaseAI chase = root.AddComponent<ChaseAI>();
			chase.obstacleLayers = LayerMask.GetMask("Default", "Props");
			chase.enabled = false;
			return root;
		}

		/// <summary>The plainest NPC body: physics, animator and the parts NPC looks for.</summary>
		static GameObject Walker(string name, GameObject parent, Vector3 position)
		{
			GameObject g = Kit.Obj(name, parent);
			g.transform.position = position;
			g.layer = Layer("NPCs");
			g.AddComponent<Rigidbody>().mass = 80f;
			CapsuleCollider c = g.AddComponent<CapsuleCollider>();
			Kit.Person(c);
			g.AddComponent<Animator>();
			g.AddComponent<NavMeshAgent>();
			g.AddComponent<Body>();
			g.AddComponent<SetupBody>();
			return g;
		}

		/// <summary>The traffic: a loop of nodes west of the lot (counter-clockwise, so the lot is on
		/// the right of the lane toward it), a light on that lane, the pooled cars and the police.</summary>
		static void BuildTraffic()
		{
			Kit.Obj("Traffic System").AddComponent<TrafficSystem>();
			Vector3[] corners = { new Vector3(-10f, 0f, -100f), new Vector3(-10f, 0f, 60f), new Vector3(-150f, 0f, 60f), new Vector3(-150f, 0f, -100f) };
			List<TrafficSystemNode> nodes = new List<TrafficSystemNode>();
			for (int s = 0; s < 4; s++)
			{
				Vector3 a = corners[s], b = corners[(s + 1) % 4];
				GameObject piece = Kit.Obj("Road" + s, null, typeof(TrafficSystemPiece));
				piece.transform.position = (a + b) * 0.5f;
				int steps = Mathf.CeilToInt(Vector3.Distance(a, b) / 20f);
				for (int i = 0; i < steps; i++)
				{
					TrafficSystemNode node = Kit.Add<TrafficSystemNode>("Node" + s + "-" + i, piece);
					node.transform.position = Vector3.Lerp(a, b, (float)i / steps);
					node.transform.rotation = Quaternion.LookRotation(b - a);
					nodes.Add(node);
				}
			}
			for (int i = 0; i < nodes.Count; i++) nodes[i].m_connectedNodes.Add(nodes[(i + 1) % nodes.Count]);

			GameObject cross = Kit.Obj("Crossing", null, typeof(TrafficSystemIntersection));
			GameObject light = Kit.Obj("Traffic Light", cross, typeof(TrafficSystemTrafficLight));
			light.layer = Layer("Ignore Raycast");
			light.transform.position = new Vector3(-10f, 0f, -30f);
			BoxCollider zone = light.AddComponent<BoxCollider>();
			zone.isTrigger = true;
			zone.center = Vector3.up;
			zone.size = new Vector3(4f, 2f, 2f);

			Cars.carLayers = LayerMask.GetMask("Traffic AI");
			Cars.carColors = new[] { Color.gray, Color.green };
			Cars.visibility = Kit.Obj("Visibility Probe", null, typeof(MeshRenderer)).AddComponent<VisibilityChecker>();
			Cars.visibility.transform.localScale = new Vector3(2f, 1.5f, 4.2f);
			GameObject taxi = Car(Engine.Prefab("Hatchback"), Vector3.zero, true);
			taxi.AddComponent<AwesomeDespawner>();
			GameObject cruiser = Cruiser(Engine.Prefab("Cruiser"), Vector3.zero);
			// A cruiser parked across the way out of the lot.
			ParkedCruiser = Cruiser(Kit.Obj("Parked Cruiser"), new Vector3(-3f, 0f, 11f)).GetComponent<CruiserAI>();
			ParkedCruiser.transform.rotation = Quaternion.Euler(0f, 90f, 0f);
			ParkedCruiser.GetComponent<AwesomeTrafficAI>().enabled = false;
			Cars.cars = new[]
			{
				new CarInfo { carInfo = taxi.GetComponent<CarDamage>(), spawnProbability = 1f },
				new CarInfo { carInfo = cruiser.GetComponent<CarDamage>(), spawnProbability = 1f },
			};
		}
	}
}
