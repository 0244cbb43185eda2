// Stand-in for the Fyber SDK (FyberPlugin): start-up, ad and virtual currency requesters, and the
// static FyberCallback events. The ad service here has no offers, ever: each request is logged and
// answered on a later frame with AdNotAvailable (ads) or VirtualCurrencyError (currency), so no ad
// is shown and no currency is credited.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace FyberPlugin
{
	public enum AdFormat { OFFER_WALL, INTERSTITIAL, REWARDED_VIDEO }

	public class Fyber
	{
		string appId, token;

		public static Fyber With(string appId)
		{
			return new Fyber { appId = appId };
		}

		public Fyber WithSecurityToken(string token)
		{
			this.token = token;
			return this;
		}

		public Fyber Start()
		{
			Debug.Log("Fyber: started for app " + appId);
			return this;
		}
	}

	public class Ad
	{
		public AdFormat AdFormat { get; set; }

		public void Start()
		{
			Debug.Log("Fyber: ad started: " + AdFormat);
		}
	}

	public class AdResult
	{
		public AdFormat AdFormat { get; set; }
		public string Status { get; set; }
		public string Message { get; set; }
	}

	public class RequestError
	{
		public string Description { get; set; }
	}

	public class VirtualCurrencyResponse
	{
		public string LatestTransactionId { get; set; }
		public double DeltaOfCoins { get; set; }
	}

	public class VirtualCurrencyErrorResponse
	{
		public string Type { get; set; }
		public string Code { get; set; }
		public string Message { get; set; }
	}

	public static class FyberCallback
	{
		public static event Action<string> NativeError;
		public static event Action<Ad> AdAvailable;
		public static event Action<AdFormat> AdNotAvailable;
		public static event Action<RequestError> RequestFail;
		public static event Action<Ad> AdStarted;
		public static event Action<AdResult> AdFinished;
		public static event Action<VirtualCurrencyResponse> VirtualCurrencySuccess;
		public static event Action<VirtualCurrencyErrorResponse> VirtualCurrencyError;

		/// <summary>Every request made, in order (for tests).</summary>
		public static readonly List<string> Requests = new List<string>();
		static readonly List<KeyValuePair<int, Action>> pending = new List<KeyValuePair<int, Action>>();

		static FyberCallback()
		{
			Engine.UpdateHooks += Deliver;
			Engine.ResetHooks += () =>
			{
				Requests.Clear(); pending.Clear();
				NativeError = null; AdAvailable = null; AdNotAvailable = null; RequestFail = null;
				AdStarted = null; AdFinished = null; VirtualCurrencySuccess = null; VirtualCurrencyError = null;
			};
		}

		internal static void Request(string what, Action answer)
		{
			Debug.Log("Fyber: " + what + " requested; no offers available");
			Requests.Add(what);
			pending.Add(new KeyValuePair<int, Action>(Engine.Frame, answer));
		}

		internal static void NoAd(AdFormat format)
		{
			AdNotAvailable?.Invoke(format);
		}

		internal static void NoCurrency()
		{
			VirtualCurrencyError?.Invoke(new VirtualCurrencyErrorResponse { Type = "NO_TRANSACTIONS", Code = "0", Message = "No virtual currency to credit" });
		}

		// Answers the requests made before this frame.
		static void Deliver()
		{
			List<KeyValuePair<int, Action>> due = pending.FindAll(p => p.Key < Engine.Frame);
			pending.RemoveAll(p => p.Key < Engine.Frame);
			foreach (KeyValuePair<int, Action> p in due) p.Value();
		}
	}

	public class AdRequester
	{
		readonly AdFormat format;

		protected AdRequester(AdFormat format)
		{
			this.format = format;
		}

		public void Request()
		{
			AdFormat f = format;
			// Every ad request is answered with AdNotAvailable on a later frame. The real SDK asks
			// Fyber's servers and raises AdAvailable when an offer exists, so AdAvailable,
			// AdStarted and AdFinished never fire here.
			FyberCallback.Request(f.ToString(), () => FyberCallback.NoAd(f));
		}
	}

	public class OfferWallRequester : AdRequester
	{
		OfferWallRequester() : base(AdFormat.OFFER_WALL) { }
		public static OfferWallRequester Create() { return new OfferWallRequester(); }
	}

	public class InterstitialRequester : AdRequester
	{
		InterstitialRequester() : base(AdFormat.INTERSTITIAL) { }
		public static InterstitialRequester Create() { return new InterstitialRequester(); }
	}

	public class RewardedVideoRequester : AdRequester
	{
		RewardedVideoRequester() : base(AdFormat.REWARDED_VIDEO) { }
		public static RewardedVideoRequester Create() { return new RewardedVideoRequester(); }
	}

	public class VirtualCurrencyRequester
	{
		bool notify;

		public static VirtualCurrencyRequester Create() { return new VirtualCurrencyRequester(); }

		public VirtualCurrencyRequester NotifyUserOnReward(bool notify)
		{
			// The flag is stored but never read. With it true, the real SDK shows the user a
			// notification on reward.
			this.notify = notify;
			return this;
		}

		public void Request()
		{
			FyberCallback.Request("VIRTUAL_CURRENCY", FyberCallback.NoCurrency);
		}
	}
}
