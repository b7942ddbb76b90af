/*
 * Speeds up the dog whenever its position is inside a box around the tile and plays a light-up
 * animation.
 */
using UnityEngine;

public class SpeedTile : MonoBehaviour {
	
	public Sprite[] sprites;
	
	int lightUpTimer = 0;
	
	// Use this for initialization
	void Start () {
	}
	
	void Update () {
		DogController d = GameController.instance.dog;
		if(d == null) return; //dog has reached the house?
		// The box spans from 6 left to 26 right and from 26 below to 6 above the tile's position;
		// while the dog stays inside, lightUp resets the timer every frame, so the first lit frame
		// holds until the dog leaves.
		if(d.transform.position.x > transform.position.x - 6){
			if(d.transform.position.x < transform.position.x + 26){
				if(d.transform.position.y > transform.position.y - 26){
					if(d.transform.position.y < transform.position.y + 6){
						lightUp();
						d.speedUp();
					}
				}
			}
		}
		
		// Frames 1 to 16 play, then the tile returns to frame 0, so at least 17 sprites are
		// needed.
		if(sprites.Length > 0){
			if(lightUpTimer > 0){
				SpriteRenderer r = (SpriteRenderer)renderer;
				r.sprite = sprites[lightUpTimer];
				lightUpTimer ++;
				if(lightUpTimer == 17){
					lightUpTimer = 0;
					r.sprite = sprites[0];
				}
			}
		}
	}
	
	void lightUp(){
		lightUpTimer = 1;
	}
	
}
