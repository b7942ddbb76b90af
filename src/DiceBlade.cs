/*
 * A spinning blade that cycles three sprites every two ticks, even while frozen. Movement comes
 * from the inherited FixedUpdate, which is skipped while the game is frozen.
 */
using UnityEngine;

public class DiceBlade : EntityOnPath {
	
	public Sprite[] bladeSprites;

	SpriteRenderer spriteRenderer;
	
	// Use this for initialization
	void Start () {
		spriteRenderer = renderer as  SpriteRenderer;
		
		offsetX = 0;
		offsetY = 0;
		
		speed = 0.75f;
	}
	
	public void assignPos(int xt, int yt){
		xTile = xt;
		yTile = yt;
	}
	
	
	public override void FixedUpdate () {
		
		spriteRenderer.sprite = bladeSprites[(GameController.instance.timer/2)%3];
		
		if(GameController.instance.frozen){
			return;
		}
		
		base.FixedUpdate();
	}
}
