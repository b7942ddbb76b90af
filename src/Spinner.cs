/*
 * Moves a spinning hazard along its path through the EntityOnPath base update and reverses it when
 * the probe on its leading side touches ground. Bounces are spaced at least 21 steps apart, and
 * the bounce sound plays only for the level the player is in.
 */
using UnityEngine;

public class Spinner : EntityOnPath {

	public Sprite[] spinnerSprites;
	SpriteRenderer spriteRenderer;
	
	public Transform colliderTop;
	public Transform colliderBottom;
	public Transform colliderRight;
	public Transform colliderLeft;
	
	public LayerMask groundCollisionMask;
	
	int timer = 0;
	int collisionTimer = 0;
	
	// Use this for initialization
	void Start () {
		
        level = transform.parent.gameObject.GetComponent<Level>();
		
		spriteRenderer = (SpriteRenderer)renderer;
		
		// Shifts it by half of a 20-unit tile on each axis.
		transform.Translate(new Vector2(10, -10));
		
		speed = 1;
		
	}
	
	public void assignPos(int xt, int yt){
		xTile = xt;
		yTile = yt;
	}
	
	//use fixed update to keep consistent with collider frames
	override public void FixedUpdate () {
		
		// Set before the frozen check, so the spin keeps animating while frozen; each of the three
		// frames shows for 2 ticks, with ticks 0-1 on frame 0, 2-3 on frame 1 and 4-5 on frame 2.
		spriteRenderer.sprite = spinnerSprites[GameController.instance.timer/2 %3];
		
		if(GameController.instance.frozen) return;
		timer ++;
		collisionTimer ++;
		
		base.FixedUpdate ();
		
		
		
		if(direction == DIRECTIONS.RIGHT){
			//collide with objects:
			Collider2D hit = Physics2D.OverlapCircle(colliderRight.position, 2, (int)groundCollisionMask);
			
			// The 20-step wait stops the spinner flipping again while it still touches the wall it
			// just bounced off; because collisionTimer starts at 0, no bounce happens before step
			// 21.
			if(hit && collisionTimer > 20){
				switchDirection();
				collisionTimer = 0;
				if(level == GameController.getCurrentLevel())
					SoundManager.instance.playSound(SoundManager.instance.crossBounceAudioClip, 1);
			}
		}else if(direction == DIRECTIONS.LEFT){
			
			//collide with objects:
			Collider2D hit = Physics2D.OverlapCircle(colliderLeft.position, 2, (int)groundCollisionMask);
			
			if(hit && collisionTimer > 20){
				switchDirection();
				collisionTimer = 0;
				if(level == GameController.getCurrentLevel())
					SoundManager.instance.playSound(SoundManager.instance.crossBounceAudioClip, 1);
			}
		}else if(direction == DIRECTIONS.UP){
			//collide with objects:
			Collider2D hit = Physics2D.OverlapCircle(colliderTop.position, 2, (int)groundCollisionMask);
			if(hit && collisionTimer > 20){
				switchDirection();
				collisionTimer = 0;
				if(level == GameController.getCurrentLevel())
					SoundManager.instance.playSound(SoundManager.instance.crossBounceAudioClip, 1);
			}
		}else if(direction == DIRECTIONS.DOWN){
			//collide with objects:
			Collider2D hit = Physics2D.OverlapCircle(colliderBottom.position, 2, (int)groundCollisionMask);
			if(hit && collisionTimer > 20){
				switchDirection();
				collisionTimer = 0;
				if(level == GameController.getCurrentLevel())
					SoundManager.instance.playSound(SoundManager.instance.crossBounceAudioClip, 1);
			}
		}
	}
}
