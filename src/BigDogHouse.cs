/*
 * Plays a 165-frame rainbow on the big dog house and ends the level as the dog reaches it. Within
 * 340 units of the house, and with its last body part heading right, the dog runs on its own at a
 * fixed speed. Once it is 120 units past the house, a fade to the Ending scene starts.
 */
using UnityEngine;

public class BigDogHouse : MonoBehaviour {
	
	public GameObject rainbow;
	
	SpriteRenderer rainbowSr;
	Sprite[] rainbowSprites = new Sprite[165];

	// Use this for initialization
	void Start () {
		rainbowSr = rainbow.renderer as SpriteRenderer;
		
		for(int i = 0; i < 165; i++){
			string zeros = "";
			// Frames below 10 get a leading zero, so frame 7 loads rainbow_07 and frame 12 loads
			// rainbow_12.
			if(i <10){
				zeros = "0";
			}
			rainbowSprites[i] = Resources.Load("big_dog_house/rainbow_"+zeros+i, typeof(Sprite)) as Sprite;
		}
	}
	
	void FixedUpdate(){
		
		rainbowSr.sprite = rainbowSprites[GameController.instance.timer%165];
		
		DogController dog = GameController.instance.dog;
		int numOfPartsBeforeEnding = 17;
		// Seventeen body parts of 20 units each put the trigger 340 units before the house's x.
		if(dog.transform.position.x > this.transform.position.x - numOfPartsBeforeEnding*20.0f && dog.bodyParts[dog.bodyParts.Count-1].direction == DogController.DIRECTION.RIGHT){
			dog.autoEnding = true;
			dog.currentSpeed = 1.6f;
		}
		
		if(dog.transform.position.x >  this.transform.position.x + 120.0f){
			TransitionController.useDog = false;
			GameController.instance.transition.fadeIn("Ending", false, 0.08f);
		}
	}
}
