// The game scene's UI: the canvas with the UI object (HUD, info, car controls, thoughts,
// notifications), the main menu with its pages and tabs (the market on page 3), the death screen,
// the popup and the fade cover (outside the UI object, which the menu turns off), and the map.
using DMM;
using UnityEngine;
using UnityEngine.UI;
using GangName = GanglandManager.GangName;

namespace GameHost
{
	public static partial class GameScene
	{
		/// <summary>
		/// These fields are static and stay null until BuildMap and BuildUI fill them. BuildMap has
		/// to run first, because BuildUI writes straight into Map (its canvas, panels and configs)
		/// and would throw on a null Map.
		/// </summary>
		public static GameObject Canvas;
		/// <summary>The "UI" object (UI component): the HUD and panels of play; off while the menu shows.</summary>
		public static UI UIRoot;
		public static HudUI Hud;
		public static MainUI MainMenu;
		/// <summary>The menu pages: 0 Status, 1 Map, 2 Store, 3 Market, 4 Jobs, 5 Options.</summary>
		public static GameObject[] Pages;
		public static MarketUI Market;
		public static DrugInventoryUI DrugUI;
		/// <summary>
		/// Tracker is never assigned in this file. BuildUI copies the reference it holds at that
		/// moment into UIRoot.missionTrackerUI, so a value set after BuildUI does not reach UIRoot.
		/// </summary>
		public static MissionTrackerUI Tracker;
		public static DMMap Map;
		public static FullMapHelper MapHelper;

		static void BuildMap()
		{
			Map = Kit.Obj("DMMap").AddComponent<DMMap>();
			Camera cam = Kit.Obj("Map Camera", Map.gameObject, typeof(Camera)).GetComponent<Camera>();
			// The camera sits 25 units above the origin. Euler(90, 0, 0) turns its forward axis
			// from +Z to -Y, so it looks straight down onto the XZ plane.
			cam.transform.position = new Vector3(0f, 25f, 0f);
			cam.transform.rotation = Quaternion.Euler(90f, 0f, 0f);
			// It draws only the DMMap layer into the map image; the stand-in's Renderer.isVisible
			// knows no culling mask, so it is kept off lest it make the world "seen".
			cam.enabled = false;
			Map.DMMapCamera = cam;
			GameObject icon = Engine.Prefab("Map Icon", typeof(RectTransform));
			MapIcon mi = icon.AddComponent<MapIcon>();
			mi.image = icon.AddComponent<Image>();
			mi.text = Kit.Text("Letter", icon);
			Map.iconPrefab = icon;
			// The city map is made with a null parent and put on the DMMap layer, the one the map
			// camera draws. It is marked to show on the full map under the icon name Map.
			DMMapCustom city = Kit.Obj("City Map", null, typeof(DMMapCustom)).GetComponent<DMMapCustom>();
			city.iconName = "Map";
			city.visibleOnFullMap = true;
			city.gameObject.layer = LayerMask.NameToLayer("DMMap");
		}

		/// <summary>
		/// The order of the steps carries rules. UIRoot is made before any button binds
		/// UIRoot.ShowMenu. MainMenu.buttonRow exists before BuildMarket copies it into
		/// Market.mainButtonRow. Every panel exists before the last block hands it to UIRoot.
		/// </summary>
		static void BuildUI()
		{
			Canvas = Kit.UI("Canvas", null);
			Map.canvas = Canvas.AddComponent<Canvas>();
			((RectTransform)Canvas.transform).sizeDelta = new Vector2(1280f, 720f);
			GameObject ui = Kit.UI("UI", Canvas);
			UIRoot = ui.AddComponent<UI>();

			GameObject hud = Kit.UI("HUD", ui);
			hud.AddComponent<Animation>();
			Hud = hud.AddComponent<HudUI>();
			Hud.joystick = Kit.UIAdd<ETCJoystick>("Joystick", hud);
			Hud.joystick.onMove.AddListener(InputR.OnJoystickMove);
			Hud.joystick.onMoveEnd.AddListener(InputR.OnJoystickEnd);
			Hud.touchpad = Kit.UIAdd<ETCTouchPad>("Touchpad", hud);
			Hud.touchpad.gameObject.AddComponent<TouchpadInverter>();
			Hud.touchpad.onMove.AddListener(InputR.OnTouchPadMove);
			Hud.touchpad.onMoveEnd.AddListener(InputR.OnTouchPadEnd);
			Hud.attackButton = Kit.UIAdd<ETCButton>("Attack", hud);
			Hud.damageCG = Kit.Group("Damage", hud, 0f);
			Hud.whiteCG = Kit.Group("White", hud, 0f);
			// The action button gets no label and no click handler here and is hidden at once;
			// nothing in this file shows it or adds a listener.
			Hud.actionButton = Kit.Button("Action", hud, null, null);
			Hud.actionButton.gameObject.SetActive(false);
			// UIRoot.ShowMenu is a method group, so the delegate is bound to the current UIRoot
			// instance when this line runs; a null UIRoot would throw here. The map button near
			// the end uses a lambda instead, which reads UIRoot only when it is clicked.
			Kit.Button("Menu", hud, "MENU", UIRoot.ShowMenu);
			DrugUI = Kit.UIAdd<DrugInventoryUI>("Drugs", hud);

			GameObject mini = Kit.UI("MiniMap", hud);
			// The map image and the icons sit under two sibling panels, miniMap and miniIcons, and
			// both are later handed to MapHelper. The overlay image sits directly under mini.
			GameObject miniMap = Kit.UI("MiniMap Panel", mini), miniIcons = Kit.UI("MiniMap Icons", mini);
			Map.mapPanel = (RectTransform)Kit.UI("Map Panel", miniMap).transform;
			Map.mapImage = Kit.Image("Map Image", Map.mapPanel.gameObject).gameObject;
			Map.iconPanel = (RectTransform)Kit.UI("Icons", miniIcons).transform;
			Map.iconContainer = Map.iconPanel.gameObject;
			Map.overlayImage = Kit.Image("Map Overlay", mini);
			// configs[0] points at the minimap and configs[1] (further down) at the full map.
			// Map.configs must therefore already hold at least two entries when BuildUI runs, or
			// the indexing throws.
			Map.configs[0].uiPosition = (RectTransform)mini.transform;

			GameObject wanted = Kit.UI("Wanted", hud);
			Gangland.policeBar = Bar(wanted, GangName.POLICE, Color.white);
			Gangland.cripBar = Bar(wanted, GangName.CRIP, Color.blue);
			Gangland.bloodBar = Bar(wanted, GangName.BLOOD, Color.red);
			Gangland.cholloBar = Bar(wanted, GangName.CHOLLO, Color.yellow);

			InfoUI info = Kit.UIAdd<InfoUI>("Info", ui);
			info.healthBar = (RectTransform)Kit.UI("Health Bar", info.gameObject).transform;
			info.healthStatus = Kit.Image("Health", info.healthBar.gameObject);
			info.healthStatus.type = Image.Type.Filled;
			info.money = Kit.Text("Cash", info.gameObject);
			info.weed = Kit.Text("Weed", info.gameObject);

			CarUI car = Kit.UIAdd<CarUI>("Car", ui);
			car.exitButton = Kit.UIAdd<ETCButton>("Exit", car.gameObject);
			ETCButton accel = Kit.UIAdd<ETCButton>("Accel", car.gameObject), brake = Kit.UIAdd<ETCButton>("Brake", car.gameObject);
			accel.onPressedValue.AddListener(InputR.OnAccelPressed);
			accel.onUp.AddListener(InputR.OnAccelEnd);
			brake.onPressedValue.AddListener(InputR.OnBrakePressed);
			brake.onUp.AddListener(InputR.OnBrakeEnd);
			car.steerButtons = Kit.UI("Steer", car.gameObject);
			foreach (string side in new[] { "SteerLeft", "SteerRight" })
			{
				ETCButton steer = Kit.UIAdd<ETCButton>(side, car.steerButtons);
				// Both steer buttons share OnSteerPressed and OnSteerEnd. Only SteerLeft has
				// invertedAxis set, so that flag is the one thing that tells the two apart.
				steer.axis.invertedAxis = side == "SteerLeft";
				steer.onPressedValue.AddListener(InputR.OnSteerPressed);
				steer.onUp.AddListener(InputR.OnSteerEnd);
			}
			car.gasIcon = Kit.Image("Gas", car.gameObject);
			car.serviceIcon = Kit.Image("Service", car.gameObject);
			// CarUI gets the Thumb image placed on the HUD joystick, the joystick object itself
			// and the Walk and Drive sprites. The HUD must therefore be built before the car
			// panel.
			car.joystick = Kit.Image("Thumb", Hud.joystick.gameObject);
			car.joystickObject = Hud.joystick.gameObject;
			car.walkThumb = Kit.Sprite("Walk");
			car.driveThumb = Kit.Sprite("Drive");
			car.gasArrowRect = (RectTransform)Kit.UI("Gas Arrow", car.gameObject).transform;
			car.carStatsRect = (RectTransform)Kit.UI("Car Stats", car.gameObject).transform;
			car.warningRect = (RectTransform)Kit.UI("Warning", car.gameObject).transform;

			ThinkUI think = Kit.UIAdd<ThinkUI>("Think", ui);
			think.cg = think.gameObject.AddComponent<CanvasGroup>();
			think.cg.alpha = 0f;
			think.text = Kit.Text("Thought", think.gameObject);
			NotificationUI note = Kit.UIAdd<NotificationUI>("Notification", ui);
			note.gameObject.AddComponent<CanvasGroup>();
			note.title = Kit.Text("Notification Title", note.gameObject);
			note.desc = Kit.Text("Notification Text", note.gameObject);
			note.gameObject.SetActive(false);

			GameObject main = Kit.UI("MainUI", Canvas);
			MainMenu = main.AddComponent<MainUI>();
			GameObject fullMap = Kit.UI("Full Map", main);
			Map.configs[1].uiPosition = (RectTransform)fullMap.transform;
			MainMenu.buttonRow = Kit.UI("Tabs", main);
			string[] names = { "Status", "Map", "Store", "Market", "Jobs", "Options" };
			// The chained assignment makes MainMenu.pages and Pages the same array, so the pages
			// filled below are seen through both.
			MainMenu.pages = Pages = new GameObject[names.Length];
			for (int i = 0; i < names.Length; i++)
			{
				Pages[i] = Kit.UI(names[i] + " Page", main);
				Pages[i].SetActive(false);
				// Each tab's page number is its loop index. The order of names therefore fixes the
				// page numbers listed on Pages, and it makes Pages[3] the Market page that
				// BuildMarket gets.
				Tab(names[i], MainMenu.buttonRow, i, false);
			}
			Tab("Back", MainMenu.buttonRow, -1, false);
			BuildMarket(Pages[3]);
			main.SetActive(false);

			DeadUI dead = Kit.UIAdd<DeadUI>("DeadUI", Canvas);
			dead.gameObject.AddComponent<Animator>();
			dead.deadText = Kit.Text("Dead Title", dead.gameObject);
			dead.headerText = Kit.Text("Dead Header", dead.gameObject);
			dead.descriptionText = Kit.Text("Dead Text", dead.gameObject);
			// dead.BuyBack, like dead.Continue below, is bound to this DeadUI when its button is
			// made. The BuyBack button doubles as the continue control: its object, its Image and
			// a Price text under it fill the continue fields.
			Button buyBack = Kit.Button("BuyBack", dead.gameObject, null, dead.BuyBack);
			dead.continueButton = buyBack.gameObject;
			dead.continueImage = buyBack.image;
			dead.continuePrice = Kit.Text("Price", buyBack.gameObject);
			Kit.Button("TryAgain", dead.gameObject, "TRY AGAIN", dead.Continue);
			dead.deadVariations = new[] { "YOU GOT WRECKED!" };
			dead.lostVariations = new[] { "MISSION FAILED!" };
			dead.descriptionVariations = new[] { "The hood took your stuff.", "Somebody took your stuff." };
			dead.skipVariations = new[] { "Pay to skip this one." };
			dead.skipMissionSprite = Kit.Sprite("Skip");
			dead.buyBackSprite = Kit.Sprite("BuyBack");
			dead.gameObject.SetActive(false);

			PopupUI popup = Kit.UIAdd<PopupUI>("Popup", Canvas);
			popup.title = Kit.Text("Popup Title", popup.gameObject);
			popup.text = Kit.Text("Popup Text", popup.gameObject);
			popup.yesButton = Kit.Button("Yes", popup.gameObject, "", popup.Yes);
			// GetComponentInChildren<Text>() without includeInactive finds only components on
			// active objects. These lookups therefore run while the popup is still active, and it
			// is turned off only after them.
			popup.yesText = popup.yesButton.GetComponentInChildren<Text>();
			popup.noButton = Kit.Button("No", popup.gameObject, "", popup.No);
			popup.noText = popup.noButton.GetComponentInChildren<Text>();
			popup.gameObject.SetActive(false);

			FadeTimeUI fade = Kit.UIAdd<FadeTimeUI>("Fade", Canvas);
			// Clear at the start: the first-run intro shows its own cover and calls Show() at its end.
			fade.gameObject.AddComponent<CanvasGroup>().alpha = 0f;

			MapHelper = Kit.UIAdd<FullMapHelper>("Map Helper", Canvas);
			MapHelper.fullMapCanvas = fullMap.transform;
			MapHelper.miniMapCanvas = miniMap.transform;
			MapHelper.miniIconCanvas = miniIcons.transform;
			MapHelper.mask = mini.AddComponent<Mask>();
			// It opens the main menu at page 1, the Map page.
			MapHelper.mapButton = Kit.Button("MapButton", mini, null, () => UIRoot.ShowMainMenu(1));

			UIRoot.hudUI = Hud;
			UIRoot.infoUI = info;
			UIRoot.mainUI = MainMenu;
			UIRoot.deadUI = dead;
			UIRoot.mapHelper = MapHelper;
			UIRoot.popupUI = popup;
			// Tracker and Dialogue.dialogueUI are not made in this file; UIRoot gets whatever they
			// hold at this moment.
			UIRoot.missionTrackerUI = Tracker;
			UIRoot.fadeUI = fade;
			UIRoot.thinkUI = think;
			UIRoot.dialogueUI = Dialogue.dialogueUI;
			UIRoot.marketUI = Market;
			UIRoot.carUI = car;
			UIRoot.drugUI = DrugUI;
			UIRoot.notifyUI = note;
		}

		static WantedBar Bar(GameObject parent, GangName gang, Color color)
		{
			// The object is named after the gang's enum name, so GangName.CRIP gives "CRIP Bar".
			// It gets a Logo image and five images named Bar0 to Bar4, stored in bars in that
			// order.
			WantedBar bar = Kit.UIAdd<WantedBar>(gang + " Bar", parent);
			bar.gang = gang;
			bar.color = color;
			bar.gangLogo = Kit.Image("Logo", bar.gameObject);
			bar.bars = new Image[5];
			for (int i = 0; i < bar.bars.Length; i++) bar.bars[i] = Kit.Image("Bar" + i, bar.gameObject);
			return bar;
		}

		/// <summary>A menu tab; market tabs pick a market, the others a page (-1: back).</summary>
		static MenuButton Tab(string name, GameObject row, int page, bool market)
		{
			// The tab gets its own image, an Underline image and a Label text, a green highlight
			// and the name upper-cased as its title ("Status" gives "STATUS"). Its click runs
			// MenuButton.OnClick. It is returned so the caller can change fields, as BuildMarket
			// does for the market's back tab.
			Button b = Kit.Button(name, row, null, null);
			MenuButton m = b.gameObject.AddComponent<MenuButton>();
			m.buttonImage = b.image;
			m.underlineImage = Kit.Image("Underline", b.gameObject);
			m.buttonTitle = Kit.Text("Label", b.gameObject);
			m.pageNo = page;
			m.title = name.ToUpperInvariant();
			m.marketButton = market;
			m.highlightColor = Color.green;
			b.onClick.AddListener(m.OnClick);
			return m;
		}

		/// <summary>The black market page: stats, market tabs, the item list, details, buy button, 3D preview.</summary>
		static void BuildMarket(GameObject page)
		{
			Market = page.AddComponent<MarketUI>();
			Market.stats = new[] { Kit.Text("Market Level", page), Kit.Text("Market Cash", page), Kit.Text("Market Weed", page) };
			Market.mainButtonRow = MainMenu.buttonRow;
			Market.marketButtonRow = Kit.UI("Market Tabs", page);
			string[] markets = { "Skills", "Weapons", "Outfits", "Cars", "Crew", "Drugs" };
			// Market tabs pass market as true, with indexes 0 to 5 in the order of markets. The
			// back tab's title BACK replaces the MARKETBACK that Tab would give.
			for (int i = 0; i < markets.Length; i++) Tab(markets[i], Market.marketButtonRow, i, true);
			Tab("MarketBack", Market.marketButtonRow, -1, true).title = "BACK";
			Market.contentPanel = Kit.UI("Items", page).transform;
			GameObject item = Engine.Prefab("Item", typeof(RectTransform));
			item.AddComponent<Button>().targetGraphic = item.AddComponent<Image>();
			Market.buttonPrefab = item.AddComponent<MarketButton>();
			Market.buttonPrefab.icon = Kit.Image("Icon", item);
			Market.buttonPrefab.title = Kit.Text("Title", item);
			Market.title = Kit.Text("Item Title", page);
			Market.description = Kit.Text("Item Description", page);
			Market.itemStatUI = new StatItemUI[3];
			for (int i = 0; i < 3; i++)
			{
				StatItemUI stat = Market.itemStatUI[i] = Kit.UIAdd<StatItemUI>("Stat" + i, page);
				stat.title = Kit.Text("Stat Title", stat.gameObject);
				// Image 0 is the bar's background, 1 to 5 its steps.
				stat.progressParent = Kit.Image("Steps", stat.gameObject).gameObject;
				for (int j = 1; j <= 5; j++) Kit.Image("Step" + j, stat.progressParent);
			}
			BuyButton buy = Market.buyButton = Kit.UIAdd<BuyButton>("Buy Panel", page);
			buy.button = Kit.Button("Buy", buy.gameObject, "BUY", null);
			// The market page was set inactive when BuildUI made it, so the label is looked up
			// with includeInactive true. Without that flag the lookup would skip it and actionText
			// would stay null.
			buy.actionText = buy.button.GetComponentInChildren<Text>(true);
			buy.required = Kit.Text("Required", buy.gameObject, "LEVEL TOO LOW").gameObject;
			buy.required.SetActive(false);
			buy.price = Kit.UI("Price", buy.gameObject);
			buy.priceText = Kit.Text("Price Text", buy.price);
			buy.currencyImage = Kit.Image("Currency", buy.price);
			buy.cashSprite = Kit.Sprite("Cash");
			Market.colorSelectRow = Kit.UI("Colors", page);
			Market.anchor = Kit.Obj("Preview Anchor", page).transform;
			Market.pointLight = Kit.Obj("Point Light", page, typeof(Light)).transform;
			Market.spotLight = Kit.Obj("Spot Light", page, typeof(Light)).transform;
		}
	}
}
