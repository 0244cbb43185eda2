// Build index 1, the game scene, as its scene file holds it: the camera, the managers and pools
// (this file), the UI (GameScene.UI.cs) and the player (GameScene.Player.cs). Later parts add
// their content in their own files through the partial hooks, which Build calls last, still
// before any Awake (as everything in a scene file); they find the shared objects in the fields.
using System.Collections.Generic;
using PathologicalGames;
using PixelCrushers.DialogueSystem;
using RG_GameCamera;
using RG_GameCamera.Modes;
using UnityEngine;
using UnityEngine.Audio;

namespace GameHost
{
	public static partial class GameScene
	{
		/// <summary>"Managers": the game's managers sit under it; its AutoSave broadcasts OnSave to them.</summary>
		public static GameObject Managers;
		/// <summary>"NPC Manager": where the NPC spawners and managers go (the intro turns it off).</summary>
		public static GameObject NPCs;
		public static Manager Manager;
		public static InputR InputR;
		public static Camera MainCamera;
		public static CameraManager CameraManager;
		public static Skillz Skills;
		public static WeaponInventory Weapons;
		/// <summary>The shop's inventories (the market reads all of them when it opens; the HUD's drug
		/// list reads Drugs at start): empty but for the civilian outfit; the shop parts fill them.</summary>
		public static DrugInventory Drugs;
		public static OutfitInventory Outfits;
		public static CarInventory CarShop;
		public static CrewInventory Crew;
		public static CarManager Cars;
		public static GanglandManager Gangland;
		public static QualityManager Quality;
		public static GameSettings Settings;
		public static TaskManager Tasks;
		public static MissionManager Missions;
		public static GameStateManager GameState;
		public static DialogueManager Dialogue;
		/// <summary>The pools the code looks up by name: "fxPool" (ParticleManager) and "UIPool" (Barkable).</summary>
		public static SpawnPool FxPool, UIPool;
		public static Transform Hospital;

		// The world is the full map's square, within 500 m of the origin. Each part's places stand in a
		// district of their own, out of reach of each other's triggers, spawners and people; the car lot
		// and the traffic are at the start (the origin). Past x = 100 lies the hood across the bridge
		// (outfits are changed only west of it): the dealing, the fights and the shop's street.
		public static readonly Vector3 DealingAt = new Vector3(330f, 0f, 300f), DrugsAt = new Vector3(-380f, 0f, -150f),
			MissionsAt = new Vector3(-280f, 0f, 250f), FightsAt = new Vector3(400f, 0f, 0f), OptionsAt = new Vector3(80f, 0f, -200f),
			ShopAt = new Vector3(330f, 0f, -300f), IntroAt = new Vector3(-150f, 0f, -330f);
		/// <summary>A shore, south of the start: the ocean lies along the world's south edge, 10 m on.</summary>
		public static readonly Vector3 ShoreAt = new Vector3(0f, 0f, -450f);

		public static void Build()
		{
			BuildCamera();
			BuildMap();
			BuildManagers();
			BuildWeapons();
			BuildUI();
			BuildPlayer();
			BuildShop();
			BuildDrugs();
			BuildDealing();
			BuildMissions();
			BuildFights();
			BuildCars();
			BuildOptions();
			BuildIntro();
		}

		// One hook per later part (issues 5 to 12), each in its own GameScene.<Part>.cs; BuildWeapons
		// adds the player's weapons after the fists.
		static partial void BuildWeapons();
		static partial void BuildShop();
		static partial void BuildDrugs();
		static partial void BuildDealing();
		static partial void BuildMissions();
		static partial void BuildFights();
		static partial void BuildCars();
		static partial void BuildOptions();
		static partial void BuildIntro();

		static void BuildCamera()
		{
			GameObject cam = Kit.Obj("Main Camera", null, typeof(Camera), typeof(FlareLayer), typeof(RenderDistances));
			cam.tag = "MainCamera";
			cam.transform.position = new Vector3(0f, 4f, -6f);
			MainCamera = cam.GetComponent<Camera>();
			CameraManager = cam.AddComponent<CameraManager>();
			// Each config's distance behind the target and height above it: GameCamera's modes on foot
			// and in a car (the CAM button cycles them), and the dead player's.
			cam.AddComponent<UniversalCameraMode>().configs = new Dictionary<string, Vector2> { ["Default"] = new Vector2(6f, 4f), ["Distant"] = new Vector2(10f, 7f),
				["Top"] = new Vector2(2f, 15f), ["DefaultCar"] = new Vector2(8f, 4f), ["DistantCar"] = new Vector2(13f, 7f), ["TopCar"] = new Vector2(3f, 20f) };
			CameraMode dead = cam.AddComponent<CameraMode>();
			dead.type = Type.Dead;
			dead.configs = new Dictionary<string, Vector2> { ["Default"] = new Vector2(3f, 6f) };
			cam.AddComponent<GameCamera>();
			cam.AddComponent<CurveIt>();
			// The image effects FXManager looks up on the main camera.
			foreach (System.Type t in new[] { typeof(CameraFilterPack_Glow_Glow_Color), typeof(CameraFilterPack_Blur_Movie), typeof(Colorful.ChannelMixer),
				typeof(CameraFilterPack_Distortion_Dream2), typeof(CameraFilterPack_Blur_Radial_Fast), typeof(Colorful.Pixelate), typeof(Colorful.Wiggle),
				typeof(Colorful.ChromaticAberration), typeof(CameraFilterPack_FX_Drunk), typeof(CameraFilterPack_FX_Funk), typeof(CameraFilterPack_FX_Psycho) })
				cam.AddComponent(t);
			Kit.Obj("Sky", null, typeof(TOD_Sky), typeof(TOD_Time));
		}

		static GameObject Manage(string name, params System.Type[] types) => Kit.Obj(name, Managers, types);

		static void BuildManagers()
		{
			GameObject pools = Kit.Obj("Pools");
			FxPool = Pool("fxPool", pools, Kit.Blank("bloodTrail"), Kit.Blank("bloodSpatterHit"));
			UIPool = Pool("UIPool", pools, BarkPrefab());

			Managers = Kit.Obj("Managers");
			Managers.AddComponent<AutoSave>().broadcast = true;
			Manager = Manage("Manager").AddComponent<Manager>();
			Manager.sfx = new AudioMixerGroup { name = "SFX" };
			Manager.targetLayers = LayerMask.GetMask("NPCs", "Traffic AI");
			InputR = Manage("InputR").AddComponent<InputR>();
			Manage("WL", typeof(WL));
			Skills = Manage("Skillz").AddComponent<Skillz>();
			Manage("TM", typeof(TM));
			Manage("SaveManager", typeof(SaveManager));
			Manage("AudioManager", typeof(AudioManager));

			Quality = Manage("QualityManager").AddComponent<QualityManager>();
			Quality.qualitySettings = new[] { new QualitySetting { qualityLevel = 1 } };
			Quality.props = new[] { Engine.Prefab("Props") };
			Quality.flare = MainCamera.GetComponent<FlareLayer>();
			Manage("ParticleManager", typeof(ParticleManager));
			Manage("FXManager", typeof(FXManager));

			Settings = Manage("GameSettings").AddComponent<GameSettings>();
			Settings.settings = new[]
			{
				Opt(Setting.Type.Quality, "QUALITY", "LOW", "HIGH"),
				Opt(Setting.Type.Sound, "SOUND", "OFF", "ON"),
				Opt(Setting.Type.Music, "MUSIC", "OFF", "ON"),
				Opt(Setting.Type.InvertAim, "INVERT AIM", "OFF", "ON"),
				Opt(Setting.Type.AutoAimCam, "AUTO AIM CAMERA", "OFF", "ON"),
				Opt(Setting.Type.Ads, "ADS", "ON", "OFF"),
				Opt(Setting.Type.Reset, "RESET GAME", "RESET"),
				Opt(Setting.Type.Steering, "STEERING", "BUTTONS", "JOYSTICK"),
				Opt(Setting.Type.Notifications, "NOTIFICATIONS", "ALL", "NEW JOBS", "EXPIRING JOBS", "OFF"),
			};

			Tasks = Manage("TaskManager").AddComponent<TaskManager>();
			Missions = Manage("MissionManager").AddComponent<MissionManager>();
			GameState = Manage("GameStateManager").AddComponent<GameStateManager>();
			Hospital = Kit.Obj("Hospital").transform;
			Hospital.position = new Vector3(10f, 0f, 10f);
			GameState.hospital = Hospital;
			Cars = Manage("CarManager").AddComponent<CarManager>();
			Cars.exitCarLayers = LayerMask.GetMask("Default", "Props", "Traffic AI");

			Weapons = Manage("WeaponInventory").AddComponent<WeaponInventory>();
			GameObject fists = Engine.Prefab("Unarmed");
			WeaponUnarmed w = fists.AddComponent<WeaponUnarmed>();
			w.type = Weapon.WeaponType.Unarmed;
			w.melee = true;
			w.animLayer = 1;
			w.optimalRange = 1.5f;
			w.maxRange = 2f;
			w.maxDamage = 10f;
			w.targetSpeed = 5f;
			w.hitFX = "punch";
			WeaponItem fistItem = Kit.Add<WeaponItem>("Unarmed", Weapons.gameObject);
			fistItem.title = "FISTS";
			fistItem.weaponPrefab = fists;
			fistItem.hidden = true;
			Weapons.weaponInventory = new[] { fistItem };
			Drugs = Manage("DrugInventory").AddComponent<DrugInventory>();
			CarShop = Manage("CarInventory").AddComponent<CarInventory>();
			Crew = Manage("CrewInventory").AddComponent<CrewInventory>();
			Outfits = Manage("OutfitInventory").AddComponent<OutfitInventory>();
			// The outfit worn by default (the first), which sets the player's gang: civilians are NONE.
			OutfitItem civilian = Kit.Add<OutfitItem>("Civilian", Outfits.gameObject);
			civilian.title = "CIVILIAN";
			civilian.price = 0;
			civilian.texture = new Texture { name = "Civilian" };
			civilian.gangName = GanglandManager.GangName.NONE;
			GameObject dude = Engine.Prefab("Dude Preview", typeof(Animator));
			OutfitPreview preview = dude.AddComponent<OutfitPreview>();
			preview.body = Kit.Obj("Body", dude, typeof(SkinnedMeshRenderer));
			preview.briefcase = Kit.Obj("Briefcase", dude);
			preview.phone = Kit.Obj("Phone", dude);
			preview.blunt = Kit.Obj("Blunt", dude);
			civilian.previewPrefab = dude;
			Outfits.outfits = new[] { civilian };
			Outfits.textures = new[] { civilian.texture };

			Gangland = Manage("GanglandManager").AddComponent<GanglandManager>();
			GanglandManager.GangName[] names = (GanglandManager.GangName[])System.Enum.GetValues(typeof(GanglandManager.GangName));
			Gangland.gangs = new Gang[names.Length];
			for (int i = 0; i < names.Length; i++)
			{
				// Relations are added as hatred is earned.
				Gangland.gangs[i] = Kit.Add<Gang>(names[i].ToString(), Gangland.gameObject);
				Gangland.gangs[i].gangName = names[i];
			}

			NPCs = Kit.Obj("NPC Manager");

			GameObject dm = Kit.Obj("Dialogue Manager", null, typeof(DealUIHider), typeof(LuaFunctions));
			Dialogue = dm.AddComponent<DialogueManager>();
			Dialogue.dialogueUI = Kit.Add<UnityUIDialogueUI>("Dialogue UI", dm);
			// The mission tracker sits under the Dialogue Manager, so quest changes reach it.
			Tracker = Kit.UIAdd<MissionTrackerUI>("Tracker", dm);
			UnityUIQuestTrackTemplate track = Kit.UIAdd<UnityUIQuestTrackTemplate>("Quest Track", Tracker.gameObject);
			track.description = Kit.Text("Quest Title", track.gameObject);
			track.entryDescription = Kit.Text("Quest Entries", track.gameObject);
		}

		static Setting Opt(Setting.Type type, string description, params string[] states) =>
			new Setting { settingType = type, description = description, states = states };

		static SpawnPool Pool(string name, GameObject parent, params Transform[] prefabs)
		{
			SpawnPool pool = Kit.Add<SpawnPool>(name, parent);
			pool.poolName = name;
			foreach (Transform p in prefabs) pool.CreatePrefabPool(new PrefabPool(p));
			return pool;
		}

		static Transform BarkPrefab()
		{
			GameObject bark = Engine.Prefab("BarkUI", typeof(RectTransform));
			BarkUI ui = bark.AddComponent<BarkUI>();
			ui.mainPanelRect = (RectTransform)Kit.UI("Panel", bark).transform;
			ui.canvasGroup = Kit.Group("Bark", bark, 1f);
			ui.canvasGroup.gameObject.AddComponent<Canvas>();
			ui.barkText = Kit.Text("Bark Text", ui.canvasGroup.gameObject);
			ui.nameText = Kit.Text("Bark Name", ui.canvasGroup.gameObject);
			return bark.transform;
		}
	}
}
