/*
 * Runs the checkpoint doghouse on a level. Start offsets the level's dog basket. On the current
 * level it also starts the basket animation and holds the dog's autoStartTimer until that
 * animation ends. FixedUpdate steps the doghouse and basket sprites from frame counters. A landing
 * is routed by the level's stored checkpoint state. unlock saves state 2 and then activates, and
 * activate clears the previous checkpoint's pad and saves this level as the last one reached.
 */
using UnityEngine;

public class DogHousePad : MonoBehaviour {
	
	public Sprite[] doghouseSrites;
	public Sprite[] dogBasketSprites;
	
	/// <summary>
	/// Each FixedUpdate adds one while the counter is above 0, and it wraps to 0 at 76. The sprite
	/// index is timer/2, so values 1..75 read doghouseSrites[0..37].
	/// </summary>
	private int activateTimer = 0;
	//0 disable
	
	
	private bool activated = false;
	
	public TextComponent number;
	
	private Level level;
	
	/// <summary>
	/// Values 1..62 read dogBasketSprites[0..31], and the counter ends at 63.
	/// </summary>
	public int dogBasketTimer = 0;
	//0 disable
	
	
	private DogController dog;

	// Use this for initialization
	void Start () {
		// The parent object must carry the Level component.
		level = transform.parent.gameObject.GetComponent<Level>();
		
		dog = GameController.instance.dog;
		
		if(level.dogBasket){
			
			level.dogBasket.transform.Translate(new Vector2(34, -30));
			
			// Only the current level's basket animates. The other levels show the basket's final
			// sprite at once.
			if(level == GameController.getCurrentLevel()){
				dogBasketTimer = 1;
				dog.autoStartTimer = 1;
			}
			else{
				SpriteRenderer sr = level.dogBasket.renderer as SpriteRenderer;
				sr.sprite = dogBasketSprites[dogBasketSprites.Length-1];
			}
		}
	}
	
	public void setDisplayNumber(int levelNumber){
		
		int displayNumber = LevelSelect.getCheckpointDisplayNumber(levelNumber);
		
		number.setValue(displayNumber);
	}
	
	// Update is called once per frame
	void FixedUpdate () {
	
		if(activateTimer > 0){
			// Set on every frame the animation runs and left true afterwards. activate() then
			// stays blocked until setActivated(false).
			activated = true;
			
			
			if(level.dogHouse){
				SpriteRenderer sr = level.dogHouse.renderer as SpriteRenderer;
				sr.sprite = doghouseSrites[activateTimer/2];
			}
			
			activateTimer++;
			// At 76 the counter stops, so the last sprite shown is index 37 (75/2).
			if(activateTimer == 76){
				activateTimer = 0;
			}
			
		}
		
		if(dogBasketTimer > 0){
			
			SpriteRenderer sr = level.dogBasket.renderer as SpriteRenderer;
			sr.sprite = dogBasketSprites[dogBasketTimer/2];
			
			dogBasketTimer++;
			// At 63 the dog's color is set back to opaque white and autoStartTimer is released.
			if(dogBasketTimer == 63){
				dog.setColor(new Color(1,1,1,1));
				dogBasketTimer = 0;
				
				dog.autoStartTimer = 0;
			}
			
		}
		
	}
	
	public void dogLanded(){
		
		
		// Only state 1 (opens the checkpoint UI) and state 2 (activates) do anything. Any other
		// value is ignored.
		if(GameController.instance.checkpoints[GameController.currentLevelIndex] == 1){
			GameController.instance.ui.checkpoint.open();
		}
		
		else if(GameController.instance.checkpoints[GameController.currentLevelIndex] == 2){
			activate();
		}
		
	}
	
	public void activate(){
		
		if(!activated){
			
			if(activateTimer == 0){
				// Only starts from idle and not-activated, so the sound and the save happen once
				// for each activation.
				activateTimer = 1;
				
				
				
				//if there is a last checkpoint, deactivate it!
				if(GameController.getLevel(GameController.instance.lastCheckPointLevel).dogHousePad != null)
					GameController.getLevel(GameController.instance.lastCheckPointLevel).dogHousePad.setActivated(false);
				
				
				//play sound
				SoundManager.instance.playSound(SoundManager.instance.checkPointAudioClip, 0.7f, false);
				

				//save this as last checkpoint reached
				GameController.instance.lastCheckPointLevel = GameController.currentLevelIndex;
				// Stores the level index under "last cp", and Save flushes it to disk.
				PlayerPrefs.SetInt("last cp", GameController.currentLevelIndex);
				PlayerPrefs.Save();
			}
		}
	}
	
	public void unlock(){
		
		if(GameController.instance.checkpoints[GameController.currentLevelIndex] == 2){
			// Returning early stops a repeat unlock from saving, activating or counting toward the
			// achievement again.
			return;	//alread unlocked
		}
		
		GameController.instance.checkpoints[GameController.currentLevelIndex] = 2;
		
		// Keyed per level, for example "cp7" for level index 7.
		PlayerPrefs.SetInt("cp"+GameController.currentLevelIndex, 2);
		PlayerPrefs.Save();
		
		activate();
		
		
		int checkPointUnlockCount = 0;
		for(int i=0; i<GameController.instance.checkpoints.Length; i++){
			if(GameController.instance.checkpoints[i] == 2){
				checkPointUnlockCount++;
			}
		}
		// The count covers every checkpoint entry equal to 2. The report fires on the unlock that
		// brings the count to exactly 50.
		if(checkPointUnlockCount == 50){
			Debug.Log("REPORT ACHIEVEMENT: ALL CHECKPOINTS UNLOCKED");
			
			Achievements.report(Achievements.ACHIEVEMENTS.UNLOCK_ALL_DOGHOUSES);
		}
		
	}
	
	/// <summary>
	/// Reads the Level from the parent again instead of using the cached field. activated is set
	/// whether or not the level has a dogHouse, but the sprite only changes when it has one.
	/// activateTimer is left untouched.
	/// </summary>
	public void setActivated(bool a){
		activated = a;
		
		Level level = transform.parent.gameObject.GetComponent<Level>();
		SpriteRenderer sr = null;
		if(level.dogHouse){
			sr = level.dogHouse.renderer as SpriteRenderer;
		
			if(a){
				if(level.dogHouse != null)
					sr.sprite = doghouseSrites[doghouseSrites.Length-1];
				else
					sr.sprite = dogBasketSprites[dogBasketSprites.Length-1];
			}
			else
				sr.sprite = doghouseSrites[0];
		}
	}
}
