/*
 * A crusher pair: the top part hangs for about 80 steps, then falls with growing speed until it is
 * gap rows above its own tile. After that it shakes while its bottom partner shows four dust
 * puffs, rests, and climbs one unit per step back home. The top part kills the dog when any body
 * part overlaps it. matchTopsWithBottoms must pair the parts first, and bottom parts and unpaired
 * parts do nothing each step. Grid rows are 20 units, with y going negative as rows increase.
 */
using UnityEngine;

public class Crusher : MonoBehaviour {
	
	Level level;

	public enum PLACEMENT{
		TOP,
		BOTTOM
	}
	
	int xTile;
	int yTile;
	
	int fallTimer;
	int shakeTimer;
	int goingUpTimer;
	
	float fallSpeed;
	
	/// <summary>
	/// Rows the top part falls below its own tile, which matchTopsWithBottoms sets to the distance
	/// between the paired tiles minus 2.
	/// </summary>
	int gap = 10;
	
	/// <summary>
	/// Starting at 1 makes the crusher begin its hang as soon as it is paired.
	/// </summary>
	int hangingTimer = 1;
	
	Crusher otherPart; 
	
	public GameObject[] puffs;	
	public Sprite[] puffSprites;
	Vector3[] puffStartPos = new Vector3[4];
	
	Crusher.PLACEMENT placement;
	
	// Use this for initialization
	void Start () {
		level = transform.parent.gameObject.GetComponent<Level>();
		
		for(int i = 0; i < puffs.Length; i++){
			puffs[i].SetActive(false);
			puffStartPos[i] = puffs[i].transform.position;
		}
	}
	
	public void assignPos(int xt, int yt, Crusher.PLACEMENT p){
		xTile = xt;
		yTile = yt;
		placement = p;
	}
	
	void FixedUpdate(){
		
		
		if(otherPart == null){
			return;
		}
		if(GameController.instance.frozen){
			return;
		}
		
		if(placement == PLACEMENT.BOTTOM){
			return;
		}
		
		if(hangingTimer > 0){
			hangingTimer ++;
			// The crusher falls after 79 steps of hanging.
			if(hangingTimer == 80){
				hangingTimer = 0;
				fallTimer =1;
			}
		}
		
		if(fallTimer > 0){
			
			fallTimer ++;
			// Speed reaches its cap of 4 after 20 steps. That is less than one 20-unit row per
			// step, so the row test below cannot skip a row.
			fallSpeed += 0.2f;
			if(fallSpeed > 4.0f){
				fallSpeed = 4.0f;
			}
			transform.Translate((Vector2.up * -fallSpeed));
			
			// Casting to int truncates toward zero, so y -119 gives row 5 and y -120 gives row 6.
			int curY = -(int)((transform.position.y)/20.0f);
			
			// Example: a top at row 2 paired with a bottom at row 8 has a gap of 4, so the fall
			// stops on row 6 and snaps to y -120.
			if(curY - yTile == gap){
				//end fall
				fallTimer = 0;
				fallSpeed = 0;
				shakeTimer = 1;
				
				transform.position = new Vector3(transform.position.x, -curY * 20.0f, transform.position.z);
				
				for(int i = 0; i < 4; i++){
					otherPart.puffs[i].SetActive(true);
				}
				
				// Shake and sound play only for the level on screen, and crushers in other levels
				// run silently.
				if(level == GameController.getCurrentLevel()){
					GameController.instance.screenShake(0, 3.2f);
					SoundManager.instance.playSound(SoundManager.instance.crusherAudioClip, 0.9f, false);
				}
			}
		}
		
		
		if(shakeTimer > 0){
			float shakeSize = 0.0f;
			if(shakeTimer < 20){
				// The sign flips every 3 timer ticks, and the amplitude is 2 - t/12, so step 6
				// gives ±1.5. The shake ends after step 19.
				shakeSize = (((GameController.instance.timer/3) %2) - 0.5f) *2.0f *(2.0f - shakeTimer/12.0f);
			}
			transform.localPosition = new Vector3(xTile * 20.0f + shakeSize, transform.position.y, transform.position.z);
			
			
			shakeTimer ++;
			// Returning here skips the collision check for the step on which the rise begins.
			if(shakeTimer == 80){
				shakeTimer = 0;
				goingUpTimer = 1;
				return;
			}else{
				// For steps 1 to 14 the puffs show frames 0 to 13 and drift outward by (20-t)/20
				// of their base step. The left and right puffs move horizontally, and the other
				// two rise diagonally.
				for(int i = 0; i < 4; i++){
					SpriteRenderer sr = otherPart.puffs[i].renderer as SpriteRenderer;
					if(shakeTimer <= 14){
						float effect = (20 - shakeTimer) / 20.0f;
						sr.sprite = otherPart.puffSprites[shakeTimer-1];
						
						if(i == 0){
							otherPart.puffs[i].transform.Translate(-1.6f * effect, 0, 0);
						}
						if(i == 1){
							otherPart.puffs[i].transform.Translate(1.6f * effect, 0, 0);
						}
						if(i == 2){
							otherPart.puffs[i].transform.Translate(-0.5f * effect, 0.5f * effect, 0);
						}
						if(i == 3){
							otherPart.puffs[i].transform.Translate(0.5f * effect, 0.5f * effect, 0);
						}
					}
					// The puffs are hidden and put back at the places Start stored, ready for the
					// next landing.
					if(shakeTimer == 15){
						for(int j = 0; j < 4; j++){
							otherPart.puffs[j].SetActive(false);
							otherPart.puffs[j].transform.position = otherPart.puffStartPos[j];
						}	
					}
				}
			}
		}
		
		if(goingUpTimer > 0){
			transform.Translate((Vector2.up * 1));
			
			// Example: with home row 2, the climb snaps to y -40 once y passes above -40, since
			// ceil(-39/20) is -1, which gives row 1.
			int curY = -(int)Mathf.Ceil((transform.position.y)/20.0f);
			if(curY == yTile-1){
				transform.position = new Vector3(transform.position.x, -yTile * 20.0f, transform.position.z);
				
				hangingTimer = 1;
				
				goingUpTimer = 0;
			}
		}
		
		
		collision();
	}
	
	void collision(){
		Vector2 collisionPos = Vector2.zero;
		DogController dog = GameController.instance.dog;
		if(dog == null){
			return;
		}
		for(int j = 0; j < dog.bodyParts.Count; j++){
			
			// A 60 by 40 box with its top-left corner at the crusher's position, read in the
			// top-down form used by BodyPart.
			Rect crusherRect = new Rect(transform.position.x, transform.position.y, 60.0f, 40.0f);
			if(dog.bodyParts[j].collisionWithRectangle(crusherRect, ref collisionPos)){
				dog.die(collisionPos);
			}
		}
	}
	
	/// <summary>
	/// For each top crusher, takes the first bottom crusher later in the list with the same xTile
	/// and links the two both ways. The parts need assignPos called first, and a bottom listed
	/// before its top is not matched.
	/// </summary>
	public static void matchTopsWithBottoms(int levelIndex){
		for(int i = 0; i < GameController.levels[levelIndex].GetComponent<Level>().crushers.Count; i++){
			if(GameController.levels[levelIndex].GetComponent<Level>().crushers[i].placement == PLACEMENT.TOP){
				for(int j = 0; j < GameController.levels[levelIndex].GetComponent<Level>().crushers.Count; j++){
					if(GameController.levels[levelIndex].GetComponent<Level>().crushers[j].placement == PLACEMENT.BOTTOM && j > i){
						if(GameController.levels[levelIndex].GetComponent<Level>().crushers[i].xTile == GameController.levels[levelIndex].GetComponent<Level>().crushers[j].xTile){
							
							GameController.levels[levelIndex].GetComponent<Level>().crushers[i].gap = GameController.levels[levelIndex].GetComponent<Level>().crushers[j].yTile - GameController.levels[levelIndex].GetComponent<Level>().crushers[i].yTile -2;
							GameController.levels[levelIndex].GetComponent<Level>().crushers[i].otherPart = GameController.levels[levelIndex].GetComponent<Level>().crushers[j];
							GameController.levels[levelIndex].GetComponent<Level>().crushers[j].otherPart = GameController.levels[levelIndex].GetComponent<Level>().crushers[i];
							
							break;
						}
					}
				}
			}
		}
	}
}
