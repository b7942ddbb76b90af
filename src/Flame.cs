/*
 * A flame hazard tied to the global timer. The timer is halved and taken mod 140. Below 71 the
 * flame is hidden. At 71..72 it shows the ignition sprite, through 137 it alternates sprites, and
 * 138..139 play the ending sprites. From the third tick on, the dog is checked against a half-tile
 * circle.
 */
using UnityEngine;

public class Flame : MonoBehaviour {
	
	private const int FLAME_TIMER = 140;
	/*
	 0-70  -> inactiv
	 70-71 -> ignition
	 71-72 - flaming
	 73-137 - flaming
	 137-138 - off
	 */
	
	private Level level;
	public Sprite[] sprites;
	private SpriteRenderer sr;
	private BoxCollider2D collider;
	
	private float xPos;
	private float yPos;
	
	// Use this for initialization
	void Start () {
		
		level = transform.parent.gameObject.GetComponent<Level>();
		
		sr = renderer as SpriteRenderer;
		
		collider = gameObject.GetComponent<BoxCollider2D>();
	}
	
	public void assignPos(){
		xPos = transform.localPosition.x;
		yPos = transform.localPosition.y;
	}
	
	void FixedUpdate () {
		
		// For example, timer 300 gives 150 % 140 = 10, so the flame is hidden.
		int timer = (GameController.instance.timer/2)%FLAME_TIMER;
		
		if(timer < 71){
			sr.enabled = false;
			collider.enabled = false;
		}
		else{
			
			sr.enabled = true;
			
			timer -= 71;
			
			if(timer < 2){
				sr.sprite = sprites[0];
				collider.enabled = true;
			}
			else{
				if(timer <= 66){
					sr.sprite = sprites[(timer%2)+1];
				}
				else{
					// Ticks 67 and 68 after subtracting 71 show sprites[3] and sprites[4].
					sr.sprite = sprites[timer-67+3];
					collider.enabled = false;
				}
				
				//manual collision handling here!
				
				DogController dog = GameController.instance.dog;
				
				Vector2 currentDogHitPos = Vector2.zero;
				for(int i=0; i<dog.bodyParts.Count; i++){
					// The circle center is offset by level.offset tiles plus 10 in x and -10 in y.
					if(dog.bodyParts[i].collisionWithCircle(new Vector2(xPos+level.offset*Level.LEVEL_TILE_SIZE+10, yPos-10),Level.LEVEL_TILE_SIZE/2,ref currentDogHitPos)){
						dog.die(currentDogHitPos);
					}
				}
			}
			
		}
	}
}
