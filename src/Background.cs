	/*
	 * Scrolls a background strip sideways by adding a parallax share of the main camera's x
	 * position to a drift that grows by speed every frame. The sum is wrapped into one tile width
	 * and then centred against a screen width that Start derives from the global zoom and screen
	 * ratio.
	 */
	using UnityEngine;
	
	public class Background : MonoBehaviour {
		
		public GameObject img1;
		public GameObject img2;
		public GameObject img3;
		
		public float size = 320.0f;
		public float offset;
		public float speed = 0.12f;
		
		public float paralax = 0.5f;
		
		float dif;
		
		void Start () 
		{
			img1.SetActive(true);
			img2.SetActive(true);
			img3.SetActive(true);
			
			float cameraScreenSize = 1.34f * GlobalSettings.cameraZoomNormalSize *2.0f;
			float gameScreenSize = cameraScreenSize * GlobalSettings.screenRatio;
			
			dif = gameScreenSize - size;
		}
		
		void Update ()
		{
			float pos = -Camera.main.transform.position.x*paralax;
			
			offset += speed;
			
			float finalPos = pos + offset;
			// C# % keeps the sign of the dividend, so negatives need size added back: with size
			// 320, a sum of -40 gives -40 % 320 = -40, then 280.
			if(finalPos >size){
				finalPos %= size;
			}else if(finalPos <0.0f){
				finalPos %= size;
				finalPos += size;	
			}
			
			// Shifting by half of dif centres the strip when the screen is wider or narrower than
			// one tile.
			transform.localPosition = new Vector3(finalPos - dif/2.0f, transform.localPosition.y, transform.localPosition.z);
		}
	}
