/*
 * A key that pulses on the shared timer and is collected when the dog comes within 17 units, then
 * plays a 12-step collect animation. Collecting counts the current level's keys whose collectTimer
 * is nonzero, passes the number still remaining to the door lock counters and opens the doors once
 * every key is taken.
 */
using UnityEngine;

public class Key : MonoBehaviour {

	Level level;
	SpriteRenderer spriteRenderer;
	public Sprite[] sprites;
	public Sprite[] collectSprites ;
	public GameObject keyCollect;

	int collectTimer;

	// Use this for initialization
	void Start () {
		level = transform.parent.gameObject.GetComponent<Level>();
		spriteRenderer = renderer as SpriteRenderer;

		transform.Translate (new Vector2(10,-10));
		keyCollect.SetActive(false);
	}
	
	void FixedUpdate () {
	
		if(GameController.instance.dog == null)
			return;

		if(collectTimer > 0)
		{
			if(collectTimer == 1)
			{
				SpriteRenderer spriteRenderer = renderer as SpriteRenderer;
				spriteRenderer.enabled = false;
			}
			if(collectTimer <= 11)
			{
				keyCollect.SetActive(true);
				SpriteRenderer collectRenderer = keyCollect.renderer as SpriteRenderer;
				collectRenderer.sprite = collectSprites[collectTimer - 1];
			}
			if(collectTimer == 12)
			{
				keyCollect.SetActive(false);
			}

			collectTimer ++;
		}

		// In each 80-tick cycle, ticks 0 to 7 show frames 0 to 7 and the rest hold frame 8, so
		// sprites needs 9 entries.
		int spriteIndex = GameController.instance.timer%80;
		if(spriteIndex >= 8)
		{
			spriteIndex = 8;
		}
		spriteRenderer.sprite = sprites[spriteIndex]; 

		Vector2 dist = new Vector2();
		dist.x = GameController.instance.dog.transform.position.x - transform.position.x;
		dist.y = GameController.instance.dog.transform.position.y - transform.position.y;
		float sqrDist = dist.SqrMagnitude();

		if(sqrDist < 17*17)
		{
			collect ();
		}

	}

	void collect()
	{
		if(collectTimer == 0)
		{
			// Setting this before the loop makes this key count itself; with 3 keys and one taken
			// earlier, 1 remains.
			collectTimer = 1;
			bool allCollected = true;
			int collectedCount = 0;
			for(int i=0; i<GameController.getCurrentLevel().keys.Count; i++)
			{
				if(GameController.getCurrentLevel().keys[i].collectTimer > 0)
				{
					collectedCount ++;
				}
				else
				{
					allCollected = false;
				}
			}
			Door.updateLockCounters(GameController.getCurrentLevel().keys.Count - collectedCount, level);
			
			if(allCollected)
			{
				Door.openAllDoors(true);
			}
			SoundManager.instance.playSound(SoundManager.instance.keyAudioClip, 0.9f);

		}
	}
}
