// The drugs: one DrugItem per drug under DrugInventory (each with its Drug and UseItem), the HUD's
// drug list row, a stranger whose trigger zone starts the free-dose conversation (Lua TakeDrugs),
// and the options page's dev tools: DisableMinimap (GetHigh) and FXToggleButton (the camera's effects).
using System;
using UnityEngine;
using UnityEngine.UI;

namespace GameHost
{
	public static partial class GameScene
	{
		/// <summary>drugName, title, price, wear-off seconds, trippiness, white fade.</summary>
		static readonly (string name, string title, int price, float time, int trip, bool white, Type type)[] drugList =
		{
			("Joint", "JOINT", 20, 30f, 1, false, typeof(JointDrug)),
			("Pills", "PILLS", 50, 30f, 2, false, typeof(PillsDrug)),
			("Malt", "MALT LIQUOR", 30, 45f, 2, false, typeof(MaltDrug)),
			("Psycho", "PSYCHO", 200, 20f, 5, true, typeof(PsychoDrug)),
			("SanPedro", "SAN PEDRO", 150, 30f, 4, true, typeof(SanPedroDrug)),
			("SpeedWeed", "SPEED WEED", 100, 30f, 3, false, typeof(SpeedWeedDrug)),
			("Retro", "RETRO", 120, 30f, 3, false, typeof(RetroDrug)),
		};

		static partial void BuildDrugs()
		{
			DrugItem[] items = new DrugItem[drugList.Length];
			for (int i = 0; i < items.Length; i++)
			{
				var d = drugList[i];
				DrugItem item = items[i] = Kit.Add<DrugItem>(d.name, Drugs.gameObject);
				item.drugName = d.name;
				item.title = d.title;
				item.description = "Takes the edge off for " + d.time + " seconds.";
				item.icon = Kit.Sprite(d.name);
				item.previewPrefab = Engine.Prefab(d.name + " Preview");
				item.scale = 1f;
				item.price = d.price;
				item.trippiness = d.trip;
				item.drug = (Drug)item.gameObject.AddComponent(d.type);
				item.drug.wearOffTime = d.time;
				item.drug.whiteFade = d.white;
				item.drug.soundFX = "drug" + d.name;
				UseItem use = item.gameObject.AddComponent<UseItem>();
				use.itemPrefab = Engine.Prefab(d.name + " Prop");
				item.drug.useItem = use;
			}
			Drugs.drugInventory = items;

			// The HUD list's row: the icon is the button, the count beside it.
			GameObject row = Engine.Prefab("Drug", typeof(RectTransform));
			DrugItemUI rowUI = row.AddComponent<DrugItemUI>();
			rowUI.icon = row.AddComponent<Image>();
			Button take = row.AddComponent<Button>();
			take.targetGraphic = rowUI.icon;
			take.onClick.AddListener(rowUI.Consume);
			rowUI.quantity = Kit.Text("Quantity", row);
			DrugUI.dIU = rowUI;

			// A stranger off the street: walking into his corner starts the free-dose conversation.
			GameObject stranger = Kit.Obj("Stranger");
			stranger.transform.position = DrugsAt + new Vector3(-12f, 0f, 0f);
			GameObject zone = Kit.Obj("Stranger Zone", stranger, typeof(BoxCollider));
			zone.layer = LayerMask.NameToLayer("Ignore Raycast");
			BoxCollider box = zone.GetComponent<BoxCollider>();
			box.isTrigger = true;
			box.center = Vector3.up;
			box.size = new Vector3(4f, 2f, 4f);
			ShowDialogue talk = zone.AddComponent<ShowDialogue>();
			talk.initialize = ShowDialogue.Init.OnTriggerEnter;
			talk.type = ShowDialogue.Type.Dialogue;
			talk.actor = stranger;
			talk.message = "Drugs/Free Sample";

			// Dev tools on the options page: get high for free, cycle the camera's image effects.
			GameObject dev = Kit.UI("Dev Tools", Pages[5]);
			DisableMinimap minimap = dev.AddComponent<DisableMinimap>();
			minimap.mappanel = MapHelper.miniMapCanvas.gameObject;
			minimap.canvas = Canvas;
			Kit.Button("GetHigh", dev, "GET HIGH", minimap.GetHigh);
			FXToggleButton fx = dev.AddComponent<FXToggleButton>();
			fx.fx = new MonoBehaviour[] { MainCamera.GetComponent<Colorful.Wiggle>(), MainCamera.GetComponent<Colorful.Pixelate>(),
				MainCamera.GetComponent<CameraFilterPack_FX_Drunk>(), MainCamera.GetComponent<CameraFilterPack_FX_Psycho>() };
			Kit.Button("FXToggle", dev, "FX", fx.Toggle);
		}
	}
}
