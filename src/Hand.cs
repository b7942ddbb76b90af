/*
 * A knife or fork that moves diagonally at a fixed speed and bounces off colliders through its
 * Rigidbody2D. Each physics step it reads the velocity after any bounce, snaps rotation and
 * direction to that quadrant and resets the speed through setMotion. assign must set rotation
 * before Start, which maps it to the starting direction. Collisions show a short clang animation
 * in the level, and points at the knife and hand are tested against the dog's body parts, killing
 * the dog on contact. While the game is frozen the object stays at its saved local position.
 */
using UnityEngine;

public class Hand : MonoBehaviour {
	
	enum DIRECTION
	{
		UP_LEFT = 0,
		UP_RIGHT,
		DOWN_LEFT,
		DOWN_RIGHT
	}
	
	const float speed = 50;

	Level level;

	public Transform knifeCenter, handCenter;
	public Sprite[] typeSprites;
	GameObject clang ;
	public Sprite[] clangSprites;
	Rigidbody2D body;
	DIRECTION direction = DIRECTION.DOWN_RIGHT;
	DogController dog ;
	Vector3 posSave;
	float rotation;
	/// <summary>
	/// 0 means no clang is showing; values 1 to 8 pick clang sprites 0 to 7.
	/// </summary>
	int clangTimer;


	// Use this for initialization
	void Start () {
	
		level = transform.parent.gameObject.GetComponent<Level>();
		transform.position = new Vector3(transform.position.x + 10, transform.position.y - 10, transform.position.z);
		


		// Only 0, 90, -90 and 180 map to a direction; any other value keeps DOWN_RIGHT.
		if(rotation == 0)
			direction = DIRECTION.DOWN_RIGHT;
		if(rotation == 90)
			direction = DIRECTION.UP_RIGHT;
		if(rotation == -90)
			direction = DIRECTION.DOWN_LEFT;
		if(rotation == 180)
			direction = DIRECTION.UP_LEFT;
		
		setMotion();

		// The clang is parented to the level, so OnCollisionEnter2D places it by adding local
		// offsets in level space.
		clang = Instantiate (GameController.instance.getPrefab("clang")) as GameObject;
		clang.transform.parent = level.transform;
		clang.SetActive(false);
	}
	
	void setMotion()
	{
		body = GetComponent<Rigidbody2D>();
		
		if(direction == DIRECTION.DOWN_RIGHT)
		{
			body.velocity = new Vector2(speed, -speed);
		}
		if(direction ==	DIRECTION.UP_RIGHT)
		{
			body.velocity = new Vector2(speed, speed);
		}
		if(direction ==	DIRECTION.DOWN_LEFT)
		{
			body.velocity = new Vector2(-speed, -speed);
		}
		if(direction ==	DIRECTION.UP_LEFT)
		{
			body.velocity = new Vector2(-speed, speed);
		}
	}


	public void assign(float r, bool isFork)
	{
		rotation = r;
		if(isFork)
		{
			SpriteRenderer sRenderer = renderer as SpriteRenderer;
			sRenderer.sprite = typeSprites[1];
			
		}
	}


	void OnCollisionEnter2D(Collision2D collision)
	{
		if(clang == null)
		{
			return;
		}

		clang.SetActive(true);
		clang.transform.localPosition = knifeCenter.transform.localPosition + transform.localPosition ;
		clangTimer = 1;
		body = GetComponent<Rigidbody2D>();
		// Only hands in the current level play the sound, so hands in other loaded levels stay
		// silent.
		if(level == GameController.getCurrentLevel())
		{
			SoundManager.instance.playSound(SoundManager.instance.handClangAudioClip, 0.3f);
		}
	}


	void FixedUpdate()
	{
		if(GameController.instance.frozen)
		{
			// Restoring the saved position undoes any physics movement made while frozen.
			transform.localPosition = posSave;
			return;
		}
		posSave = transform.localPosition;
		
		if(clangTimer > 0)
		{
			
			SpriteRenderer sRenderer = clang.renderer as SpriteRenderer;
			sRenderer.sprite = clangSprites[clangTimer - 1];
			
			clangTimer ++;
			if(clangTimer == 9)
			{
				clangTimer = 0;
				clang.SetActive(false);
			}
		}


		// The dog is fetched lazily; the step that first finds it only caches it, and hit checks
		// start on the next step.
		if(dog == null)
		{
			dog = GameController.instance.dog;
		}
		else
		{
			Vector2 touchPoint = Vector2.zero;
			for(int i=0; i<dog.bodyParts.Count; i++)
			{
				if(dog.bodyParts[i].collisionWithCircle(new Vector2(knifeCenter.transform.position.x, knifeCenter.transform.position.y),5,ref touchPoint))
				{
					dog.die(touchPoint);
				}
				else if(dog.bodyParts[i].collisionWithCircle(new Vector2(handCenter.transform.position.x, handCenter.transform.position.y),5,ref touchPoint))
				{
					dog.die(touchPoint);
				}
			}
		}
		
		// The velocity signs pick the quadrant, with zero counted as positive. For example (-30,
		// 12) gives UP_LEFT and rotation 180, and setMotion restores (-50, 50), so the speed stays
		// constant.
		if(body.velocity.x >= 0 && body.velocity.y < 0)
		{
			Quaternion newRotation = Quaternion.Euler(new Vector3(0,0,0));
			transform.rotation = newRotation;
			direction = DIRECTION.DOWN_RIGHT;
			setMotion();
		}
		if(body.velocity.x >= 0 && body.velocity.y >= 0)
		{
			Quaternion newRotation = Quaternion.Euler(new Vector3(0,0,90));
			transform.rotation = newRotation;
			direction = DIRECTION.UP_RIGHT;
			setMotion();
		}
		if(body.velocity.x < 0 && body.velocity.y < 0)
		{
			Quaternion newRotation = Quaternion.Euler(new Vector3(0,0,-90));
			transform.rotation = newRotation;
			direction = DIRECTION.DOWN_LEFT;
			setMotion();
		}
		if(body.velocity.x < 0 && body.velocity.y >= 0)
		{
			Quaternion newRotation = Quaternion.Euler(new Vector3(0,0,180));
			transform.rotation = newRotation;
			direction = DIRECTION.UP_LEFT;
			setMotion();
		}
		
	}
}
