/*
 * Decides when to show interstitial ads, using limits from a remote XML config. Awake keeps a
 * single persistent instance and runs Init, which bumps a saved session counter and fetches the
 * config asynchronously. Until the config arrives, the field defaults apply. The game calls LoadAd
 * to preload, and EndOfGame or RestartPressed to trigger display. Both paths go through the same
 * time-based or game-count thresholds. ShowAd runs after a configurable delay. While an ad is
 * pending, adsDelayedFlag is set, and ShouldWaitForAds exposes it.
 */
using UnityEngine;
using System.Collections;
using System.Xml;
using System;
using System.Collections.Generic;

// Handles the display of interstitial ads

public class AdsManager : MonoBehaviour 
{
	public enum AdsDisplayMode
	{
		OnRestart,		// Displays ads when the player presses the restart button in game
		OnEndScreen		// Displays ads when the end of level panel appears
	}
	
	public enum AdsMode
	{
		TimeBased,		// Displays ads after a certain time has passed
		GameBased		// Displays ads after the players plays a certain amount of games
	}
	
	// Singleton
	public static AdsManager instance;
	
	/// <summary>
	/// Read before the saved value is incremented, so the first launch is session 0, the next is 1,
	/// and so on.
	/// </summary>
	protected int currentSession;
	protected AdsMode mode = AdsMode.GameBased;
	protected AdsDisplayMode displayMode;
	protected int endOfGameCount = 0;
	protected bool enabled = true;
	protected int frequency = 3;
	protected int startThreshold = 2;
	/// <summary>
	/// Seconds since the custom epoch used in this class. All timestamps share that epoch, so only
	/// differences between them matter.
	/// </summary>
	protected double startTime = 0;
	protected double lastAdDisplayedTime;
	/// <summary>
	/// Seconds passed to Invoke before ShowAd runs. Zero unless the config's display element has a
	/// delay attribute.
	/// </summary>
	protected float delayBeforeDisplayingAd;
	protected bool adsDelayedFlag;
	public bool forceCrossPromotion;
	public bool popUpDisplayed;
	
	protected string adsConfigURL = "http://www.ralnozo.example/dev/sillysausage/admob_config.xml";
	protected string platformFilter = "android";
	
	void Awake ()
	{
        if (!instance)
        {
            Init();

            instance = this;
            DontDestroyOnLoad (gameObject);
        }
        else
        {
            Destroy (gameObject);
		}
	}
	
	// Game controller init
	void Init ()
	{
		currentSession = PlayerPrefs.GetInt("sessionNumber", 0);
		PlayerPrefs.SetInt("sessionNumber", currentSession + 1);
		PlayerPrefs.Save();
		
		if(Application.platform == RuntimePlatform.Android)
		{
			platformFilter = "android";
		}
		else if(Application.platform == RuntimePlatform.IPhonePlayer)
		{
			platformFilter = "ios";	
		}
				
		// Compute UTF time
		DateTime epochStart = new System.DateTime( 1970, 1, 1, 8, 0, 0, DateTimeKind.Utc );
        // Used only as a query-string value, so each request URL differs.
        int timestamp = (int)( System.DateTime.UtcNow - epochStart ).TotalSeconds;
		
		// Trick to force a non-cached version
		StartCoroutine(WaitForXMLFileRequest(new WWW(adsConfigURL + "?t=" + timestamp)));
		
		// Time-based mode measures startThreshold in seconds from this moment, not from when the
		// config arrives.
		startTime = ( System.DateTime.UtcNow - epochStart ).TotalSeconds;
		endOfGameCount = 0;
	}
	
	// Callback when we receive the ads config file
	private IEnumerator WaitForXMLFileRequest (WWW www)
	{
        // On a network error the parse is skipped, and mode, frequency and startThreshold keep
        // their field defaults.
        yield return www;
 
        // check for errors
        if (www.error == null)
        {
			SetAdsParameters(www.text);
        }
	}
	
	// Loads and navigates through the xml file
	private void SetAdsParameters (string data)
	{
		// Maps a starting session to a value. Sorting by session lets the loops below pick the
		// entry with the highest session not above currentSession.
		SortedDictionary<int, int> dictFrequency = new SortedDictionary<int, int>();
		SortedDictionary<int, int> dictStart = new SortedDictionary<int, int>();
		
		XmlDocument xmlDoc = new XmlDocument();
		// With no resolver, LoadXml fetches no external DTDs or entities.
		xmlDoc.XmlResolver = null;
        xmlDoc.LoadXml( data );
		
		XmlNodeList adsNodeList = xmlDoc.GetElementsByTagName("ads");
		XmlNode adsNode = null;
		
		if(adsNodeList.Count > 0)
		{
			adsNode = adsNodeList.Item(0);
		}
		
		bool useAppleAds = false;

		foreach(XmlNode node in adsNode.ChildNodes)
		{
			if(node.Name == "config")
			{
				// Platform filter
				if(node.Attributes.GetNamedItem("platform") != null && node.Attributes.GetNamedItem("platform").Value != platformFilter)
				{
					continue;	
				}
				
				foreach(XmlNode subNode in node.ChildNodes)
				{
					if(subNode.Name == "mode")
					{
						mode = (subNode.InnerText == "time") ? AdsMode.TimeBased : AdsMode.GameBased;
					}
					else if(subNode.Name == "display")
					{
						displayMode = (subNode.InnerText == "onRestart") ? AdsDisplayMode.OnRestart : AdsDisplayMode.OnEndScreen;
						
						// Process attributes
						if(subNode.Attributes.GetNamedItem("delay") != null)
						{
							delayBeforeDisplayingAd	= float.Parse(subNode.Attributes.GetNamedItem("delay").Value, System.Globalization.CultureInfo.InvariantCulture);
						}
					}
					else if(subNode.Name == "enabled")
					{
						enabled = (subNode.InnerText == "true") ? true : false;
					}
					else if(subNode.Name == "forceCrossPromotion")
					{
						// Cross promotion is never forced on the very first session, even when the
						// config asks for it.
						forceCrossPromotion = (subNode.InnerText == "true" && currentSession > 0) ? true : false;
					}
					else if(subNode.Name == "useAppleAds")
					{
						useAppleAds = subNode.InnerText == "true" ? true : false;
					}
					else if(subNode.Name == "start")
					{
						int session = 0;
						
						if(subNode.Attributes.GetNamedItem("session") != null)
						{
							session = int.Parse(subNode.Attributes.GetNamedItem("session").Value);
						}
						
						// Dictionary.Add throws on a repeated session key, which ends the parse.
						// Settings read before that point stay applied.
						dictStart.Add(session, int.Parse(subNode.InnerText));
					}
					else if(subNode.Name == "frequency")
					{
						int session = 0;
						
						if(subNode.Attributes.GetNamedItem("session") != null)
						{
							session = int.Parse(subNode.Attributes.GetNamedItem("session").Value);
						}
						dictFrequency.Add(session, int.Parse(subNode.InnerText));
					}
				}
			}
		}
		
		// Example: frequency entries {0:3, 5:2} with currentSession 7 give frequency 2, because
		// session 5 is the last key at or below 7. With currentSession 3 the result is 3.
		foreach(KeyValuePair<int, int> item in dictFrequency)
		{
			if(item.Key <= currentSession)
			{
				frequency = item.Value;
			}
		}
				
		foreach(KeyValuePair<int, int> item in dictStart)
		{
			if(item.Key <= currentSession)
			{
				startThreshold = item.Value;
			}
		}

		if(useAppleAds)
		{
			GameServices.UseAppleAds();
		}
	}
	
	// Schedules an ad if the current mode and thresholds allow it
	protected void DisplayAdsIfNeeded ()
	{
		if(AreAdsRemoved())
		{
			return;
		}
		
		if(mode == AdsMode.TimeBased)
		{
			// Compute UTF time 
			DateTime epochStart = new System.DateTime( 1970, 1, 1, 8, 0, 0, DateTimeKind.Utc );
	        int timestamp = (int)( System.DateTime.UtcNow - epochStart ).TotalSeconds;
			
			// In time mode, startThreshold and frequency are seconds. An ad needs startThreshold
			// seconds since Init and more than frequency seconds since the last ad.
			if(timestamp >= startTime + startThreshold && timestamp > lastAdDisplayedTime + frequency && GameServices.IsAdLoaded())
			{
				adsDelayedFlag = true;
				Invoke("ShowAd", delayBeforeDisplayingAd);
				lastAdDisplayedTime = timestamp;
			}
		}
		else if(mode == AdsMode.GameBased)
		{
			// The count is tested before it is incremented. With startThreshold 2 and frequency 3,
			// ads are scheduled at counts 2, 5 and 8, which are the third, sixth and ninth calls.
			if(endOfGameCount >= startThreshold && (endOfGameCount - startThreshold) % frequency == 0 && GameServices.IsAdLoaded())
			{
				// Ad is loaded
				adsDelayedFlag = true;
				Invoke("ShowAd", delayBeforeDisplayingAd);
			}
			// The count advances on every call whether or not an ad was shown, which keeps the
			// modulo spacing regular.
			endOfGameCount++;
		}
		else
		{
			adsDelayedFlag = false;
		}
	}
	
	protected void ShowAd ()
	{
		GameServices.ShowAd();
		// The flag stays set for half a second after the native show call, so callers checking
		// ShouldWaitForAds keep waiting briefly.
		Invoke("DisableDelayFlag", 0.5f);
	}
	
	protected void DisableDelayFlag ()
	{
		adsDelayedFlag = false;
	}
	
	// Get called when the player reaches the end screen, check the display mode to display the ad or not
	public void EndOfGame ()
	{
		if(displayMode == AdsDisplayMode.OnEndScreen)
		{
			DisplayAdsIfNeeded();
		}
	}
	
	public void RestartPressed ()
	{
		if(displayMode == AdsDisplayMode.OnRestart)
		{
			DisplayAdsIfNeeded();
		}
	}
	
	// Returns true if the user has purchased the remove ad IAP
	public bool AreAdsRemoved ()
	{
		string adsRemoved = PlayerPrefs.GetString("AdsRemoved");
		// A config with enabled set to false is treated the same as a purchased ad removal.
		return (adsRemoved == "true" || enabled == false);
	}

	public bool ShouldWaitForAds ()
	{
		return adsDelayedFlag;
	}
	
	// Returns the current session number
	public int GetCurrentSession ()
	{
		return currentSession;	
	}
	
	/// <summary>
	/// Applies the same thresholds as DisplayAdsIfNeeded, minus the loaded check, and leaves
	/// endOfGameCount unchanged. Calling it before EndOfGame or RestartPressed therefore tests the
	/// same count the display check will see.
	/// </summary>
	protected bool ShouldLoadAd()
	{
		if(AreAdsRemoved())
		{
			return false;
		}
		
		if(mode == AdsMode.TimeBased)
		{
			// Compute UTF time 
			DateTime epochStart = new System.DateTime( 1970, 1, 1, 8, 0, 0, DateTimeKind.Utc );
	        int timestamp = (int)( System.DateTime.UtcNow - epochStart ).TotalSeconds;
			
			if(timestamp >= startTime + startThreshold && timestamp > lastAdDisplayedTime + frequency)
			{
				return true;
			}
		}
		else if(mode == AdsMode.GameBased)
		{
			if(endOfGameCount >= startThreshold && (endOfGameCount - startThreshold) % frequency == 0)
			{
				return true;
			}
		}
		
		return false;
	}
	
	public void LoadAd()
	{
		if(ShouldLoadAd())
		{
			GameServices.LoadAd("YOUR_ADMOB_INTERSTITIAL_AD_UNIT_ID");
		}
	}
}
