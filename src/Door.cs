/*
 * Runs a vertical gate built from stacked body tiles. linkOtherTileDoors runs per level. For each
 * door with rotation 180 it chains the body tiles below the door, attaches any lock on those
 * tiles, finds the door at the far end and appends a spawned tip. open() and close() start frame
 * counters. FixedUpdate then slides every body 2 units per frame and, while closing, kills the dog
 * on contact. A locked door plays a lock-break effect when it opens. A door without a lock sets
 * level.buttonDoorsOpenPermanently once the dog has passed it. The static helpers apply open,
 * close or lock-counter changes to a level's doors.
 */
using UnityEngine;
using System.Collections.Generic;

public class Door : MonoBehaviour {
	
	private Level level;
	
	public Sprite[] sprites;
	
	public List<GameObject> doorBodies = new List<GameObject>();
	
	private int xTile;
	private int yTile;
	/// <summary>
	/// Only doors with rotation 180 keep this component enabled and get linked.
	/// </summary>
	private int rotation;
	
	/// <summary>
	/// Counts frames since open(). Value 1 sets up the lock break, and values 1..8 select clang
	/// sprites.
	/// </summary>
	private int openTimer = 0;
	//0 disable
	
	private int closeTimer = 0;
	//0 disable
	
	protected GameObject otherEnd;
	
	public Sprite bodySprite;
	
	//as the door restore keys attached to it
	public GameObject lockObj;
	public Sprite[] lockSprites;
	
	public GameObject clang;
	public Sprite[] clangSprites;
	public GameObject[] lockParticles;
	private Vector2 lockParticle1Mov;
	private Vector2 lockParticle2Mov;
	
	/// <summary>
	/// The number of body tiles linked under this door. It sets the height of the kill rectangle.
	/// </summary>
	private int bodyHeight = 0;
	
	// Use this for initialization
	void Start () {
		level = transform.parent.gameObject.GetComponent<Level>();
		
		// Both lockParticles entries must exist.
		lockParticles[0].SetActive(false);
		lockParticles[1].SetActive(false);
		clang.SetActive(false);
	}

	public void assignPos(int xt, int yt, int r){
		xTile = xt;
		yTile = yt;
		rotation = r;
		
		// Disabling the component stops FixedUpdate for every other rotation.
		if(r != 180)
			gameObject.GetComponent<Door>().enabled = false;	//this script only matters for top gates
	}
	
	// Update is called once per frame
	void FixedUpdate () {
	
		// While frozen, neither counter advances.
		if(GameController.instance.frozen)
			return;
		
		if(openTimer > 0){
			
			if(doorBodies.Count > 0){
				//ok so the first body is always the lowest body, but is not necessarily a body. its the tip of the door
				if(doorBodies[doorBodies.Count-1].transform.position.y < transform.position.y+20){
					for(int i=0; i<doorBodies.Count; i++){
						
						doorBodies[i].transform.Translate(new Vector3(0, 2, 0));
					}
				}
			}
			
			if(lockObj != null){
				
				// Runs only on the first open frame.
				if(openTimer == 1){
					//start particles
					GameController.instance.screenShake(2.8f,-1);
					
					lockParticles[0].SetActive(true);
					lockParticles[1].SetActive(true);
					clang.SetActive(true);
					lockObj.SetActive(false);
					
					// The two pieces are placed 30 units below the lock, at +0 and +20 in x, with
					// the clang between them at +10.
					lockParticles[0].transform.position = new Vector3(lockObj.transform.position.x , lockObj.transform.position.y - 30, lockParticles[0].transform.position.z);
					lockParticles[1].transform.position = new Vector3(lockObj.transform.position.x + 20 , lockObj.transform.position.y - 30, lockParticles[1].transform.position.z);
					clang.transform.position = new Vector3(lockObj.transform.position.x + 10 , lockObj.transform.position.y - 30, clang.transform.position.z);
					
					lockParticle1Mov = new Vector2(Random.Range(1.8f, 0.8f), Random.Range(-2.5f, -4.5f));
					lockParticle2Mov = new Vector2(Random.Range(-1.8f, -0.8f), Random.Range(-2.5f, -4.5f));
				}
				
				// Each frame the vertical speed grows by 0.2, capped at 7, and the horizontal
				// speed decays by 2%.
				lockParticle1Mov.y += .2f;
				lockParticle2Mov.y += .2f;
				if(lockParticle1Mov.y > 7) lockParticle1Mov.y = 7;
				if(lockParticle2Mov.y > 7) lockParticle2Mov.y = 7;
				
				lockParticle1Mov.x *= 0.98f;
				lockParticle2Mov.x *= 0.98f;
				
				lockParticles[0].transform.Translate(lockParticle1Mov);
				lockParticles[1].transform.Translate(lockParticle2Mov);
				
				
				SpriteRenderer sr = clang.renderer as SpriteRenderer;
				// Frames 1..8 show clangSprites[0..7], and frame 9 hides the clang.
				if(openTimer <= 8)
					sr.sprite = clangSprites[openTimer-1];
				
				if(openTimer == 9){
					sr.enabled = false;
				}
			}
			//if the last door body doesnt have a lock associated
			
			else{
				//find the dog, check if he has passed the door completely, and if so, open the door permamently!
				DogController dog = GameController.instance.dog;
				
				// Once the dog is past the door's x while retracting its legs, close() refuses,
				// and DoorButton treats every button as pressed.
				if(dog.transform.position.x > transform.position.x && DogController.state == DogController.STATE.LEGS_RETRACTING){
					level.buttonDoorsOpenPermanently = true;
				}
			}
			
			
			// Keeps counting while open. Only close() resets it.
			openTimer++;
		}
		
		if(closeTimer > 0){
			
			if(doorBodies.Count > 0){
				// Descends until the first body is back at the door's y.
				if(doorBodies[0].transform.position.y > transform.position.y){
					for(int i=0; i<doorBodies.Count; i++){
						
						doorBodies[i].transform.Translate(new Vector3(0, -2f, 0));
					}
					
					//now check if the dog is caught by the door
					
					Vector2 hitPos = Vector2.zero;
					
					DogController dog = GameController.instance.dog;
					// The rectangle starts at the first body, is one tile wide and is bodyHeight
					// tiles plus 6 tall. For example, 3 bodies give 3*LEVEL_TILE_SIZE+6.
					Rect doorRect = new Rect(doorBodies[0].transform.position.x, doorBodies[0].transform.position.y, Level.LEVEL_TILE_SIZE, bodyHeight*Level.LEVEL_TILE_SIZE+6);
					for(int i=0; i<dog.bodyParts.Count; i++){
						// die is called once for each touching part, so it can run several times
						// in one frame.
						if(dog.bodyParts[i].collisionWithRectangle(doorRect, ref hitPos)){
							
							dog.die(hitPos);
						}
					}
				}
				else{
					// Back at rest, so the counter stops.
					closeTimer   = 0;
					return;
				}
			}
			else{
				closeTimer = 0;
				return;
			}
			
			closeTimer++;
		}
	}
	
	public void open(){
		
		//so when isnt it initialized?
		if(level == null)
			return;
		
		// otherEnd is set by linkOtherTileDoors, and open() is ignored until then.
		if(!otherEnd)
			return;	//no juse wait till the body got elongated
		
		// Starts only from idle. Clearing closeTimer lets an opening interrupt a closing.
		if(openTimer == 0){
			openTimer = 1;
			closeTimer = 0;
			
			SpriteRenderer sr = renderer as SpriteRenderer;
			sr.sprite = sprites[1];
			
			sr = otherEnd.renderer as SpriteRenderer;
			sr.sprite = sprites[1];
			
			SoundManager.instance.playSound(SoundManager.instance.doorOpenAudioClip,.8f,false);
			if(lockObj){
				SoundManager.instance.playSound(SoundManager.instance.doorLockBreakAudioClip,1,false);
			}
		}
		
	}
	
	public void close(){
		
		if(!level)
			return;
		
		if(!otherEnd)
			return;	//no juse wait till the body got elongated
		
		// A door opened permanently never closes again.
		if(level.buttonDoorsOpenPermanently){
			return;
		}
		
		if(closeTimer == 0){
			closeTimer = 1;
			openTimer = 0;
			
			SpriteRenderer sr = renderer as SpriteRenderer;
			sr.sprite = sprites[0];
			
			sr = otherEnd.renderer as SpriteRenderer;
			sr.sprite = sprites[0];
		}
	}
	
	public void updateLockCounter(int count){
		
		if(lockObj != null){
			SpriteRenderer sr = lockObj.renderer as SpriteRenderer;
			// lockSprites needs an entry for every count value passed in, such as the level's key
			// count.
			sr.sprite = lockSprites[count];
		}
	}
	
	/// <summary>
	/// When withLock is false, only doors without a lock open. When it is true, only locked doors
	/// open.
	/// </summary>
	public static void openAllDoors(bool withLock){
		
		for (int i=0; i<GameController.getCurrentLevel().doors.Count; i++){
			if (GameController.getCurrentLevel().doors[i].lockObj == null){
				if(withLock == false){
					GameController.getCurrentLevel().doors[i].open();
				}
			}
			else{
				if (withLock == true){
					GameController.getCurrentLevel().doors[i].open();
				}
			}
	    }
	}
	
	/// <summary>
	/// Only doors without a lock close, so locked doors stay open once opened.
	/// </summary>
	public static void closeAllDoors(){
		
		for (int i=0; i<GameController.getCurrentLevel().doors.Count; i++){
			if (GameController.getCurrentLevel().doors[i].lockObj == null){
	            GameController.getCurrentLevel().doors[i].close();
			}
	    }
	}
	
	public static void updateLockCounters(int count, Level level){
		
		for (int i=0; i<level.doors.Count; i++){
			if (level.doors[i].lockObj != null){
	            level.doors[i].updateLockCounter(count);
			}
	    }
	}
	
	public static void linkOtherTileDoors(int levelIndex){
		
		for(int i=0; i<GameController.levels[levelIndex].GetComponent<Level>().doors.Count; i++){
			
			if(GameController.levels[levelIndex].GetComponent<Level>().doors[i].rotation != 180)
				continue;
			
			// Converts tile indices to local units, with y negated. For example, yTile 2 gives -2
			// tiles.
			float xPos = GameController.levels[levelIndex].GetComponent<Level>().doors[i].xTile*Level.LEVEL_TILE_SIZE;
			float yPos = -GameController.levels[levelIndex].GetComponent<Level>().doors[i].yTile *Level.LEVEL_TILE_SIZE;
			
			float startPos = yPos;
			
			for(int d=0; d< GameController.levels[levelIndex].GetComponent<Level>().doorBodies.Count; d++){
				//so now its important if he equals the x or the y value. for example
				if(GameController.levels[levelIndex].GetComponent<Level>().doorBodies[d].transform.localPosition.x == xPos ){
					
					if(GameController.levels[levelIndex].GetComponent<Level>().doorBodies[d].transform.localPosition.y == startPos-Level.LEVEL_TILE_SIZE ){
						
						startPos = GameController.levels[levelIndex].GetComponent<Level>().doorBodies[d].transform.localPosition.y;
						
						GameController.levels[levelIndex].GetComponent<Level>().doors[i].doorBodies.Add(GameController.levels[levelIndex].GetComponent<Level>().doorBodies[d]);
						
						for(int key=0; key < GameController.levels[levelIndex].GetComponent<Level>().locks.Count; key++){
						
							// A lock matches when it is on the body just accepted. If several
							// match, the last one wins.
							if(GameController.levels[levelIndex].GetComponent<Level>().locks[key].transform.localPosition.x == xPos ){
					
								if(GameController.levels[levelIndex].GetComponent<Level>().locks[key].transform.localPosition.y == startPos ){
									
									GameController.levels[levelIndex].GetComponent<Level>().doors[i].lockObj = GameController.levels[levelIndex].GetComponent<Level>().locks[key];
									
								}
							}
						
						}
						
						GameController.levels[levelIndex].GetComponent<Level>().doors[i].bodyHeight++;
					}
				}
			}
			
			for(int d=0; d< GameController.levels[levelIndex].GetComponent<Level>().doors.Count; d++){
				
				
				if(GameController.levels[levelIndex].GetComponent<Level>().doors[i] != GameController.levels[levelIndex].GetComponent<Level>().doors[d]){
					
					if(GameController.levels[levelIndex].GetComponent<Level>().doors[i].transform.position.x == GameController.levels[levelIndex].GetComponent<Level>().doors[d].transform.position.x){
						// otherEnd is another door in the same column whose y is one tile below
						// the last body.
						if(startPos-Level.LEVEL_TILE_SIZE == GameController.levels[levelIndex].GetComponent<Level>().doors[d].transform.position.y ){
	
							GameController.levels[levelIndex].GetComponent<Level>().doors[i].otherEnd = GameController.levels[levelIndex].GetComponent<Level>().doors[d].gameObject;
						}
					}
				}
			}
			
			// The tip goes one tile below the last body and is added last, so it is the final
			// entry that FixedUpdate tests when opening.
			GameObject doorTip = Instantiate(GameController.instance.getPrefab("door_tip")) as GameObject;
			doorTip.transform.parent = GameController.levels[levelIndex].transform;
			doorTip.transform.localPosition = new Vector3(xPos, startPos-Level.LEVEL_TILE_SIZE, 16);
			
			GameController.levels[levelIndex].GetComponent<Level>().doors[i].doorBodies.Add(doorTip);
			
			
			
			// Runs once for each linked door and sets lock sprites from the level's key count.
			updateLockCounters(GameController.levels[levelIndex].GetComponent<Level>().keys.Count, GameController.levels[levelIndex].GetComponent<Level>());
		}
	}
}
