/*
 * Death-screen panel with two modes. Show picks the mission-failed mode when a current mission is
 * active and the game-over mode otherwise. Each mode sets the header and description text and the
 * continueCost, then triggers the Animator's "Show". The failScreen flag records which mode was
 * chosen, so BuyBack and Continue know whether to skip or reset the mission or to restore or
 * restart the game. The shown flag blocks repeat Show calls until Hide clears it.
 */
using dalreno;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Analytics;
using UnityEngine.UI;

public class DeadUI : MonoBehaviour {

	public int baseContinueCost;
	public float increment;
	public string [] deadVariations;
	public string[] lostVariations;

	[TextArea]
	public string[] descriptionVariations;

	[TextArea]
	public string[] skipVariations;

	// UI Elements
	[Header("UI Elements")]
	public Text deadText;
	public Text headerText;
	public Text descriptionText;
	public Text continuePrice;
	public GameObject continueButton;
	public Image continueImage;

	public Sprite skipMissionSprite;
	public Sprite buyBackSprite;


	// LOCAL VARIABLES
	Animator anim;
	/// <summary>
	/// Set only by ShowGameOver or ShowMissionFailed; BuyBack charges this amount, so a Show must
	/// come first.
	/// </summary>
	private int continueCost;
	private bool failScreen = false;
	/// <summary>
	/// Re-entry guard; only Hide clears it.
	/// </summary>
	private bool shown = false;


	private void Awake()
	{
		anim = GetComponent<Animator>();
	}

	public void Show() {
		if (shown)
			return;
		
		shown = true;
		if (Singleton<MissionManager>.Instance.currentMission != null && Singleton<MissionManager>.Instance.currentMission.IsActive)
		{
			failScreen = true;
			ShowMissionFailed();
		}
		else
		{
			failScreen = false;
			ShowGameOver();
		}
	}

	public void ShowGameOver()
	{
		continueButton.SetActive(true);

		// The cast truncates, so an inventory worth 12.9 costs 12.
		continueCost = (int) Singleton<GameStateManager>.Instance.inventoryWorth;
		continuePrice.text = continueCost.ToString();
		deadText.text = deadVariations[Random.Range(0, deadVariations.Length)];
		headerText.text = "Buy Back Your Stuff?";

		// Index 0 or 1 is chosen by the hood flag, so descriptionVariations needs at least two
		// entries.
		if (Singleton<GameStateManager>.Instance.hood)
			descriptionText.text = descriptionVariations[0];
		else
			descriptionText.text = descriptionVariations[1];

		continueImage.sprite = buyBackSprite;
		gameObject.SetActive(true);
		anim.SetTrigger("Show");
	}

	public void ShowMissionFailed()
	{
		Mission mission = Singleton<MissionManager>.Instance.currentMission;

		// The stored count for this mission defaults to 0; at three or more the paid skip is
		// offered, below that the continue button is hidden and only a retry remains.
		int count = Singleton<ASS>.Instance.GetInt("MF_" + mission.MissionName, 0);

		if (count >= 3)
		{
			continueButton.SetActive(true);
			headerText.text = "Skip This Mission?";
			descriptionText.text = mission.FailMessage + "\n" + skipVariations[Random.Range(0, skipVariations.Length)];
		}
		else
		{
			headerText.text = "Try Again!";
			continueButton.SetActive(false);
			descriptionText.text = mission.FailMessage;
		}

		// m scales the surcharge above skipCost. Up to FailCount 5, m is 1 and the cost is
		// 2×skipCost. At 6, m is still 1; at 7 it is 0.5, giving 1.5×; at 10 it is 0.2, giving
		// 1.2×. The cost falls toward skipCost as failures grow.
		float m = 1f;

		if (mission.FailCount > 5)
			m = 1f / (mission.FailCount - 5);

		continueCost = (int) (mission.skipCost + mission.skipCost * m);
		continuePrice.text = continueCost.ToString();
		deadText.text = lostVariations[Random.Range(0, lostVariations.Length)];
		continueImage.sprite = skipMissionSprite;
		gameObject.SetActive(true);
		anim.SetTrigger("Show");
	}

	public void Hide()
	{
		shown = false;
		anim.SetTrigger("Hide");
	}

	public void BuyBack()
	{
		// Payment succeeds only when cash covers the full cost; otherwise the out-of-cash popup is
		// shown and the panel stays open.
		if (continueCost <= Singleton<WL>.Instance.Cash) {

			Hide();
			// Cash is deducted before the analytics calls, so the logged Cash value is the balance
			// after payment.
			Singleton<WL>.Instance.Cash -= continueCost;

			if (failScreen)
			{
				SkipAnalytics();
				Singleton<MissionManager>.Instance.SkipMission();
				Singleton<GameStateManager>.Instance.RestartGame();
			}
			else
			{
				BuyBackAnalytics(continueCost);
				Singleton<GameStateManager>.Instance.RestoreGame();
			}
		}
		else
		{
			Singleton<UI>.Instance.popupUI.OutOfCashMessage();
		}

	}

	/// <summary>
	/// The free path: it restarts the game with no charge, and on the fail screen it also resets
	/// the current mission.
	/// </summary>
	public void Continue()
	{
		Hide();

		if (failScreen)
		{
			Singleton<MissionManager>.Instance.ResetMission();
			Singleton<GameStateManager>.Instance.RestartGame();
		}
		else
		{
			Singleton<GameStateManager>.Instance.RestartGame();
		}
	}

	void SkipAnalytics()
	{
		string eventName = "SkipMission";

		var eventDic = new Dictionary<string,object>();
		eventDic.Add("Mission", Singleton<MissionManager>.Instance.currentMission.MissionName);
		eventDic.Add("Level", Singleton<WL>.Instance.Level);
		eventDic.Add("Cash", Singleton<WL>.Instance.Cash);
		eventDic.Add("Weed", Singleton<WL>.Instance.Weed);
		eventDic.Add("Time", Singleton<TM>.Instance.GetTimeString());
		Analytics.CustomEvent(eventName, eventDic);
	}

	void BuyBackAnalytics(int cost)
	{
		string eventName = "BuyBackInventory";

		var eventDic = new Dictionary<string,object>();
		eventDic.Add("Cost", cost);
		eventDic.Add("Level", Singleton<WL>.Instance.Level);
		eventDic.Add("Cash", Singleton<WL>.Instance.Cash);
		eventDic.Add("Weed", Singleton<WL>.Instance.Weed);
		eventDic.Add("Time", Singleton<TM>.Instance.GetTimeString());
		Analytics.CustomEvent(eventName, eventDic);
	}
}
