/*
 * Runs a wall knife that waits for the dog to enter a zone in front of it, shoots its blade out
 * until the tip touches something, then draws it back and rests before it can fire again. The
 * level calls assignPos when placing it and startLate once its path points exist. FixedUpdate then
 * cycles through the pause, extend and retract timers, one at a time, and checks the blade's reach
 * against every dog body part while the blade is out.
 */
using UnityEngine;

public class Knife : EntityOnPath {

	public GameObject bladeEnd;
	public GameObject bladeStretch;
	
	public Transform collider;
	
	/// <summary>
	/// Current blade reach in world units; it drives both the blade sprites and the damage
	/// rectangle.
	/// </summary>
	float length = 0;
	
	Rect triggerRect;
	
	int extendTimer = 0;
	int retractTimer = 0;
	
	/// <summary>
	/// Starts at 1 so a new knife is resting, and it becomes armed after 60 steps.
	/// </summary>
	int pauseTimer = 1;
	
	float rotation = 0;
	
	// Use this for initialization
	void Start () {
	}
	
	/// <summary>
	/// Sizes the trigger zone only when the path has exactly two points, at 20 units per tile of
	/// distance along the blade axis. For example, points (4,2) and (4,7) at rotation 0 give a
	/// height of 5 and a zone 100 tall and 80 wide. It reads rotation and tile values, so assignPos
	/// must run first, and it sets level, which collision needs.
	/// </summary>
	public void startLate(){

		level = transform.parent.gameObject.GetComponent<Level>();
		
		float height = 0;
		//just for moving back and forth;
		if(pathPoints.Count == 2){
			
			//find the height between the start and end points
			
			if(rotation == 0 || rotation == 180){
				//left or right
				height = Mathf.Abs(pathPoints[1].y - pathPoints[0].y);
			}
			if(rotation == 90 || rotation == -90){
				//left or right
				height = Mathf.Abs(pathPoints[1].x - pathPoints[0].x);
			}
			
			if(rotation == 0){
				triggerRect.height = height*20;
				triggerRect.width = 80;
				
				//calculate a spot where the block triggers it. 4 tiles in front, 1 tile down
				triggerRect.position = new Vector2(xTile*20 - 3 * 10, (-yTile-1) * 20);
			}
			if(rotation == 180){
				triggerRect.height = height*20;
				triggerRect.width = 80;
				
				//calculate a spot where the block triggers it. 4 tiles in front, 1 tile down
				triggerRect.position = new Vector2(xTile*20 - 3 * 10, (-yTile + height) * 20);
			}
			if(rotation == 90){
				triggerRect.height = 80;
				triggerRect.width = height*20;
				
				//calculate a spot where the block triggers it. 4 tiles in front, 1 tile down
				triggerRect.position = new Vector2((xTile + 1) * 20, -yTile*20 + 30);
			}
			if(rotation == -90){
				triggerRect.height = 80;
				triggerRect.width = height*20;
				
				//calculate a spot where the block triggers it. 4 tiles in front, 1 tile down
				triggerRect.position = new Vector2((xTile - height) * 20, -yTile*20 + 30);
			}
			
			// Shifts the zone by the level's tile offset, the same shift collision applies.
			triggerRect.position += new Vector2(level.GetComponent<Level>().offset * 20,  0);
			
			//don't bother adding in rectangle. this is sorted out in FixedUpdate
		}
	}
	
	public void assignPos(int xt, int yt, float r){
		xTile = xt;
		yTile = yt;
		rotation = r;
	}
	
	//use fixed update to keep consistent with collider frames
	void FixedUpdate () {
		
		if(GameController.instance.frozen) return;
		
		bladeEnd.transform.localPosition = new Vector3(bladeEnd.transform.localPosition.x, -length, bladeEnd.transform.localPosition.z);
		
		Vector3 s = bladeStretch.transform.localScale;
		s.y = length;
		bladeStretch.transform.localScale = s;
		
		// While resting, the knife polls every body part against the zone; trigger only acts once,
		// because it zeroes the pause.
		if(pauseTimer > 0){
			pauseTimer ++;
			
			DogController d = GameController.instance.dog;
			Vector2 col = Vector2.zero;
			for(int i = 0; i < d.bodyParts.Count; ++i){
				if(d.bodyParts[i].collisionWithRectangle(triggerRect, ref col)){
					trigger();
				}
			}
		}
		if(extendTimer > 0){
			if(extendTimer == 1){
				SoundManager.instance.playSound(SoundManager.instance.knifeOutAudioClip);
			}
			
			collision();
			extendTimer ++;
			
			// The blade grows 7 units per step until the tip probe overlaps any collider on any
			// layer.
			length += 7;
						
			Collider2D hit = Physics2D.OverlapCircle(collider.position, 2);
			if(hit){
				extendTimer = 0;
				retractTimer = 1;
				GameController.instance.screenShake(0, 4);
				SoundManager.instance.playSound(SoundManager.instance.knifeHitAudioClip, 1);
			}
		}
		if(retractTimer > 0){
			collision();
			retractTimer ++;
			// After a 30-step hold, the blade shrinks 2 units only on steps whose count mod 16 is
			// 8 to 15, so it draws back in bursts that average 1 unit per step.
			if(retractTimer > 30 && retractTimer % 16 >= 8){
				length -= 2;
			}
			if(length <= 0 ){
				length = 0;
				retractTimer = 0;
				// Restarting the pause at 1 means another 60 steps pass before the knife can fire
				// again.
				pauseTimer = 1;
			}
		}
	}
	
	/// <summary>
	/// Builds a rectangle one tile wide and length long, placed by rotation and shifted by the
	/// level offset, and kills the dog at the contact point; die can run once for each touching
	/// part in one step.
	/// </summary>
	void collision(){
		Vector2 position = Vector2.zero;
		float width = 0;
		float height = 0;
						
		if(rotation == 0){
			position = new Vector2(xTile * 20, (-yTile - 1) * 20);
			width = 20;
			height = length;
		}
		if(rotation == 180){
			position = new Vector2(xTile * 20, -yTile*20 + length);
			width = 20;
			height = length;
		}
		if(rotation == 90){
			position = new Vector2((xTile + 1) * 20, -yTile*20);
			width = length;
			height = 20;
		}
		if(rotation == -90){
			position = new Vector2(xTile * 20 - length, -yTile*20);
			width = length;
			height = 20;
		}
		
		
		Vector2 col = Vector2.zero;
		DogController d = GameController.instance.dog;
		Rect r = new Rect(position.x + level.offset*20, position.y, width, height);
		for(int i = 0; i < d.bodyParts.Count; ++i){
			if(d.bodyParts[i].collisionWithRectangle(r, ref col)){
				d.die(col);
			}
		}
	}
	
	public void trigger(){
		if(pauseTimer > 60){
			pauseTimer = 0;
			extendTimer = 1;
		}
	}
}
