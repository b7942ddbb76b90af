/*
 * Drives a stretchable dog that moves by growing its head segment across a grid, grabbing a
 * surface, and pulling its body after it. The body is a list of BodyPart segments: index 0 ends at
 * the legs, the last one ends at the head, and each turn appends a new segment. Update turns arrow
 * keys and touch drags into swipe calls. FixedUpdate advances the shared state machine by one
 * step, growing or shrinking the first or last segment, and calls collision to learn whether the
 * head grabbed a surface, was blocked, went through a pipe or hit something deadly. A grab starts
 * leg retraction, after which flipOver turns the remaining segment around and the dog lands, while
 * updateAnimations picks sprites from the same state and frame counters.
 */
using UnityEngine;
using System.Collections.Generic;

public class DogController : MonoBehaviour {
	
	/// <summary>
	/// Static, so every DogController shares one state value; Start resets it to IDLE.
	/// </summary>
	public static STATE state = STATE.IDLE;
	
	/// <summary>
	/// Phases stepped in FixedUpdate: EXTENDING grows the head segment, LEGS_RETRACTING shrinks
	/// segment 0 after a grab, LANDING plays the flip animation, HEAD_RETRACTING shrinks the head
	/// segment back, and IDLE waits for a swipe.
	/// </summary>
	public enum STATE {
		IDLE,
		EXTENDING,
		LEGS_RETRACTING,
		HEAD_RETRACTING,
		LANDING,
		BODY_RETRACTING,
	}
	
	/// <summary>
	/// The order UP, RIGHT, DOWN, LEFT is clockwise, and directionRelativeToStart rotates by adding
	/// or subtracting one, so the values must keep this order with NONE just before UP.
	/// </summary>
	public enum DIRECTION {
		NONE,
		UP,
		RIGHT,
		DOWN,
		LEFT,
	}
	
	/// <summary>
	/// FixedUpdate picks random idle animations from values 1 to 4 only, so SLEEPY is only the
	/// initial choice and BARK is set only by the barking sequence.
	/// </summary>
	public enum IDLE_ANIM {
		NONE,
		SIDE_LOOK,
		PANT,
		BLINK,
		EAR_FLICK,
		SLEEPY,
		BARK,
	}
	
	public const float MID_SIZE = 11.0f;
	/// <summary>
	/// cornerReposition subtracts this twice, so a grabbed head segment ends 6 units short of the
	/// snapped grid coordinate.
	/// </summary>
	public const float BORDER_SIZE = 3.0f;
	
	/// <summary>
	/// Speeds are units per fixed step; FixedUpdate pulls currentSpeed back toward CRUISE_SPEED
	/// every step.
	/// </summary>
	public const float CRUISE_SPEED = 2.1f;
	/// <summary>
	/// Set by speedUp and lowered by 1 per step, e.g. 5, 4, 3, then clamped to 2.1.
	/// </summary>
	public const float FAST_SPEED = 5.0f;
	/// <summary>
	/// Speed right after a turn or a new extension, so each new segment starts slowly.
	/// </summary>
	public const float TURN_SPEED = 0.4f;
	/// <summary>
	/// Added per step while below cruise: 0.4 reaches 2.1 after seven steps (0.4, 0.65 ... 2.15,
	/// clamped to 2.1).
	/// </summary>
	public const float ACCELERATION = 0.25f;
	
	/// <summary>
	/// Units added to or removed from the active segment each FixedUpdate during extension and head
	/// retraction.
	/// </summary>
	public float currentSpeed = CRUISE_SPEED;
	
	/// <summary>
	/// Allows one swipe per touch gesture. It is set when a touch starts or after the finger has
	/// rested for three frames, and cleared once a swipe fires.
	/// </summary>
	private bool startedNewSwipe = true;
	/// <summary>
	/// Index 0 is the legs segment that shrinks during LEGS_RETRACTING, and the last index is the
	/// head segment that grows. The list holds at least one segment from Start onward.
	/// </summary>
	public List<BodyPart> bodyParts = new List<BodyPart>();
	
	/// <summary>
	/// Heading of segment 0 after the last flip; sprites are chosen relative to it.
	/// </summary>
	private DIRECTION startOrientation = DIRECTION.UP;
	
	/// <summary>
	/// The nine-frame stretch sets are indexed by growingTimer 1..9 as sprites 0..8, so each needs
	/// nine sprites. startStraightSprites[0] is also the resting head.
	/// </summary>
	public Sprite[] startStraightSprites;
	
	public Sprite[] startSideSprites;
	
	public Sprite[] turnUpSideSprites;
	
	public Sprite[] turnSideDownSprites;
	
	public Sprite dogUpLatchSprite;
	
	public Sprite dogSideLatchSprite;
	
	public Sprite dogDownLatchSprite;
	
	/// <summary>
	/// Indexed by landingTimer up to 16, so it needs 17 sprites.
	/// </summary>
	public Sprite[] dogLandSprites;
	
	/// <summary>
	/// The head-shake sets are indexed by shakeNoTimer / 2, which runs 0..15.
	/// </summary>
	public Sprite[] noUpSprites;
	
	public Sprite[] noSideSprites;
	
	public Sprite[] noDownSprites;
	
	/// <summary>
	/// Idle sequences run for fixed counts set in updateAnimations (33, 34, 16, 6, 6 and 18
	/// frames), so each array needs at least that many sprites.
	/// </summary>
	public Sprite[] headSleepy;
	
	public Sprite[] headSideLook;
	
	public Sprite[] headPant;
	
	public Sprite[] headBlink;
	
	public Sprite[] headEarFlick;
	
	public Sprite[] headBark;
	
	public Sprite tailRetractSprite;
	
	/// <summary>
	/// Indexed by tailWaggleTimer - 1, with the timer running 1..12.
	/// </summary>
	public Sprite[] tailWaggleSprites;
	
	/// <summary>
	/// Shown one per step during the blow-up; after the last one the head renderer is hidden.
	/// </summary>
	public Sprite[] deathSprites;
	
	/// <summary>
	/// Played through once for the impact effect placed by die.
	/// </summary>
	public Sprite[] impactSprites;
	
	/// <summary>
	/// The head renderer belongs to this object and the legs renderer to the instantiated legs
	/// object. Both are set in Start, so setColor and updateAnimations need Start to have run.
	/// </summary>
	private SpriteRenderer headSpriteRenderer;
	private SpriteRenderer legsSpriteRenderer;
	
	
	#region Collision
	/// <summary>
	/// collision moves this holder to the head tip and rotates it to the head's heading. Its three
	/// child transforms are the circle centers tested against groundCollisionMask.
	/// </summary>
	public GameObject colliders;
	public Transform colliderFront;
	public Transform colliderLeft;
	public Transform colliderRight;
	public LayerMask groundCollisionMask;
	#endregion
	
	private Vector3	positionLast;
	
	/// <summary>
	/// Steps since the last manual swipe. swipe buffers turns that come under 6 steps after the
	/// last one and allows the U-turn retract over 8. collision sets it to -3 after a pipe jump.
	/// </summary>
	private int swipeTimer = 0;
	/// <summary>
	/// Steps spent in EXTENDING, zeroed whenever the state differs, so swipes in the first 10 steps
	/// of an extension are buffered.
	/// </summary>
	private int extendTimer = 0;
	
	/// <summary>
	/// Frames since the current touch began, counted in Update; after 5 frames the drag is judged
	/// as a swipe.
	/// </summary>
	private int swipeDetectionTimer = 0;
	/// <summary>
	/// Consecutive frames in which the finger moved under 2 pixels; three in a row restart the
	/// swipe origin.
	/// </summary>
	private int noMotionTimer = 0;
	Vector2	touchSwipeStartPos;
	
	/// <summary>
	/// Frame counter for the stretch and turn animations: 1..9 selects sprite 0..8 and is held at 9
	/// once done. In IDLE, 0 means no animation is running.
	/// </summary>
	private int growingTimer = 0;
	/// <summary>
	/// Index into dogLandSprites; LANDING starts it at 0, 9 or 12 and ends after 16.
	/// </summary>
	private int landingTimer = 0;
	
	public GameObject legs;
	
	/// <summary>
	/// Index of the segment created at the last pipe exit. It shifts down when segment 0 is removed
	/// and is reset by flipOver.
	/// </summary>
	private int lastPipeBodyPart = 0;
	
	/// <summary>
	/// Steps spent in LEGS_RETRACTING; flipOver shortens the landing when it is 5 or less.
	/// </summary>
	private int retractLegsTime = 0;
	
	/// <summary>
	/// 0 while alive. Once started it counts up each step, drives the red flashing, and at 40
	/// starts the head pulling back.
	/// </summary>
	public int deadTimer = 0;
	
	/// <summary>
	/// Frame counter of the blow-up. Once non-zero, updateAnimations shows only the blow-up and
	/// reloads the scene at 60.
	/// </summary>
	private int deathBlowUpTimer = 0;
	private int impactTimer = 0;
	
	/// <summary>
	/// Head-shake counter running 1..31; hasShakenHead stops it repeating until the next manual
	/// swipe.
	/// </summary>
	private int shakeNoTimer = 0;
	private bool hasShakenHead = false;
	
	/// <summary>
	/// Pipes entered during this stretch. It counts toward the four-pipe achievement and is reset
	/// on flip.
	/// </summary>
	private int nPipes = 0;
	/// <summary>
	/// Turns made during this stretch: incremented when swipe adds a segment, decremented when one
	/// is removed, reset on flip.
	/// </summary>
	private int nCorners = 0;
	
	private int tailWaggleTimer = 0;
	
	public Sprite[] idleSprites;
	/// <summary>
	/// Frame of the current idle head animation, 0 when none is playing.
	/// </summary>
	private int idleAnimTimer = 0;
	private IDLE_ANIM idleAnim = IDLE_ANIM.SLEEPY;
	
	/// <summary>
	/// Computed by cornerReposition and added to segment 0's new position in flipOver. It places
	/// the landed dog 7 units to one side of the snapped grid line.
	/// </summary>
	private Vector2	shiftOffset = new Vector2(0.0f, 0.0f);
	
	/// <summary>
	/// Unshrunk clouds touched at the last contact; flipOver shrinks them.
	/// </summary>
	private List<CloudPlatform>	contactClouds = new List<CloudPlatform>();
	/// <summary>
	/// Clouds shrunk by a flip. The next grab tells them to disappear and then forgets them; shrunk
	/// clouds are never grabbed.
	/// </summary>
	private List<CloudPlatform>	shrunkClouds = new List<CloudPlatform>();
	
	/// <summary>
	/// Length that cornerReposition left untrimmed because its cut came out at 5 or less; flipOver
	/// offsets the landing by it instead. 0 means the trim was applied.
	/// </summary>
	private float	saveLengthForReposition = 0.0f;
	
	// Matrix coordinates
	private int	gridPosX;
	/// <summary>
	/// Chosen by updateAnimations while extending, then copied to the previous segment so the turn
	/// can be replayed backwards.
	/// </summary>
	private int	gridPosY;
	
	private Sprite[]	currentAnimStretch;
	
	/// <summary>
	/// Set when a probe touched a switch; flipOver toggles all switches and clears it.
	/// </summary>
	private bool	hitSwitch = false;
	/// <summary>
	/// Set when a probe touched the dog house and cleared whenever any probe touches anything. It
	/// is read on flip and when the head retracts fully.
	/// </summary>
	private bool	hitDogHouse = false;
	
	// Cinematic
	public float	lockedLength = 0.0f;
	
	/// <summary>
	/// 0 when no swipe is pending. Otherwise it counts steps, retries bufferSwipe with auto true
	/// each step from 3 on, and expires at 14 except during LANDING.
	/// </summary>
	private int	bufferSwipeTimer = 0;
	/// <summary>
	/// Direction retried by the buffer. stumbleReposition sets it to the current heading so the dog
	/// continues after a sidestep.
	/// </summary>
	private DIRECTION	bufferSwipe = DIRECTION.UP;
	/// <summary>
	/// Sidestep chosen by stumbleReposition. It is applied once after the blocked head is backed
	/// off, then reset to NONE.
	/// </summary>
	private DIRECTION	stumbleSwipe = DIRECTION.NONE;
	
	
	/// <summary>
	/// While non-zero, extension skips the screen-edge limit. FixedUpdate counts it up and clears
	/// it at 40, giving 39 steps after a pipe jump or a pipe retraction.
	/// </summary>
	private int	noCameraLimitTimer = 0;
	
	private enum CAMERA_FOCUS {
		CENTER,
		LEFT,
		RIGHT,
	}
	
	/// <summary>
	/// Updated in getCameraCenterPosition while the head extends sideways.
	/// </summary>
	private CAMERA_FOCUS	cameraFocus = CAMERA_FOCUS.LEFT;
	
	
	/// <summary>
	/// Any positive value makes Update ignore input.
	/// </summary>
	public int	autoStartTimer = 0;
	/// <summary>
	/// When set, swipe returns early and getCameraCenterPosition follows this object's own x.
	/// </summary>
	public bool	autoEnding = false;
	
	/// <summary>
	/// Bark sequence after landing on the dog house: barks at 25, 55 and 85, bark head animation at
	/// 40, 70 and 100, and done after 110.
	/// </summary>
	private int	barkingTimer = 0;
	
	
	/// <summary>
	/// First non-down swipe while the tutorial is unseen; any swipe after it marks the tutorial as
	/// seen.
	/// </summary>
	private DIRECTION	firstSwipe = DIRECTION.NONE;
	
	
	// Use this for initialization
	void Start () {
		// Builds the single starting segment, creates the legs object, hides the impact effect,
		// hides the dog when the level has a dog basket, and places the camera. state is reset
		// here because it is static.
		state = STATE.IDLE;
		
		BodyPart head = new BodyPart();
		bodyParts.Add(head);
		
		// Length 6 is the resting length that both retraction phases clamp back to.
		bodyParts[0].create(transform.position, DIRECTION.UP, 6.0f, DIRECTION.NONE);
		
		legs = Instantiate(GameController.instance.dogLegs) as GameObject;
		legs.transform.position = transform.position;
		
		headSpriteRenderer = renderer as SpriteRenderer;
		legsSpriteRenderer = legs.renderer as SpriteRenderer;
		
		GameController.instance.impact.SetActive(false);
		
		if( GameController.getCurrentLevel().dogBasket != null )
		{
			// Alpha 0 hides the head, the legs and every segment layer.
			setColor(new Color(0.0f, 0.0f, 0.0f, 0.0f));
		}
		
		
		// Initial camera
		Camera.main.transform.position = new Vector3(getCameraCenterPosition().x, getCameraCenterPosition().y, Camera.main.transform.position.z);
	}
	
	/// <summary>
	/// Moves the probes to the head tip and classifies the contact. 1 is a grab (a non-metal
	/// surface that is not a shrunk cloud). 2 is blocked (only metal or shrunk clouds touched, the
	/// pipe is already full, or the head runs into the body). 3 is a pipe jump, and 0 is nothing or
	/// death. With triggerRetract a grab also starts retraction and a block may queue a sidestep;
	/// headOffset sets how far back from the segment end the probes sit.
	/// </summary>
	int	collision(bool	triggerRetract = false, float headOffset = -4.0f)
	{
		bool	isColliding = false;
		bool	isStumbling = false;
		
		colliders.transform.position = bodyParts[bodyParts.Count - 1].getEndPosition(headOffset);
		Quaternion	r = Quaternion.Euler(new Vector3(0.0f, 0.0f, angleFromDirection(bodyParts[bodyParts.Count - 1].direction)));
		colliders.transform.rotation = r;
		
		// Three circles of radius 2, placed ahead of the head and to either side by the child
		// transforms of colliders.
		Collider2D	colFront = Physics2D.OverlapCircle(colliderFront.position, 2.0f, groundCollisionMask);
		Collider2D	colLeft = Physics2D.OverlapCircle(colliderLeft.position, 2.0f, groundCollisionMask);
		Collider2D	colRight = Physics2D.OverlapCircle(colliderRight.position, 2.0f, groundCollisionMask);
		
		if( colFront != null || colLeft != null || colRight != null )
		{
			// Cleared on every contact, so only the current contact can count as the dog house.
			hitDogHouse = false;
			
			// Collision with deadly stuff?
			if( colFront != null && colFront.gameObject.tag == "deadly" )
			{
				// Any probe touching a deadly tag kills the dog at once and reports 0, skipping
				// the remaining checks.
				die(transform.position);
				return 0;
			}
			if( colLeft != null && colLeft.gameObject.tag == "deadly" )
			{
				die(transform.position);
				return 0;
			}
			if( colRight != null && colRight.gameObject.tag == "deadly" )
			{
				die(transform.position);
				return 0;
			}
			
			// Collision with teleporters?
			if( colFront != null && colFront.gameObject.tag == "teleporter" )
			{
				// Finds the pipe whose exit lies within 40 units of this object. Pipe positions
				// get the level offset times 20 added on x before the distance is measured.
				PipeEnd	pipeEnd = null;
				PipeEnd	otherPipeEnd = null;
				
				for( int i = 0; i < GameController.getCurrentLevel().pipes.Count; i++ )
				{
					Vector2	pPos = GameController.getCurrentLevel().pipes[i].getExitPosition();
					Vector2	dir = (pPos + new Vector2(GameController.getCurrentLevel().offset * 20.0f, 0.0f)) - (Vector2)transform.position;
					float	dist = dir.magnitude;
					if( dist < 40.0f )
					{
						pipeEnd = GameController.getCurrentLevel().pipes[i];
						otherPipeEnd = pipeEnd.otherEnd;
						break;
					}
				}
				
				if( pipeEnd != null )
				{
					// A full pipe is already used by the body, so entering it again counts as
					// blocked.
					if( pipeEnd.isFull )
					{
						return 2;
					}
					
					pipeEnd.isFull = true;
					nPipes++;
					if( nPipes >= 4 )
					{
						Debug.Log("REPORT ACHIEVEMENT: ENTER 4 PIPES");
						Achievements.report(Achievements.ACHIEVEMENTS.GO_THROUGH_4_PIPES);
					}
					
					SoundManager.instance.playSound(SoundManager.instance.pipeAudioClip, 0.35f, false);
				}
				
				// The new segment starts at the paired pipe's exit and faces its direction. The
				// segment before it records both ends so head retraction can free them.
				BodyPart head2 = new BodyPart();
				bodyParts.Add(head2);
				
				if( otherPipeEnd != null )
				{
					Vector2	destPos = otherPipeEnd.getExitPosition() + new Vector2(GameController.getCurrentLevel().offset * 20.0f, 0.0f);
					bodyParts[bodyParts.Count - 1].create(new Vector3(destPos.x, destPos.y, bodyParts[bodyParts.Count - 1].getEndPosition(0.0f).z), otherPipeEnd.direction, 3.0f, DIRECTION.LEFT);
					bodyParts[bodyParts.Count - 2].enteringPipe = pipeEnd;
					bodyParts[bodyParts.Count - 2].exitingPipe = otherPipeEnd;
					
					lastPipeBodyPart = bodyParts.Count - 1;
					
					// Suspends the screen-edge limit for a while after the jump.
					noCameraLimitTimer = 1;
					
					otherPipeEnd.isFull = true;
					
					// Negative, so swipe keeps buffering turns for longer than the usual 6 steps
					// after a jump.
					swipeTimer = -3;
					
					return 3;
				}
			}
			
			GameObject	lastObsCloud = null;
			GameObject	lastFrontCloud = null;
			GameObject	lastLeftCloud = null;
			
			// Collision with plateforms?
			if( colFront != null && colFront.gameObject.tag != "metal" )
			{
				// Front, left and right probes are handled alike: anything but metal counts as a
				// grab unless it is a cloud that has already shrunk. The cloud each probe touched
				// is kept for contactClouds.
				bool	ignore = false;
				
				if( colFront.gameObject.tag == "cloud" )
				{
					lastObsCloud = colFront.gameObject;
					if( lastObsCloud.GetComponent<CloudPlatform>().hasShrunk )
					{
						lastObsCloud = null;
						ignore = true;
					}
				}
				
				if( !ignore )
				{
					isColliding = true;
				}
				
				if( colFront.gameObject.tag == "switch" )
				{
					hitSwitch = true;
				}
				if( colFront.gameObject.tag == "doghouse" )
				{
					hitDogHouse = true;
				}
			}
			if( colLeft != null && colLeft.gameObject.tag != "metal" )
			{
				bool	ignore = false;
				
				if( colLeft.gameObject.tag == "cloud" )
				{
					lastFrontCloud = colLeft.gameObject;
					if( lastFrontCloud.GetComponent<CloudPlatform>().hasShrunk )
					{
						lastFrontCloud = null;
						ignore = true;
					}
				}
				
				if( !ignore )
				{
					isColliding = true;
				}
				
				if( colLeft.gameObject.tag == "switch" )
				{
					hitSwitch = true;
				}
				if( colLeft.gameObject.tag == "doghouse" )
				{
					hitDogHouse = true;
				}
			}
			if( colRight != null && colRight.gameObject.tag != "metal" )
			{
				bool	ignore = false;
				
				if( colRight.gameObject.tag == "cloud" )
				{
					lastLeftCloud = colRight.gameObject;
					if( lastLeftCloud.GetComponent<CloudPlatform>().hasShrunk )
					{
						lastLeftCloud = null;
						ignore = true;
					}
				}
				
				if( !ignore )
				{
					isColliding = true;
				}
				
				if( colRight.gameObject.tag == "switch" )
				{
					hitSwitch = true;
				}
				if( colRight.gameObject.tag == "doghouse" )
				{
					hitDogHouse = true;
				}
			}
			
			// On a grab, the head is pulled back by one step of speed and snapped to the grid, and
			// the legs start retracting. Clouds shrunk by the previous flip vanish now.
			if( isColliding && triggerRetract )
			{
				bodyParts[bodyParts.Count-1].length -= currentSpeed;
				
				cornerReposition(bodyParts[bodyParts.Count - 1].getEndPosition(3.0f), colFront, colLeft, colRight);
				
				retract();
				
				SoundManager.instance.playSound(SoundManager.instance.grabAudioClip, 0.6f, false);
				
				// Disable cloud(s) contact
				for( int i = 0; i < shrunkClouds.Count; i++ )
				{
					shrunkClouds[i].disappear();
				}
				shrunkClouds.Clear();
			}
			else
			{
				// Touching only metal or shrunk clouds blocks the head; with triggerRetract a
				// sidestep may be queued.
				isStumbling = true;
				
				if( triggerRetract )
				{
					stumbleReposition(bodyParts[bodyParts.Count-1].getEndPosition(3.0f), colFront, colLeft, colRight);
				}
			}
			
			// Rebuilt on every contact, so flipOver shrinks the clouds touched most recently.
			contactClouds.Clear();
			
			if( lastObsCloud )
			{
				contactClouds.Add(lastObsCloud.GetComponent<CloudPlatform>());
			}
			if( lastFrontCloud )
			{
				contactClouds.Add(lastFrontCloud.GetComponent<CloudPlatform>());
			}
			if( lastLeftCloud )
			{
				contactClouds.Add(lastLeftCloud.GetComponent<CloudPlatform>());
			}
		}
		
		
		// Two self-collision points, 9 units further along than the probes and 6 units to either
		// side across the heading.
		Vector3	check2 = new Vector3();
		Vector3	check3 = new Vector3();
		
		if( bodyParts[bodyParts.Count-1].direction == DIRECTION.UP || bodyParts[bodyParts.Count-1].direction == DIRECTION.DOWN )
		{
			check2 = bodyParts[bodyParts.Count-1].getEndPosition(headOffset+9.0f);
			check2 += new Vector3(-6.0f, 0.0f, 0.0f);
			check3 = bodyParts[bodyParts.Count-1].getEndPosition(headOffset+9.0f);
			check3 += new Vector3(6.0f, 0.0f, 0.0f);
		}
		
		if( bodyParts[bodyParts.Count-1].direction == DIRECTION.LEFT || bodyParts[bodyParts.Count-1].direction == DIRECTION.RIGHT )
		{
			check2 = bodyParts[bodyParts.Count-1].getEndPosition(headOffset+9.0f);
			check2 += new Vector3(0.0f, 6.0f, 0.0f);
			check3 = bodyParts[bodyParts.Count-1].getEndPosition(headOffset+9.0f);
			check3 += new Vector3(0.0f, -6.0f, 0.0f);
		}
		
		// The head segment and the one before it are excluded from this test.
		for( int i = 0; i < bodyParts.Count-2; i++ )
		{
			if( bodyParts[i].collideWithPoint(check2) )
			{
				isStumbling = true;
				
				// Touching segment 0 while the legs are within 17 units of this object counts for
				// the sniff achievement.
				if( i == 0 )
				{
					Vector2	v = legs.transform.position - transform.position;
					if( v.magnitude < 17.0f )
					{
						Debug.Log("REPORT ACHIEVEMENT: SNIFF YOUR BUTT");
						Achievements.report(Achievements.ACHIEVEMENTS.SNIFF_YOUR_BUTT);
					}
				}
			}
			else if( bodyParts[i].collideWithPoint(check3) )
			{
				isStumbling = true;
				
				if( i == 0 )
				{
					Vector2	v = legs.transform.position - transform.position;
					if( v.magnitude < 17.0f )
					{
						Debug.Log("REPORT ACHIEVEMENT: SNIFF YOUR BUTT");
						Achievements.report(Achievements.ACHIEVEMENTS.SNIFF_YOUR_BUTT);
					}
				}
			}
		}
		
		// A grab outranks a block when both happen.
		if( isColliding )
		{
			return 1;
		}
		
		if( isStumbling )
		{
			return 2;
		}
		
		return 0;
	}
	
	/// <summary>
	/// Each fixed step updates animations first, then runs the death countdown. The active segment
	/// then grows or shrinks by state, the head and legs objects follow the segments, and buffered
	/// swipes, idle animations and speed easing advance. While frozen during a death, nothing after
	/// the countdown runs.
	/// </summary>
	void FixedUpdate () {
		
		updateAnimations();
		
		if( GameController.instance.cameraPanForDeath )
		{
			float	cameraPos = Camera.main.transform.position.x - GameController.instance.cameraPosForDeath;
			
			// die defers the countdown when the hit is near a screen edge; it starts here once the
			// camera is within 15 units of the pan target.
			if( Mathf.Abs(cameraPos) < 15.0f && deadTimer == 0 )
			{
				deadTimer = 1;
				impactTimer = 1;
			}
		}
		
		if( deadTimer > 0  )
		{
			deadTimer++;
			
			// After 40 steps of flashing, the head starts pulling back unless the legs are already
			// retracting, and the game unfreezes.
			if( deadTimer == 40 )
			{
				if( state != STATE.LEGS_RETRACTING )
				{
					state = STATE.HEAD_RETRACTING;
					
					if( GameController.instance.cameraPanForDeath )
					{
						// Moves the pan target to the start of segment 0.
						GameController.instance.cameraPosForDeath = bodyParts[0].getStartPosition(0.0f).x;
					}
				}
				
				GameController.instance.frozen = false;
			}
			
			if( GameController.instance.frozen )
			{
				return;
			}
			
			// Once head retraction has brought the dog back to IDLE, the blow-up begins.
			if( state == STATE.IDLE && deathBlowUpTimer == 0 )
			{
				deathBlowUpTimer = 1;
			}
		}
		
		
		if( state != STATE.LEGS_RETRACTING )
		{
			retractLegsTime = 0;
		}
		if( state != STATE.EXTENDING )
		{
			extendTimer = 0;
		}
		
		if( state == STATE.EXTENDING )
		{
			extendTimer++;
			
			// Grow first, then probe; a grab inside collision shortens the head again and switches
			// to LEGS_RETRACTING.
			bodyParts[bodyParts.Count-1].length += currentSpeed;
			
			int	col = collision(true, -4.0f);
			
			// Limits
			if( noCameraLimitTimer == 0 )
			{
				// Stops a head moving sideways toward a screen edge 10 units inside it. Example: a
				// width of 400 gives a limit of 190, so a head at x 195 moving right is shortened
				// by 5 and treated as blocked.
				Vector2	screenCoords = getScreenCoordonates();
				if( (bodyParts[bodyParts.Count-1].direction == DIRECTION.LEFT && screenCoords.x < 0.0f) || (bodyParts[bodyParts.Count-1].direction == DIRECTION.RIGHT && screenCoords.x > 0.0f) )
				{
					if( screenCoords.x > GameController.currentWidth / 2.0f - 10.0f || screenCoords.x < -GameController.currentWidth / 2.0f + 10.0f )
					{
						float	biggerBit = Mathf.Abs(screenCoords.x) - (GameController.currentWidth / 2.0f - 10.0f);
						
						bodyParts[bodyParts.Count-1].length -= biggerBit;
						
						if( col == 0 )
						{
							col = 2;
						}
					}
				}
			}
			
			// On a block, the head is backed off one unit at a time and floored to whole units
			// until collision stops reporting 2 or 40 tries pass.
			int	safety = 0;
			
			if( col == 2 )
			{
				do
				{
					bodyParts[bodyParts.Count-1].length--;
					bodyParts[bodyParts.Count-1].length = Mathf.Floor(bodyParts[bodyParts.Count-1].length);
					col = collision();
					safety++;
				}while( col == 2 && safety < 40 );
				
				// A sidestep queued by stumbleReposition is applied once the head is clear; the
				// buffer resumes the original heading later.
				if( stumbleSwipe != DIRECTION.NONE )
				{
					swipe(stumbleSwipe, true);
					stumbleSwipe = DIRECTION.NONE;
				}
				
				// Shakes the head and plays the refusal sound once per manual swipe.
				if( shakeNoTimer == 0 && !hasShakenHead )
				{
					shakeNoTimer = 1;
					SoundManager.instance.playSound(SoundManager.instance.noShakeAudioClip, 0.9f, false);
				}
			}
			
			bodyParts[bodyParts.Count-1].updateGraphics(bodyParts[bodyParts.Count-1].length);
		}
		else if( state == STATE.LEGS_RETRACTING )
		{
			retractLegsTime++;
			
			// Retraction speed is one twentieth of the whole body length, clamped to 7..28. A body
			// of 100 units retracts at 7, 300 at 15 and 800 at 28.
			float	totalLength = getTotalLength();
			float	retractSpeed = totalLength / 20.0f;
			if( retractSpeed > 28.0f )
			{
				retractSpeed = 28.0f;
			}
			if( retractSpeed < 7.0f )
			{
				retractSpeed = 7.0f;
			}
			
			float	ePos = bodyParts[0].getEndPosition(0.0f).x - Camera.main.transform.position.x;
			float	sPos = bodyParts[0].getStartPosition(0.0f).x - Camera.main.transform.position.x;
			// When both ends of segment 0 are off screen, it is consumed in one step.
			if( Mathf.Abs(ePos) > GameController.currentWidth / 2.0f && Mathf.Abs(sPos) > GameController.currentWidth / 2.0f )
			{
				retractSpeed = 1000.0f;
			}
			
			if( deadTimer > 0 )
			{
				// A dying dog retracts faster each step as deadTimer grows.
				bodyParts[0].length -= currentSpeed + deadTimer / 2.0f;
			}
			else
			{
				bodyParts[0].length -= retractSpeed;
			}
			
			if( bodyParts.Count >= 2 )
			{
				// While more segments remain, segment 0 is deleted once 8 or shorter, its layer
				// objects are destroyed, and the next segment becomes segment 0.
				if( bodyParts[0].length <= 8.0f )
				{
					for( int i = bodyParts[0].layers.Length-1; i >= 0; i-- )
					{
						Destroy(bodyParts[0].layers[i].mid);
						Destroy(bodyParts[0].layers[i].end);
					}
					bodyParts.RemoveAt(0);
					
					lastPipeBodyPart--;
					if( lastPipeBodyPart < 0 )
					{
						lastPipeBodyPart = 0;
					}
				}
			}
			else if( bodyParts[0].length <= 6.0f )
			{
				// The last segment stops at the resting length of 6, then the dog flips over its
				// anchor.
				bodyParts[0].length = 6.0f;
				
				stopRetract();
				
				flipOver();
			}
			
			bodyParts[0].updateGraphics(bodyParts[0].length);
		}
		else if( state == STATE.HEAD_RETRACTING )
		{
			if( deadTimer > 0 )
			{
				bodyParts[bodyParts.Count-1].length -= currentSpeed + deadTimer / 2.0f;
			}
			else
			{
				bodyParts[bodyParts.Count-1].length -= currentSpeed;
			}
			
			// The head never retracts below lockedLength; swipe sets it to 0 on each accepted
			// turn.
			if( bodyParts[bodyParts.Count-1].length < lockedLength )
			{
				bodyParts[bodyParts.Count-1].length = lockedLength;
			}
			
			// Once the head segment is 8 or shorter, it is removed and its layer objects are
			// destroyed.
			if( bodyParts.Count >= 2 && bodyParts[bodyParts.Count-1].length <= 8.0f )
			{
				for( int i = bodyParts[0].layers.Length-1; i >= 0; i-- )
				{
					Destroy(bodyParts[bodyParts.Count-1].layers[i].mid);
					Destroy(bodyParts[bodyParts.Count-1].layers[i].end);
				}
				
				bodyParts.RemoveAt(bodyParts.Count-1);
				nCorners--;
				
				// Retracting into a plain turn restarts the turn animation. Retracting back
				// through a pipe frees both pipe ends and suspends the edge limit.
				if( bodyParts[bodyParts.Count-1].enteringPipe == null )
				{
					growingTimer = 1;
				}
				else
				{
					noCameraLimitTimer = 1;
					
					bodyParts[bodyParts.Count-1].enteringPipe.isFull = false;
					bodyParts[bodyParts.Count-1].exitingPipe.isFull = false;
					nPipes--;
				}
				bodyParts[bodyParts.Count-1].enteringPipe = null;
				bodyParts[bodyParts.Count-1].exitingPipe = null;
				
				// Called again so the new head segment's sprite shows in this same step.
				updateAnimations();
			}
			// Back to one resting segment: IDLE with growingTimer 1 plays the straight stretch
			// backwards, then a short landing.
			if( bodyParts.Count == 1 && bodyParts[bodyParts.Count-1].length <= 6.0f )
			{
				bodyParts[bodyParts.Count-1].length = 6.0f;
				
				state = STATE.IDLE;
				growingTimer = 1;
				
				// A landing on the dog house is reported only while alive.
				if( hitDogHouse && GameController.getCurrentLevel().dogHousePad != null && deadTimer == 0)
				{
					GameController.getCurrentLevel().dogHousePad.dogLanded();
				}
				
				
				SoundManager.instance.playSound(SoundManager.instance.dogLandedAudioClip, 1.0f, false);
			}
			
			bodyParts[bodyParts.Count-1].updateGraphics(bodyParts[bodyParts.Count-1].length);
		}
		
		positionLast = transform.position;
		// This object sits 3 units behind the head tip, and the legs sit at the start of segment
		// 0, turned to its heading.
		transform.position = bodyParts[bodyParts.Count-1].getEndPosition(-3.0f);
		legs.transform.position = bodyParts[0].getStartPosition(0.0f);
		float	angle = angleFromDirection(bodyParts[0].direction);
		Quaternion	r = Quaternion.Euler(new Vector3(0.0f, 0.0f, angle));
		legs.transform.rotation = r;
		
		
		// A buffered swipe waits two steps, then is retried each step with auto true, so the
		// buffer is kept and the swipe sound is not replayed.
		if( bufferSwipeTimer > 0 )
		{
			if( bufferSwipeTimer >= 3 )
			{
				swipe(bufferSwipe, true);
			}
			
			bufferSwipeTimer++;
			
			// Pending swipes expire at 14 steps unless the dog is landing, so a swipe made while
			// landing is not dropped before it ends.
			if( bufferSwipeTimer == 14 && state != STATE.LANDING )
			{
				bufferSwipeTimer = 0;
			}
		}
		
		
		// About a 2% chance per step to start a tail waggle when none is running.
		if( tailWaggleTimer == 0 && Random.Range(0.0f, 1.0f) > 0.98f )
		{
			tailWaggleTimer = 1;
		}
		
		// Barking
		if( barkingTimer > 0 )
		{
			// Barking blocks random idle animations until the sequence ends.
			if( barkingTimer == 25 || barkingTimer == 55 || barkingTimer == 85 )
			{
				SoundManager.instance.playSound(SoundManager.instance.barkAudioClip, 0.8f, false);
			}
			
			if( barkingTimer == 40 || barkingTimer == 70 || barkingTimer == 100 )
			{
				idleAnim = IDLE_ANIM.BARK;
				idleAnimTimer = 1;
			}
			
			barkingTimer++;
			
			if( barkingTimer > 110 )
			{
				barkingTimer = 0;
			}
		}
		else
		{
			if( idleAnimTimer == 0 )
			{
				if( Random.Range(0.0f, 1.0f) > 0.98f )
				{
					// Random.Range with integers excludes 5, so only SIDE_LOOK, PANT, BLINK or
					// EAR_FLICK are picked, each started with about a 2% chance per step.
					idleAnim = (IDLE_ANIM)Random.Range(1, 5);
					idleAnimTimer = 1;
				}
			}
		}
		
		if( noCameraLimitTimer > 0 )
		{
			noCameraLimitTimer++;
			if( noCameraLimitTimer == 40 )
			{
				noCameraLimitTimer = 0;
			}
		}
		
		// Counts steps since the last manual swipe or pipe jump.
		swipeTimer++;
		
		// Speed
		if( currentSpeed > CRUISE_SPEED )
		{
			// Speed eases back to cruise, dropping by 1 per step from above or rising by
			// ACCELERATION from below, clamped at CRUISE_SPEED.
			currentSpeed--;
			if( currentSpeed < CRUISE_SPEED )
			{
				currentSpeed = CRUISE_SPEED;
			}
		}
		else if( currentSpeed < CRUISE_SPEED )
		{
			currentSpeed += ACCELERATION;
			if( currentSpeed > CRUISE_SPEED )
			{
				currentSpeed = CRUISE_SPEED;
			}
		}
	}
	
	/// <summary>
	/// Aligns a grab with the grid by snapping the head tip with GameController.getGridSnapPosition
	/// and cutting the head segment to end BORDER_SIZE*2 short of the snapped coordinate along its
	/// heading. When the tip lies within 8 units of the snapped line across the heading,
	/// shiftOffset places the landing 7 units to one side, chosen by which side probe touched.
	/// Example: heading up from y 100 with a snap at y 160 gives a cut of 54.
	/// </summary>
	void	cornerReposition(Vector3 pos, Collider2D colFront, Collider2D colLeft, Collider2D colRight)
	{
		float	xPos = pos.x;
		float	yPos = pos.y;
		float	cut = 2.0f;
		
		shiftOffset = new Vector2(0.0f, 0.0f);
		
		// Snap
		Vector2	snapPos = GameController.getGridSnapPosition(pos.x, pos.y);
		
		// Overlap
		if( bodyParts[bodyParts.Count - 1].direction == DIRECTION.UP )
		{
			// Vertical headings snap only y; horizontal headings snap only x.
			yPos = snapPos.y;
			if( pos.x >= snapPos.x && pos.x - snapPos.x < 8.0f )
			{
				if( colRight != null )
				{
					shiftOffset = new Vector2(snapPos.x + 7.0f - pos.x, 0.0f);
				}
				else
				{
					shiftOffset = new Vector2(snapPos.x - 7.0f - pos.x, 0.0f);
				}
			}
			if( pos.x < snapPos.x && snapPos.x - pos.x < 8.0f )
			{
				if( colLeft != null )
				{
					shiftOffset = new Vector2(snapPos.x - 7.0f - pos.x, 0.0f);
				}
				else
				{
					shiftOffset = new Vector2(snapPos.x + 7.0f - pos.x, 0.0f);
				}
			}
			cut = Mathf.Abs(yPos - bodyParts[bodyParts.Count - 1].getStartPosition(0.0f).y) - BORDER_SIZE * 2.0f;
		}
		if( bodyParts[bodyParts.Count - 1].direction == DIRECTION.DOWN )
		{
			yPos = snapPos.y;
			
			if( pos.x >= snapPos.x && pos.x - snapPos.x < 8.0f )
			{
				if( colLeft != null )
				{
					shiftOffset = new Vector2(snapPos.x + 7.0f - pos.x, 0.0f);
				}
				else
				{
					shiftOffset = new Vector2(snapPos.x - 7.0f - pos.x, 0.0f);
				}
			}
			if( pos.x < snapPos.x && snapPos.x - pos.x < 8.0f )
			{
				if( colRight != null )
				{
					shiftOffset = new Vector2(snapPos.x - 7.0f - pos.x, 0.0f);
				}
				else
				{
					shiftOffset = new Vector2(snapPos.x + 7.0f - pos.x, 0.0f);
				}
			}
			cut = Mathf.Abs(yPos - bodyParts[bodyParts.Count - 1].getStartPosition(0.0f).y) - BORDER_SIZE * 2.0f;
		}
		if( bodyParts[bodyParts.Count - 1].direction == DIRECTION.RIGHT )
		{
			xPos = snapPos.x;
			if( pos.y >= snapPos.y && pos.y - snapPos.y < 8.0f )
			{
				if( colLeft != null )
				{
					shiftOffset = new Vector2(0.0f, snapPos.y + 7.0f - pos.y);
				}
				else
				{
					shiftOffset = new Vector2(0.0f, snapPos.y - 7.0f - pos.y);
				}
			}
			if( pos.y < snapPos.y && snapPos.y - pos.y < 8.0f )
			{
				if( colRight != null )
				{
					shiftOffset = new Vector2(0.0f, snapPos.y - 7.0f - pos.y);
				}
				else
				{
					shiftOffset = new Vector2(0.0f, snapPos.y + 7.0f - pos.y);
				}
			}
			
			cut = Mathf.Abs(xPos - bodyParts[bodyParts.Count - 1].getStartPosition(0.0f).x) - BORDER_SIZE * 2.0f;
		}
		if( bodyParts[bodyParts.Count - 1].direction == DIRECTION.LEFT )
		{
			xPos = snapPos.x;
			if( pos.y >= snapPos.y && pos.y - snapPos.y < 8.0f )
			{
				if( colRight != null )
				{
					shiftOffset = new Vector2(0.0f, snapPos.y + 7.0f - pos.y);
				}
				else
				{
					shiftOffset = new Vector2(0.0f, snapPos.y - 7.0f - pos.y);
				}
			}
			if( pos.y < snapPos.y && snapPos.y - pos.y < 8.0f )
			{
				if( colLeft != null )
				{
					shiftOffset = new Vector2(0.0f, snapPos.y - 7.0f - pos.y);
				}
				else
				{
					shiftOffset = new Vector2(0.0f, snapPos.y + 7.0f - pos.y);
				}
			}
			
			cut = Mathf.Abs(xPos - bodyParts[bodyParts.Count - 1].getStartPosition(0.0f).x) - BORDER_SIZE * 2.0f;
		}
		
		// A cut of 5 or less is not applied; the difference is kept for flipOver instead. For
		// example, a length of 10 with a cut of 3 saves 7.
		if( cut > 5.0f )
		{
			bodyParts[bodyParts.Count - 1].length = cut;
			saveLengthForReposition = 0.0f;
		}
		else
		{
			saveLengthForReposition = bodyParts[bodyParts.Count - 1].length - cut;
		}
	}
	
	/// <summary>
	/// When a blocked head has room to one side, this queues a sidestep toward the side of the grid
	/// line the tip sits on, followed by a buffered swipe back to the original heading. At or past
	/// the line moves up or right, before it moves down or left. The side probe checked for
	/// clearance depends on the heading and that side. It does nothing while a swipe is already
	/// buffered.
	/// </summary>
	void	stumbleReposition(Vector3 pos, Collider2D colFront, Collider2D colLeft, Collider2D colRight)
	{
		if( bufferSwipeTimer > 0 )
		{
			return;
		}
		
		// Snap
		Vector2	snapPos = GameController.getGridSnapPosition(pos.x, pos.y);
		
		// Overlap
		if( bodyParts[bodyParts.Count - 1].direction == DIRECTION.RIGHT )
		{
			if( pos.y >= snapPos.y )
			{
				if( colLeft == null )
				{
					bufferSwipeTimer = 1;
					stumbleSwipe = DIRECTION.UP;
					bufferSwipe = DIRECTION.RIGHT;
				}
			}
			if( pos.y < snapPos.y )
			{
				if( colRight == null )
				{
					bufferSwipeTimer = 1;
					stumbleSwipe = DIRECTION.DOWN;
					bufferSwipe = DIRECTION.RIGHT;
				}
			}
		}
		if( bodyParts[bodyParts.Count - 1].direction == DIRECTION.LEFT)
		{
			if( pos.y >= snapPos.y )
			{
				if( colRight == null )
				{
					bufferSwipeTimer = 1;
					stumbleSwipe = DIRECTION.UP;
					bufferSwipe = DIRECTION.LEFT;
				}
			}
			if( pos.y < snapPos.y )
			{
				if( colLeft == null )
				{
					bufferSwipeTimer = 1;
					stumbleSwipe = DIRECTION.DOWN;
					bufferSwipe = DIRECTION.LEFT;
				}
			}
		}
		if( bodyParts[bodyParts.Count - 1].direction == DIRECTION.UP )
		{
			if( pos.x >= snapPos.x )
			{
				if( colRight == null )
				{
					bufferSwipeTimer = 1;
					stumbleSwipe = DIRECTION.RIGHT;
					bufferSwipe = DIRECTION.UP;
				}
			}
			if( pos.x < snapPos.x )
			{
				if( colLeft == null )
				{
					bufferSwipeTimer = 1;
					stumbleSwipe = DIRECTION.LEFT;
					bufferSwipe = DIRECTION.UP;
				}
			}
		}
		if( bodyParts[bodyParts.Count - 1].direction == DIRECTION.DOWN )
		{
			if( pos.x >= snapPos.x )
			{
				if( colLeft == null )
				{
					bufferSwipeTimer = 1;
					stumbleSwipe = DIRECTION.RIGHT;
					bufferSwipe = DIRECTION.DOWN;
				}
			}
			if( pos.x < snapPos.x )
			{
				if( colRight == null )
				{
					bufferSwipeTimer = 1;
					stumbleSwipe = DIRECTION.LEFT;
					bufferSwipe = DIRECTION.DOWN;
				}
			}
		}
	}
	
	/// <summary>
	/// Picks sprites from the state and frame counters and advances those counters. It runs at the
	/// start of each FixedUpdate and again after a head segment is removed. The blow-up overrides
	/// everything, death flashing and tail waggle layer on top, and one branch per state sets the
	/// head.
	/// </summary>
	void	updateAnimations()
	{
		if( deathBlowUpTimer > 0 )
		{
			// The blow-up plays its sound at frame 30 and shows sprites until deathSprites runs
			// out, with the legs and segment 0 hidden. At 60 the end-of-game ad hook runs and the
			// "Game" scene fades in.
			if( deathBlowUpTimer == 30 )
			{
				SoundManager.instance.playSound(SoundManager.instance.blowupAudioClip, 1.0f, false);
			}
			
			if( deathBlowUpTimer > deathSprites.Length )
			{
				headSpriteRenderer.enabled = false;
			}
			else
			{
				headSpriteRenderer.sprite = deathSprites[deathBlowUpTimer-1];
			}
			
			legs.SetActive(false);
			
			for( int i = 0; i < bodyParts[0].layers.Length; i++ )
			{
				bodyParts[0].layers[i].mid.SetActive(false);
				bodyParts[0].layers[i].end.SetActive(false);
			}
			
			
			deathBlowUpTimer++;
			
			// Clears any red flash left by the death countdown.
			setColor(new Color(1.0f, 1.0f, 1.0f, 1.0f));
			
			if( deathBlowUpTimer == 60 )
			{
				AdsManager.instance.EndOfGame();
				
				GameController.instance.transition.fadeIn("Game", true, 0.08f);
			}
			
			return;
		}
		
		if( deadTimer > 0 )
		{
			// Alternates white and red every 5 steps: deadTimer 1-4 is white, 5-9 red, 10-14 white
			// again.
			if( deadTimer / 5 % 2 == 0 )
			{
				setColor(new Color(1.0f, 1.0f, 1.0f, 1.0f));
			}
			else
			{
				setColor(new Color(1.0f, 0.0f, 0.0f, 1.0f));
			}
			
			if( impactTimer > 0 )
			{
				SpriteRenderer	impactRenderer = GameController.instance.impact.renderer as SpriteRenderer;
				impactRenderer.sprite = impactSprites[impactTimer-1];
				impactTimer++;
				
				// The impact effect plays each frame once, then hides.
				if( impactTimer == impactSprites.Length+1 )
				{
					impactTimer = 0;
					GameController.instance.impact.SetActive(false);
				}
			}
		}
		
		// Tail waggle
		if( tailWaggleTimer > 0 )
		{
			legsSpriteRenderer.sprite = tailWaggleSprites[tailWaggleTimer-1];
			tailWaggleTimer++;
			
			if( tailWaggleTimer >= 13 )
			{
				tailWaggleTimer = 0;
			}
		}
		
		if( state == STATE.LANDING )
		{
			// The legs and segment 0 stay hidden during the flip animation and reappear when
			// LANDING ends after frame 16.
			headSpriteRenderer.sprite = dogLandSprites[landingTimer];
			
			legs.SetActive(false);
			
			for( int i = 0; i < bodyParts[0].layers.Length; i++ )
			{
				bodyParts[0].layers[i].mid.SetActive(false);
				bodyParts[0].layers[i].end.SetActive(false);
			}
			
			landingTimer++;
			if( landingTimer > 16 )
			{
				landingTimer = 0;
				state = STATE.IDLE;
				
				legs.SetActive(true);
				
				for( int i = 0; i < bodyParts[0].layers.Length; i++ )
				{
					bodyParts[0].layers[i].mid.SetActive(true);
					bodyParts[0].layers[i].end.SetActive(true);
				}
				
				legsSpriteRenderer.sprite = tailWaggleSprites[0];
			}
		}
		else if( state == STATE.EXTENDING || ( state == STATE.HEAD_RETRACTING && growingTimer == 9 ) )
		{
			// Chooses the stretch set from the head heading relative to startOrientation and,
			// after a turn, from the turn side stored on the head segment. reverse plays a set
			// backwards and flipped mirrors it. This branch also runs while head-retracting once
			// growingTimer is 9, so the held frame follows the current heading.
			bool	reverse = false;
			bool	flipped = false;
			Vector3	scale = transform.localScale;
			
			// Example: standing with startOrientation RIGHT, a head heading RIGHT counts as UP and
			// uses the straight sets.
			DIRECTION	relativeTurn = directionRelativeToStart(bodyParts[bodyParts.Count-1].direction);
			
			if( bodyParts.Count == 1 )
			{
				if( relativeTurn == DIRECTION.UP )
				{
					currentAnimStretch = startStraightSprites;
				}
				else if( relativeTurn == DIRECTION.RIGHT )
				{
					currentAnimStretch = startSideSprites;
				}
				else if( relativeTurn == DIRECTION.LEFT )
				{
					flipped = true;
					currentAnimStretch = startSideSprites;
				}
			}
			else
			{
				if( relativeTurn == DIRECTION.UP )
				{
					if( bodyParts[bodyParts.Count-1].relativeTurn == DIRECTION.RIGHT )
					{
						currentAnimStretch = turnUpSideSprites;
						reverse = true;
						flipped = true;
					}
					else if( bodyParts[bodyParts.Count-1].relativeTurn == DIRECTION.LEFT )
					{
						currentAnimStretch = turnUpSideSprites;
						reverse = true;
					}
				}
				else if( relativeTurn == DIRECTION.RIGHT )
				{
					if( bodyParts[bodyParts.Count-1].relativeTurn == DIRECTION.RIGHT )
					{
						currentAnimStretch = turnUpSideSprites;
					}
					else if( bodyParts[bodyParts.Count-1].relativeTurn == DIRECTION.LEFT )
					{
						currentAnimStretch = turnSideDownSprites;
						reverse = true;
					}
				}
				else if( relativeTurn == DIRECTION.LEFT )
				{
					if( bodyParts[bodyParts.Count-1].relativeTurn == DIRECTION.RIGHT )
					{
						currentAnimStretch = turnSideDownSprites;
						reverse = true;
						flipped = true;
					}
					else if( bodyParts[bodyParts.Count-1].relativeTurn == DIRECTION.LEFT )
					{
						currentAnimStretch = turnUpSideSprites;
						flipped = true;
					}
				}
				else if( relativeTurn == DIRECTION.DOWN )
				{
					if( bodyParts[bodyParts.Count-1].relativeTurn == DIRECTION.RIGHT )
					{
						currentAnimStretch = turnSideDownSprites;
					}
					else if( bodyParts[bodyParts.Count-1].relativeTurn == DIRECTION.LEFT )
					{
						currentAnimStretch = turnSideDownSprites;
						flipped = true;
					}
				}
			}
			
			
			int	currentSprite = growingTimer - 1;
			if( reverse )
			{
				// reverse maps growingTimer 1..9 to sprites 8..0.
				currentSprite = 8 - currentSprite;
			}
			
			headSpriteRenderer.sprite = currentAnimStretch[currentSprite];
			scale.x = 1.0f;
			if( flipped )
			{
				scale.x = -1.0f;
			}
			transform.localScale = scale;
			
			growingTimer++;
			if( growingTimer > 9 )
			{
				growingTimer = 9;
			}
			
			// The segment behind the head keeps the set, flip and reverse flag, so HEAD_RETRACTING
			// can replay this turn backwards when that segment becomes the head again.
			if( bodyParts.Count > 1 )
			{
				bodyParts[bodyParts.Count-2].animStretch = currentAnimStretch;
				bodyParts[bodyParts.Count-2].flipped = flipped;
				bodyParts[bodyParts.Count-2].reverse = reverse;
			}
			
			
			// The head shake starts only after the stretch finishes. Frame shakeNoTimer / 2 gives
			// two steps per sprite, 16 sprites over 31 steps.
			if( growingTimer == 9 && shakeNoTimer > 0 )
			{
				if( relativeTurn == DIRECTION.UP )
				{
					headSpriteRenderer.sprite = noUpSprites[shakeNoTimer / 2];
				}
				else if( relativeTurn == DIRECTION.DOWN )
				{
					headSpriteRenderer.sprite = noDownSprites[shakeNoTimer / 2];
				}
				else if( relativeTurn == DIRECTION.RIGHT )
				{
					headSpriteRenderer.sprite = noSideSprites[shakeNoTimer / 2];
				}
				else if( relativeTurn == DIRECTION.LEFT )
				{
					headSpriteRenderer.sprite = noSideSprites[shakeNoTimer / 2];
				}
				
				shakeNoTimer++;
				if( shakeNoTimer == 32 )
				{
					shakeNoTimer = 0;
					hasShakenHead = true;
				}
			}
		}
		else if( state == STATE.HEAD_RETRACTING )
		{
			Sprite[]	stretch = bodyParts[bodyParts.Count-1].animStretch;
			bool		flipped = bodyParts[bodyParts.Count-1].flipped;
			// The stored reverse flag is inverted, so the turn plays backwards while the head
			// retracts.
			bool		reverse = !bodyParts[bodyParts.Count-1].reverse;
			
			// A segment without a stored set leaves the head sprite unchanged.
			if( stretch == null )
			{
				return;
			}
			
			Vector3	scale = transform.localScale;
			scale.x = 1.0f;
			if( flipped )
			{
				scale.x = -1.0f;
			}
			transform.localScale = scale;
			
			int	currentSprite = growingTimer - 1;
			if( reverse )
			{
				currentSprite = 8 - currentSprite;
			}
			
			headSpriteRenderer.sprite = stretch[currentSprite];
			
			growingTimer++;
			if( growingTimer > 9 )
			{
				growingTimer = 9;
			}
		}
		else if( state == STATE.IDLE )
		{
			// growingTimer 0 is the resting pose where idle animations play. Otherwise the
			// straight stretch runs backwards, then LANDING starts at frame 12, so only its last
			// five frames play.
			if( growingTimer == 0 )
			{
				headSpriteRenderer.sprite = startStraightSprites[0];
				
				if( idleAnimTimer > 0 )
				{
					Sprite[]	sequence = headSleepy;
					int			length = 1;
					
					switch( idleAnim )
					{
						case	IDLE_ANIM.SLEEPY:
							sequence = headSleepy;
							length = 33;
							break;
							
						case	IDLE_ANIM.SIDE_LOOK:
							sequence = headSideLook;
							length = 34;
							break;
							
						case	IDLE_ANIM.PANT:
							sequence = headPant;
							length = 16;
							break;
							
						case	IDLE_ANIM.BLINK:
							sequence = headBlink;
							length = 6;
							break;
							
						case	IDLE_ANIM.EAR_FLICK:
							sequence = headEarFlick;
							length = 6;
							break;
							
						case	IDLE_ANIM.BARK:
							sequence = headBark;
							length = 18;
							break;
					}
					
					headSpriteRenderer.sprite = sequence[idleAnimTimer-1];
					idleAnimTimer++;
					
					// Each sequence stops after its length in frames; BLINK, for example, shows
					// sprites 0..5.
					if( idleAnimTimer >= length+1 )
					{
						idleAnimTimer = 0;
					}
				}
			}
			else
			{
				int	currentSprite = growingTimer - 1;
				currentSprite = 8 - currentSprite;
				
				headSpriteRenderer.sprite = startStraightSprites[currentSprite];
				
				growingTimer++;
				if( growingTimer > 9 )
				{
					growingTimer = 0;
					state = STATE.LANDING;
					landingTimer = 12;
				}
			}
		}
		else if( state == STATE.LEGS_RETRACTING )
		{
			Vector3	scale = transform.localScale;
			scale.x = 1.0f;
			
			// While the legs retract, the head shows a latch sprite for its heading relative to
			// startOrientation; LEFT mirrors the side sprite.
			DIRECTION	relativeTurn = directionRelativeToStart(bodyParts[bodyParts.Count-1].direction);
			if( relativeTurn == DIRECTION.UP )
			{
				headSpriteRenderer.sprite = dogUpLatchSprite;
			}
			else if( relativeTurn == DIRECTION.RIGHT )
			{
				headSpriteRenderer.sprite = dogSideLatchSprite;
			}
			else if( relativeTurn == DIRECTION.LEFT )
			{
				headSpriteRenderer.sprite = dogSideLatchSprite;
				scale.x = -1.0f;
			}
			else if( relativeTurn == DIRECTION.DOWN )
			{
				headSpriteRenderer.sprite = dogDownLatchSprite;
			}
			transform.localScale = scale;
			
			legsSpriteRenderer.sprite = tailRetractSprite;
		}
	}
	
	/// <summary>
	/// Z rotation in degrees for a heading, counterclockwise from UP; NONE gives 0.
	/// </summary>
	public static float	angleFromDirection(DIRECTION d)
	{
		switch( d )
		{
			case	DIRECTION.UP:
			return	0.0f;
			case	DIRECTION.RIGHT:
			return	-90.0f;
			case	DIRECTION.DOWN:
			return	180.0f;
			case	DIRECTION.LEFT:
			return	90.0f;
		}
		
		return 0.0f;
	}
	
	/// <summary>
	/// NONE maps to UP.
	/// </summary>
	static DIRECTION	oppositeDirection(DIRECTION d)
	{
		switch( d )
		{
			case	DIRECTION.UP:
			return	DIRECTION.DOWN;
			case	DIRECTION.RIGHT:
			return	DIRECTION.LEFT;
			case	DIRECTION.DOWN:
			return	DIRECTION.UP;
			case	DIRECTION.LEFT:
			return	DIRECTION.RIGHT;
		}
		return DIRECTION.UP;
	}
	
	/// <summary>
	/// Applies one swipe. Manual calls come from Update; auto calls come from the buffer and
	/// sidesteps and keep the buffer and head-shake state. Early swipes are buffered and an
	/// opposite swipe pulls the head back. A perpendicular swipe adds a turn segment unless
	/// blocked, and any swipe that gets through leaves the dog EXTENDING.
	/// </summary>
	private void	swipe(DIRECTION d, bool auto = false)
	{
		// The first non-down swipe is recorded; any later swipe saves the seen flag and
		// deactivates both tutorial panels.
		if( GameController.instance.hasSeenTutorial == 0 )
		{
			if( firstSwipe == DIRECTION.NONE )
			{
				if( d != DIRECTION.DOWN )
				{
					firstSwipe = d;
				}
			}
			else
			{
				PlayerPrefs.SetInt("has seen tutorial", 1);
				PlayerPrefs.Save();
				
				GameController.instance.ui.tutorial.deactivate();
				GameController.instance.ui.tutorialKeys.deactivate();
			}
		}
		
		if( autoEnding )
		{
			return;
		}
		
		// Runs for every swipe that gets past autoEnding, even one ignored afterwards.
		GameController.instance.transition.remove();
		
		if( GameController.instance.ui.checkpoint.isOpen() )
		{
			return;
		}
		
		
		// A swipe cuts the barking sequence short.
		if( barkingTimer > 0 )
		{
			barkingTimer = 0;
			idleAnimTimer = 0;
		}
		
		
		// Only a manual swipe clears the pending buffer and re-arms the head shake.
		if( !auto )
		{
			bufferSwipeTimer = 0;
			hasShakenHead = false;
			shakeNoTimer = 0;
		}
		
		// Swipes in the first 10 steps of an extension, or within 6 steps of the last manual
		// swipe, are stored for retry; auto retries just return.
		if( state == STATE.EXTENDING && extendTimer < 10 )
		{
			if( !auto )
			{
				bufferSwipe = d;
				bufferSwipeTimer = 1;
			}
			
			return;
		}
		
		if( state == STATE.EXTENDING && swipeTimer < 6 )
		{
			if( !auto )
			{
				bufferSwipe = d;
				bufferSwipeTimer = 1;
			}
			
			return;
		}
		if( state == STATE.LEGS_RETRACTING )
		{
			return;
		}
		if( state == STATE.LANDING )
		{
			if( !auto )
			{
				bufferSwipe = d;
				bufferSwipeTimer = 1;
			}
			
			return;
		}
		
		// Opposite swipe: while extending, the head starts pulling back slowly; in other states it
		// does nothing.
		if( bodyParts[bodyParts.Count - 1].direction == oppositeDirection(d) )
		{
			if( state == STATE.EXTENDING )
			{
				state = STATE.HEAD_RETRACTING;
				currentSpeed = TURN_SPEED;
				SoundManager.instance.playSound(SoundManager.instance.dogRetractHeadAudioClip, 0.3f, false);
				
				if( !auto )
				{
					SoundManager.instance.playSound(SoundManager.instance.swipeAudioClip, 1.0f, false);
				}
			}
			if( !auto )
			{
				swipeTimer = 0;
			}
			
			return;
		}
		
		if( deadTimer > 0 )
		{
			return;
		}
		
		
		// The stretch animation restarts unless the dog simply continues along the head's current
		// heading.
		if( !((state == STATE.EXTENDING || state == STATE.HEAD_RETRACTING) && bodyParts[bodyParts.Count-1].direction == d ) )
		{
			growingTimer = 1;
		}
		
		if( bodyParts[bodyParts.Count-1].direction != d )
		{
			// From rest, the old head segment is first shortened to 4.
			if( state == STATE.IDLE )
			{		
				bodyParts[bodyParts.Count-1].length = 4.0f;
				bodyParts[bodyParts.Count-1].updateGraphics(4.0f);
			}
			
			DIRECTION	t = relativeTurn(d);
			
			BodyPart	newPart = new BodyPart();
			bodyParts.Add(newPart);
			// The new segment begins 2.5 units behind the old head tip with length 3 and stores
			// its turn side relative to the old heading.
			bodyParts[bodyParts.Count-1].create(bodyParts[bodyParts.Count-2].getEndPosition(-2.5f), d, 3.0f, t);
			
			nCorners++;
			
			// Probes close to the tip (offset -1) without triggering a grab, then applies the same
			// edge limit as FixedUpdate.
			int	col = collision(false, -1.0f);
			
			bool	inLimit = false;
			Vector2	screenCoords = getScreenCoordonates();
			if( (bodyParts[bodyParts.Count-1].direction == DIRECTION.LEFT && screenCoords.x < 0.0f) || (bodyParts[bodyParts.Count-1].direction == DIRECTION.RIGHT && screenCoords.x > 0.0f) )
			{
				if( screenCoords.x > GameController.currentWidth / 2.0f - 10.0f || screenCoords.x < -GameController.currentWidth / 2.0f + 10.0f )
				{
					inLimit = true;
				}
			}
			
			// A blocked turn is undone: the new segment is destroyed, the animation is held on its
			// last frame, and the turn is uncounted.
			if( col == 2 || inLimit )
			{
				for( int i = bodyParts[0].layers.Length-1; i >= 0; i-- )
				{
					Destroy(bodyParts[bodyParts.Count-1].layers[i].mid);
					Destroy(bodyParts[bodyParts.Count-1].layers[i].end);
				}
				bodyParts.RemoveAt(bodyParts.Count-1);
				growingTimer = 9;
				nCorners--;
				
				// Blocked U-turn: when the head is under 16 long, the segment before it is longer
				// and points against the swipe, and more than 8 steps have passed, the head
				// retracts instead.
				if( bodyParts.Count > 1 && swipeTimer > 8 )
				{
					if( bodyParts[bodyParts.Count-1].length < 16.0f && bodyParts[bodyParts.Count-2].length > bodyParts[bodyParts.Count-1].length && bodyParts[bodyParts.Count-2].direction == oppositeDirection(d) )
					{
						if( state == STATE.EXTENDING )
						{
							state = STATE.HEAD_RETRACTING;
							currentSpeed = TURN_SPEED;
							SoundManager.instance.playSound(SoundManager.instance.dogRetractHeadAudioClip, 0.3f, false);
						}
						
						return;
					}
				}
				
				// At rest, a blocked turn restores the resting length and leaves the dog IDLE.
				if( state == STATE.IDLE )
				{
					bodyParts[bodyParts.Count-1].length = 6.0f;
					bodyParts[bodyParts.Count-1].updateGraphics(6.0f);
					return;
				}
			}
			else
			{
				// An accepted turn clears lockedLength and starts slowly.
				lockedLength = 0.0f;
				currentSpeed = TURN_SPEED;
			}
			
			// A blocked manual turn is stored for retry, while the dog keeps extending along its
			// existing heading.
			if( col == 2 && !auto )
			{
				bufferSwipeTimer = 1;
				bufferSwipe = d;
			}
			
			if( !auto )
			{
				swipeTimer = 0;
			}
		}
		
		// Entering EXTENDING from another state slows to TURN_SPEED and plays the stretch sound;
		// continuing an extension does neither.
		if( state != STATE.EXTENDING )
		{
			currentSpeed = TURN_SPEED;
			SoundManager.instance.playSound(SoundManager.instance.dogStretchAudioClip, 0.3f, false);
		}
		
		state = STATE.EXTENDING;
		if( !auto )
		{
			SoundManager.instance.playSound(SoundManager.instance.swipeAudioClip, 1.0f, false);
		}
		
		// The test is for equality, so the achievement is reported when the count reaches exactly
		// 40 in one stretch.
		if( nCorners == 40 )
		{
			Debug.Log("REPORT ACHIEVEMENT: MAKE_40_TURNS");
			Achievements.report(Achievements.ACHIEVEMENTS.MAKE_40_TURNS);
		}
	}
	
	/// <summary>
	/// Turn side of absolute direction d relative to the heading of segment nPart, which defaults
	/// to the head. Heading UP returns d and DOWN mirrors it; for RIGHT or LEFT, an up or down
	/// swipe becomes LEFT or RIGHT. Example: heading RIGHT, swipe UP gives LEFT. Unlisted cases
	/// fall back to UP.
	/// </summary>
	private DIRECTION	relativeTurn(DIRECTION d, int nPart = -1)
	{
		if( nPart == -1 )
		{
			nPart = bodyParts.Count - 1;
		}
		
		if( bodyParts[nPart].direction == DIRECTION.UP )
		{
			return d;
		}
		else if( bodyParts[nPart].direction == DIRECTION.DOWN )
		{
			return oppositeDirection(d);
		}
		else if( bodyParts[nPart].direction == DIRECTION.RIGHT )
		{
			if( d == DIRECTION.UP )
			{
				return DIRECTION.LEFT;
			}
			else if( d == DIRECTION.DOWN )
			{
				return DIRECTION.RIGHT;
			}
		}
		else if( bodyParts[nPart].direction == DIRECTION.LEFT )
		{
			if( d == DIRECTION.UP )
			{
				return DIRECTION.RIGHT;
			}
			else if( d == DIRECTION.DOWN )
			{
				return DIRECTION.LEFT;
			}
		}
		
		return DIRECTION.UP;
	}
	
	/// <summary>
	/// Rotates d into the frame of startOrientation using the clockwise enum order. Standing on
	/// RIGHT subtracts one step and wraps UP to LEFT; LEFT adds one and wraps LEFT to UP. Example
	/// with RIGHT: DOWN becomes RIGHT.
	/// </summary>
	private DIRECTION	directionRelativeToStart(DIRECTION d)
	{
		if( startOrientation == DIRECTION.UP )
		{
			return d;
		}
		else if( startOrientation == DIRECTION.DOWN )
		{
			return oppositeDirection(d);
		}
		else if( startOrientation == DIRECTION.RIGHT )
		{
			d = d - 1;
			if( d == DIRECTION.NONE )
			{
				d = DIRECTION.LEFT;
			}
		}
		else if( startOrientation == DIRECTION.LEFT )
		{
			d = d + 1;
			if( d == DIRECTION.LEFT + 1 )
			{
				d = DIRECTION.UP;
			}
		}
		
		return d;
	}
	
	/// <summary>
	/// Only UP has a set; every other direction gives null.
	/// </summary>
	private Sprite[]	animEndingInDirection(DIRECTION direction)
	{
		if( direction == DIRECTION.UP )
		{
			return turnUpSideSprites;
		}
		
		return null;
	}
	
	/// <summary>
	/// Sum of all segment lengths; it sets the retraction speed and chooses which retract sound
	/// plays.
	/// </summary>
	private float	getTotalLength()
	{
		float	r = 0.0f;
		
		for( int i = 0; i < bodyParts.Count; i++ )
		{
			r += bodyParts[i].length;
		}
		
		return r;
	}
	
	/// <summary>
	/// Same point FixedUpdate places this object at: 3 units behind the head tip.
	/// </summary>
	public Vector3	getHeadPosition()
	{
		return bodyParts[bodyParts.Count-1].getEndPosition(-3.0f);
	}
	
	/// <summary>
	/// Grid cell of the head with 20-unit cells offset by 10; the cast truncates toward zero, e.g.
	/// x 75 gives (75-10)/20 = 3.25, cell 3.
	/// </summary>
	public Vector2 getHeadGridPosition()
	{
		Vector2	v = getHeadPosition();
		v.x = (int)((v.x - 10.0f) / 20);
		v.y = (int)((v.y - 10.0f) / 20);
		return v;
	}
	
	/// <summary>
	/// Computes the camera target and, as a side effect, eases the orthographic size and updates
	/// GameController's current width and height. The horizontal span covers only segments after
	/// the most recent pipe exit.
	/// </summary>
	public Vector3	getCameraCenterPosition()
	{
		// Determine extent of the dog
		float	upperLimit = 100000.0f;
		float	lowerLimit = -100000.0f;
		
		// Walks from the head backwards and stops at the segment that entered a pipe; upperLimit
		// ends as the smallest x and lowerLimit as the largest.
		for( int i = bodyParts.Count-1; i >= 0; i-- )
		{
			if( bodyParts[i].enteringPipe != null )
			{
				break;
			}
			
			if( bodyParts[i].getEndPosition(0.0f).x < upperLimit )
			{
				upperLimit = bodyParts[i].getEndPosition(0.0f).x;
			}
			if( bodyParts[i].getStartPosition(0.0f).x < upperLimit )
			{
				upperLimit = bodyParts[i].getStartPosition(0.0f).x;
			}
			
			if( bodyParts[i].getEndPosition(0.0f).x > lowerLimit )
			{
				lowerLimit = bodyParts[i].getEndPosition(0.0f).x;
			}
			if( bodyParts[i].getStartPosition(0.0f).x > lowerLimit )
			{
				lowerLimit = bodyParts[i].getStartPosition(0.0f).x;
			}
		}
		
		
		// Camera zoom
		float	MAX_DIST = 310.0f;
		// Zoom grows with span: (span - 40), clamped to 0..310, scales the size by 1 to 1.34. A
		// span of 195 gives 1 + 155/310 * 0.34 = 1.17.
		float	edgeCoord = Mathf.Abs(lowerLimit - upperLimit);
		float	modifier_index = edgeCoord - 40.0f;
		
		if( modifier_index < 0.0f )
		{
			modifier_index = 0.0f;
		}
		if( modifier_index > MAX_DIST )
		{
			modifier_index = MAX_DIST;
		}
		
		float	zoomModifier = 1.0f + (modifier_index / MAX_DIST) * 0.34f;
		GameController.instance.cameraTargetSize = GlobalSettings.cameraZoomNormalSize * zoomModifier;
		
		// Moves one eighth of the remaining gap on each call.
		Camera.main.orthographicSize += (GameController.instance.cameraTargetSize - Camera.main.orthographicSize) / 8.0f;
		
		// Update camera limits
		GameController.currentHeight = Camera.main.orthographicSize * 2.0f;
		GameController.currentWidth = GameController.currentHeight * GlobalSettings.screenRatio;
		
		
		// Cutscene
		if( autoEnding )
		{
			// y is fixed at -170 in every case.
			return new Vector3(transform.position.x, -170.0f, 0.0f);
		}
		
		// Camera
		DIRECTION	currentDir = bodyParts[bodyParts.Count - 1].direction;
		if( currentDir == DIRECTION.RIGHT && state == STATE.EXTENDING )
		{
			cameraFocus = CAMERA_FOCUS.LEFT;
		}
		if( currentDir == DIRECTION.LEFT && state == STATE.EXTENDING )
		{
			cameraFocus = CAMERA_FOCUS.RIGHT;
		}
		
		// When the span nearly fills the screen (more than its width minus 280), the camera
		// centres on the head instead, keeping it 140 units inside the edge on its side.
		float	centerCameraPos = (lowerLimit + upperLimit) / 2.0f;
		if( edgeCoord > GameController.currentWidth - 280.0f )
		{
			if( getScreenCoordonates().x > 0.0f )
			{
				centerCameraPos = bodyParts[bodyParts.Count - 1].getEndPosition(0.0f).x - GameController.currentWidth / 2.0f + 140.0f;
			}
			else
			{
				centerCameraPos = bodyParts[bodyParts.Count - 1].getEndPosition(0.0f).x + GameController.currentWidth / 2.0f - 140.0f;
			}
		}
		
		return new Vector3(centerCameraPos, -170.0f, 0.0f);
	}
	
	/// <summary>
	/// x is relative to the camera center, but y stays in world units.
	/// </summary>
	Vector2	getScreenCoordonates()
	{
		Vector2	r = new Vector2(transform.position.x - Camera.main.transform.position.x, transform.position.y);
		return r;
	}
	
	// Following userinput
	void Update () {
		
		// Runs each frame, reading input only when autoStartTimer is not positive. It forwards at
		// most one swipe per key frame and one per touch gesture.
		if( autoStartTimer > 0 )
		{
			return;
		}
		
		// Keyboard
		DIRECTION	swipedDir = DIRECTION.NONE;
		// When several arrows go down in one frame, the last check wins: down over left over up
		// over right.
		if( Input.GetKeyDown(KeyCode.RightArrow) )
		{
			swipedDir = DIRECTION.RIGHT;
		}
		if( Input.GetKeyDown(KeyCode.UpArrow) )
		{
			swipedDir = DIRECTION.UP;
		}
		if( Input.GetKeyDown(KeyCode.LeftArrow) )
		{
			swipedDir = DIRECTION.LEFT;
		}
		if( Input.GetKeyDown(KeyCode.DownArrow) )
		{
			swipedDir = DIRECTION.DOWN;
		}
		if( swipedDir != DIRECTION.NONE )
		{
			swipe(swipedDir);
		}
		
		
		if(swipeDetectionTimer > 0 )
		{
			swipeDetectionTimer++;
		}
		
		// Only the first touch is read. A gesture is judged after 5 frames, on release, or once it
		// has moved over 35 pixels; its larger axis gives the direction if that exceeds 20 pixels.
		if( Input.touchCount > 0 )
		{
			if( Input.GetTouch(0).phase == TouchPhase.Began )
			{
				touchSwipeStartPos = Input.GetTouch(0).position;
				swipeDetectionTimer = 1;
				startedNewSwipe = true;
			}
		}
		
		bool	tapped = false;
		if( Input.touchCount > 0 )
		{
			if( Input.GetTouch(0).phase == TouchPhase.Ended )
			{
				tapped = true;
				swipeDetectionTimer = 0;
			}
		}
		
		
		float	deltaForTap = 0.0f;
		if( Input.touchCount > 0 )
		{
			Vector2	deltaTap = Input.GetTouch(0).position - touchSwipeStartPos;
			deltaForTap = deltaTap.magnitude;
		}
		
		if( Input.touchCount > 0 )
		{
			if( swipeDetectionTimer > 5 || tapped == true || deltaForTap > 35.0f )
			{
				float	delta_y = Input.GetTouch(0).position.y - touchSwipeStartPos.y;
				float	delta_x = Input.GetTouch(0).position.x -touchSwipeStartPos.x;
				
				// Swipe
				if( Mathf.Abs(delta_y) > Mathf.Abs(delta_x) )
				{
					if( delta_y > 20 && startedNewSwipe )
					{
						swipe(DIRECTION.UP);
						startedNewSwipe = false;
					}
					if( delta_y < -20 && startedNewSwipe )
					{
						swipe(DIRECTION.DOWN);
						startedNewSwipe = false;
					}
				}
				else
				{
					if( delta_x > 20 && startedNewSwipe )
					{
						swipe(DIRECTION.RIGHT);
						startedNewSwipe = false;
					}
					if( delta_x < -20 && startedNewSwipe )
					{
						swipe(DIRECTION.LEFT);
						startedNewSwipe = false;
					}
				}
			}
		}
		
		if( Input.touchCount > 0 )
		{
			// A finger moving under 2 pixels per frame for 3 frames starts a new gesture from
			// there, so another swipe works without lifting.
			Vector2	delta = Input.GetTouch(0).deltaPosition;
			deltaForTap = delta.magnitude;
			if( deltaForTap < 2.0f )
			{
				noMotionTimer++;
				
				if( noMotionTimer >= 3 )
				{
					swipeDetectionTimer = 1;
					startedNewSwipe = true;
					touchSwipeStartPos = Input.GetTouch(0).position;
					noMotionTimer = 0;
				}
			}
			else
			{
				noMotionTimer = 0;
			}
		}
		else
		{
			noMotionTimer = 0;
		}
	}
	
	/// <summary>
	/// Puts every segment into retract mode and switches to LEGS_RETRACTING; bodies over 100 units
	/// play the long retract sound.
	/// </summary>
	void	retract()
	{
		for( int i = 0; i < bodyParts.Count; i++ )
		{
			bodyParts[i].switchRetract(true);
		}
		state = STATE.LEGS_RETRACTING;
		
		if( getTotalLength() > 100.0f )
		{
			SoundManager.instance.playSound(SoundManager.instance.dogRetractLongAudioClip, 0.5f, false);
		}
		else
		{
			SoundManager.instance.playSound(SoundManager.instance.dogRetractShortAudioClip, 0.5f, false);
		}
	}
	
	/// <summary>
	/// Takes every segment out of retract mode; called just before flipOver.
	/// </summary>
	void	stopRetract()
	{
		for( int i = 0; i < bodyParts.Count; i++ )
		{
			bodyParts[i].switchRetract(false);
		}
	}
	
	/// <summary>
	/// Ends leg retraction. The remaining segment is moved to its tip, adjusted by
	/// saveLengthForReposition and shiftOffset, turned 180 degrees, and becomes the new standing
	/// orientation. Pipes, counters, clouds, switches and the dog house are then updated, and a
	/// final probe refreshes contact state for the new pose.
	/// </summary>
	void	flipOver()
	{
		state = STATE.LANDING;
		
		// A quick retraction of 5 steps or less starts the landing at frame 9 instead of 0.
		if( retractLegsTime <= 5 )
		{
			landingTimer = 9;
		}
		
		if( saveLengthForReposition != 0.0f )
		{
			// The end point is taken at offset -1 minus the saved length, e.g. -8 for a saved 7.
			bodyParts[0].position = bodyParts[0].getEndPosition(-1.0f - saveLengthForReposition) + (Vector3)shiftOffset;
		}
		else
		{
			bodyParts[0].position = bodyParts[0].getEndPosition(-1.0f) + (Vector3)shiftOffset;
		}
		
		
		DIRECTION	oldDir = bodyParts[0].direction;
		float	angle = angleFromDirection(oldDir) + 180.0f;
		bodyParts[0].direction = oppositeDirection(bodyParts[0].direction);
		startOrientation = bodyParts[0].direction;
		Quaternion	r = Quaternion.Euler(new Vector3(0.0f, 0.0f, angle));
		for( int i = 0; i < bodyParts[0].layers.Length; i++ )
		{
			bodyParts[0].layers[i].mid.transform.rotation = r;
			bodyParts[0].layers[i].end.transform.rotation = r;
		}
		transform.rotation = r;
		legs.transform.rotation = r;
		this.transform.rotation = r;
		
		
		growingTimer = 0;
		
		// Clean pipes
		lastPipeBodyPart = 0;
		// Every pipe is emptied, since the body no longer passes through any.
		for( int i = 0; i < GameController.getCurrentLevel().pipes.Count; i++ )
		{
			GameController.getCurrentLevel().pipes[i].isFull = false;
		}
		nPipes = 0;
		nCorners = 0;
		
		// Cloud platform
		for( int i = 0; i < contactClouds.Count; i++ )
		{
			// Clouds touched at the grab shrink now and disappear at the next grab.
			contactClouds[i].shrink();
			shrunkClouds.Add(contactClouds[i]);
		}
		
		// Switch
		if( hitSwitch )
		{
			ColourSwitch.switchAll();
			hitSwitch = false;
		}
		
		// Dog house
		if( hitDogHouse )
		{
			if( hitDogHouse && GameController.getCurrentLevel().dogHousePad != null)
			{
				GameController.getCurrentLevel().dogHousePad.dogLanded();
				barkingTimer = 1;
			}
		}
		
		SoundManager.instance.stopSound(SoundManager.instance.dogRetractLongAudioClip);
		SoundManager.instance.stopSound(SoundManager.instance.dogRetractShortAudioClip);
		SoundManager.instance.stopSound(SoundManager.instance.dogStretchAudioClip);
		SoundManager.instance.playSound(SoundManager.instance.flipAudioClip, 0.3f, false);
		
		
		// Refreshes contactClouds, hitSwitch and hitDogHouse from the landed position without
		// starting a grab.
		collision(false, -4.0f);
	}
	
	/// <summary>
	/// Tints the head, the legs, and both renderers of every layer of every segment.
	/// </summary>
	public void	setColor(Color c)
	{
		headSpriteRenderer.color = c;
		legsSpriteRenderer.color = c;
		
		for( int i = 0; i < bodyParts.Count; i++ )
		{
			for( int j = 0; j < bodyParts[i].layers.Length; j++ )
			{
				SpriteRenderer	midRenderer = bodyParts[i].layers[j].mid.renderer as SpriteRenderer;
				midRenderer.color = c;
				
				midRenderer = bodyParts[i].layers[j].end.renderer as SpriteRenderer;
				midRenderer.color = c;
			}
		}
	}
	
	/// <summary>
	/// Temporary boost that FixedUpdate eases back to cruise speed.
	/// </summary>
	public void speedUp()
	{
		currentSpeed = FAST_SPEED;
	}
	
	/// <summary>
	/// Starts a death once and is ignored while the legs retract. It freezes the game, shakes the
	/// screen, plays the hit and clears the saved single-life flag. If the hit is within 80 units
	/// of a screen edge, the camera pans there first and FixedUpdate starts the countdown on
	/// arrival.
	/// </summary>
	public void die(Vector2 pos)
	{
		if( state == STATE.LEGS_RETRACTING )
		{
			return;
		}
		
		if( deadTimer == 0 )
		{
			deadTimer = 1;
			impactTimer = 1;
			
			// Impact
			GameController.instance.impact.transform.position = pos;
			GameController.instance.impact.SetActive(true);
			
			GameController.instance.frozen = true;
			GameController.instance.screenShake(5.0f, -1.0f);
			
			// Debug
			string	stackTrace = StackTraceUtility.ExtractStackTrace();
			// Logs the call stack of each death.
			Debug.Log(stackTrace);
			
			
			// Sound
			SoundManager.instance.playSound(SoundManager.instance.hitAudioClip, 0.8f, false);
			
			// Single life complete
			if( GameController.instance.singleLifeCompleteIsOn == 1 )
			{
				PlayerPrefs.SetInt("singleLifeCompleteIsOn", 0);
				PlayerPrefs.Save();
			}
			
			// Pan camera on dog's face
			if( pos.x > Camera.main.transform.position.x + GameController.currentWidth / 2.0f - 80.0f )
			{
				// Example: camera at 0, width 400, hit at x 150 (past 120) gives a pan target of
				// 150 - 200 + 80 = 30, leaving the hit 80 units inside the right edge.
				GameController.instance.cameraPosForDeath = pos.x - GameController.currentWidth / 2.0f + 80.0f;
				GameController.instance.cameraPanForDeath = true;
				
				deadTimer = 0;
				impactTimer = 0;
			}
			else if( pos.x < Camera.main.transform.position.x - GameController.currentWidth / 2.0f + 80.0f )
			{
				GameController.instance.cameraPosForDeath = pos.x + GameController.currentWidth / 2.0f - 80.0f;
				GameController.instance.cameraPanForDeath = true;
				
				deadTimer = 0;
				impactTimer = 0;
			}
		}
		
	}
}
