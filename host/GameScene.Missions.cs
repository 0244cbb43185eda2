// Story missions and timed jobs as the game scene holds them: the mission giver (Big Mike, the NPCBoss), the
// story levels (LevelInfo templates with their inactive Mission children) in MissionManager.levelList,
// the jobs under TaskManager (the tutorial errands for Randy, the hit list) with the TaskHelper and
// its checkpoint prefabs, the job buttons on the menu's Jobs page and the HUD's job button, which
// TaskNotifier colours. The quests and conversations are in src/Data/DialogueMissions.json.
using DMM;
using PixelCrushers.DialogueSystem;
using RAIN.Core;
using UnityEngine;
using UnityEngine.UI;
using GangName = GanglandManager.GangName;

namespace GameHost
{
	public static partial class GameScene
	{
		public static GameObject MissionGiver, Randy;
		public static TutorialTask Tutorial;
		public static KillTask HitList;
		/// <summary>Where Big Mike and Randy stand (a target the aim picks has a parent).</summary>
		static GameObject missionPeople;
		public static TaskNotifier JobNotifier;

		static partial void BuildMissions()
		{
			UsableSelector();
			missionPeople = Kit.Obj("Mission People");
			// The terrain the job pickups are placed on (TaskHelper.SpawnOnTerrain), its top just
			// under the walking plane: a square over the district and west of it, clear of the others.
			BoxCollider ground = Kit.Obj("Terrain", null, typeof(BoxCollider)).GetComponent<BoxCollider>();
			ground.gameObject.layer = LayerMask.NameToLayer("Ground");
			ground.center = MissionsAt + new Vector3(-30f, -1.05f, 0f);
			ground.size = new Vector3(300f, 2f, 300f);

			MissionGiver = Boss("Big Mike", "Missions/Big Mike", MissionsAt + new Vector3(-12f, 0f, 0f));
			// Shown while Big Mike has work; the mission conversations and the fail and skip
			// sequences turn it on and off.
			Kit.Obj("Mike Marker", MissionGiver).transform.localPosition = Vector3.up * 2.5f;

			Mission drop = Mission(Level(1), "Mission1", 1, "ShowThought(\"I lost the package. Big Mike won't like it.\")");
			drop.resetVariables = true;
			GameObject spot = Kit.Obj("Drop Spot", drop.gameObject, typeof(BoxCollider));
			spot.layer = LayerMask.NameToLayer("Ignore Raycast");
			spot.transform.localPosition = MissionsAt + new Vector3(-12f, 0f, 24f);
			BoxCollider zone = spot.GetComponent<BoxCollider>();
			zone.isTrigger = true;
			zone.size = new Vector3(4f, 2f, 4f);
			ShowDialogue meet = spot.AddComponent<ShowDialogue>();
			meet.initialize = ShowDialogue.Init.OnTriggerEnter;
			meet.type = ShowDialogue.Type.Dialogue;
			meet.actor = Kit.Obj("Slim", spot);
			meet.message = "Missions/Drop";
			Mission(Level(2), "Mission2", 2, "ShowThought(\"Those Bloods got away. Big Mike won't like it.\")");
			Mission(Level(3), "Mission3", 3, "").skipCost = 250;

			BuildJobs();
		}

		/// <summary>The action button's selector on the player, unless another part has put one there.</summary>
		static void UsableSelector()
		{
			if (Object.FindObjectOfType<UsableSelectorHUD>() != null) return;
			GameObject prefab = Engine.Prefab("Usable UI", typeof(RectTransform), typeof(Canvas), typeof(CanvasGroup));
			UsableUI ui = prefab.AddComponent<UsableUI>();
			ui.namePanel = Kit.UI("Name Panel", prefab);
			ui.nameText = Kit.Text("Usable Name", ui.namePanel);
			ui.noNamePanel = Kit.UI("No Name Panel", prefab);
			UsableSelectorHUD selector = Kit.Add<UsableSelectorHUD>("Usable Selector", Player);
			selector.usableUI = ui;
			selector.targetLayers = LayerMask.GetMask("NPCs");
			selector.radius = 3f;
		}

		/// <summary>Someone to talk to: a Usable whose OnUse starts the conversation.</summary>
		static GameObject Talker(string name, string conversation, Vector3 at)
		{
			GameObject g = Kit.Obj(name, missionPeople, typeof(CapsuleCollider), typeof(Usable));
			g.layer = LayerMask.NameToLayer("NPCs");
			g.transform.position = at;
			g.GetComponent<CapsuleCollider>().center = Vector3.up;
			g.AddComponent<ConversationTrigger>().conversation = conversation;
			return g;
		}

		/// <summary>The boss: an NPCBoss with the NPC parts and a map icon, among the mission people; using
		/// him starts his conversation, which names him the boss.</summary>
		static GameObject Boss(string name, string conversation, Vector3 at)
		{
			GameObject g = Kit.Obj(name, missionPeople, typeof(Rigidbody), typeof(CapsuleCollider), typeof(Animator),
				typeof(NavMeshAgent), typeof(Body), typeof(SetupBody), typeof(Usable), typeof(DMMapIcon));
			g.layer = LayerMask.NameToLayer("NPCs");
			g.transform.position = at;
			g.GetComponent<Rigidbody>().mass = 80f;
			Kit.Person(g.GetComponent<CapsuleCollider>());
			Kit.Obj("AI", g, typeof(AIRig));
			g.GetComponent<DMMapIcon>().iconName = name;
			g.GetComponent<DMMapIcon>().visibleOnFullMap = true;
			g.AddComponent<ConversationTrigger>().conversation = conversation;
			NPCBoss boss = g.AddComponent<NPCBoss>();
			boss.aiType = NPC.AIType.BossAI;
			boss.selfInit = true;
			boss.settings = new NPCSettings { ownGangName = GangName.MISSION, isMale = true };
			return g;
		}

		static GameObject Level(int level)
		{
			GameObject g = Engine.Prefab("Level " + level);
			g.AddComponent<LevelInfo>().level = level;
			Missions.levelList.Add(g.GetComponent<LevelInfo>());
			return g;
		}

		/// <summary>A story mission, named after its quest; failing it and skipping it show Big Mike's marker again.</summary>
		static Mission Mission(GameObject level, string quest, int setLevel, string failLua)
		{
			GameObject g = Kit.Obj(quest, level);
			g.SetActive(false);
			Mission m = g.AddComponent<Mission>();
			m.setLevelNumber = setLevel;
			m.lua = failLua;
			m.sequence = m.sequence2 = "SetActive(Mike Marker)";
			m.skipCost = 100;
			m.lua2 = "ShowThought(\"Big Mike took the cash and called it even.\")";
			return m;
		}

		static void BuildJobs()
		{
			GameObject beacon = Checkpoint("Checkpoint"), empty = Checkpoint("Empty Checkpoint");
			Kit.Obj("Beacon", beacon);
			TaskHelper helper = Tasks.helper = Kit.Add<TaskHelper>("TaskHelper", Tasks.gameObject);
			helper.litCheckpointPrefab = beacon;
			helper.emptyCheckpointPrefab = empty;
			helper.terrainLayer = LayerMask.GetMask("Ground");
			helper.roadLayer = LayerMask.GetMask("Default");
			helper.dontCollideWithLayers = LayerMask.GetMask("Props");
			helper.parentObject = Kit.Obj("Job Objects").transform;

			Randy = Talker("Randy", "Jobs/Randy", MissionsAt);
			Randy.SetActive(false);
			Tutorial = Kit.Add<TutorialTask>("RandyTut", Tasks.gameObject);
			Job(Tutorial, "Randy", "Randy's Errands", 3, 1, 2, 200);
			Tutorial.step0Desc = "Meet Randy on the corner.";
			Tutorial.step1Desc = "Randy lost his banana.";
			Tutorial.step2Desc = "Randy needs snacks, fast.";
			Tutorial.timeAvailableMin = 4;
			Tutorial.checkpointCount = new[] { 2, 2, 3 };
			Tutorial.npc = Randy;
			Tutorial.npcLocations = new[] { Spot("Randy Spot A", 12f, 30f), Spot("Randy Spot B", 12f, 0f) };
			Tutorial.step1Prefab = Pickup("Banana");
			Tutorial.step2Prefabs = new[] { Pickup("Soda"), Pickup("Chips") };

			HitList = Kit.Add<KillTask>("HitList", Tasks.gameObject);
			Job(HitList, "Dre", "Hit List", 3, 3, 3, 300);
			HitList.tracking = Task.Track.KILL;
			HitList.rewardFactor = 1f;
			HitList.description = "Take out %r %g.";
			HitList.descriptionTime = " You have %t.";
			HitList.requiredFree = 2f;
			HitList.requiredTimed = 2f;
			HitList.timeAvailableMin = 5;
			HitList.killGangs = new[] { GangName.BLOOD, GangName.CRIP };
			Tasks.tasks = new Task[] { Tutorial, HitList };

			// The menu's Jobs page: one button per job, which starts it.
			foreach (Task t in Tasks.tasks)
			{
				Task task = t;
				Kit.Button(task.taskID, Pages[4], task.taskTitle.ToUpperInvariant(), () => Tasks.StartTask(task));
			}
			Button hud = Kit.Button("JobsButton", Hud.gameObject, "JOBS", () => UIRoot.ShowMainMenu(4));
			JobNotifier = Tasks.notifier = Tasks.gameObject.AddComponent<TaskNotifier>();
			JobNotifier.taskButton = hud;
			JobNotifier.hudButton = hud.gameObject;
			JobNotifier.taskMenuButton = MainMenu.buttonRow.transform.Find("Jobs").gameObject;
			JobNotifier.stateColors = new[] { Color.white, Color.green, Color.red };
		}

		static void Job(Task task, string from, string title, int steps, int sets, double hours, int reward)
		{
			task.taskID = task.name;
			task.taskFrom = from;
			task.taskTitle = title;
			task.taskLogo = Kit.Sprite(from);
			task.stepCount = steps;
			task.maxSets = sets;
			task.frequencyInHrs = hours;
			task.baseReward = reward;
		}

		static GameObject Checkpoint(string name)
		{
			GameObject g = Engine.Prefab(name, typeof(SphereCollider), typeof(TaskCheckpoint), typeof(DMMapIcon));
			g.layer = LayerMask.NameToLayer("Ignore Raycast");
			g.GetComponent<SphereCollider>().isTrigger = true;
			g.GetComponent<DMMapIcon>().visibleOnFullMap = true;
			return g;
		}

		static Transform Spot(string name, float x, float z)
		{
			Transform t = Kit.Obj(name).transform;
			t.position = MissionsAt + new Vector3(x, 0f, z);
			return t;
		}

		static PrefabInfo Pickup(string name) => new PrefabInfo { prefabName = name, prefabObject = Engine.Prefab(name) };
	}
}
