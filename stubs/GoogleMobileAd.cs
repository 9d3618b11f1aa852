// Stand-in for the GoogleMobileAd plug-in (the ad service is not rebuilt here): each call prints what it would do.
using System;
using UnityEngine;

public enum GADBannerSize { SMART_BANNER }

public class GoogleMobileAdBanner {
	public void Show () { Console.WriteLine ("ad: banner shown"); }
	public void Hide () { Console.WriteLine ("ad: banner hidden"); }
}

public static class GoogleMobileAd {
	public static void Init () { Console.WriteLine ("ad: init"); }
	public static GoogleMobileAdBanner CreateAdBanner (TextAnchor anchor, GADBannerSize size) {
		Console.WriteLine ("ad: banner created (" + size + ", " + anchor + ")");
		return new GoogleMobileAdBanner ();
	}
	public static void LoadInterstitialAd () { Console.WriteLine ("ad: interstitial loaded"); }
	public static void ShowInterstitialAd () { Console.WriteLine ("ad: interstitial shown"); }
}
