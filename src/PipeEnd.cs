/*
 * Marks one end of a pipe on the tile grid, turns its placement rotation into the direction it
 * faces, and gives the point where the dog leaves it. Level.connectStuff pairs the ends through
 * linkPipeEnds.
 */
using UnityEngine;

public class PipeEnd : MonoBehaviour {
	
	public int xTile;
	public int yTile;
	
	public DogController.DIRECTION direction;
	
	public PipeEnd otherEnd;
	
	public bool isFull;
	
	// Use this for initialization
	void Start () {
	}
	
	public void assignTile(int xT, int yT, int r){
		xTile = xT;
		yTile = yT;
		
		// Rotations other than 0, 90, -90 and 180 leave direction unchanged.
		switch(r){
		case 0:
			direction = DogController.DIRECTION.LEFT;
			break;
		case -90:
			direction = DogController.DIRECTION.UP;
			break;
		case 180:
			direction = DogController.DIRECTION.RIGHT;
			break;
		case 90:
			direction = DogController.DIRECTION.DOWN;
			break;
		}
	}
	
	/// <summary>
	/// Takes the tile origin at 20 units per tile, with y negated, and adds an offset for the
	/// facing. For example, a LEFT end at tile (3,2) gives (60,-40) plus (10,-20), which is
	/// (70,-60).
	/// </summary>
	public Vector2 getExitPosition(){
		Vector2 c = new Vector2(xTile * 20, -yTile * 20 );

		Vector2 o = Vector2.zero;
		
		if(direction == DogController.DIRECTION.LEFT){
			o = new Vector2(10, -10 * 2);
		}else if(direction == DogController.DIRECTION.RIGHT){
			o = new Vector2(10, 0);
		}else if(direction == DogController.DIRECTION.UP){
			o = new Vector2(0, -10);
		}else if(direction == DogController.DIRECTION.DOWN){
			o = new Vector2(10 * 2, -10);
		}
		
		return c + o;
	}
	
	/// <summary>
	/// Tries every pair of pipes in the level; each end is set only while it is still empty, so the
	/// first match wins and later ends at the same tiles are ignored.
	/// </summary>
	public static void linkPipeEnds(int sx, int sy, int mx, int my, int levelIndex){
		for(int i = 0; i < GameController.getLevel(levelIndex).pipes.Count; ++i){
			for(int j = 0; j < GameController.getLevel(levelIndex).pipes.Count; ++j){
				if(sx == GameController.getLevel(levelIndex).pipes[i].xTile && sy == GameController.getLevel(levelIndex).pipes[i].yTile && mx == GameController.getLevel(levelIndex).pipes[j].xTile && my == GameController.getLevel(levelIndex).pipes[j].yTile ){
					if(GameController.getLevel(levelIndex).pipes[i].otherEnd == null) GameController.getLevel(levelIndex).pipes[i].otherEnd = GameController.getLevel(levelIndex).pipes[j];
					if(GameController.getLevel(levelIndex).pipes[j].otherEnd == null) GameController.getLevel(levelIndex).pipes[j].otherEnd = GameController.getLevel(levelIndex).pipes[i];
				}
			}
		}
	}
	
}
