/*
 * Wraps the Fyber SDK, keeping one slot each for an offer wall, an interstitial and a rewarded
 * video. On Android, Start initializes Fyber and requests an offer wall and a currency check; on
 * other platforms the offer button is hidden. SDK callbacks, bound only while enabled, fill a slot
 * when an ad of its format is available and clear it when that ad is unavailable or started. A
 * finished ad triggers a new request for its format. The show methods start a stored ad and clear
 * its slot, and currency responses credit cash once per transaction id.
 */
using UnityEngine;
using FyberPlugin;
using DarkTonic.MasterAudio;
using System.Collections.Generic;

public class OfferWall : dalreno.Singleton<OfferWall>
{
	public string appId = "YOUR_APP_ID";
	public string appIdIOS = "YOUR_IOS_APP_ID";
	public string securityToken;
	public string securityTokenIOS;
	public GameObject offerButton;

	Ad ofwAd;
	Ad interstitialAd;
	Ad rewardedVideoAd;

	void Start()
	{
		if (Application.platform == RuntimePlatform.Android)
		{
			var settings = Fyber.With(appId)
				.WithSecurityToken(securityToken)
				.Start();

			OfferWallRequester.Create().Request();
			VirtualCurrencyRequester.Create().NotifyUserOnReward(true).Request();
		}
		else
		{
			offerButton.SetActive(false);
		}
	}

	void OnEnable()
	{
		FyberCallback.NativeError += OnNativeExceptionReceivedFromSDK;
		FyberCallback.AdAvailable += OnAdAvailable;
		FyberCallback.AdNotAvailable += OnAdNotAvailable;
		FyberCallback.RequestFail += OnRequestFail;
		FyberCallback.AdStarted += OnAdStarted;
		FyberCallback.AdFinished += OnAdFinished;

		FyberCallback.VirtualCurrencySuccess += OnCurrencyResponse;
		FyberCallback.VirtualCurrencyError += OnCurrencyErrorResponse;
	}

	void OnDisable()
	{
		FyberCallback.NativeError -= OnNativeExceptionReceivedFromSDK;
		FyberCallback.AdAvailable -= OnAdAvailable;
		FyberCallback.AdNotAvailable -= OnAdNotAvailable;
		FyberCallback.RequestFail -= OnRequestFail;
		FyberCallback.AdStarted -= OnAdStarted;
		FyberCallback.AdFinished -= OnAdFinished;

		FyberCallback.VirtualCurrencySuccess -= OnCurrencyResponse;
		FyberCallback.VirtualCurrencyError -= OnCurrencyErrorResponse;
	}

	public void ShowOfferWall()
	{
		MasterAudio.PlaySound("click");

		// Nothing happens until OnAdAvailable has stored an offer wall ad, and clearing the slot
		// stops a second tap from starting the same ad.
		if (ofwAd != null)
		{
			ofwAd.Start();
			ofwAd = null;
		}
	}

	public void OnNativeExceptionReceivedFromSDK(string message)
	{
		Debug.LogError("Fyber Native Exception: " + message);
	}

	void OnAdAvailable(Ad ad)
	{
		switch (ad.AdFormat)
		{
			case AdFormat.OFFER_WALL:
				ofwAd = ad;
				// The button only appears once an offer wall has been reported available.
				if (offerButton != null)
				{
					offerButton.SetActive(true);
				}
				break;
			case AdFormat.INTERSTITIAL:
				interstitialAd = ad;
				break;
			case AdFormat.REWARDED_VIDEO:
				rewardedVideoAd = ad;
				break;
		}
	}

	void OnAdNotAvailable(AdFormat adFormat)
	{
		switch (adFormat)
		{
			case AdFormat.OFFER_WALL:
				ofwAd = null;
				if (offerButton != null)
				{
					offerButton.SetActive(false);
				}
				break;
			case AdFormat.INTERSTITIAL:
				interstitialAd = null;
				break;
			case AdFormat.REWARDED_VIDEO:
				rewardedVideoAd = null;
				break;
		}
	}

	void OnRequestFail(RequestError error)
	{
		Debug.Log("OnRequestError: " + error.Description);
	}

	void OnAdStarted(Ad ad)
	{
		switch (ad.AdFormat)
		{
			case AdFormat.OFFER_WALL:
				ofwAd = null;
				break;
			case AdFormat.INTERSTITIAL:
				interstitialAd = null;
				break;
			case AdFormat.REWARDED_VIDEO:
				rewardedVideoAd = null;
				break;
		}
	}

	void OnAdFinished(AdResult result)
	{
		switch (result.AdFormat)
		{
			case AdFormat.OFFER_WALL:
				Debug.Log("Ofw closed with result: " + result.Status + "and message: " + result.Message);
				// Requesting again after the wall closes is what refills ofwAd through
				// OnAdAvailable for the next ShowOfferWall.
				OfferWallRequester.Create().Request();
				break;
			case AdFormat.INTERSTITIAL:
				InterstitialRequester.Create().Request();
				break;
			case AdFormat.REWARDED_VIDEO:
				RewardedVideoRequester.Create().Request();
				break;
		}
	}

	public void OnCurrencyResponse(VirtualCurrencyResponse response)
	{
		// A response whose LatestTransactionId matches the value under "FyberID" is skipped, so
		// repeated reports of one transaction add no cash. A new id is saved before crediting.
		if (response.LatestTransactionId != ASS.Instance.GetString("FyberID", string.Empty))
		{
			ASS.Instance.SetString("FyberID", response.LatestTransactionId);

			// Analytics runs before the cash is added, so its Cash field holds the balance from
			// before this reward.
			OfferAnalytics((int)response.DeltaOfCoins);

			WL.Instance.Cash += (int)response.DeltaOfCoins;
		}
	}

	public void OnCurrencyErrorResponse(VirtualCurrencyErrorResponse vcsError)
	{
		Debug.Log(string.Format("Delta of coins request failed." +
			"\nError Type: {0}" +
			"\nError Code: {1}" +
			"\nError Message: {2}",
			vcsError.Type,
			vcsError.Code,
			vcsError.Message));
	}

	void OfferAnalytics(int amount)
	{
		var name = "Offerwall";
		Dictionary<string, object> data = new Dictionary<string, object>();
		data.Add("Reward", amount);
		data.Add("Level", WL.Instance.Level);
		data.Add("Cash", WL.Instance.Cash);
		data.Add("Weed", WL.Instance.Weed);
		data.Add("Time", TM.Instance.GetTimeString());
		UnityEngine.Analytics.Analytics.CustomEvent(name, data);
	}

	public void ShowInterstitial()
	{
		if (interstitialAd != null)
		{
			interstitialAd.Start();
			interstitialAd = null;
		}
	}

	public void ShowVideo()
	{
		if (rewardedVideoAd != null)
		{
			rewardedVideoAd.Start();
			rewardedVideoAd = null;
		}
		else
		{
			// With no video loaded, a request is made instead, so a later call can play it.
			RewardedVideoRequester.Create().Request();
		}
	}
}
