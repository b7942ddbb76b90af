/*
 * Static bridge from C# to the Android Java side. Each method builds an AndroidJavaClass for the
 * Main class under packageName and calls one static method with the given arguments. Analytics,
 * interstitial and rewarded ads, leaderboards, achievements, sign-in, purchases and install checks
 * all take this same path. Results come back only as return values from CallStatic<bool>. Purchase
 * and video outcomes arrive later through the listener components. UseAppleAds and LoadVideoAd
 * have empty bodies. IsAdLoaded and IsAdDisplayed return constants without calling Java.
 */
using UnityEngine;
using MiniJSON;

public class GameServices : MonoBehaviour 
{
	public enum SocialServices
	{
		Generic,
		Twitter,
		Facebook
	}
	
	/// <summary>
	/// Prefixed to ".Main" to name the Java class that every call targets.
	/// </summary>
	protected static string packageName = "com.ralnozo.sillysausage";
	
	// INIT
	public static void StartGoogleAnalytics (string trackingId)
	{
		AndroidJavaClass cls = new AndroidJavaClass(packageName + ".Main");
		cls.CallStatic("startGoogleAnalytics", trackingId);
	}
	
	// Analytics
	public static void TrackEvent (string category, string action, string label)
	{
		AndroidJavaClass cls = new AndroidJavaClass(packageName + ".Main");
		cls.CallStatic("trackEvent", category, action, label);
	}
	
	public static void TrackEventWithValue (string category, string action, string label, double value)
	{
		AndroidJavaClass cls = new AndroidJavaClass(packageName + ".Main");
		// The cast truncates toward zero, so 3.7 is sent as 3 and -2.9 as -2.
		cls.CallStatic("trackEventWithValue", category, action, label, (long)value);
	}
	
	public static void TrackScreenView (string screenName)
	{
		AndroidJavaClass cls = new AndroidJavaClass(packageName + ".Main");
		cls.CallStatic("reportScreenView", screenName);	
	}
	
	// Ads
	public static void UseAppleAds ()
	{
	}
	
	public static void LoadAd (string adUnitId)
	{
		AndroidJavaClass cls = new AndroidJavaClass(packageName + ".Main");
		cls.CallStatic("loadAds", adUnitId);
	}
	
	public static void ShowAd ()
	{
		AndroidJavaClass cls = new AndroidJavaClass(packageName + ".Main");
		cls.CallStatic("displayInterstitial");
	}
	
	/// <summary>
	/// Returns true without asking the native side, so AdsManager's IsAdLoaded checks always pass.
	/// </summary>
	public static bool IsAdLoaded ()
	{
		return true;
	}
	
	/// <summary>
	/// Constant false, with no native call.
	/// </summary>
	public static bool IsAdDisplayed ()
	{
		return false;
	}
	
	public static void ShowExitConfirm()
	{
		AndroidJavaClass cls = new AndroidJavaClass(packageName + ".Main");
		cls.CallStatic("showExitConfirm");
	}
	
	// Social
	public static void SocialShare(SocialServices service, string message)
	{
		AndroidJavaClass cls = new AndroidJavaClass(packageName + ".Main");
		// Only message reaches the Java method. SocialShareWithScreenshot makes the same call.
		cls.CallStatic("openSharePanel", message);
	}
	
	public static void SocialShareWithScreenshot(SocialServices service, string message)
	{
		AndroidJavaClass cls = new AndroidJavaClass(packageName + ".Main");
		cls.CallStatic("openSharePanel", message);
	}
	
	public static void SubmitScore (string leaderboardId, int score)
	{
		AndroidJavaClass cls = new AndroidJavaClass(packageName + ".Main");
		cls.CallStatic("submitScore", leaderboardId, score);
	}
	
	public static void ShowLeaderboard (string leaderboardId)
	{
		AndroidJavaClass cls = new AndroidJavaClass(packageName + ".Main");
		cls.CallStatic("showLeaderboard", leaderboardId);
	}
	
	public static void ReportAchievement (string achievementId)
	{
		AndroidJavaClass cls = new AndroidJavaClass(packageName + ".Main");
		
		cls.CallStatic("reportAchievement", achievementId);
	}
	
	public static void ShowAchievements ()
	{
		AndroidJavaClass cls = new AndroidJavaClass(packageName + ".Main");
		
		cls.CallStatic("showAchievements");
	}
	
	public static void GooglePlayServicesUserSignIn ()
	{
		AndroidJavaClass cls = new AndroidJavaClass(packageName + ".Main");
		
		cls.CallStatic("leaderboardSignIn");
	}
	
	public static bool IsPlayerSignedIn ()
	{
		AndroidJavaClass cls = new AndroidJavaClass(packageName + ".Main");
		
		// CallStatic<bool> converts the Java boolean return into a C# bool.
		return cls.CallStatic<bool>("isPlayerSignedIn");	
	}
	
	public static void ForceSignIn()
	{
		AndroidJavaClass cls = new AndroidJavaClass(packageName + ".Main");
		
		cls.CallStatic("leaderboardUserSignIn");
	}
	
	public static void ForceSignOut()
	{
		AndroidJavaClass cls = new AndroidJavaClass(packageName + ".Main");
		
		cls.CallStatic("googlePlayServicesSignOut");
	}
	
	public static void RemoveAdsInApp ()
	{
		AndroidJavaClass cls = new AndroidJavaClass(packageName + ".Main");
		
		cls.CallStatic("removeAds");
	}
	
	/// <summary>
	/// Joins product IDs with semicolons for a single string argument. The array needs at least one
	/// element.
	/// </summary>
	public static void FetchInAppProducts (string[] products)
	{
		string parameters = string.Empty;
		
		// Example: {"a","b","c"} adds "a;" and "b;" here, then "c" after the loop, giving "a;b;c".
		for(int i = 0; i < products.Length - 1; i++)
		{
			parameters += products[i] + ";";
		}
		
		parameters += products[products.Length - 1];
		
		AndroidJavaClass cls = new AndroidJavaClass(packageName + ".Main");
		
		cls.CallStatic("fetchInAppInfo", parameters);
	}
	
	public static void RestoreInApp ()
	{
		AndroidJavaClass cls = new AndroidJavaClass(packageName + ".Main");
		
		cls.CallStatic("removeAds");
	}
	
	public static void PurchaseInApp(string inAppId)
	{
		AndroidJavaClass cls = new AndroidJavaClass(packageName + ".Main");
		
		cls.CallStatic("purchaseProduct", inAppId);
	}
	
	public static void PurchaseConsumableInApp(string inAppId)
	{
		AndroidJavaClass cls = new AndroidJavaClass(packageName + ".Main");
		
		cls.CallStatic("purchaseConsumableInApp", inAppId);
	}
	
	public static bool IsAppInstalled (string appPackageName)
	{
		AndroidJavaClass cls = new AndroidJavaClass(packageName + ".Main");
		
		// CrossPromotion passes a game's package name here to filter out games already installed.
		return cls.CallStatic<bool>("getIsPackagedInstalled", appPackageName);
	}
	
	public static void LoadVideoAd (string adId)
	{
	}
	
	public static void ShowVideoAd ()
	{
		AndroidJavaClass cls = new AndroidJavaClass(packageName + ".Main");
		cls.CallStatic("showRewardedVideo");
	}
	
	public static bool IsVideoAdAvailable ()
	{
		AndroidJavaClass cls = new AndroidJavaClass(packageName + ".Main");
		return cls.CallStatic<bool>("isRewardedVideoAvailable");	
	}
}
