using UnityEngine;

public class FlipTile : MonoBehaviour {
	
	public enum ARROW{
		NONE, LEFT, RIGHT
	}
	
	Level level;
	
	private SpriteRenderer sr;
	
	public Sprite[] sprites;
	public Sprite[] arrowSprites;
	
	private float xPos;
	private float yPos;
	
	public ARROW arrow;
	
	private int flipTimer = 0;
	//1-16 time  .... 1-9 flip right
				//			10-17 flip left, so 17-10
	
	private bool flipRight = false;
	
	// Use this for initialization
	void Start () {
		level = transform.parent.gameObject.GetComponent<Level>();
		
		sr = renderer as SpriteRenderer;
		
		if(arrow == ARROW.NONE)
			sr.sprite = sprites[0];
		else
			sr.sprite = arrowSprites[0];
	}
	
	public void assignType(bool hasArrow, bool flip){
		xPos = transform.localPosition.x;
		yPos = transform.localPosition.y;
		
		if(!hasArrow)
			arrow = ARROW.NONE;
		else if(flip)
			arrow = ARROW.LEFT;
		else
			arrow = ARROW.RIGHT;
	}
	
	
	private ARROW oppositeDirection(ARROW dir){
		if(dir == ARROW.RIGHT)
			return ARROW.LEFT;
		if(dir == ARROW.LEFT)
			return ARROW.RIGHT;
		
		return ARROW.LEFT;
	}
	
	// Update is called once per frame
	void Update () {
		
		DogController dog = GameController.instance.dog;
		
		if(DogController.state == DogController.STATE.EXTENDING || DogController.state == DogController.STATE.HEAD_RETRACTING){
			//check if y values collide quickly. so a exact Y can be approximated before doing some math on the edge cases.
			
			Vector2 deltaPos = new Vector2(dog.transform.position.x, dog.transform.position.y) - (new Vector2(xPos+Level.LEVEL_TILE_SIZE/2, yPos-Level.LEVEL_TILE_SIZE/2) + new Vector2(level.offset*Level.LEVEL_TILE_SIZE,0));
			float sqrDist = deltaPos.sqrMagnitude;
			if(sqrDist < 900){
				
				//y collision is now approximated. lets now check the rectangle collision but with some differences
				
				//disable collision detection for arrow tiles where the body is in the right direction
				if(arrow != ARROW.NONE){
					if(dog.bodyParts[dog.bodyParts.Count-1].direction != DogController.DIRECTION.UP && dog.bodyParts[dog.bodyParts.Count-1].direction != DogController.DIRECTION.DOWN){
						
						ARROW face = dog.bodyParts[dog.bodyParts.Count-1].direction == DogController.DIRECTION.RIGHT ? ARROW.RIGHT : ARROW.LEFT;
						
						if(DogController.state == DogController.STATE.HEAD_RETRACTING)
							face = oppositeDirection(face);
						
						if(face != arrow)
							dog.groundCollisionMask |= (1 << LayerMask.NameToLayer("FlipTile"));
					}
				}
				
				if( sqrDist < 196 ){
					//simple extension tests failed. so we really do need to do this spilt table tho
					if(dog.bodyParts[dog.bodyParts.Count-1].direction == DogController.DIRECTION.RIGHT){
						if(DogController.state == DogController.STATE.EXTENDING)
							flip(true);
						if(DogController.state == DogController.STATE.HEAD_RETRACTING)
							flip(false);
					}
					if(dog.bodyParts[dog.bodyParts.Count-1].direction == DogController.DIRECTION.LEFT){
						if(DogController.state == DogController.STATE.EXTENDING)
							flip(false);
						if(DogController.state == DogController.STATE.HEAD_RETRACTING)
							flip(true);
					}
				}
			}
		}
		
		//flips
		
		if(flipTimer > 0){
			
			int animationIndex;
			
			
			if(flipRight){
				animationIndex = flipTimer/2;
			}
			else{
				animationIndex = (8*2-flipTimer)/2;
			}
			
			if(arrow == ARROW.NONE)
				sr.sprite = sprites[animationIndex];
			else
				sr.sprite = arrowSprites[animationIndex];
			
			flipTimer++;
			if(flipTimer == 8*2+1){
				flipTimer = 0;
			}
		}
	}
	
	public void flip(bool right){
		if(flipTimer == 0){
			flipTimer = 1;
			flipRight = right;
			
			SoundManager.instance.playSound(SoundManager.instance.flipTileAudioClip,1,false);
		}
	}
}
