// Issue 11: the options page (one OptionsItem button per setting), the quality tiers and what
// listens to them (props, switchers, render distances, the NPC spawner, FX, lights), the map page
// (MapUI and its legend), and the places on the map (a discoverable liquor store, a gate whose
// trigger copies and swaps map icons, the minimap's hide button).
using DMM;
using UnityEngine;
using UnityEngine.UI;

namespace GameHost
{
	public static partial class GameScene
	{
		static partial void BuildOptions()
		{
			BuildQuality();
			// The aim touchpad sits outside the UI object (on the touch controls' own canvas), which the
			// menu turns off: the options page finds its inverter there when Invert Aim is toggled.
			Hud.touchpad.transform.SetParent(Canvas.transform, false);
			BuildOptionsPage(Pages[5]);
			BuildMapPage(Pages[1]);
			BuildPlaces();
		}

		static void BuildQuality()
		{
			// The scene's one tier is the middle one (the title scene's default, 1); low and high beside it.
			QualitySetting mid = Quality.qualitySettings[0];
			mid.objectShader = Shader.Find("Mobile/Diffuse");
			QualitySetting low = new QualitySetting { qualityLevel = 0, objectShader = Shader.Find("Mobile/Unlit"), clippingDistance = 100f, fogStart = 30f,
				fogEnd = 100f, propDistance = 50f, npcDistance = 50f, npcMaxCount = 8, carDistance = 60f, carMaxCount = 3 };
			QualitySetting high = new QualitySetting { qualityLevel = 2, objectShader = Shader.Find("Standard"), clippingDistance = 300f, fogStart = 100f,
				fogEnd = 300f, propDistance = 150f, npcDistance = 120f, npcMaxCount = 30, carDistance = 150f, carMaxCount = 8,
				simpleCars = false, simpleWater = false, simpleTerrain = false };
			Quality.qualitySettings = new[] { low, mid, high };
			Settings.settings[0].states = new[] { "LOW", "MEDIUM", "HIGH" };
			// Props: the first set from the middle tier, both on high.
			Quality.props = new[] { Quality.props[0], Engine.Prefab("Props High") };
			Kit.Obj("Bench", Quality.props[0]);
			Kit.Obj("Trash Cans", Quality.props[1]);

			// Scenery that follows the tier: a building's shader, a tree's level of detail, grass only on high.
			Kit.Obj("Building", null, typeof(MeshRenderer), typeof(ShaderSwitcher));
			GameObject tree = Kit.Obj("Tree");
			ObjectSwitcher lod = tree.AddComponent<ObjectSwitcher>();
			lod.objects = new[] { Kit.Obj("Tree Low", tree), Kit.Obj("Tree Medium", tree), Kit.Obj("Tree High", tree) };
			lod.objects[1].SetActive(false);
			lod.objects[2].SetActive(false);
			Kit.Obj("Grass").AddComponent<DisableOnQuality>().qualityLevel = 2;

			// The lights turn their flares on above the lowest tier; the night tints the ocean.
			EnsureLighting();

			// The NPC spawner takes its count and trigger distances from the tier.
			if (Object.FindObjectOfType<SpawnerManager>() == null)
			{
				SpawnerManager spawner = Kit.Add<SpawnerManager>("Spawner", NPCs);
				spawner.poolName = "npcPool";
				spawner.npcs = new GameObject[0];
				spawner.helper = Kit.Add<SpawnerHelper>("Spawner Helper", spawner.gameObject);
				spawner.helper.enableTrigger = Trigger("Enable", spawner.helper);
				spawner.helper.disableTrigger = Trigger("Disable", spawner.helper);
			}
		}

		/// <summary>A spawner zone: its trigger tells the helper, by the zone's name, what enters and leaves it.</summary>
		static SphereCollider Trigger(string name, SpawnerHelper helper)
		{
			SphereCollider c = Kit.Obj(name, helper.gameObject, typeof(SphereCollider)).GetComponent<SphereCollider>();
			c.gameObject.layer = 2;
			c.isTrigger = true;
			c.gameObject.AddComponent<TriggerEvent>().helper = helper;
			return c;
		}

		/// <summary>One button per setting, named after its type: its title and its state.</summary>
		static void BuildOptionsPage(GameObject page)
		{
			page.AddComponent<OptionsUI>();
			foreach (Setting s in Settings.settings)
			{
				Button b = Kit.Button(s.settingType.ToString(), page, null, null);
				OptionsItem item = b.gameObject.AddComponent<OptionsItem>();
				item.type = s.settingType;
				item.bgrImage = b.image;
				item.settingTitle = Kit.Text("Option", b.gameObject);
				item.settingValue = Kit.Text(s.settingType + " State", b.gameObject);
				b.onClick.AddListener(item.OnClick);
			}
		}

		/// <summary>The map page: the full map shows in the menu's "Full Map"; the legend lists its icons.</summary>
		static void BuildMapPage(GameObject page)
		{
			// The minimap follows the player.
			Map.target = Player.transform;
			// The full map opens at this zoom (FullMapHelper reads the camera's size when it wakes), and
			// its config starts there, as the map button's legend reads it before FullMapHelper's Update.
			Map.DMMapCamera.orthographicSize = Map.configs[1].zoom = 300f;
			MapUI ui = page.AddComponent<MapUI>();
			ui.map = Map;
			ui.legendPanel = Kit.UI("Legend", page);
			GameObject row = Engine.Prefab("Legend Item", typeof(RectTransform));
			LegendItem item = row.AddComponent<LegendItem>();
			item.icon = Kit.Image("Icon", row);
			item.title = Kit.Text("Legend", row);
			item.letter = Kit.Text("Letter", row);
			ui.legendItem = row;
		}

		static DMMapIcon Place(string name, string icon, float x, float z, Color tint)
		{
			GameObject g = Kit.Obj(name);
			g.transform.position = OptionsAt + new Vector3(x, 0f, z);
			DMMapIcon i = g.AddComponent<DMMapIcon>();
			i.iconName = icon;
			i.icon = Kit.Sprite(icon);
			i.tint = tint;
			i.visibleOnFullMap = true;
			return i;
		}

		/// <summary>The places stand in the options part's district (OptionsAt), laid out around it.</summary>
		static void BuildPlaces()
		{
			// Found by walking up to it: its icon shows from then on.
			Place("Liquor Store", "Liquor Store", -12f, 0f, Color.yellow).gameObject.AddComponent<Discoverable>();

			// The hood's gate: its trigger puts the hood's icon on the HQ marker and opens the pawn shop's icon.
			DMMapIcon gate = Place("Hood Gate", "Hood", 12f, 0f, Color.red);
			gate.gameObject.layer = 2;
			BoxCollider box = gate.gameObject.AddComponent<BoxCollider>();
			box.isTrigger = true;
			box.size = new Vector3(2f, 3f, 6f);
			SetMapIcon copy = gate.gameObject.AddComponent<SetMapIcon>();
			copy.initialize = SetMapIcon.Init.OnTriggerEnter;
			copy.targetMapIcon = Place("Hood HQ", "Unknown", 40f, 10f, Color.gray);
			SwapMapIcons swap = gate.gameObject.AddComponent<SwapMapIcons>();
			swap.initialize = SwapMapIcons.Init.OnTriggerEnter;
			swap.icon1 = Place("Pawn Closed", "Closed", 30f, -10f, Color.gray);
			swap.icon2 = Place("Pawn Open", "Pawn Shop", 30f, -10f, Color.green);
			swap.icon2.gameObject.SetActive(false);

			// The minimap's hide/show button.
			GameObject mini = Map.configs[0].uiPosition.gameObject;
			Button toggle = Kit.Button("MapToggle", Hud.gameObject, null, null);
			DisableMinimap hide = toggle.gameObject.AddComponent<DisableMinimap>();
			hide.mappanel = mini;
			toggle.onClick.AddListener(hide.Toggle);
		}
	}
}
