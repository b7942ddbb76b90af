/*
 * Picks one of the studio's other games to promote, based on a remote XML config. Awake keeps a
 * single persistent instance, bumps its own session counter and requests the config with the app
 * identifier and a platform type. On arrival, each slot with image and url attributes becomes an
 * AdUnit component, unless that game is already installed. SelectCurrentSlot then chooses a slot
 * by a rolling counter saved in PlayerPrefs. The chosen unit becomes popupAd for display
 * elsewhere.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Xml;
using System;

public class CrossPromotion : MonoBehaviour 
{
	public static CrossPromotion instance;
	
	protected string gameIdentifier = "sillysausagemobile";
	protected string crossPromotionConfigFileURL = "http://www.ralnozo.example/interchange/crosspromotion/xml/";
	
	protected string moreRalnozoURL = "http://www.ralnozo.example/";
	
	protected int currentSession;
	protected int frequency = 1;
	protected int startSessionThreshold = 1;
	protected int resetPeriod = 24;
	/// <summary>
	/// Rotation index saved across sessions. It restarts at 0 once resetPeriod hours pass since the
	/// saved reset time.
	/// </summary>
	protected int rollingCounter;
	protected bool crossPromotionDisplayed;
	
	[HideInInspector]
	public List<AdUnit> units = new List<AdUnit>();
	
	/// <summary>
	/// -1 means no slot was chosen this session, so popupAd stays null.
	/// </summary>
	protected int currentSlotId = -1;

	[HideInInspector]
	public AdUnit popupAd;
	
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
		// Kept separate from the AdsManager counter, so the two session numbers can differ.
		currentSession = PlayerPrefs.GetInt("crossPromotionSessionNumber", 0);
		PlayerPrefs.SetInt("crossPromotionSessionNumber", currentSession + 1);
		PlayerPrefs.Save();
		
		// Compute UTF time 
		DateTime epochStart = new System.DateTime( 1970, 1, 1, 8, 0, 0, DateTimeKind.Utc );
        int timestamp = (int)( System.DateTime.UtcNow - epochStart ).TotalSeconds;
		
		string type = "browser";
		
		if(Application.platform == RuntimePlatform.Android)
		{
			type = "play";
			moreRalnozoURL = "https://play.google.com/store/apps/developer?id=Ralnozo";
		}
		else if(Application.platform == RuntimePlatform.IPhonePlayer)
		{
			type = "ios";
			moreRalnozoURL = "https://itunes.apple.com/artist/ralnozo/id568079484";
		}
		
		// Trick to force a non-cached version
		StartCoroutine(WaitForXMLFileRequest(new WWW(crossPromotionConfigFileURL + "?app=" + gameIdentifier + "&type=" + type + "&t=" + timestamp)));
	}
	
	// Callback when we receive the ads config file
	private IEnumerator WaitForXMLFileRequest (WWW www)
	{
        yield return www;
 
        // check for errors
        if (www.error == null)
        {
			LoadCrossPromotionParameters(www.text);
        }
	}
	
	private void LoadCrossPromotionParameters (string data)
	{
		XmlDocument xmlDoc = new XmlDocument();
		xmlDoc.XmlResolver = null;
        xmlDoc.LoadXml( data );
		
		XmlNodeList configNodeList = xmlDoc.GetElementsByTagName("crossPromotion");
		XmlNode configNode = xmlDoc.CreateElement("crossPromotion");
		
		if(configNodeList.Count > 0)
		{
			configNode = configNodeList.Item(0);
		}
		
		if(configNode.Attributes.GetNamedItem("frequency") != null)
		{
			frequency = int.Parse(configNode.Attributes.GetNamedItem("frequency").Value);
		}
		
		if(configNode.Attributes.GetNamedItem("start") != null)
		{
			startSessionThreshold = int.Parse(configNode.Attributes.GetNamedItem("start").Value);
		}
		
		if(configNode.Attributes.GetNamedItem("reset") != null)
		{
			resetPeriod = int.Parse(configNode.Attributes.GetNamedItem("reset").Value);
		}
		
		// Collects slot elements from anywhere in the document, not only under crossPromotion.
		XmlNodeList configSlotList = xmlDoc.GetElementsByTagName("slot");
		
		foreach(XmlNode node in configSlotList)
		{
			if(node.Attributes.GetNamedItem("image") != null && node.Attributes.GetNamedItem("url") != null)
			{
				AdUnit unit = gameObject.AddComponent<AdUnit>();
				unit.Init(node.Attributes.GetNamedItem("url").Value, node.Attributes.GetNamedItem("image").Value);
				
				if(node.Attributes.GetNamedItem("urlScheme") != null)
				{
					unit.urlScheme = node.Attributes.GetNamedItem("urlScheme").Value;
				}
				
				if(node.Attributes.GetNamedItem("packageName") != null)
				{
					unit.packageName = node.Attributes.GetNamedItem("packageName").Value;
				}
				
				// units only receives games that are not already installed. Slot indexes therefore
				// count only those games.
				if(IsGameInstalled(unit.urlScheme, unit.packageName))
				{
					continue;
				}
				
				// The chosen slot calls Load again in SelectCurrentSlot, starting a second
				// download of the same image.
				unit.Load();
				units.Add(unit);
			}
		}
		
		SelectCurrentSlot();
	}
	
	// Loads the current slot to display
	void SelectCurrentSlot ()
	{	
		int time = PlayerPrefs.GetInt("crossPromotionLastSessionTime", 0);
		
		// Compute UTF time 
		DateTime epochStart = new System.DateTime( 1970, 1, 1, 8, 0, 0, DateTimeKind.Utc );
        int timestamp = (int)( System.DateTime.UtcNow - epochStart ).TotalSeconds;
		
		int diff = timestamp - time;
		
		// The session must be at or past start and fall on a frequency step. Example: start 1 and
		// frequency 2 select sessions 1, 3 and 5. Session 4 gives (4-1)%2=1 and is skipped.
		if(frequency > 0 && (currentSession - startSessionThreshold) % frequency == 0 && currentSession >= startSessionThreshold)
		{
			// resetPeriod is in hours, so the default of 24 means 86400 seconds.
			if(diff >= (resetPeriod * 3600))
			{
				PlayerPrefs.SetInt("crossPromotionLastSessionTime", timestamp);
				rollingCounter = 0;
			}
			else
			{
				// A missing saved counter reads as -1, so the first rotation without a reset
				// yields 0.
				rollingCounter = PlayerPrefs.GetInt("crossPromotionRollingCounter", -1) + 1;
			}
			
			PlayerPrefs.SetInt("crossPromotionRollingCounter", rollingCounter);
			
			if(units.Count > 0)
			{
				// Example: rollingCounter 4 with three units selects slot 1. With no units,
				// currentSlotId stays -1.
				currentSlotId = rollingCounter % units.Count;	
			}
		}
		
		// Add popup
		if(currentSlotId >= 0)
		{
			popupAd = units[currentSlotId];
			popupAd.Load();
		}
	}
	
	public void SetCrossPromotionDisplayed (bool value)
	{
		crossPromotionDisplayed = value;
	}
	
	public bool GetCrossPromotionDisplayed ()
	{
		return crossPromotionDisplayed;
	}
	
	public bool IsGameInstalled (string urlScheme, string packageName)
	{
		// Android looks up the package name and iOS the URL scheme. Other platforms always report
		// not installed, so every slot is kept.
		if(Application.platform == RuntimePlatform.Android)
		{
			return GameServices.IsAppInstalled(packageName);		
		}
		else if(Application.platform == RuntimePlatform.IPhonePlayer)
		{
			return GameServices.IsAppInstalled(urlScheme);
		}
		
		return false;
	}
	
	public void OpenMoreRalnozo ()
	{
		if(moreRalnozoURL != null)
		{
			Application.OpenURL(moreRalnozoURL);
		}
	}
}
