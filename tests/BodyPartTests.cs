/*
 * Checks the hit tests of a single BodyPart against rectangles and circles, for one part pointing
 * up from the origin and one pointing right. Each case gives the point reported through the ref
 * argument when the shapes touch.
 */
using UnityEngine;
using Xunit;

public class BodyPartTests {
	
	/// <summary>
	/// Sets the shared DogController.state to EXTENDING before building the part, so every part is
	/// tested in that one dog state.
	/// </summary>
	static BodyPart part(float x, float y, DogController.DIRECTION d, float length){
		DogController.state = DogController.STATE.EXTENDING;
		return new BodyPart(){position = new Vector3(x, y, 0), direction = d, length = length};
	}
	
	[Fact]
	public void RectanglesAreReadFromTheTopLeftWithTheHeightRunningDown(){
		BodyPart up = part(0, 0, DogController.DIRECTION.UP, 40);
		Vector2 hit = Vector2.zero;
		Assert.True(up.collisionWithRectangle(new Rect(4, 30, 10, 10), ref hit));
		// The expected hit is the centre of the overlap. The asserted values fit a body that
		// reaches 6 units around its axis and 6 past each end: x from -6 to 6 meets the
		// rectangle's 4 to 14, giving 5, and y gives 25.
		Assert.Equal(new Vector2(5, 25), hit);
		Assert.False(up.collisionWithRectangle(new Rect(4, 60, 10, 10), ref hit));
		// spans y -8 to -18: below the part, which ends 6 under its start
		Assert.False(up.collisionWithRectangle(new Rect(-2, -8, 4, 10), ref hit));
		
		BodyPart right = part(100, -50, DogController.DIRECTION.RIGHT, 30);
		Assert.True(right.collisionWithRectangle(new Rect(125, -40, 10, 10), ref hit));
		// Padded to x 94..136, the body overlaps the rectangle on x 125..135, giving 130, and on y
		// -50..-44, giving -47.
		Assert.Equal(new Vector2(130, -47), hit);
		Assert.False(right.collisionWithRectangle(new Rect(140, -40, 10, 10), ref hit));
	}
	
	[Fact]
	public void CirclesTouchWithinTheirRadiusOfTheBody(){
		BodyPart up = part(0, 0, DogController.DIRECTION.UP, 40);
		Vector2 hit = Vector2.zero;
		Assert.True(up.collisionWithCircle(new Vector2(15, 20), 10, ref hit));
		// The hit is the point of the padded body nearest the centre, at x 6. The next centre, 17,
		// is 11 away from the body, more than the radius of 10.
		Assert.Equal(new Vector2(6, 20), hit);
		Assert.False(up.collisionWithCircle(new Vector2(17, 20), 10, ref hit));
		
		BodyPart right = part(100, -50, DogController.DIRECTION.RIGHT, 30);
		Assert.True(right.collisionWithCircle(new Vector2(140, -50), 5, ref hit));
		Assert.Equal(new Vector2(136, -50), hit);
		// The nearest body point to (115, -65) is (115, -56), which is 9 away, beyond the radius
		// of 5.
		Assert.False(right.collisionWithCircle(new Vector2(115, -65), 5, ref hit));
	}
}
