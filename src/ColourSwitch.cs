/*
 * A switch that flips between red and blue. switchColour plays a sound and starts a six-step
 * animation, then the colour flips at step 7. switchAll triggers every switch in the current level
 * and then every colour tile.
 */
using UnityEngine;

public class ColourSwitch : MonoBehaviour {
	
	public Sprite[] redSprites;
	public Sprite[] blueSprites;
	
	public Sprite[] sprites;
	
	SpriteRenderer sr;
	
	int switchTimer;
	
	public bool isRed = true;
	
	// Use this for initialization
	void Start () {
		sr = renderer as SpriteRenderer;
		
		if(isRed){
			sr.sprite = redSprites[3];
		}else{
			sr.sprite = blueSprites[3];
		}
	}
	
	void FixedUpdate(){
		if(switchTimer > 0){
			
			if(isRed){
				// The animation shows the target colour's frames 0 to 3, ending on frame 3, which
				// Start uses as the resting frame.
				sr.sprite = blueSprites[switchTimer/2];
			}else{
				sr.sprite = redSprites[switchTimer/2];
			}
			switchTimer ++;
			if(switchTimer == 7){
				switchTimer = 0;
				isRed = !isRed;
			}
		}
	}
	
	public void switchColour(){
		// Presses that arrive while the animation runs are ignored.
		if(switchTimer==0){
			switchTimer = 1;
			SoundManager.instance.playSound(SoundManager.instance.switchAudioClip,1.0f, false);
		}
	}
	
	public static void switchAll(){
		for(int i = 0; i < GameController.getCurrentLevel().colourSwitches.Count;i++){
			GameController.getCurrentLevel().colourSwitches[i].switchColour();
		}
		
		ColourTile.switchAll();
	}
}
