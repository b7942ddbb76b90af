/*
 * Shows a cross-promotion image the first time CrossPromotion has one loaded and not yet
 * displayed, pausing the game with timeScale 0 and disabling the title buttons. Update eases
 * opacity toward its target and handles the close button and taps on the image, which open the
 * ad's link. Hiding only sets the target opacity to 0, and the renderers switch off once it has
 * faded.
 */
using UnityEngine;

public class PopupController : MonoBehaviour {

	public GameObject overlay;
	public GameObject closeButton;
	public GameObject frame;
	public Sprite[] closeButtonStates;

	public TitleScreen titleScreen;

	protected float opacity = 0;
	protected float targetOpacity = 0;
	/// <summary>
	/// The press must start while the popup is visible, so a release alone does not count as a tap.
	/// </summary>
	protected bool fingerDown = false;
	protected string url = "http://www.games.example";

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {

		if(!CrossPromotion.instance.GetCrossPromotionDisplayed() && CrossPromotion.instance.popupAd!= null && CrossPromotion.instance.popupAd.image != null)
		{
			ShowPopup();
			url = CrossPromotion.instance.popupAd.url;
			CrossPromotion.instance.SetCrossPromotionDisplayed(true);
		}

		if(renderer.enabled)
		{
			// Moves a quarter of the remaining gap each frame: 0.25, 0.4375 and so on toward 1.
			// Update keeps running while timeScale is 0, so the fade still plays.
			opacity += (targetOpacity - opacity)*0.25f;

			//turn off at a given point
			if(opacity < 0.05f && targetOpacity == 0)
			{
				renderer.enabled = false;
				overlay.renderer.enabled = false;
				closeButton.renderer.enabled = false;
				frame.renderer.enabled = false;
				opacity = 0;
			}

			SetOpacity(opacity);

			Vector2 mousePos = Camera.main.ScreenToWorldPoint(Input.mousePosition);
			if(Input.GetMouseButtonDown(0))
			{
				fingerDown = true;
			}

			SpriteRenderer closeButtonRenderer = closeButton.renderer as SpriteRenderer;
			closeButtonRenderer.sprite = closeButtonStates[0];

			if(closeButton.collider2D && closeButton.collider2D.OverlapPoint(mousePos))
			{
				if(Input.GetMouseButton(0))
				{
					closeButtonRenderer.sprite = closeButtonStates[1];
				}
				else if(Input.GetMouseButtonUp(0) && fingerDown)
				{
					HidePopup();
					closeButtonRenderer.sprite = closeButtonStates[0];
					// Returning here stops the same release from also counting as a tap on the
					// image behind the button.
					return;
				}
			}

			if(Input.GetMouseButtonUp(0) && fingerDown && collider2D && collider2D.OverlapPoint(mousePos))
			{ 
				Application.OpenURL(url);
				HidePopup();
			}
		}

	}


	void ShowPopup()
	{
		renderer.enabled = true;
		overlay.renderer.enabled = true;
		closeButton.renderer.enabled = true;
		frame.renderer.enabled = true;
		SetOverlayColor(new Color(0,0,0,0.6f));

		Texture2D popupAdTexture = CrossPromotion.instance.popupAd.image;

		SpriteRenderer sRenderer = renderer as SpriteRenderer;
		popupAdTexture.filterMode = FilterMode.Point;
		// At 1 pixel per unit, each texture pixel is one world unit; the collider matches the
		// sprite bounds so a tap anywhere on the image registers.
		sRenderer.sprite = Sprite.Create(popupAdTexture, new Rect(0,0,popupAdTexture.width,popupAdTexture.height), new Vector2(0.5f,0.5f),1);
		transform.localScale = new Vector3(1,1,1);

		BoxCollider2D col = gameObject.AddComponent<BoxCollider2D>();
		col.size = new Vector2(sRenderer.sprite.bounds.size.x,sRenderer.sprite.bounds.size.y);

		opacity = 0;
		targetOpacity = 1;
		SetOpacity (opacity);

		Time.timeScale = 0;

		titleScreen.cog.setClickable(false);
		titleScreen.playButton.setClickable(false);
	}



	void HidePopup()
	{
		targetOpacity = 0;
		Time.timeScale = 1;


		titleScreen.cog.setClickable(true);
		titleScreen.playButton.setClickable(true);
	}



	void SetOpacity(float value)
	{
		// The overlay alpha peaks at 0.6, so the background stays partly visible.
		SetOverlayColor(new Color(0,0,0,0.6f*value));

		SpriteRenderer sRenderer = renderer as SpriteRenderer;
		sRenderer.color = new Color(1,1,1,1*value);

		SpriteRenderer closeButtonRenderer = closeButton.renderer as SpriteRenderer;
		closeButtonRenderer.color = new Color(1,1,1,1*value);

		SpriteRenderer frameRenderer = frame.renderer as SpriteRenderer;
		frameRenderer.color = new Color(1,1,1,1*value);
	}



	void SetOverlayColor(Color color)
	{
		SpriteRenderer sRenderer = overlay.renderer as SpriteRenderer;
		sRenderer.color = color;
	}
}
