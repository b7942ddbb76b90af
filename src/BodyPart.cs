/*
 * One straight segment of the dog's body: an anchor position, a direction and a length, drawn with
 * two instantiated layers of sprites. Each layer has a middle piece and an end cap. create builds
 * and rotates the layers, and updateGraphics stretches and places them. getStartPosition and
 * getEndPosition turn the anchor into endpoints, and their result depends on the static
 * DogController.state. switchRetract moves the anchor to the other end of the segment and swaps
 * the sprites. The three collision tests use the segment's endpoints with a 6-unit half-width.
 */
using UnityEngine;

public class BodyPart {
	
	public Layer[] layers = new Layer[2];
	
	public struct Layer{
		
		public GameObject mid;
		public GameObject end;
		
		public float yOffset;
		
		public float length;
	}
	
	public Vector3 position;
	
	public float length = 1.0f;
	public float highlightLength = 1.0f;
	
	public DogController.DIRECTION direction = DogController.DIRECTION.UP;
	public DogController.DIRECTION relativeTurn = DogController.DIRECTION.LEFT;
	
	public Sprite[] animStretch;
	
	public bool flipped;
	public bool reverse;
	
	public PipeEnd enteringPipe;
	public PipeEnd exitingPipe;
	
	/// <summary>
	/// Sets the segment's data, then instantiates the outline prefab into layer 0 and the top
	/// prefab into layer 1. All are taken from GameController.instance, which must already exist.
	/// The call ends with updateGraphics so the new pieces are placed right away.
	/// </summary>
	public void create(Vector3 pos, DogController.DIRECTION d, float l, DogController.DIRECTION relTurn = 0){
		
		position = pos;
		length = l;
		highlightLength = l;
		direction = d;
		relativeTurn = relTurn;
		
		float angle = DogController.angleFromDirection(d);

		for(int i = 0; i <layers.Length;i++){
			layers[i] = new Layer();

			if(i == 0){
				layers[i].mid = Object.Instantiate(GameController.instance.dogBodyOultineMid) as GameObject;
				layers[i].end = Object.Instantiate(GameController.instance.dogBodyOultineEnd) as GameObject;
			}
			if(i == 1){
				layers[i].mid = Object.Instantiate(GameController.instance.dogBodyTopMid) as GameObject;
				layers[i].end = Object.Instantiate(GameController.instance.dogBodyTopEnd) as GameObject;
			}
			if(i == 2){
			 	layers[i].mid = Object.Instantiate(GameController.instance.dogBodyHighlightMid) as GameObject;
				layers[i].end = Object.Instantiate(GameController.instance.dogBodyHighlightEnd) as GameObject;
				layers[i].end.SetActive(false);
				
				SpriteRenderer sr = layers[i].mid.renderer as SpriteRenderer;
				if(direction == DogController.DIRECTION.UP){
					sr.sprite = GameController.instance.dogBodyHighlightMidSprite1;
				}else if (direction == DogController.DIRECTION.DOWN){
					sr.sprite = GameController.instance.dogBodyHighlightMidSprite3;
				}
				if(d != DogController.DIRECTION.UP && d != DogController.DIRECTION.DOWN){
					layers[i].mid.SetActive(false);
				}
			}
			
			// Both pieces are rotated once here, and updateGraphics only moves and scales them, so
			// a later change of direction does not turn the sprites.
			layers[i].mid.transform.Rotate(new Vector3(0,0,angle));
			layers[i].end.transform.Rotate(new Vector3(0,0,angle));
		}
		
		updateGraphics(length);
	}
	
	/// <summary>
	/// Stores the new length and puts each layer's middle piece on the anchor. Each end cap goes to
	/// the segment's far end. Call this after any change to position or length.
	/// </summary>
	public void updateGraphics(float l){

		length = l;
		
		for(int i = 0; i < layers.Length; i++){
			
			layers[i].mid.transform.position = position;
			
			// Only the local y scale changes, so the middle sprite stretches along its own rotated
			// axis. Length 40 gives a y scale of 40.
			Vector3 localScale = layers[i].mid.transform.localScale;
			localScale.y = length;
			layers[i].mid.transform.localScale = localScale;
			
			
			if(i == 2){
				layers[i].end.transform.position = getEndPosition(-2.0f);
			}else{
				layers[i].end.transform.position = getEndPosition(0);
			}
		}
		
	}
	
	/// <summary>
	/// Point reached by going from the anchor along the direction's angle, measured so that 0
	/// degrees is straight up and 90 degrees is toward -x. It returns position + (-sin a, cos a) *
	/// (length + offset).
	/// </summary>
	public Vector3 getEndPosition(float offset = 0){
		
		float temp = 0.0f;
		// While the legs retract, the length term cancels out, so with offset 0 the end falls on
		// the anchor itself.
		if(DogController.state == DogController.STATE.LEGS_RETRACTING){
			temp = -length;
		}
		
		float endRotation = DogController.angleFromDirection(direction);
		float newLength = length + offset;
		
		// Example: anchor (0,0), angle 0, length 40, offset 0 gives (0,40). During LEGS_RETRACTING
		// it gives (0,0).
		return (position +
		  new Vector3(-Mathf.Sin(endRotation * Mathf.PI/180.0f)*(newLength+temp), Mathf.Cos(endRotation * Mathf.PI /180.0f)*(newLength+temp), 0));
	}
	
	/// <summary>
	/// In the listed states the start is the anchor itself. In every other state it is the point
	/// length + offset units behind the anchor, opposite to where getEndPosition points.
	/// </summary>
	public Vector3 getStartPosition(float offset  = 0){
		if(DogController.state == DogController.STATE.EXTENDING || 
			DogController.state == DogController.STATE.BODY_RETRACTING || 
			DogController.state == DogController.STATE.HEAD_RETRACTING || 
			DogController.state == DogController.STATE.LANDING){
				return position;
		}
		
		float temp = 0.0f;
		
		// Adding 180 degrees reverses the direction. With angle 0 and length 40 from (0,0), the
		// start is (0,-40).
		float endRotation = DogController.angleFromDirection(direction) + 180.0f;
		float newLength = length + offset;
		
		return (position +
		  new Vector3(-Mathf.Sin(endRotation * Mathf.PI/180.0f)*(newLength+temp), Mathf.Cos(endRotation * Mathf.PI /180.0f)*(newLength+temp), 0));
	}
	
	/// <summary>
	/// Swaps the middle sprites of the outline and top layers between their retracting and normal
	/// forms. It then slides each middle piece by one length along the direction and copies layer
	/// 0's new place into position. Calls with true and false undo each other, but two calls with
	/// the same flag move the anchor twice.
	/// </summary>
	public void switchRetract(bool retracting){
		
		for(int i = 0; i < layers.Length; i++){
			
			SpriteRenderer sr = layers[i].mid.renderer as SpriteRenderer;
			if(i == 0){
				if(retracting){
					sr.sprite = GameController.instance.dogBodyOutlinedMidSprite2;
				}else{
					sr.sprite = GameController.instance.dogBodyOutlinedMidSprite1;
				}
			}
			if(i == 1){
				if(retracting){
					sr.sprite = GameController.instance.dogBodyTopMidSprite2;
				}else{
					sr.sprite = GameController.instance.dogBodyTopMidSprite1;
				}
			}
			if(i == 2 ){
				if(direction == DogController.DIRECTION.UP){
					if(retracting){
						sr.sprite = GameController.instance.dogBodyHighlightMidSprite2;
					}else{
						sr.sprite = GameController.instance.dogBodyHighlightMidSprite1;
					}
				}else if (direction == DogController.DIRECTION.DOWN){
					if(retracting){
						sr.sprite = GameController.instance.dogBodyHighlightMidSprite3;
					}else{
						sr.sprite = GameController.instance.dogBodyHighlightMidSprite4;
					}
				}
			}
			
			
			// Retracting moves along the direction and un-retracting moves back against it.
			float sign = 1.0f;
			if(!retracting){
				sign = -1.0f;
			}
			
			float newLength = length;
			if(i == 2){
				newLength = layers[i].length;
			}
			
			// Example: heading UP with length 30 and middle at (0,0), retracting puts it at
			// (0,30), and un-retracting returns it to (0,0).
			if(direction == DogController.DIRECTION.UP){
				layers[i].mid.transform.position += new Vector3(0, newLength * sign, 0);
			}else if(direction == DogController.DIRECTION.DOWN){
				layers[i].mid.transform.position += new Vector3(0, -newLength * sign, 0);
			}else if(direction == DogController.DIRECTION.RIGHT){
				layers[i].mid.transform.position += new Vector3(newLength * sign, 0,0);
			}else if(direction == DogController.DIRECTION.LEFT){
				layers[i].mid.transform.position += new Vector3(-newLength * sign, 0,0);
			}
		}
		
		// The anchor follows the outline layer, so later endpoint and collision queries use the
		// shifted point.
		position = layers[0].mid.transform.position;
		
	}
	
	/// <summary>
	/// True when the point lies strictly ahead of the anchor along the direction, by less than
	/// length, and within 6 units on either side. Example: UP, anchor (0,0), length 40: (3,20)
	/// hits, (7,20) misses, and (0,0) misses because it is not strictly ahead.
	/// </summary>
	public bool collideWithPoint(Vector3 pointPos){
		
		
		if(direction == DogController.DIRECTION.UP){
			if(pointPos.y > position.y && pointPos.y - position.y < length){
				if(Mathf.Abs(position.x - pointPos.x) < 6.0f){
					return true;
				}
			}
		}else if(direction == DogController.DIRECTION.DOWN){
			if(pointPos.y < position.y && position.y - pointPos.y < length){
				if(Mathf.Abs(position.x - pointPos.x) < 6.0f){
					return true;
				}
			}
		}else if(direction == DogController.DIRECTION.RIGHT){
			if(pointPos.x > position.x && pointPos.x - position.x < length){
				if(Mathf.Abs(position.y - pointPos.y) < 6.0f){
					return true;
				}
			}
		}else if(direction == DogController.DIRECTION.LEFT){
			if(pointPos.x < position.x && position.x - pointPos.x < length){
				if(Mathf.Abs(position.y - pointPos.y) < 6.0f){
					return true;
				}
			}
		}
		return false;
	}
	
	// The part as a rectangle read like the callers' ones: x, y at the top-left, height running down.
	Rect getRectangle(){
		// Example: start (0,-40) and end (0,40) give left -6, top 46, width 12 and height 92, so
		// the box spans y from -46 to 46.
		Vector3 s = getStartPosition(0);
		Vector3 e = getEndPosition(0);
		float left = Mathf.Min(s.x, e.x) - 6.0f;
		float top = Mathf.Max(s.y, e.y) + 6.0f;
		return new Rect(left, top, Mathf.Max(s.x, e.x) + 6.0f - left, top - (Mathf.Min(s.y, e.y) - 6.0f));
	}
	
	/// <summary>
	/// On overlap, hit is set to the centre of the shared area, and hit is left untouched when
	/// there is no overlap.
	/// </summary>
	public bool collisionWithRectangle(Rect r, ref Vector2 hit){
		Rect body = getRectangle();
		if(!rectOverlap(body, r)){
			return false;
		}
		// Example: body at x 0, width 12, top 46, height 92, and r at x 6, width 60, top 10,
		// height 40. The overlap is x 6..12 and y -30..10, so hit is (9,-10).
		float left = Mathf.Max(body.x, r.x);
		float right = Mathf.Min(body.x + body.width, r.x + r.width);
		float top = Mathf.Min(body.y, r.y);
		float bottom = Mathf.Max(body.y - body.height, r.y - r.height);
		hit = new Vector2((left + right) / 2.0f, (top + bottom) / 2.0f);
		return true;
	}
	
	/// <summary>
	/// Treats the segment as a capsule of radius 6 and tests it against the circle. On a hit, it
	/// reports a point on the capsule's surface facing the centre.
	/// </summary>
	public bool collisionWithCircle(Vector2 centre, float radius, ref Vector2 hit){
		Vector2 s = getStartPosition(0);
		Vector2 e = getEndPosition(0);
		Vector2 axis = e - s;
		float t = 0.0f;
		if(axis.sqrMagnitude > 0){
			// Projects the centre onto the axis and clamps the result to the segment. A
			// zero-length segment keeps t at 0, so the start point is used.
			t = Mathf.Clamp(((centre.x - s.x) * axis.x + (centre.y - s.y) * axis.y) / axis.sqrMagnitude, 0.0f, 1.0f);
		}
		Vector2 nearest = s + axis * t;
		Vector2 toCentre = centre - nearest;
		float dist = toCentre.magnitude;
		if(dist >= radius + 6.0f){
			return false;
		}
		// Example: segment (0,0)-(0,40) and centre (10,20) with radius 5 give nearest (0,20) and
		// dist 10, which is under 11, so hit is (6,20). A centre lying exactly on the axis reports
		// the nearest point itself.
		hit = dist > 0 ? nearest + toCentre * (Mathf.Min(6.0f, dist) / dist) : nearest;
		return true;
	}
	
	bool valueInRange(float value, float min, float max){
		// Both bounds are inclusive, so rectangles that only touch at an edge count as
		// overlapping.
		return (value >= min) && (value <= max);
	}

	// Returns true if the rectangles overlap
    bool rectOverlap(Rect A, Rect B)
    {
        // The x spans overlap if either rectangle's left edge falls within the other's width.
        bool xOverlap = valueInRange(A.position.x, B.position.x, B.position.x + B.width) ||
                       valueInRange(B.position.x, A.position.x, A.position.x + A.width);
 
        // The y ranges run downward from each rectangle's y, using the top-left convention of
        // getRectangle.
        bool yOverlap = valueInRange(A.position.y, B.position.y - B.height, B.position.y) ||
                       valueInRange(B.position.y, A.position.y - A.height, A.position.y);
 
        return xOverlap && yOverlap;
    }
}
