// Stand-in for the Google Mobile Ads plug-in (GoogleMobileAds.Api): an interstitial that is loaded
// right after LoadAd and, when shown, only counts and logs the showing.
using System.Runtime.CompilerServices;
using UnityEngine;

namespace GoogleMobileAds.Api
{
	public class AdRequest
	{
		public class Builder
		{
			public AdRequest Build() { return new AdRequest(); }
		}
	}

	public class InterstitialAd
	{
		public static int ShownCount;	// interstitials shown since start or Engine.Reset

		public readonly string adUnitId;
		bool loaded, destroyed;

		public InterstitialAd(string adUnitId) { this.adUnitId = adUnitId; }

		[ModuleInitializer]
		internal static void Install() { Engine.ResetHooks.Add(() => ShownCount = 0); }

		public void LoadAd(AdRequest request) { if (!destroyed) loaded = true; }
		public bool IsLoaded() { return loaded && !destroyed; }

		// An interstitial shows once; it has to be loaded again for the next showing.
		public void Show()
		{
			if (!IsLoaded()) return;
			loaded = false;
			ShownCount++;
			Debug.Log("[Ads] interstitial shown (" + adUnitId + ")");
		}

		public void Destroy() { destroyed = true; loaded = false; }
	}
}
