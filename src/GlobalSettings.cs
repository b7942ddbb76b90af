/*
 * Sets camera size from the screen aspect once, on the first instance, and keeps that object
 * across scene loads; later copies return early in Awake.
 */
using UnityEngine;

public class GlobalSettings : MonoBehaviour {

	public static float screenRatio, screenRefRatio, ratioCoef, cameraZoomNormalSize;
	public static float screenWidthInPixels, screenHeightInPixels;
	public static GlobalSettings instance;
	public Sprite[] characterSprites;

	// Use this for initialization
	void Awake () {
	
		if(instance)
		{
			return;
		}
		instance = this;
		
		computeCameraSettings();
		
		DontDestroyOnLoad (gameObject);
	}

	public static void computeCameraSettings()
	{
		screenRefRatio = 1.5f;
		screenRatio = (float)Screen.width/Screen.height;
		ratioCoef = screenRefRatio/screenRatio;
		
		cameraZoomNormalSize  = 106;
		
		// Screens narrower than 3:2 get a larger size, so 4:3 gives ratioCoef 1.125 and size
		// 119.25.
		if(ratioCoef > 1)
		{
			cameraZoomNormalSize *= ratioCoef;
		}

		screenHeightInPixels = cameraZoomNormalSize*2;
		screenWidthInPixels = screenHeightInPixels*(screenRatio);
	}



}
