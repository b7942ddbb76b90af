/*
 * Moves an entity along a list of tile-space points. Each frame it steps by speed on each axis
 * that is off-target, snaps to the point when it arrives and picks the next point. A path whose
 * last added point equals its first loops. Any other path goes out and back. Spinner instances
 * also kill the dog when it overlaps a circle of radius 11, and DiceBlade instances use radius 18.
 */
using UnityEngine;
using System.Collections.Generic;

public class EntityOnPath : MonoBehaviour {
	
	public enum DIRECTIONS{
		UP,DOWN,LEFT,RIGHT
	}
	
	/// <summary>
	/// Points are in tile units, with y growing downward.
	/// </summary>
	protected List<Vector2> pathPoints = new List<Vector2>();
	protected bool loop = false;
	/// <summary>
	/// Starts at 1 because the entity begins on point 0.
	/// </summary>
	protected int   currentPoint = 1;	//0 is alway the start point
	protected float xPos;
	protected float yPos;
	
	public DIRECTIONS direction;
	
	protected bool pathOutBound = true;	//siwtch to false when done with outbound trip
	
	//tile position
	public int xTile;
	public int yTile;
	
	public Level level;
	
	//use collider center as reference point
	protected float offsetX = -0.5f;
	protected float offsetY = 0.5f;
	
	protected float speed = 1.2f;
	
	// Use this for initialization
	void Start () {
		
		transform.Translate(new Vector2(-offsetX*Level.LEVEL_TILE_SIZE,offsetY*Level.LEVEL_TILE_SIZE));
		
		level = transform.parent.gameObject.GetComponent<Level>();
	}
	
	public void addPathPoint(Vector2 point){
		
		pathPoints.Add(point);
		
		if(pathPoints.Count > 1){
			// Any added point equal to point 0 sets loop, and nothing clears it.
			if(pathPoints[pathPoints.Count-1] == pathPoints[0]){
				loop = true;
			}
		}
	}
	
	/// <summary>
	/// A linear search by tile coordinates, returning null when nothing matches.
	/// </summary>
	public static EntityOnPath findEntityForPath(int xt, int yt, int levelIndex){
		
		for(int i=0; i<GameController.getLevel(levelIndex).pathEntities.Count; i++){
			
			if(GameController.getLevel(levelIndex).pathEntities[i].xTile == xt && GameController.getLevel(levelIndex).pathEntities[i].yTile == yt){
				return GameController.getLevel(levelIndex).pathEntities[i];
			}
		}
		
		return null;
	}
	
	// Update is called once per frame
	public virtual void FixedUpdate () {
	
		if(pathPoints.Count == 0)
			return;
		
		//hard offset for collider center!
		xPos = transform.localPosition.x/20 + offsetX;
		yPos = -(transform.localPosition.y/20 + offsetY);
		
		pathTargetControl();
		
		// A 0.05 dead zone stops jitter. Both axes can move in the same frame, which gives a
		// diagonal step.
		if(Mathf.Abs(pathPoints[currentPoint].x - xPos) >= 0.05f){
			if(pathPoints[currentPoint].x < xPos){
				transform.Translate(new Vector3(-speed, 0, 0));
				direction = DIRECTIONS.LEFT;
			}
			else if(pathPoints[currentPoint].x > xPos){
				transform.Translate(new Vector3(speed, 0, 0));
				direction = DIRECTIONS.RIGHT;
			}
		}
		
		if(Mathf.Abs(pathPoints[currentPoint].y - yPos) >= 0.05f){
			if(pathPoints[currentPoint].y < yPos){
				transform.Translate(new Vector3(0, speed, 0));
				direction = DIRECTIONS.UP;
			}
			else if(pathPoints[currentPoint].y > yPos){
				transform.Translate(new Vector3(0, -speed, 0));
				direction = DIRECTIONS.DOWN;
			}
		}
		
		
		
		//manual collision handling here!
		if(this is Spinner || this is DiceBlade){
			
			float radius = 11;
			
			if(this is Spinner){
				radius = 11;
			}
			else if(this is DiceBlade){
				radius = 18;
			}
			
			DogController dog = GameController.instance.dog;
			if(dog){
				Vector2 pos = new Vector2(transform.position.x, transform.position.y);
				Vector2 currentDogHitPos = Vector2.zero;
				for(int i=0; i<dog.bodyParts.Count; i++){
					if(dog.bodyParts[i].collisionWithCircle(pos, radius, ref currentDogHitPos)){
						
						dog.die(currentDogHitPos);
					}
				}
			}
		}
	}
	
	public void pathTargetControl(){
		if(pathPoints.Count > 0){
			if(Mathf.Abs(xPos - pathPoints[currentPoint].x) < 0.05f){
				
				if(Mathf.Abs(yPos - pathPoints[currentPoint].y) < 0.05f){
					
					xPos = transform.localPosition.x/20 + offsetX;
					yPos = -(transform.localPosition.y/20 + offsetY);
					
					//target reached
					Vector3 newPos = new Vector3(pathPoints[currentPoint].x * Level.LEVEL_TILE_SIZE, -pathPoints[currentPoint].y * Level.LEVEL_TILE_SIZE, transform.localPosition.z)
										+ new Vector3(-offsetX*Level.LEVEL_TILE_SIZE, -offsetY*Level.LEVEL_TILE_SIZE, 0);
					
					// Snapping removes drift built up from the fixed steps.
					transform.localPosition = newPos;
					
					findNextPoint();
				}
			}
		}
	}
	
	public void findNextPoint(){
		
		// Without a loop, 4 points run 1,2,3. At 4 the path turns back to 2, then 1, 0, and at -1
		// it goes outbound to 1. With a loop, A,B,C,A runs 1,2,3 and then 1, skipping 0 because it
		// duplicates point 3.
		if(pathOutBound){
			currentPoint++;
			if(currentPoint >= pathPoints.Count){
				if(loop){
					currentPoint = 1;
					return;
				}
				
				pathOutBound = false;
				currentPoint -= 2;
			}
		}
		else{
			currentPoint--;
			if(currentPoint < 0){
				if(loop){
					// Inbound on a loop jumps to Count-2, which skips the duplicate last point.
					currentPoint = pathPoints.Count-2;
					return;
				}
				
				pathOutBound = true;
				currentPoint = 1;
			}
		}
	}
	
	/// <summary>
	/// Reverses and moves straight on to the next point in the new direction.
	/// </summary>
	public void switchDirection(){
		pathOutBound = !pathOutBound;
		
		findNextPoint();
	}
}
