/*
 * A red or blue tile that is solid only while its colour differs from the level's first switch.
 * startLate sets the starting state once the level's objects exist. A switch runs a nine-frame
 * transition, and the collider changes only when the transition finishes.
 */
using UnityEngine;

public class ColourTile : MonoBehaviour {
	
	Level level;
	
	public Sprite[] sprites;
	
	int switchTimer;
	
	public bool isRed = true;
	
	bool isOn = true;
	
	// Use this for initialization
	void Start () {
		
	}
	
	//this part needs to run after all the objects have loaded, including the other tile
	public void startLate(){
		// The parent must carry a Level whose colourSwitches list has at least one entry, since
		// index 0 is read right after.
		level = transform.parent.gameObject.GetComponent<Level>();
		
		// Example: the switch is red and this tile is blue, so the tile starts on, showing sprite
		// 4 with its collider enabled.
		if(level.colourSwitches[0].isRed != isRed){
			isOn = true;
		}else{
			isOn = false;
		}
		
		SpriteRenderer sr = renderer as SpriteRenderer;
		if(isOn){
			sr.sprite = sprites[4];
		}else{
			sr.sprite = sprites[0];
		}
		
		BoxCollider2D collider = this.gameObject.GetComponent<BoxCollider2D>();
		collider.enabled = isOn;
	}
	
	void FixedUpdate(){
		if(switchTimer > 0){
			
			SpriteRenderer sr = renderer as SpriteRenderer;
			if(isOn){
				// Turning off runs sprites 4 down to 0 (step 9 gives 4-4 = 0), and turning on runs
				// 0 up to 4.
				sr.sprite = sprites[(4-switchTimer/2)];
			}else{
				sr.sprite = sprites[switchTimer/2];
			}
			switchTimer ++;
			
			// The collider follows isOn only at step 10, so the tile stays solid or open for the
			// whole animation.
			if(switchTimer == 10){
				switchTimer = 0;
				isOn = !isOn;
				
				BoxCollider2D collider = this.gameObject.GetComponent<BoxCollider2D>();
				collider.enabled = isOn;
			}
		}
	}
	
	void switchTile(){
		// A switch that arrives mid-transition is dropped.
		if(switchTimer == 0){
			switchTimer = 1;
		}
	}
	
	public static void switchAll(){
		for(int i = 0; i < GameController.getCurrentLevel().colourTiles.Count;i++){
			GameController.getCurrentLevel().colourTiles[i].switchTile();
		}
	}
}
