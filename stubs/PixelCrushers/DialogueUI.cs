// Stand-in for the Dialogue System's Unity UI parts and helpers: UnityUIDialogueUI (the conversation and
// alert UI), UnityUIBarkUI, UnityUIQuestTrackTemplate, Usable (with the game's additions offset, useSprite,
// showName, SetName and IsShow), Tools, LevelManager, Examples.AlwaysFaceCamera, ChatMapper.ChatMapperProject.
// The dialogue UI builds whatever controls the scene did not give it, under its own GameObject:
// "Dialogue Panel" > "NPC Subtitle Panel" (Texts "NPC Name", "NPC Line", Button "Continue") and
// "Response Menu Panel" (Buttons "Response1", "Response2"... each with a Text child "Label"), and
// "Alert Panel" (Text "Alert Line"). A host shows the active Texts and presses the buttons by name.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace PixelCrushers.DialogueSystem
{
	[Serializable]
	public class UnityUIDialogueControls
	{
		public Graphic panel;
		public Graphic subtitlePanel;
		public Text npcName;
		public Text npcLine;
		public Button continueButton;
		public Graphic responsePanel;
		public List<Button> responseButtons = new List<Button>();
	}

	public class UnityUIDialogueUI : MonoBehaviour
	{
		public UnityUIDialogueControls dialogue = new UnityUIDialogueControls();
		public Graphic alertPanel;
		public Text alertLine;

		float alertEnd;

		public void Awake()
		{
			UnityUIDialogueControls d = dialogue;
			if (d.panel == null) d.panel = Child<Image>("Dialogue Panel", transform);
			if (d.subtitlePanel == null) d.subtitlePanel = Hidden(Child<Image>("NPC Subtitle Panel", d.panel.transform));
			if (d.npcName == null) d.npcName = Child<Text>("NPC Name", d.subtitlePanel.transform);
			if (d.npcLine == null) d.npcLine = Child<Text>("NPC Line", d.subtitlePanel.transform);
			if (d.continueButton == null) d.continueButton = Child<Button>("Continue", d.subtitlePanel.transform);
			if (d.responsePanel == null) d.responsePanel = Hidden(Child<Image>("Response Menu Panel", d.panel.transform));
			if (alertPanel == null) alertPanel = Hidden(Child<Image>("Alert Panel", transform));
			if (alertLine == null) alertLine = Child<Text>("Alert Line", alertPanel.transform);
			d.continueButton.onClick.AddListener(DialogueManager.OnContinue);
		}

		static T Child<T>(string name, Transform parent) where T : Component
		{
			GameObject g = new GameObject(name);
			g.transform.SetParent(parent, false);
			return g.AddComponent<T>();
		}

		static Graphic Hidden(Graphic g)
		{
			g.gameObject.SetActive(false);
			return g;
		}

		void Update()
		{
			if (alertPanel != null && alertPanel.gameObject.activeSelf && DialogueTime.time >= alertEnd) HideAlert();
		}

		public virtual void Open()
		{
			dialogue.panel.gameObject.SetActive(true);
		}

		public virtual void Close()
		{
			dialogue.subtitlePanel.gameObject.SetActive(false);
			HideResponses();
		}

		/// <summary>Shows the NPC's line with the speaker's name and the Continue button.</summary>
		public virtual void ShowSubtitle(Subtitle subtitle)
		{
			HideResponses();
			dialogue.subtitlePanel.gameObject.SetActive(true);
			dialogue.npcName.text = subtitle.speakerInfo.Name;
			dialogue.npcLine.text = subtitle.formattedText.text;
			dialogue.continueButton.gameObject.SetActive(true);
		}

		/// <summary>One button per response ("Response1"...), labelled with its menu text; the NPC line stays shown.</summary>
		public virtual void ShowResponses(Subtitle subtitle, Response[] responses, float timeout)
		{
			dialogue.continueButton.gameObject.SetActive(false);
			dialogue.responsePanel.gameObject.SetActive(true);
			List<Button> buttons = dialogue.responseButtons;
			for (int i = 0; i < Math.Max(responses.Length, buttons.Count); i++)
			{
				if (i >= buttons.Count)
				{
					buttons.Add(Child<Button>("Response" + (i + 1), dialogue.responsePanel.transform));
					Child<Text>("Label", buttons[i].transform);
				}
				Button button = buttons[i];
				button.onClick.RemoveAllListeners();
				button.gameObject.SetActive(i < responses.Length);
				if (i >= responses.Length) continue;
				Response response = responses[i];
				Text label = button.GetComponentInChildren<Text>();
				if (label != null) label.text = response.formattedText.text;
				button.interactable = response.enabled;
				button.onClick.AddListener(() => DialogueManager.OnResponse(response));
			}
		}

		public virtual void HideResponses()
		{
			dialogue.responsePanel.gameObject.SetActive(false);
		}

		public virtual void ShowAlert(string message, float duration)
		{
			alertPanel.gameObject.SetActive(true);
			alertLine.text = message;
			alertEnd = DialogueTime.time + duration;
		}

		public virtual void HideAlert()
		{
			alertPanel.gameObject.SetActive(false);
		}
	}

	/// <summary>A bark text over a character: shown for duration seconds.</summary>
	public class UnityUIBarkUI : MonoBehaviour, IBarkUI
	{
		public Text barkText;
		public float duration = 4f;

		float doneTime = -1f;

		public bool IsPlaying => DialogueTime.time < doneTime;

		public void Bark(Subtitle subtitle)
		{
			if (barkText != null)
			{
				barkText.text = subtitle.formattedText.text;
				barkText.enabled = true;
			}
			doneTime = DialogueTime.time + duration;
		}

		void Update()
		{
			if (doneTime < 0f || IsPlaying) return;
			doneTime = -1f;
			if (barkText != null) barkText.enabled = false;
		}
	}

	public class UnityUIQuestTrackTemplate : MonoBehaviour
	{
		public Text description;
		public Text entryDescription;
	}

	/// <summary>Something the player can use. The game's additions: offset (where its label floats), useSprite
	/// (the action button's icon), showName (GetName gives "" when false), SetName, and IsShow (the input
	/// modes in which it is offered: showWalking, showDriving).</summary>
	public class Usable : MonoBehaviour
	{
		public string overrideName;
		public float maxUseDistance = 5f;
		public Vector3 offset;
		public Sprite useSprite;
		public bool showName = true;
		public bool showWalking = true;
		public bool showDriving;

		public string GetName() => !showName ? string.Empty : string.IsNullOrEmpty(overrideName) ? name : overrideName;

		public void SetName(string newName, bool show)
		{
			overrideName = newName;
			showName = show;
		}

		public bool IsShow(InputR.Mode mode) => mode == InputR.Mode.Driving ? showDriving : showWalking;
	}

	public static class Tools
	{
		/// <summary>The component on the object, else in its children, else in its parents.</summary>
		public static T GetComponentAnywhere<T>(GameObject gameObject) where T : Component
		{
			if (gameObject == null) return null;
			return gameObject.GetComponent<T>() ?? gameObject.GetComponentInChildren<T>() ?? gameObject.GetComponentInParent<T>();
		}

		/// <summary>A scene GameObject by name, active ones first, then inactive ones.</summary>
		internal static GameObject GameObjectHardFind(string name) => GameObject.Find(name) ?? Engine.LiveObjects().FirstOrDefault(g => g.name == name);
	}

	public class LevelManager : MonoBehaviour
	{
		public void LoadLevel(string levelName)
		{
			PersistentDataManager.Record();
			PersistentDataManager.LevelWillBeUnloaded();
			Application.LoadLevel(levelName);
		}
	}
}

namespace PixelCrushers.DialogueSystem.Examples
{
	public class AlwaysFaceCamera : MonoBehaviour
	{
	}
}

namespace PixelCrushers.DialogueSystem.ChatMapper
{
	public class ChatMapperProject
	{
	}
}
