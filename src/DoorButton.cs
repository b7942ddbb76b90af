/*
 * A floor button that checks the dog against a 16x16 rectangle each physics frame, only on the
 * current level. A press changes the sprite, plays a sound and opens the doors without locks, but
 * only once every button on the level is active. Losing contact closes those doors. When
 * level.buttonDoorsOpenPermanently is set, the button counts as pressed.
 */
using UnityEngine;

public class DoorButton : MonoBehaviour {
	
	private Level level;
	
	public Sprite[] sprites;
	
	public bool activated = false;
	
	// Use this for initialization
	void Start () {
		level = transform.parent.gameObject.GetComponent<Level>();
	}
	
	// Update is called once per frame
	void FixedUpdate () {
		
		// Buttons on other levels do nothing.
		if(level != GameController.getCurrentLevel())
			return;
		
		bool dogCollided = false;
		
		if(level.buttonDoorsOpenPermanently){
			dogCollided = true;
		}
		else{
		
			DogController dog = GameController.instance.dog;
			if(dog == null)
				return;
		
			Rect buttonRect = new Rect(transform.position.x+2,transform.position.y-2,16,16);
			
			Vector2 currentDogHitPos = Vector2.zero;
			for(int i=0; i<dog.bodyParts.Count; i++){
				if(dog.bodyParts[i].collisionWithRectangle(buttonRect, ref currentDogHitPos)){
					dogCollided = true;
					// activate() is guarded by the activated flag, so several touching parts still
					// trigger it only once.
					activate();
					
				}
			}
			
		}
		
		//now if not hit, deactivate
		if(!dogCollided){
			// Runs on every frame without contact. close() does nothing when a door is already
			// closing.
			Door.closeAllDoors();
			deactivate();
		}
		
		activated = dogCollided;
	}
	
	private void activate(){
		
		if(!activated){
			activated = true;
			
			SpriteRenderer sr = renderer as SpriteRenderer;
			sr.sprite = sprites[1];
			
			SoundManager.instance.playSound(SoundManager.instance.doorButtonBipAudioClip,1,false);
			
			//check if all other buttons are activated too
			bool allAreActive = true;
			// The list includes this button, which is already marked active.
			for (int i=0; i<GameController.getCurrentLevel().buttons.Count; i++){
				if(!GameController.getCurrentLevel().buttons[i].activated)
					allAreActive = false;
			}
			if(allAreActive){
				Door.openAllDoors(false);
			}
		}
	}
	
	private void deactivate(){
		
		if(activated){
			activated = false;
		
			SpriteRenderer sr = renderer as SpriteRenderer;
			sr.sprite = sprites[0];
			
			SoundManager.instance.playSound(SoundManager.instance.doorButtonClickAudioClip,.9f,false);
		}
	}
}
