/*
 * A pickup that animates on the shared game timer and checks each physics step whether the dog is
 * inside its radius. On first contact it adds to the gem totals, saves progress to PlayerPrefs,
 * reports achievements and starts a short collect animation. assign places the gem and sets its
 * size, and Start caches the parent Level whose index goes into the save keys. collectTimer is
 * both the collected flag and the animation frame counter.
 */
using UnityEngine;

public class Gem : MonoBehaviour {

	Level level;
	SpriteRenderer spriteRenderer;
	public Sprite[] gemSprites;
	public Sprite[] bigGemSprites;
	public Sprite[] collectSprites ;
	public Sprite[] bigCollectSprites;
	public GameObject keyCollect;

	/// <summary>
	/// collectTimer stays 0 until collection, then rises every FixedUpdate and never returns to 0,
	/// so collect acts only once.
	/// </summary>
	int posX, posY, collectTimer;
	float radius = 17;
	public bool isBig;
	
	// Use this for initialization
	void Start () {

		level = transform.parent.gameObject.GetComponent<Level>();
		spriteRenderer = renderer as SpriteRenderer;
		keyCollect.SetActive(false);
	}


	public void assign(int tx, int ty, bool big = false)
	{
		posX = tx;
		posY = ty;
		isBig = big;

		if(isBig)
		{
			// Big gems shift twice as far and use double the pickup radius, (20,-20) with 34
			// against (10,-10) with 17.
			transform.Translate (new Vector2(20,-20));
			radius = 34;
		}
		else
		{
			transform.Translate (new Vector2(10,-10));
			radius = 17;
		}
	}
	
	void FixedUpdate () {
	
		if(GameController.instance.dog == null)
			return;

		if(collectTimer > 0)
		{
			if(collectTimer == 1)
			{
				spriteRenderer.enabled = false;
			}
			// Steps 1 to 11 show collect sprites 0 to 10, so both collect arrays need at least 11
			// entries; step 12 hides the effect.
			if(collectTimer <= 11)
			{
				keyCollect.SetActive(true);
				SpriteRenderer collectRenderer = keyCollect.renderer as SpriteRenderer;
				if(isBig)
				{
					collectRenderer.sprite = bigCollectSprites[collectTimer - 1];
				}
				else
				{
					collectRenderer.sprite = collectSprites[collectTimer - 1];
				}
			}
			if(collectTimer == 12)
			{
				keyCollect.SetActive(false);
			}
			
			collectTimer ++;
		}

		if(isBig)
		{
			// The frame advances every second timer tick and wraps, so timer 9 with 4 sprites
			// gives index 4%4=0.
			spriteRenderer.sprite = bigGemSprites[(GameController.instance.timer/2)%bigGemSprites.Length];
		}
		else
		{
			spriteRenderer.sprite = gemSprites[(GameController.instance.timer/2)%gemSprites.Length];
		}

		Vector2 dist = new Vector2();
		dist.x = GameController.instance.dog.transform.position.x - transform.position.x;
		dist.y = GameController.instance.dog.transform.position.y - transform.position.y;
		float sqrDist = dist.SqrMagnitude();

		// Comparing squared values avoids a square root; a small gem triggers when the dog is
		// under 17 units away.
		if(sqrDist < radius*radius)
		{
			collect ();
		}
	}


	void collect()
	{
		if(collectTimer == 0)
		{
			int gems = 0;
			collectTimer = 1;

			if(isBig)
			{
				gems = 5;
			}
			else
			{
				gems = 1;
			}
			GameController.instance.totalGems += gems;
			GameController.totalGemsCollected += gems;
			// Marks this gem's cell in this level as taken; the key joins the level index with
			// posX and posY.
			PlayerPrefs.SetInt("L"+level.index+"X"+posX+"Y"+posY, 1);
			PlayerPrefs.SetInt("total gems", GameController.instance.totalGems);
			PlayerPrefs.SetInt("total gems collected", GameController.totalGemsCollected);

			int gemsCollected = PlayerPrefs.GetInt("gems collected" + level.index);
			gemsCollected += gems;
			PlayerPrefs.SetInt ("gems collected" + level.index, gemsCollected);
			PlayerPrefs.Save();

			GameController.instance.ui.gemCount.setValue(GameController.instance.totalGems);

			if(GameController.totalGemsCollected == GameController.totalGemsInGame)
			{
				Debug.Log ("REPORT ACHIEVEMENT: ALL GEMS COLLECTED");
				Achievements.report(Achievements.ACHIEVEMENTS.COLLECT_ALL_GEMS);
			}

			// With 200 gems in the game, 100 collected meets this 50 percent threshold.
			if(GameController.totalGemsCollected >= 0.5f*GameController.totalGemsInGame)
			{
				Debug.Log ("REPORT ACHIEVEMENT: COLLECT_50_PERCENT_GEMS");
				Achievements.report(Achievements.ACHIEVEMENTS.COLLECT_50_PERCENT_GEMS);
			}

			if(GameController.totalGemsCollected >= 0.80f*GameController.totalGemsInGame)
			{
				Debug.Log ("REPORT ACHIEVEMENT: COLLECT_80_PERCENT_GEMS");
				Achievements.report(Achievements.ACHIEVEMENTS.COLLECT_80_PERCENT_GEMS);
			}


			if(isBig)
			{
				SoundManager.instance.playSound(SoundManager.instance.gemBigAudioClip,0.8f);
			}
			else
			{
				SoundManager.instance.playSound(SoundManager.instance.gemAudioClip,0.8f);
			}
		}
	}
}
