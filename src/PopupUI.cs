using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A message box over the game and the menu: a title, a text and one (OK) or two (yes/no)
/// buttons. The buttons hide the box and then run the action given for them, if any.
/// </summary>
public class PopupUI : MonoBehaviour
{
	public Text title;
	public Text text;
	public Button yesButton, noButton;
	public Text yesText, noText;

	Action onYes, onNo;

	public void Show(string title, string text, string ok)
	{
		Show(title, text, ok, null, null, null);
	}

	public void Show(string title, string text, string yes, string no, Action onYes, Action onNo)
	{
		this.title.text = title;
		this.text.text = text;
		yesText.text = yes;
		noText.text = no;
		this.onYes = onYes;
		this.onNo = onNo;

		// Without a "no" label the box is a plain message with one OK button.
		noButton.gameObject.SetActive(!string.IsNullOrEmpty(no));
		gameObject.SetActive(true);
	}

	public void OutOfCashMessage()
	{
		Show("NOT ENOUGH CASH!", "You can't afford that yet. Sell some more weed or finish a few jobs and come back!", "GOT IT!");
	}

	public void Yes()
	{
		Close(onYes);
	}

	public void No()
	{
		Close(onNo);
	}

	void Close(Action action)
	{
		// Hidden first, so an action that shows another popup keeps it on screen.
		onYes = null;
		onNo = null;
		gameObject.SetActive(false);

		if (action != null)
		{
			action();
		}
	}
}
