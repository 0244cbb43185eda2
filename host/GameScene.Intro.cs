// Issue 12: time and day/night, the first-run intro, the offer wall, DLC cars. The intro helper
// (under Managers, so saves reach it) starts the game: on a new save at quality above 0 it plays
// the intro sequence (its camera paths raise the later parts as the clips would), else it fades
// in, starts the music and enables the DLC object at once. Also: the day/night lighting with a
// street light and a parked car's lights, the offer button on the store page, and a mission
// whose fly-by intro starts when the player walks into its zone. Its places stand in its district (IntroAt).
using UnityEngine;

namespace GameHost
{
	public static partial class GameScene
	{
		public static IntroHelper Intro;
		public static GameObject DlcObject;
		public static LightingManager Lighting;
		public static CarLights ParkedCarLights;

		static partial void BuildIntro()
		{
			BuildFirstRunIntro();
			BuildLighting();
			BuildFlyby();

			OfferWall wall = Manage("OfferWall").AddComponent<OfferWall>();
			wall.offerButton = Kit.Button("OfferWall", Pages[2], "FREE CASH", wall.ShowOfferWall).gameObject;
		}

		static void BuildFirstRunIntro()
		{
			// The DLC object: off until the intro (or the normal start) turns it on. Nothing here
			// answers its URL: the download fails at once.
			DlcObject = Kit.Obj("DLC");
			DLC dlc = DlcObject.AddComponent<DLC>();
			dlc.BundleURL = "https://dlc.example.invalid/cars.bundle";
			dlc.version = 1;
			// Its van: a traffic car of class 1 (Carjack level 1 takes it), half as likely as the others.
			CarDamage van = Car(Engine.Prefab("Van"), Vector3.zero, true).GetComponent<CarDamage>();
			van.gameObject.AddComponent<AwesomeDespawner>();
			van.carName = "Van";
			van.carClass = 1;
			DlcObject.AddComponent<CarDlc>().cars = new[] { new CarInfo { carInfo = van, carPreview = Engine.Prefab("Van Preview"), spawnProbability = 0.5f } };
			DlcObject.SetActive(false);

			Intro = Manage("IntroHelper").AddComponent<IntroHelper>();
			Intro.npcManager = NPCs;
			Intro.carManager = Cars;
			Intro.camMan = CameraManager;
			Intro.dlc = DlcObject;

			GameObject seq = Kit.UI("Intro", Canvas);
			Intro.introSequence = seq;
			IntroSequence s = seq.AddComponent<IntroSequence>();
			s.helper = Intro;
			s.npc = PlayerNPC;
			s.playerTransform = Player.transform;
			s.playerPos = Kit.Obj("Intro Player Pos").transform;
			// A new game wakes the player at the start, by the car lot.
			s.playerPos.position = new Vector3(-3f, 0f, 0f);
			s.camMan = CameraManager;
			s.npcManager = NPCs;
			s.carManager = Cars;
			s.cg = Kit.Group("Intro Cover", seq, 1f);
			s.subtitle = Kit.Text("Subtitle", seq, "FABRIKAM STUDIO PRESENTS");
			s.logo = Kit.Image("Logo", seq).gameObject;
			s.logo.transform.localScale = Vector3.zero;
			// Part 1 plays no path from code: path 0 plays on start and its end starts part 2; each
			// later path ends by starting the next part; the last wakes the player, fades the
			// music and shows the logo.
			s.paths = new[]
			{
				Path(seq, 0, 10f, true, (8f, "StartPart2")),
				Path(seq, 1, 9f, false, (8f, "StartPart3")),
				Path(seq, 2, 9f, false, (8f, "StartPart4")),
				Path(seq, 3, 8f, false, (2f, "WakeUp"), (5f, "FadeMusic"), (6f, "ShowLogo")),
			};
			seq.SetActive(false);
		}

		static CameraPathAnimator Path(GameObject target, int index, float time, bool onStart, params (float time, string method)[] events)
		{
			CameraPathAnimator p = Kit.Add<CameraPathAnimator>("Intro Path " + index, target);
			p.animationTime = time;
			p.playOnStart = onStart;
			foreach ((float t, string m) in events) p.events.Add(new CameraPathAnimator.PathEvent { time = t, target = target, methodName = m });
			return p;
		}

		/// <summary>The scene's one LightingManager, made by the first part that needs it.</summary>
		static void EnsureLighting()
		{
			if (Lighting != null) return;
			Lighting = Manage("LightingManager").AddComponent<LightingManager>();
			Lighting.flareManager = Kit.Obj("Flares");
			// The flares the code spawns from it: car head and tail lights, police sirens.
			Lighting.pool = Pool("flarePool", Lighting.gameObject, Kit.Blank("HeadFlare"), Kit.Blank("TailFlare"), Kit.Blank("SirenFlare"));
			Lighting.water = Kit.Add<UltimateToonWaterC>("Ocean");
			Quality.ocean = Lighting.water.gameObject;
			// Its water is a trigger: walking in, the player drowns.
			Quality.ocean.layer = LayerMask.NameToLayer("Water");
			Quality.ocean.transform.position = ShoreAt + new Vector3(0f, 0f, -30f);
			BoxCollider sea = Quality.ocean.AddComponent<BoxCollider>();
			sea.isTrigger = true;
			sea.size = new Vector3(1000f, 4f, 40f);
			Quality.ocean.AddComponent<OceanCollider>();
		}

		static void BuildLighting()
		{
			EnsureLighting();

			GameObject lamp = Kit.Obj("Street Light", null, typeof(CapsuleCollider), typeof(MeshRenderer));
			lamp.transform.position = IntroAt + new Vector3(8f, 0f, -4f);
			StreetLight sl = lamp.AddComponent<StreetLight>();
			sl.mainCollider = lamp.GetComponent<CapsuleCollider>();
			sl.mainRenderer = lamp.GetComponent<MeshRenderer>();
			sl.deformedVersion = Kit.Obj("Bent Pole", lamp);
			sl.deformedVersion.SetActive(false);
			sl.lightObject = Kit.Obj("Lamp", lamp, typeof(Light));

			// A parked car's lights: names with an F get head flares, the others tail flares.
			GameObject car = Kit.Obj("Parked Car");
			car.transform.position = IntroAt + new Vector3(-8f, 0f, -4f);
			ParkedCarLights = car.AddComponent<CarLights>();
			ParkedCarLights.lights = new[] { new CarLight { carLight = Kit.Obj("FL", car, typeof(Light)) }, new CarLight { carLight = Kit.Obj("RL", car, typeof(Light)) } };
		}

		/// <summary>The fly-by UI, and a mission whose path raises IntroData.ShowIntro when it
		/// starts; the player starts it by walking into its zone.</summary>
		static void BuildFlyby()
		{
			IntroUI ui = Kit.UIAdd<IntroUI>("Intro UI", UIRoot.gameObject);
			ui.cg = ui.gameObject.AddComponent<CanvasGroup>();
			ui.title = Kit.Text("Intro Title", ui.gameObject);
			ui.title.enabled = false;
			// The UI's start and end actions hold the camera rig off while the fly-by moves the camera.
			ui.gameObject.AddComponent<PixelCrushers.DialogueSystem.SetEnabledOnDialogueEvent>().targets = new Behaviour[] { CameraManager };
			ui.gameObject.SetActive(false);
			UIRoot.introUI = ui;

			// The mission goes in the level-0 template (the missions part may have made it).
			LevelInfo level = Missions.levelList.Find(l => l != null && l.level == 0);
			if (level == null)
			{
				level = Engine.Prefab("Level 0").AddComponent<LevelInfo>();
				Missions.levelList.Add(level);
			}
			GameObject mission = Kit.Obj("Flyby", level.gameObject);
			mission.AddComponent<Mission>().setLevelNumber = 1;
			mission.SetActive(false);
			GameObject fly = Kit.Obj("Flyby Intro", mission);
			IntroData data = fly.AddComponent<IntroData>();
			data.title = "THE BLOCK";
			data.finishCurrentMission = true;
			data.pos1 = Kit.Obj("Camera From", fly).transform;
			data.pos1.position = IntroAt + new Vector3(-20f, 15f, -20f);
			data.pos2 = Kit.Obj("Camera To", fly).transform;
			data.pos2.position = IntroAt + new Vector3(20f, 15f, 20f);
			data.pos2.rotation = Quaternion.Euler(30f, 225f, 0f);
			Path(fly, 0, 0.5f, true, (0f, "ShowIntro"));

			GameObject zone = Kit.Obj("Flyby Zone", null, typeof(BoxCollider));
			zone.layer = LayerMask.NameToLayer("Ignore Raycast");
			zone.transform.position = IntroAt + new Vector3(0f, 0f, -20f);
			BoxCollider box = zone.GetComponent<BoxCollider>();
			box.isTrigger = true;
			box.size = new Vector3(12f, 2f, 2f);
			ExecuteEvent start = zone.AddComponent<ExecuteEvent>();
			start.initialize = ExecuteEvent.Init.OnTriggerEnter;
			start.events = new UnityEngine.Events.UnityEvent();
			start.events.AddListener(() => Missions.StartMission("Flyby"));
		}
	}
}
