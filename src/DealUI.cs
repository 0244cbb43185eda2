/*
 * Drives the price panel of a deal, reading the customer, area and quantity from the DealDialogue
 * singleton. The slider runs over negative values, so one drag raises the price while lowering the
 * success chance. DealButton either pays out and records the sale or falls through to
 * CancelButton; both paths set DealSuccess in Lua and broadcast HideDealUI.
 */
using UnityEngine;
using UnityEngine.UI;
using PixelCrushers.DialogueSystem;
using DarkTonic.MasterAudio;
using dalreno;

public class DealUI : MonoBehaviour {

	public Text percentage;
	public Text price;
	public Text quantity;
	public Text trust;
	public Image fillImage;
	public Slider slider;

	void OnEnable ()
	{
		slider.minValue = -100;
		// Hustle skill, maxPricePercent and trust times trustMagnifier push the upper bound down:
		// Hustle 10, 20 and trust 0 give -100 to -30.
		slider.maxValue = -Singleton<Skillz>.Instance.GetSkillValue (Skillz.SkillType.Hustle) - Singleton<DealDialogue>.Instance.area.maxPricePercent - Singleton<DealDialogue>.Instance.customer.info.npcTrust * Singleton<DealDialogue>.Instance.area.trustMagnifier;
		slider.value = -50;
		trust.text = Singleton<DealDialogue>.Instance.customer.info.npcTrust.ToString ();
		quantity.text = Singleton<DealDialogue>.Instance.quantity.ToString();
		OnSliderMove ();
	}

	public void	OnSliderMove ()
	{
		percentage.text = (int)(slider.value * -1) + "%";
		fillImage.fillAmount = slider.value * -.01f;
		price.text = Price.ToString ();
	}

	public int Price
	{
		// With range -100 to -30, value -50 gives normalizedValue 50/70 ≈ 0.71, so quantity 3 at
		// maxPrice 20 yields 42.
		get { return (int)(Singleton<DealDialogue>.Instance.quantity * (Singleton<DealDialogue>.Instance.area.maxPrice * slider.normalizedValue)); }
	}

	public void	DealButton ()
	{
		int rand = Random.Range (0, 100);
		int chance = (int)(slider.value * -1);

		// At -50 a roll of 0-49 succeeds, a 50% chance. An integer price per unit below 10 also
		// succeeds, e.g. 27/3 = 9.
		if (rand < chance || Price/Singleton<DealDialogue>.Instance.quantity < 10)
		{
			DialogueLua.SetVariable("DealSuccess", true);
			Singleton<WL>.Instance.Weed -= Singleton<DealDialogue>.Instance.quantity;
			Singleton<TaskManager> .Instance.UpdateTask(Task.Track.DEAL, 1);
			DialogueLua.SetVariable ("WeedSold", DialogueLua.GetVariable ("WeedSold").AsInt + Singleton<DealDialogue>.Instance.quantity);
			DialogueLua.SetVariable ("CustomersServed", DialogueLua.GetVariable ("CustomersServed").AsInt + 1);
			if (Singleton<DealDialogue>.Instance.customer.info.isSpecial)
			{
				DialogueLua.SetVariable ("SpecialServed", DialogueLua.GetVariable ("SpecialServed").AsInt + 1);
			}

			// Pays the same Price the panel shows, one unit in front of the customer; the trust
			// rise afterwards only moves the slider bound on the next OnEnable.
			Singleton<PickupManager>.Instance.Spawn (Singleton<DealDialogue>.Instance.customer.transform.position + Singleton<DealDialogue>.Instance.customer.transform.forward, PickupObject.Type.Cash, Price);
			Singleton<DealDialogue>.Instance.customer.info.npcTrust++;
			DialogueManager.Instance.BroadcastMessage ("HideDealUI");
			Singleton<AudioManager> .Instance.ResumeGameMusic();
			MasterAudio.PlaySoundAndForget ("dealSuccess");
		}

		else
		{
			CancelButton ();
		}
	}

	public void CancelButton ()
	{
		Singleton<AudioManager> .Instance.ResumeGameMusic();
		MasterAudio.PlaySoundAndForget ("dealFail");
		DialogueLua.SetVariable("DealSuccess", false);
		DialogueManager.Instance.BroadcastMessage ("HideDealUI");
	}
}
