/*
 * Holds one level's objects and builds them from XML a few items per physics step, so loading
 * spreads over frames, then wires up the pieces that refer to each other by tile position. Build
 * progress lives in objStartIndex, which is passed by reference to createLayerXml; when that
 * reports done, connectStuff runs once. Every step it also animates mines and metal tiles from the
 * shared game timer.
 */
using UnityEngine;
using System.Collections.Generic;

using System.Xml;

public class Level : MonoBehaviour {
	
	public const int LEVEL_TILE_SIZE = 20;
	
	public GameObject dogHouse;
	public DogHousePad dogHousePad;

	public GameObject dogBasket;
	
	public bool buttonDoorsOpenPermanently = false;

    public int levelSize = 0;
    public int offset = 0;
    public int index = 0;

    public int totalGemsInLevel = 0;
    private int objStartIndex = 0;
	
	public XmlNode node;
	
	public List<PipeEnd> pipes = new List<PipeEnd>();
	public List<GameObject> mines = new List<GameObject>();
	public List<CloudPlatform> clouds = new List<CloudPlatform>();
	public List<GameObject> metalTiles = new List<GameObject>();
	public List<Crusher> crushers = new List<Crusher>();
	public List<Knife> knives = new List<Knife>();
	
	public List<EntityOnPath> pathEntities = new List<EntityOnPath>();
	
	public List<GameObject> doorBodies = new List<GameObject>();
	public List<GameObject> locks = new List<GameObject>();
	public List<Door> doors = new List<Door>();
    public List<DoorButton> buttons = new List<DoorButton>();
	public List<Key> keys = new List<Key>();
    public List<ColourSwitch> colourSwitches = new List<ColourSwitch>();
	public List<ColourTile> colourTiles = new List<ColourTile>();
    public List<GameController.Tile> tiles = new List<GameController.Tile>();
	
	bool building = true;
	int buildingPhase = 1;
	
	/// <summary>
	/// Tile coordinates of two pipe ends to join.
	/// </summary>
	public struct Connection
	{
		public int xStart;
		public int yStart;
		public int xEnd;
		public int yEnd;
	}
	public List<Connection> connections = new List<Connection>();
	
	/// <summary>
	/// Tile of the entity that owns the path, plus the raw point string that processPoints reads.
	/// </summary>
	public struct Path
	{
		public int xStart;
		public int yStart;
		public string str;
	}
	public List<Path> paths = new List<Path>();
	
	/// <summary>
	/// Builds with a budget of 2000 in one call and connects straight away; clearing building keeps
	/// FixedUpdate from also running the stepped build.
	/// </summary>
	public void buildAtOnce(){
		GameController.instance.createLayerXml(gameObject, tiles, levelSize, 0, index, ref objStartIndex, 2000);
		connectStuff();
		building = false;
	}
	
	/// <summary>
	/// Order matters: path points must be added before the knives' startLate, which sizes their
	/// trigger zones from those points.
	/// </summary>
	void connectStuff(){
		
		//connections exist for pipes
		for(int i = 0; i < connections.Count; ++i){
			PipeEnd.linkPipeEnds(connections[i].xStart, connections[i].yStart, connections[i].xEnd, connections[i].yEnd, index);
		}
		
		
		//paths and connections exist for moving entities.
		for(int i = 0; i < paths.Count; ++i){
			// A path whose start tile holds no entity is skipped.
			EntityOnPath e = EntityOnPath.findEntityForPath(paths[i].xStart, paths[i].yStart, index);
			if(e != null){
				processPoints(paths[i].str, e);
			}
		}
		
		for(int i = 0; i < colourTiles.Count; ++i){
			colourTiles[i].startLate();
		}
		for(int i = 0; i < knives.Count; ++i){
			knives[i].startLate();
		}
		
		Crusher.matchTopsWithBottoms(index);
        Door.linkOtherTileDoors(index);
		CloudPlatform.findSpikes(index);
	}
	
	/// <summary>
	/// Reads points such as "[2,3]&gt;[2,8]": digits collect into a token, a comma ends x, a
	/// closing bracket ends y and adds the point, and brackets and arrows are dropped, which gives
	/// (2,3) and then (2,8). Any other character joins the token, so a stray one makes int.Parse
	/// throw.
	/// </summary>
	public void processPoints(string str, EntityOnPath s){
		string token = string.Empty;
		int x = 0;
		int y = 0;
		
		for(int i = 0; i < str.Length; ++i){
			
			if(str[i] == ']'){
				y = int.Parse(token);
				s.addPathPoint(new Vector2(x, y));
				token = string.Empty;
			}else if(str[i] == ','){
				x = int.Parse(token);
				token = string.Empty;
			}else if(str[i] == '>' || str[i] == '['){
				//don't add it
			}else{
				token+= str[i];
			}
			
		}
	}
	
	void FixedUpdate(){
		
		if(building){

			int bytesPerFrame = 4;
			if(buildingPhase == 1){
                if (GameController.instance.createLayerXml(gameObject, tiles, levelSize, 0, index, ref objStartIndex, bytesPerFrame)) {
					buildingPhase ++;
				}
            }else if(buildingPhase == 2){
				connectStuff();
				building = false;
			}
			
		}
		
		
		for(int i = 0; i < mines.Count; ++i){
			SpriteRenderer r = (SpriteRenderer)mines[i].renderer;
			// Mines play frames 0 to 14 at the start of each 90-step cycle and hold frame 0 for
			// the rest; metal tiles do the same with 16 frames every 140 steps.
			int timer = GameController.instance.timer %90;
			if(timer >= 15) timer = 0;
			r.sprite = GameController.instance.mineSprites[timer];
		}
		//animate filled in blue tiles
		for(int i = 0; i < metalTiles.Count; ++i){
			SpriteRenderer r = (SpriteRenderer)metalTiles[i].renderer;
			int timer = GameController.instance.timer %140;
			if(timer >= 16) timer = 0;
			r.sprite = GameController.instance.metalTileSprites[timer];
		}
	}
}
