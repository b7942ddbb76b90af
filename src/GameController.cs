/*
 * Streams a long horizontal chain of levels and drives the camera that follows the dog through
 * them. Awake reads saved progress from PlayerPrefs and builds the levels around the last
 * checkpoint. createLevelXml turns a level's XML text asset into a GameObject whose Level
 * component holds tile lists, connections and paths. makeList decodes the run-length tile strings,
 * and createLayerXml instantiates prefabs for a slice of those tiles. Update compares the dog's x
 * with each level's offset and width to move currentLevelIndex, creates or enables levels two
 * ahead and two behind, and disables levels three away. The static instance, levels and
 * currentLevelIndex are shared with the rest of the game.
 */
using UnityEngine;
using System.Xml;
using System.Collections.Generic;

public class GameController : MonoBehaviour{

	public const int totalGemsInGame = 586;

	/// <summary>
	/// Searched by GameObject name in getPrefab, so the tile type strings in the level files must
	/// match these prefab names exactly.
	/// </summary>
	public GameObject[] prefabs;
	/// <summary>
	/// Ground, background and girder sprite arrays are indexed by createAutoTile, using the number
	/// after the type prefix minus one.
	/// </summary>
	public Sprite[] groundSprites;
	public Sprite[] backgroundSprites;
	public Sprite[] girderSprites;

	public GameObject dogBodyOutline;
	public GameObject dogBodyHighlight;
	public GameObject dogHead;
	public GameObject dogLegs;

	public GameObject dogBodyOultineMid;
	public GameObject dogBodyOultineEnd;
	public Sprite dogBodyOutlinedMidSprite1;
	public Sprite dogBodyOutlinedMidSprite2;

	public GameObject dogBodyTopMid;
	public GameObject dogBodyTopEnd;
	public Sprite dogBodyTopMidSprite1;
	public Sprite dogBodyTopMidSprite2;

	public GameObject dogBodyHighlightMid;
	public GameObject dogBodyHighlightMid2;
	public GameObject dogBodyHighlightEnd;
	public Sprite dogBodyHighlightMidSprite1;
	public Sprite dogBodyHighlightMidSprite2;
	public Sprite dogBodyHighlightMidSprite3;
	public Sprite dogBodyHighlightMidSprite4;

	/// <summary>
	/// Set in Awake. createLayerXml reads its prefabs through this reference, even when it is
	/// called on this object.
	/// </summary>
	public static GameController instance;

	public static float currentHeight;
	public static float currentWidth;

	/// <summary>
	/// Counts fixed-timestep ticks. Update snaps the camera while it is below 6 and feeds it into
	/// the screen-shake sine.
	/// </summary>
	public int timer = 0;

	public bool frozen = false;

	/// <summary>
	/// Shake amplitudes in world units. screenShake sets them, and Update adds a sine offset from
	/// them and lowers each by 0.15 per frame until it reaches 0.
	/// </summary>
	protected float screenShakeXValue = 0;
	protected float screenShakeYValue = 0;

	public float cameraTargetSize;
	public TransitionController transition;

	public UIController ui;

	public DogController dog;
	public GameObject impact;
	public SoundManager soundManager;

	public GameObject tile1_pref;
	public GameObject tile2_pref;
	public GameObject tile_metal_pref;
	public GameObject backTile_pref;
	public GameObject mine_pref;
	public GameObject dog_pref;
	public GameObject spinner_pref;

	public Sprite[] mineSprites;
	public Sprite[] metalTileSprites;

	/// <summary>
	/// Ordered level list. Its index is the build index used by levels, checkpoints,
	/// gemsCollectedInLevels and the "cp"/"gems collected"/gem PlayerPrefs keys. The same resource
	/// name can appear at several indices, and each one is loaded as a separate level. Entries
	/// written without cost keep the default 0.
	/// </summary>
	public LevelParameter[] levelParameters = new LevelParameter[]{
		new LevelParameter(){name = "t_easystart"}, new LevelParameter(){name = "cp_1", cost = 5},
		new LevelParameter(){name = "t_mines_spikes_intro"}, new LevelParameter(){name = "cp_2", cost = 6},
		new LevelParameter(){name = "t_slicer_easy"}, new LevelParameter(){name = "cp_3", cost = 14},
		new LevelParameter(){name = "t_mine_easy_01"}, new LevelParameter(){name = "cp_4", cost = 12},

		new LevelParameter(){name = "t_pipes_easy"}, new LevelParameter(){name = "cp_5", cost = 10},
		new LevelParameter(){name = "t_metalblock"}, new LevelParameter(){name = "r_metal_easy_1_dressed", cost = 12},

		new LevelParameter(){name = "cp_6", cost = 15}, new LevelParameter(){name = "t_dicer_easy"},
		new LevelParameter(){name = "cp_7", cost = 12}, new LevelParameter(){name = "t_pipes_maze"},
		new LevelParameter(){name = "cp_8", cost = 16}, new LevelParameter(){name = "r_button_intro_dressed"},
		new LevelParameter(){name = "cp_9", cost = 12}, new LevelParameter(){name = "r_speedup_intro_dressed"},
		new LevelParameter(){name = "cp_10", cost = 20}, new LevelParameter(){name = "r_button_1_dressed"},

		new LevelParameter(){name = "cp_11", cost = 15}, new LevelParameter(){name = "t_pipes_speedtiles"},
		new LevelParameter(){name = "t_handeasy", cost = 14}, new LevelParameter(){name = "r_ab_puzzle", cost = 10},

		new LevelParameter(){name = "cp_1", cost = 16}, new LevelParameter(){name = "r_spinner_2_dressed"},

		new LevelParameter(){name = "cp_12", cost = 12}, new LevelParameter(){name = "r_hand_pipe_1_dressed"},

		new LevelParameter(){name = "t_dicer_triggerdoor", cost = 18},
		new LevelParameter(){name = "cp_1", cost = 15}, new LevelParameter(){name = "r_ab_2_dressed"},

		new LevelParameter(){name = "cp_2", cost = 12}, new LevelParameter(){name = "t_speedtiles_slicers"},
		new LevelParameter(){name = "r_button_3_dressed", cost = 24}, new LevelParameter(){name = "t_pipes_medium", cost = 14},

		new LevelParameter(){name = "cp_12", cost = 12}, new LevelParameter(){name = "r_ab_1_dressed"},
		new LevelParameter(){name = "cp_3", cost = 14}, new LevelParameter(){name = "r_spinner_1_dressed"},

		new LevelParameter(){name = "r_diceblade_1_dressed", cost = 12}, new LevelParameter(){name = "r_diceblade_2_dressed", cost = 15},
		new LevelParameter(){name = "r_diceblade_3_dressed", cost = 12},

		new LevelParameter(){name = "cp_1", cost = 12}, new LevelParameter(){name = "t_cloudmines"},
		new LevelParameter(){name = "cp_7", cost = 15}, new LevelParameter(){name = "t_airblades_2"},

		new LevelParameter(){name = "cp_8", cost = 9}, new LevelParameter(){name = "r_diceblade_key_4_dressed"},
		new LevelParameter(){name = "cp_10", cost = 10}, new LevelParameter(){name = "r_diceblade_key_5_dressed"},

		new LevelParameter(){name = "r_mines_1_dressed", cost = 14}, new LevelParameter(){name = "r_knife_1_dressed", cost = 15},
		new LevelParameter(){name = "cp_11", cost = 12}, new LevelParameter(){name = "t_airy_knives"},

		new LevelParameter(){name = "cp_1", cost = 16}, new LevelParameter(){name = "t_pipes_pressure"},

		new LevelParameter(){name = "cp_1", cost = 16}, new LevelParameter(){name = "t_handhell"},
		new LevelParameter(){name = "cp_5", cost = 20}, new LevelParameter(){name = "t_knives_medium"},

		new LevelParameter(){name = "r_crusher_new_dressed", cost = 16},
		new LevelParameter(){name = "cp_3", cost = 15}, new LevelParameter(){name = "r_hand_pipe_2_dressed"},

		new LevelParameter(){name = "t_speedtiles", cost = 16}, new LevelParameter(){name = "cp_9", cost = 20},
		new LevelParameter(){name = "t_dicer_switches"},
		new LevelParameter(){name = "cp_8", cost = 20}, new LevelParameter(){name = "r_ab_3_dressed"},

		new LevelParameter(){name = "t_pipes_combat", cost = 15}, new LevelParameter(){name = "cp_7", cost = 16},
		new LevelParameter(){name = "t_dicer"}, new LevelParameter(){name = "r_mines_flame_1_dressed", cost = 15},

		new LevelParameter(){name = "cp_1", cost = 20}, new LevelParameter(){name = "t_dicers_clouds"},
		new LevelParameter(){name = "cp_1", cost = 16}, new LevelParameter(){name = "t_pipes_clouds"},
		new LevelParameter(){name = "cp_7", cost = 18}, new LevelParameter(){name = "t_knives_hard"},
		new LevelParameter(){name = "cp_10", cost = 20},
		new LevelParameter(){name = "r_knives_new_dressed"}, new LevelParameter(){name = "r_crusher_1_dressed", cost = 20},
		new LevelParameter(){name = "r_end_dressed"},
	};
	/// <summary>
	/// One value per levelParameters entry, loaded from "cp"+index in Awake. A doghouse pad raises
	/// it from 0 to 1 when it is built, and index 0 is forced to 2.
	/// </summary>
	public int[] checkpoints;

	/// <summary>
	/// Build index to resume from. Awake clamps the saved value to the last list index so it can
	/// always be used to index levelParameters.
	/// </summary>
	public int lastCheckPointLevel;
	public int totalGems;
	public int hasSeenTutorial;
	
	public static int totalGemsCollected;
	/// <summary>
	/// Returns the hard-coded count for that index. An index outside the table throws
	/// IndexOutOfRangeException.
	/// </summary>
	public int getTotalGemsInLevel(int index){
		return totalGemsInLevels[index];
	}
	/// <summary>
	/// Per-index gem counts. generateLevelParameters logs the counts of built levels as a
	/// comma-separated list in the same shape as this table.
	/// </summary>
	int[] totalGemsInLevels = new int[]{
		7, 0,
		5, 0,
		10, 0,
		9, 0,
		7, 0,
		13, 9,
		0, 6,
		0, 15,
		0, 4,
		0, 11,
		0, 8,
		0, 17,
		11, 6, 0,
		8, 0, 8,
		6, 0, 9,
		0, 30, 3,
		5, 0, 10,
		0, 14, 10,
		11, 11, 0,
		14,
		0, 9,
		0, 8,
		0, 10,
		20,
		12, 0,
		14, 0,
		15,
		0, 27,
		0, 14, 11,
		0, 8,
		13, 0,
		15, 0,
		20,
		18, 0, 9,
		16, 0, 14,
		0, 19,
		0, 16,
		0, 12,
		9,
		0
	};
	/// <summary>
	/// Grows as gem tiles are built: 1 for gem_small and 5 for gem, including gems that are already
	/// collected and therefore not spawned.
	/// </summary>
	int totalGemsInGame_debug = 0;

	public Dictionary<string, int> gemStates = new Dictionary<string, int>();

	/// <summary>
	/// Fixed at 100 slots. Awake fills one slot per levelParameters entry, so the list must not
	/// grow past 100.
	/// </summary>
	public int[] gemsCollectedInLevels = new int[100];

	/// <summary>
	/// Level GameObjects by build index, where null means not yet created. The field is static, so
	/// it outlives a scene reload, and Awake nulls every slot before rebuilding.
	/// </summary>
	public static GameObject[] levels = new GameObject[100];
	/// <summary>
	/// One decoded cell from makeList. xT counts columns from 0, and yT is 0 or negative,
	/// decreasing one per row down. rotation is in degrees after makeList's remapping, and flipped
	/// means a mirrored cell.
	/// </summary>
	public	struct	Tile	{public	string type;		public	int	xT;
		public  int yT;		public	int rotation;		public  bool flipped;}
	public	struct	LevelParameter	{		public	string name;	public int cost;}
	
	/// <summary>
	/// Build index of the level the dog is currently inside. Update changes it by at most one per
	/// frame.
	/// </summary>
	public static int currentLevelIndex = 0;
	/// <summary>
	/// Running x position, in tiles, for the next level placed in sequence. createLevelXml adds
	/// each level's width to it.
	/// </summary>
	static int currentLevelPos = 0;

	/// <summary>
	/// Starts counting once something sets it above 0. Update increments it each frame and opens
	/// the level select when it reaches 20, then resets it to 0.
	/// </summary>
	public int openLevelSelectTimer = 0;
	public int singleLifeCompleteIsOn = 0;
	
	/// <summary>
	/// Makes the doghouse achievements fire only once per level visit. Update resets it whenever
	/// the dog moves forward into a new level.
	/// </summary>
	protected bool dogHousePassedInLevel;

	public bool cameraPanForDeath = false;
	/// <summary>
	/// World x that replaces the dog-based camera target while cameraPanForDeath is true.
	/// </summary>
	public float cameraPosForDeath = 0;
	
	void	Awake(){
		// Update eases the camera by a fixed fraction per frame, so pan speed depends on this
		// frame rate.
		Application.targetFrameRate = 60;

		instance = this;

		// Sized before the PlayerPrefs loop below writes one entry per level.
		checkpoints = new int[levelParameters.Length];

		// PlayerPrefs.GetInt returns 0 for missing keys, so a fresh install starts with 0 gems, no
		// tutorial seen and checkpoint 0.
		totalGems = PlayerPrefs.GetInt("total gems");
		totalGemsCollected = PlayerPrefs.GetInt("total gems collected");
		Debug.Log("TOTAL GEMS COLLECTED: " + totalGemsCollected);
		hasSeenTutorial = PlayerPrefs.GetInt("has seen tutorial");

		currentLevelIndex = 0;

		lastCheckPointLevel = PlayerPrefs.GetInt("last cp");
		if(lastCheckPointLevel > levelParameters.Length - 1){
			lastCheckPointLevel = levelParameters.Length - 1;
		}

		singleLifeCompleteIsOn = PlayerPrefs.GetInt("singleLifeCompleteIsOn");
		// A checkpoint of 0 covers both a fresh save and a player still at the first level. Either
		// way the flag is switched on and saved immediately.
		if(lastCheckPointLevel == 0){
			singleLifeCompleteIsOn = 1;
			PlayerPrefs.SetInt("singleLifeCompleteIsOn", 1);
			PlayerPrefs.Save();
		}

		for(int i = 0; i < levelParameters.Length; i++){
			checkpoints[i] = PlayerPrefs.GetInt("cp" + i);
			gemsCollectedInLevels[i] = PlayerPrefs.GetInt("gems collected" + i);
		}

		currentLevelIndex = lastCheckPointLevel;
		currentLevelPos = 0;

		// Clears stale references from a previous scene before any level is created.
		for(int i = 0; i < levels.Length; i++){
			levels[i] = null;
		}

		// Builds a window of up to five levels, from two before to two after the checkpoint,
		// clipped at index 0 and at the list end. They are laid side by side from x 0 because each
		// call advances currentLevelPos by the level width. For example, with checkpoint 5 and
		// widths of 30, indices 3 to 7 sit at tile offsets 0, 30, 60, 90 and 120, so the
		// checkpoint level is not at the origin.
		int start = currentLevelIndex - 2;
		if(start < 0){
			start = 0;
		}
		for(int i = start; i <= currentLevelIndex + 2; i++){
			if(i < levelParameters.Length){
				createLevelXml(i, currentLevelPos, true);
			}
		}

		Camera.main.orthographicSize = GlobalSettings.cameraZoomNormalSize;
		cameraTargetSize = GlobalSettings.cameraZoomNormalSize;

		currentWidth = GlobalSettings.screenWidthInPixels;
		currentHeight = GlobalSettings.screenHeightInPixels;

		// The orthographic size is the camera's half-height, and half-height times screenRatio
		// gives the half-width. The cog goes 16 units in from the top-right corner, the gem
		// counter sits on the top-left corner and the extra buttons are centred 20 units below the
		// top edge.
		float yp = GlobalSettings.cameraZoomNormalSize - 16;
		float xp = GlobalSettings.cameraZoomNormalSize*GlobalSettings.screenRatio - 16;
		ui.cogButton.transform.localPosition = new Vector3(xp,yp,ui.cogButton.transform.localPosition.z);

		yp = GlobalSettings.cameraZoomNormalSize;
		xp = -GlobalSettings.cameraZoomNormalSize*GlobalSettings.screenRatio;
		ui.gemCounter.transform.localPosition = new Vector3(xp,yp,ui.gemCounter.transform.localPosition.z);

		yp = GlobalSettings.cameraZoomNormalSize - 20;
		xp = 0;
		ui.extraButtons.transform.localPosition = new Vector3(xp,yp,ui.extraButtons.transform.localPosition.z);

		ui.gemCount.setValue(totalGems);

		AdsManager.instance.LoadAd();

		// Sends one analytics screen name for the bucket containing the checkpoint's display
		// number. The checks run from highest to lowest, so only the first match is sent.
		int displayNumberOfLevel = LevelSelect.getCheckpointDisplayNumber(currentLevelIndex);
		if(displayNumberOfLevel >= 40){
			GameServices.TrackScreenView("Game: 40-50");
		}
		else if(displayNumberOfLevel >= 30){
			GameServices.TrackScreenView("Game: 30-39");
		}
		else if(displayNumberOfLevel >= 20){
			GameServices.TrackScreenView("Game: 20-29");
		}
		else if(displayNumberOfLevel >= 10){
			GameServices.TrackScreenView("Game: 10-19");
		}
		else if(displayNumberOfLevel >= 5){
			GameServices.TrackScreenView("Game: 5-9");
		}
		else{
			GameServices.TrackScreenView("Game: 1-4");
		}
	}

	// Use this for initialization
	void	Start(){
		// Runs after every Awake, so the SoundManager singleton referenced here has had its own
		// Awake called first.
		SoundManager.instance.playMusic(SoundManager.instance.musicGameAudioClip, 0.95f);
	}
	
	/// <summary>
	/// Loads "levels/&lt;name&gt;" from Resources and reads only the first &lt;level&gt; element.
	/// The new GameObject is stored in levels[buildIndex] even when that element is missing, which
	/// leaves an empty Level with width 0. If the resource does not exist, Resources.Load returns
	/// null and reading txt.text throws NullReferenceException.
	/// </summary>
	GameObject	createLevelXml(int buildIndex, float levelPos = 0, bool allAtOnce = false){
		string levelName = "levels/"+levelParameters[buildIndex].name;
		
		XmlDocument xmlDoc = new XmlDocument();
		TextAsset txt = (TextAsset)Resources.Load(levelName, typeof(TextAsset));
		xmlDoc.LoadXml(txt.text);
		XmlNodeList levelsList = xmlDoc.GetElementsByTagName("level");
		
		XmlNode levelInfo = null;
		if(levelsList.Count > 0){
			levelInfo = levelsList.Item(0);
		}
		
		GameObject level = new GameObject();
		Level levelComponent = level.AddComponent<Level>();
		levels[buildIndex] = level;
		
		if(levelInfo != null){
			
			int w = XmlConvert.ToInt32(levelInfo.Attributes.GetNamedItem("w").Value);
			int h = XmlConvert.ToInt32(levelInfo.Attributes.GetNamedItem("h").Value);
			
			levelComponent.levelSize = w;
			levelComponent.index = buildIndex;
			
			// levelPos is in tiles and each tile is 20 world units, so a levelPos of 12 places the
			// level at world x 240.
			level.transform.position = new Vector3((levelPos * 20), level.transform.position.y, level.transform.position.z);
			
			// offset keeps the tile position that Update and the dog spawn use to convert between
			// world and level coordinates. The int cast drops any fraction in levelPos.
			levelComponent.offset = (int)levelPos;
			currentLevelPos += w;
				
			// The b, g, t and a layers all append to one tile list in document order, so later
			// layers are built after earlier ones. conn and path elements become Connection and
			// Path records with their raw coordinates.
			foreach (XmlNode o in levelInfo.ChildNodes){
				
				if (o.Name == "b"){
					levelComponent.tiles.AddRange(makeList(o.InnerText, w));
				}
				if (o.Name == "g"){
					levelComponent.tiles.AddRange(makeList(o.InnerText, w));
				}
				if (o.Name == "t"){
					levelComponent.tiles.AddRange(makeList(o.InnerText, w));
				}
				if (o.Name == "a"){
					levelComponent.tiles.AddRange(makeList(o.InnerText, w));
				}
				if (o.Name == "conn"){
					int sx = XmlConvert.ToInt32(o.Attributes.GetNamedItem("sx").Value);
					int sy = XmlConvert.ToInt32(o.Attributes.GetNamedItem("sy").Value);
					int mx = XmlConvert.ToInt32(o.Attributes.GetNamedItem("mx").Value);
					int my = XmlConvert.ToInt32(o.Attributes.GetNamedItem("my").Value);
					Level.Connection con = new Level.Connection();
					con.xStart = sx;
					con.yStart = sy;
					con.xEnd = mx;
					con.yEnd = my;
					levelComponent.connections.Add(con);
				}
				if (o.Name == "path"){
					int x = XmlConvert.ToInt32(o.Attributes.GetNamedItem("x").Value);
					int y = XmlConvert.ToInt32(o.Attributes.GetNamedItem("y").Value);
					string pts = o.Attributes.GetNamedItem("pts").Value;
					Level.Path path = new Level.Path();
					path.xStart = x;
					path.yStart = y;
					path.str = pts;
					levelComponent.paths.Add(path);
				}
			}
		
			// When allAtOnce is false the Level is returned with its data filled but nothing
			// instantiated yet.
			if(allAtOnce){
				levelComponent.buildAtOnce();
			}
		}
		return level;
	}
	
	
	/// <summary>
	/// Decodes a comma-separated layer of entries shaped like type, then '*'s, then '+'s, then an
	/// optional ':count'. Cells fill row by row: x wraps to 0 at width w and y drops by 1. For
	/// example, with w=3, "g:4,-,h" places g at (0,0), (1,0), (2,0) and (0,-1), skips (1,-1) and
	/// places h at (2,-1).
	/// </summary>
	List<Tile>	makeList(string layerXml, int w){
		List<Tile> list = new List<Tile>();
		
		string[] tilesXml = layerXml.Split(',');
		int xTemp = 0;
		int yTemp = 0;
		for(int j = 0; j < tilesXml.Length; j++){
			string[] frames = (tilesXml[j]).Split(':');
			int amount = 0;
			// Without ':' the entry covers one cell. int.Parse throws on a non-numeric count, and
			// a count of 0 or less advances no cells.
			if(frames.Length > 1){
				amount = int.Parse(frames[1]);
			}else{
				amount = 1;
			}
			string type = frames[0];
			
			int rotation = 0;
			bool flipped = false;
			// Trailing '+' characters are stripped before '*' characters, so a '+' placed before a
			// '*' is never recognised and stays in the type. An empty entry, such as one left by a
			// trailing comma, throws here when type[-1] is read.
			while(type[(type.Length-1)] == '+'){
				type = type.Substring(0, type.Length - 1);
				flipped = true;
			}
			while(type[(type.Length-1)] == '*'){
				type = type.Substring(0, type.Length - 1);
				rotation+=90;
			}
			// Star count maps to degrees: one star gives -90, two give 180, three give 90, and
			// four are left at 360.
			if(rotation == 90) rotation = -90;
			else if(rotation == 270) rotation = 90;
			for(int k = 0; k < amount; k++){
				// "-" marks an empty cell. It advances the position but adds no tile.
				if(type != "-"){
					Tile t = new Tile();
					t.type = type;
					t.xT = xTemp;
					t.yT = yTemp;
					t.rotation = rotation;
					t.flipped = flipped;
					list.Add(t);
				}
				xTemp++;
				if(xTemp >= w){
					xTemp = 0;
					yTemp--;
				}
			}
		}
		return list;
	}

	/// <summary>
	/// Instantiates tiles[currentIndex] up to, but not including, currentIndex+n into the level. It
	/// returns true once the slice reaches the end of the list, or else advances currentIndex
	/// through ref and returns false. With 25 tiles and n=10, calls build 0–9, then 10–19, then
	/// 20–24 and return true, and currentIndex is left at 20 on that last call. The type checks are
	/// separate ifs rather than else-ifs, so the prefix-based auto-tile checks at the end also run
	/// for every type.
	/// </summary>
	public bool createLayerXml(GameObject level, List<Tile> tiles, int w, int h, int buildIndex, ref int currentIndex, int n){

		Level levelComponent = level.GetComponent<Level>();

		bool isDone = false;
		int endIndex = currentIndex + n;
		if(endIndex >= tiles.Count){
			endIndex = tiles.Count;
			isDone = true;
		}

		for(int i = currentIndex; i < endIndex; i++){
			string type = tiles[i].type;
			int xT = tiles[i].xT;
			int yT = tiles[i].yT;
			int rotation = tiles[i].rotation;
			bool flipped =tiles[i].flipped;
			if(type == "grab_tile1"){
				GameObject tile = GameObject.Instantiate(instance.tile1_pref) as GameObject;
				tile.transform.parent = level.transform;
				// Grid cells become local positions 20 units apart, and z orders the layers:
				// smaller values for the dog house pad and spinner, larger values for blades, gems
				// and doors, and the largest for speed tiles and backgrounds.
				tile.transform.localPosition = new Vector3(xT * 20, yT * 20, 10);
			}
			if(type == "grab_tile2"){
				GameObject tile = GameObject.Instantiate(instance.tile2_pref) as GameObject;
				tile.transform.parent = level.transform;
				tile.transform.localPosition = new Vector3(xT * 20, yT * 20, 10);
			}
			if(type == "metal_tile"){
				GameObject tile = GameObject.Instantiate(instance.tile_metal_pref) as GameObject;
				tile.transform.parent = level.transform;
				tile.transform.localPosition = new Vector3(xT * 20, yT * 20, 10);
				levelComponent.metalTiles.Add(tile);
			}
			if(type == "dicer_tile_mid1" 
			   || type == "dicer_tile_mid2" || type == "dicer_tile_end" || type == "dicer_tile_corner"){
				GameObject tile = GameObject.Instantiate(instance.getPrefab(type)) as GameObject;
				tile.transform.parent = level.transform;
				tile.transform.localPosition = new Vector3(xT * 20, yT * 20, 10);
				tile.transform.Rotate(new Vector3(0,0,rotation));
				if(flipped){
					Vector3 s = tile.transform.localScale;
					s.x *= -1;
					tile.transform.localScale = s;
				}
				translate(tile, rotation, flipped);
			}
			if(type == "mine"){
				GameObject mine = GameObject.Instantiate(instance.mine_pref) as GameObject;
				mine.transform.parent = level.transform;
				// Mines are offset by half a tile in x and y, unlike most pieces.
				mine.transform.localPosition = new Vector3((xT * 20) + 10, ((yT * 20) - 10), 10);
				levelComponent.mines.Add(mine);
			}
			// Spawns the dog only in the current level and only if no doghouse pad has been seen
			// yet in this list. A dog cell listed after a pad cell is therefore ignored. The dog
			// is not parented to the level, so offset*20 turns its level x into world x.
			if(type == "dog" 
			   && buildIndex == GameController.currentLevelIndex 
			   && !levelComponent.dogHousePad){
				GameObject newDog = GameObject.Instantiate(instance.dog_pref) as GameObject;
				newDog.transform.position = new Vector3((xT * 20) + 10  + levelComponent.offset * 20, ((yT * 20) - 13), 10);
				dog = newDog.GetComponent<DogController>();
			}
			if(type == "pipe1" || type == "pipe2" || type == "pipe3" || type == "pipe4"){
				GameObject pipe = GameObject.Instantiate(instance.getPrefab(type)) as GameObject;
				pipe.transform.parent = level.transform;
				pipe.transform.localPosition = new Vector3(xT * 20, yT * 20, 10);
				pipe.transform.Rotate(new Vector3(0,0,rotation));
				translate(pipe, rotation, false);

				// Only pipe1 gets a PipeEnd. Here and in the other assign calls, y is passed as
				// -yT so rows count as positive numbers going down.
				if(type == "pipe1"){
					PipeEnd pipeEnd = pipe.GetComponent<PipeEnd>();
					pipeEnd.assignTile(xT, -yT, rotation);
					levelComponent.pipes.Add(pipeEnd);
				}
			}
			if(type == "spinner"){
				GameObject spinner = GameObject.Instantiate(instance.spinner_pref) as GameObject;
				spinner.transform.parent = level.transform;
				spinner.transform.localPosition = new Vector3((xT * 20), (yT * 20), 8);

				Spinner spinnerComp = spinner.GetComponent<Spinner>();
				spinnerComp.assignPos(xT, -yT);
				levelComponent.pathEntities.Add(spinnerComp);
			}
			if(type == "dice_blade"){
				GameObject blade = GameObject.Instantiate(instance.getPrefab(type)) as GameObject;
				blade.transform.parent = level.transform;
				blade.transform.localPosition = new Vector3(xT * 20, yT * 20, 15);

				DiceBlade diceBladeComp = blade.GetComponent<DiceBlade>();
				diceBladeComp.assignPos(xT, -yT);
				levelComponent.pathEntities.Add(diceBladeComp);
			}
			if(type == "gem_small"){
				// The saved key combines build index, column and positive row; for example, index
				// 3, xT 5 and yT -2 give "L3X5Y2". A non-zero value means the gem was collected,
				// so it is not spawned, but it still counts toward the level's total.
				int gemInitiallyCollected = PlayerPrefs.GetInt("L" + buildIndex + "X" + xT + "Y" + -yT);
				if(gemInitiallyCollected == 0){
					GameObject gem = GameObject.Instantiate(instance.getPrefab(type)) as GameObject;
					gem.transform.parent = level.transform;
					gem.transform.localPosition = new Vector3(xT * 20, yT * 20, 15);

					Gem gemComp = gem.GetComponent<Gem>();
					gemComp.assign(xT, -yT, false);

				}
				totalGemsInGame_debug++;
				levelComponent.totalGemsInLevel += 1;
			}
			if(type == "gem"){
				int gemInitiallyCollected = PlayerPrefs.GetInt("L" + buildIndex + "X" + xT + "Y" + -yT);
				if(gemInitiallyCollected == 0){
					// A large gem reuses the gem_small prefab, flagged through assign(…, true),
					// and counts as 5.
					GameObject gem = GameObject.Instantiate(instance.getPrefab("gem_small")) as GameObject;
					gem.transform.parent = level.transform;
					gem.transform.localPosition = new Vector3(xT * 20, yT * 20, 15);
					
					Gem gemComp = gem.GetComponent<Gem>();
					gemComp.assign(xT, -yT, true);
				}
				totalGemsInGame_debug+=5;
				levelComponent.totalGemsInLevel += 5;
			}
			if(type == "crusher_top" || type == "crusher_bottom"){
				GameObject crusher = GameObject.Instantiate(instance.getPrefab(type)) as GameObject;
				crusher.transform.parent = level.transform;
				crusher.transform.localPosition = new Vector3(xT * 20, yT * 20, 10);

				Crusher crusherComp = crusher.GetComponent<Crusher>();
				if(type == "crusher_top"){
					crusherComp.assignPos(xT, -yT, Crusher.PLACEMENT.TOP);
				}
				else if(type == "crusher_bottom"){
					crusherComp.assignPos(xT, -yT, Crusher.PLACEMENT.BOTTOM);
				}

				levelComponent.crushers.Add(crusherComp);
			}
			if(type == "flame_box" || type == "flame_body" || type == "flame_tip"){
				GameObject flame = GameObject.Instantiate(instance.getPrefab(type)) as GameObject;
				flame.transform.parent = level.transform;
				flame.transform.localPosition = new Vector3(xT * 20, yT * 20, 10);
				if(type == "flame_body" || type == "flame_tip"){
					Flame flameComp = flame.GetComponent<Flame>();
					// Flame body and tip call assignPos before the rotation and translate below
					// are applied.
					flameComp.assignPos();
				}
				flame.transform.Rotate(new Vector3(0,0,rotation));
				translate(flame, rotation, false);
			}
			if(type == "cloud"){
				GameObject cloud = GameObject.Instantiate(instance.getPrefab(type)) as GameObject;
				cloud.transform.parent = level.transform;
				cloud.transform.localPosition = new Vector3(xT * 20, yT * 20, 10);

				levelComponent.clouds.Add(cloud.GetComponent<CloudPlatform>());
			}
			if(type == "knife"){
				GameObject knife = GameObject.Instantiate(instance.getPrefab(type)) as GameObject;
				knife.transform.parent = level.transform;
				knife.transform.localPosition = new Vector3((xT * 20), (yT * 20), 10);

				knife.transform.Rotate(new Vector3(0,0,rotation));
				translate(knife, rotation, false);

				Knife knifeComp = knife.GetComponent<Knife>();
				knifeComp.assignPos(xT, -yT, rotation);

				// Knives go into both pathEntities and knives, so code working on either list sees
				// them.
				levelComponent.pathEntities.Add(knifeComp);

				levelComponent.knives.Add(knifeComp);
			}
			if(type == "door_end" || type == "door_body" || type == "door_lock"){
				GameObject door = GameObject.Instantiate(instance.getPrefab(type)) as GameObject;
				door.transform.parent = level.transform;

				if(type == "door_lock") {
					door.transform.localPosition = new Vector3((xT * 20), (yT * 20), 10);
					levelComponent.locks.Add(door);
				}

				if(type == "door_end") {
					door.transform.localPosition = new Vector3((xT * 20), (yT * 20), 14);
					Door doorComp = door.GetComponent<Door>();
					doorComp.assignPos(xT, -yT, rotation);
					levelComponent.doors.Add(doorComp);
				}

				if(type == "door_body"){
					door.transform.localPosition = new Vector3((xT * 20), (yT * 20), 15);
					levelComponent.doorBodies.Add(door);
				}

				door.transform.Rotate(new Vector3(0,0,rotation));
				
				if(flipped){
					Vector3 s = door.transform.localScale;
					s.x *= -1;
					door.transform.localScale = s;
				}
				translate(door, rotation, flipped);
			}
			if(type == "button"){
				GameObject button = GameObject.Instantiate(instance.getPrefab(type)) as GameObject;
				button.transform.parent = level.transform;
				button.transform.localPosition = new Vector3((xT * 20), (yT * 20), 17);
				
				DoorButton buttonComp = button.GetComponent<DoorButton>();
				levelComponent.buttons.Add(buttonComp);
			}
			// Both hand types share the "hand" prefab and differ only in the bool passed to
			// assign.
			if(type == "hand" || type == "hand_fork"){
				GameObject hand = GameObject.Instantiate(instance.getPrefab("hand")) as GameObject;
				hand.transform.parent = level.transform;
				hand.transform.localPosition = new Vector3((xT * 20), (yT * 20), 10);

				Hand handComp = hand.GetComponent<Hand>();
				if(type == "hand_fork"){
					handComp.assign(rotation, true);
				}else{
					handComp.assign(rotation, false);
				}

				hand.transform.Rotate(new Vector3(0,0,rotation));
				translate(hand, rotation, false);
			}
			if(type == "red_switch" || type == "blue_switch"){
				// Both switch colours share the "switch" prefab and are told apart by isRed.
				GameObject cSwitch = GameObject.Instantiate(instance.getPrefab("switch")) as GameObject;
				cSwitch.transform.parent = level.transform;
				cSwitch.transform.localPosition = new Vector3((xT * 20), (yT * 20), 10);
				
				ColourSwitch switchComp = cSwitch.GetComponent<ColourSwitch>();
				if(type == "red_switch"){
					switchComp.isRed = true;
				}else{
					switchComp.isRed = false;
				}

				levelComponent.colourSwitches.Add(switchComp);
			}
			if(type == "red_tile" || type == "blue_tile"){
				GameObject cTile = GameObject.Instantiate(instance.getPrefab(type)) as GameObject;
				cTile.transform.parent = level.transform;
				cTile.transform.localPosition = new Vector3((xT * 20), (yT * 20), 10);
				
				ColourTile tileComp = cTile.GetComponent<ColourTile>();
				if(type == "red_tile"){
					tileComp.isRed = true;
				}else{
					tileComp.isRed = false;
				}
				
				levelComponent.colourTiles.Add(tileComp);
			}
			if(type == "spikes"){
				GameObject spikes = GameObject.Instantiate(instance.getPrefab(type)) as GameObject;
				spikes.transform.parent = level.transform;
				spikes.transform.localPosition = new Vector3((xT * 20), (yT * 20), 10);

				spikes.transform.Rotate(new Vector3(0,0,rotation));
				translate(spikes, rotation, false);
			}
			if(type == "doghouse_pad"){
				GameObject housePad = GameObject.Instantiate(instance.getPrefab(type)) as GameObject;
				housePad.transform.parent = level.transform;
				housePad.transform.localPosition = new Vector3((xT * 20), (yT * 20), 5);

				DogHousePad housePadComp = housePad.GetComponent<DogHousePad>();
				levelComponent.dogHousePad = housePadComp;

				housePad.transform.Rotate(new Vector3(0,0,rotation));
				translate(housePad, rotation, false);

				// Reaching the build of a pad marks that checkpoint as reached (1) if it was 0.
				// Index 0 is forced to 2 and saved again every time it is built.
				if(checkpoints[buildIndex] == 0){
					checkpoints[buildIndex] = 1;
					PlayerPrefs.SetInt("cp" + buildIndex, 1);
					PlayerPrefs.Save();
				}

				if(buildIndex == 0){
					checkpoints[buildIndex] = 2;
					PlayerPrefs.SetInt("cp" + buildIndex, 2);
					PlayerPrefs.Save();
				}

				// Pad data is stored on the level before the dog placement below, so later dog
				// cells in this list are skipped by the dog check above.
				levelComponent.dogHousePad.setDisplayNumber(buildIndex);

				if(buildIndex == currentLevelIndex){

					// The dog is placed 15 units right of the pad's x and 7 up. A newly spawned
					// dog gets 9 more units of height when a basket was already built earlier in
					// this list. An existing dog is moved without that extra height.
					if(!dog){
						GameObject newDog = GameObject.Instantiate(instance.dog_pref) as GameObject;
						dog = newDog.GetComponent<DogController>();
						if(levelComponent.dogBasket){
							dog.transform.localPosition = new Vector3((xT * 20) + 15 + levelComponent.offset * 20, ((yT * 20) + 9 + 7), 10);
						}else{
							dog.transform.localPosition = new Vector3((xT * 20) + 15 + levelComponent.offset * 20, ((yT * 20) + 7), 10);
						}
					}else{
						dog.transform.localPosition = new Vector3((xT * 20) + 15 + levelComponent.offset * 20, ((yT * 20) + 7), 10);
					}

					housePad.GetComponent<DogHousePad>().setActivated(true);
					
				}
			}
			if(type == "doghouse"){
				GameObject houseBig = GameObject.Instantiate(instance.getPrefab(type)) as GameObject;
				houseBig.transform.parent = level.transform;
				houseBig.transform.localPosition = new Vector3((xT * 20), (yT * 20), 10);
				levelComponent.dogHouse = houseBig;

				houseBig.transform.Rotate(new Vector3(0,0,rotation));
				translate(houseBig, rotation, false);
			}
			if(type == "doghouse_big"){
				GameObject houseBig = GameObject.Instantiate(instance.getPrefab(type)) as GameObject;
				houseBig.transform.parent = level.transform;
				houseBig.transform.localPosition = new Vector3((xT * 20), (yT * 20), 5);

			}
			if(type == "dog_basket"){
				GameObject basket = GameObject.Instantiate(instance.getPrefab(type)) as GameObject;
				basket.transform.parent = level.transform;
				basket.transform.localPosition = new Vector3((xT * 20), (yT * 20), 10);

				levelComponent.dogBasket = basket;
			}
			if(type == "flip_tile"){
				GameObject flipTile = GameObject.Instantiate(instance.getPrefab(type)) as GameObject;
				flipTile.transform.parent = level.transform;
				flipTile.transform.localPosition = new Vector3((xT * 20), (yT * 20), 10);
				
				FlipTile flipTileComp = flipTile.GetComponent<FlipTile>();
				flipTileComp.assignType(false, false);
			}
			if(type == "flip_tile_arrow"){
				GameObject flipTile = GameObject.Instantiate(instance.getPrefab("flip_tile")) as GameObject;
				flipTile.transform.parent = level.transform;
				flipTile.transform.localPosition = new Vector3((xT * 20), (yT * 20), 10);
				
				FlipTile flipTileComp = flipTile.GetComponent<FlipTile>();
				flipTileComp.assignType(true, flipped);

				if(flipped){
					Vector3 s = flipTile.transform.localScale;
					s.x *= -1;
					flipTile.transform.localScale = s;
				}
				translate(flipTile, rotation, flipped);
			}
			if(type == "speed_tile1" || type == "speed_tile2" || type == "speed_cloud1" || type == "speed_cloud2" || type == "speed_cloud3"){
				GameObject speedTile = GameObject.Instantiate(instance.getPrefab(type)) as GameObject;
				speedTile.transform.parent = level.transform;
				speedTile.transform.localPosition = new Vector3((xT * 20), (yT * 20), 30);

				speedTile.transform.Rotate(new Vector3(0,0,rotation));
				translate(speedTile, rotation, false);
			}
			if(type == "key"){
				GameObject key = GameObject.Instantiate(instance.getPrefab(type)) as GameObject;
				key.transform.parent = level.transform;
				key.transform.localPosition = new Vector3((xT * 20), (yT * 20), 10);

				Key keyComp = key.GetComponent<Key>();
				levelComponent.keys.Add(keyComp);
			}
			// Auto tiles are recognised by prefix. Names longer than 6 characters starting with
			// "ground" or "girder" go here, and "back" applies only to names of 5 or 6 characters
			// because of the else. For example, "ground12" uses groundSprites[11].
			if(type.Length > 6){
				string tag = type.Substring(0, 6);
				if(tag == "ground"){
					GameObject autoTile = createAutoTile(1, type, flipped);
					autoTile.transform.parent = level.transform;
					autoTile.transform.localPosition = new Vector3((xT * 20), (yT * 20), 10);
					
					autoTile.transform.Rotate(new Vector3(0,0,rotation));
					translate(autoTile, rotation, false);
				}
				if(tag == "girder"){
					GameObject autoTile = createAutoTile(3, type, flipped);
					autoTile.transform.parent = level.transform;
					autoTile.transform.localPosition = new Vector3((xT * 20), (yT * 20), 25);
					
					autoTile.transform.Rotate(new Vector3(0,0,rotation));
					if(flipped){
						Vector3 s = autoTile.transform.localScale;
						s.x *= -1;
						autoTile.transform.localScale = s;
					}
					translate(autoTile, rotation, flipped);
				}
			}else if(type.Length > 4){
				string tag = type.Substring(0, 4);
				if(tag == "back"){
					GameObject autoTile = createAutoTile(2, type, flipped);
					autoTile.transform.parent = level.transform;
					// back22 is placed one z unit apart from the other background tiles (39
					// instead of 40).
					if(type == "back22"){
						autoTile.transform.localPosition = new Vector3((xT * 20), (yT * 20), 39);
					}else{
						autoTile.transform.localPosition = new Vector3((xT * 20), (yT * 20), 40);
					}

					autoTile.transform.Rotate(new Vector3(0,0,rotation));
					translate(autoTile, rotation, false);
				}
			}

		}
		if(isDone) {
			return true;
		}else{
			currentIndex = endIndex;
			return false;
		}
	}

	// Update is called once per frame
	void	Update(){

		// Runs before the dog check below, so the level select can still open when there is no
		// dog.
		if(openLevelSelectTimer > 0){
			openLevelSelectTimer ++;
			if(openLevelSelectTimer == 20){
				openLevelSelectTimer = 0;
				instance.ui.levelSelect.activate();
			}
		}

		// Without a dog, or a dog with no body parts, the level tracking, camera, UI update and
		// pause input below are all skipped.
		if(dog == null || dog.bodyParts.Count == 0){
			return;
		}

		//track current level
		if(dog.transform.position.x - getCurrentLevel().offset * 20 > getCurrentLevel().levelSize * 20){
			currentLevelIndex ++;
			if(currentLevelIndex + 2 < levelParameters.Length){//load the level after next and set the previous previous level to be disabled
				
				// The level two ahead is built lazily, right after the level one ahead. It is not
				// built at once here, and the level three behind is disabled. This keeps five
				// consecutive levels active around the dog.
				if(levels[currentLevelIndex + 2] == null){
					createLevelXml(currentLevelIndex + 2, levels[currentLevelIndex + 1].GetComponent<Level>().offset + levels[currentLevelIndex + 1].GetComponent<Level>().levelSize);
				}

				levels[currentLevelIndex + 2].SetActive(true);
				
				if(currentLevelIndex - 3 >= 0){
					levels[currentLevelIndex - 3].SetActive(false);
				}
			}

			dogHousePassedInLevel = false;
		}else{
			if(currentLevelIndex > 0){
				// The dog has moved left of the current level's left edge.
				if(dog.transform.position.x - getCurrentLevel().offset * 20 < 0){
					currentLevelIndex --;
					if(currentLevelIndex - 2 >= 0){
						if(levels[currentLevelIndex - 2] == null){
							// The missing level is first built at position 0 and then moved so its
							// right edge meets the next level's left edge. For example, if the
							// next level's offset is 10 and this width is 25, x becomes
							// 200-500=-300 and offset becomes -15. Because this path also adds the
							// width to currentLevelPos, a later forward placement does not rely on
							// that value.
							createLevelXml(currentLevelIndex - 2, 0);
							levels[currentLevelIndex - 2].transform.position = new Vector3(levels[currentLevelIndex - 1].GetComponent<Level>().offset * 20 - levels[currentLevelIndex - 2].GetComponent<Level>().levelSize * 20, levels[currentLevelIndex - 2].transform.position.y, levels[currentLevelIndex - 2].transform.position.z);
							levels[currentLevelIndex - 2].GetComponent<Level>().offset = (int)((levels[currentLevelIndex - 2].transform.position.x)/20);
						}

						levels[currentLevelIndex - 2].SetActive(true);
						
						if(currentLevelIndex + 3 < levelParameters.Length){
							levels[currentLevelIndex + 3].SetActive(false);
						}
					}
				}
			}
		}

		//for achievemnts
		if(!dogHousePassedInLevel && getLevel(currentLevelIndex).dogHousePad){
			if(dog.transform.position.x > getLevel(currentLevelIndex).dogHousePad.transform.position.x){
				int levelNum = LevelSelect.getCheckpointDisplayNumber(currentLevelIndex);
				if(levelNum >= 50){
					Debug.Log("REPORT ACHIEVEMENT: REACH_DOGHOUSE_50");
					Achievements.report(Achievements.ACHIEVEMENTS.REACH_DOGHOUSE_50);
				}
				if(levelNum >= 40){
					Debug.Log("REPORT ACHIEVEMENT: REACH_DOGHOUSE_40");
					Achievements.report(Achievements.ACHIEVEMENTS.REACH_DOGHOUSE_40);
				}
				if(levelNum >= 30){
					Debug.Log("REPORT ACHIEVEMENT: REACH_DOGHOUSE_30");
					Achievements.report(Achievements.ACHIEVEMENTS.REACH_DOGHOUSE_30);
				}
				if(levelNum >= 20){
					Debug.Log("REPORT ACHIEVEMENT: REACH_DOGHOUSE_20");
					Achievements.report(Achievements.ACHIEVEMENTS.REACH_DOGHOUSE_20);
				}
				if(levelNum >= 10){
					Debug.Log("REPORT ACHIEVEMENT: REACH_DOGHOUSE_10");
					Achievements.report(Achievements.ACHIEVEMENTS.REACH_DOGHOUSE_10);
				}
				if(levelNum >= 5){
					Debug.Log("REPORT ACHIEVEMENT: REACH_DOGHOUSE_5");
					Achievements.report(Achievements.ACHIEVEMENTS.REACH_DOGHOUSE_5);
				}

				dogHousePassedInLevel = true;
			}
		}

		Vector3 targetPos = dog.getCameraCenterPosition();
		if(currentLevelIndex == 0){
			// In level 0 the camera target is never less than 215 units right of the level's left
			// edge.
			if(targetPos.x - levels[0].GetComponent<Level>().offset * 20< 215){
				targetPos.x = 215 + levels[0].GetComponent<Level>().offset * 20;
			}
		}
		if(cameraPanForDeath){
			targetPos.x = cameraPosForDeath;
		}

		// The vertical camera position is fixed, and only x follows the target.
		targetPos.y = -170;
		targetPos.z = Camera.main.transform.position.z;
		// During the first 6 fixed ticks the camera jumps straight to the target. After that it
		// closes 15% of the remaining gap each frame; a gap of 100 shrinks to 85, then to 72.25.
		if(timer < 6){
			Camera.main.transform.position = targetPos;
		}
		float ex = 0.15f;
		float adjustmentX = (targetPos.x - Camera.main.transform.position.x) * ex;
		Camera.main.transform.position = new Vector3(Camera.main.transform.position.x + adjustmentX, targetPos.y, Camera.main.transform.position.z);

		// The sine has a period of about 5.6 fixed ticks. Each amplitude drops by 0.15 per frame,
		// so a shake of 3 lasts 20 frames. The offset stays in the camera position, so the next
		// frame's easing starts from the shaken spot.
		if(screenShakeXValue > 0 || screenShakeYValue > 0){
			Vector3 pos = new Vector3(0,0,0);
			pos.x = Mathf.Sin(timer * 3.14f/2.8f) * screenShakeXValue;
			pos.y = Mathf.Sin(timer * 3.14f/2.8f) * screenShakeYValue;
			Camera.main.transform.position += pos;

			screenShakeXValue -= 0.15f;
			if(screenShakeXValue < 0){
				screenShakeXValue = 0;
			}
			screenShakeYValue -= 0.15f;
			if(screenShakeYValue < 0){
				screenShakeYValue = 0;
			}
		}
		
		ui.customUpdate();

		if(ui.cogButton.isPressed()){
			ui.pauseMenu.open();
		}
		
		if(Input.GetKeyDown(KeyCode.Escape)){
			ui.pauseMenu.open();
		}
	}

	void	FixedUpdate(){

		// FixedUpdate does not run while Time.timeScale is 0, so timer stops counting during
		// pauseGame.
		timer ++;
	}

	public void pauseGame(){
		// Update still runs at timeScale 0; only time-scaled motion and FixedUpdate stop.
		Time.timeScale = 0;
	}
	public void unpauseGame(){
		Time.timeScale = 1;
	}

	/// <summary>
	/// The new amplitudes replace any shake still running rather than adding to it. A yValue of -1
	/// means "copy xValue", so a y amplitude of exactly -1 cannot be requested.
	/// </summary>
	public void	screenShake(float xValue, float yValue = -1){
		screenShakeXValue = xValue;
		if(yValue == -1){
			screenShakeYValue = screenShakeXValue;
		}else{
			screenShakeYValue = yValue;
		}
	}
	
	/// <summary>
	/// Snaps to the nearest multiple of 20. Mathf.Round sends halves to the even integer, so 30
	/// becomes 40 and 50 also becomes 40.
	/// </summary>
	public static Vector2 getGridSnapPosition(float xp, float yp){
		float px = Mathf.Round((xp)/20) * 20;
		float py = Mathf.Round((yp)/20) * 20;
		return new Vector2(px, py);
	}
	
	/// <summary>
	/// Truncates toward zero and negates y to give a positive row: (45, -65) becomes (2, 3), and x
	/// -5 becomes column 0, not -1.
	/// </summary>
	public static Vector2 getGridTilePosition(float xp, float yp){
		float px = (int)(xp/20);
		float py = -(int)(yp/20);
		return new Vector2(px,py);
	}

	/// <summary>
	/// Adds a fixed shift per rotation: 90 gives (0,-20), -90 gives (20,0) and 180 gives (20,-20).
	/// A mirrored piece gets an extra shift as well; for example, a mirrored piece at 0 gets
	/// (20,0), and one at 180 ends up at (0,-20). Other angles, including 360, get no shift.
	/// </summary>
	public void	translate(GameObject obj, int rotation, bool flipped){
		float xo = 0;
		float yo = 0;
		if(rotation == 90){
			xo = 0;
			yo = -20;
		}
		if(rotation == -90){
			xo = 20;
			yo = 0;
		}
		if(rotation == 180){
			xo = 20;
			yo = -20;
		}
		if(flipped){
			if(rotation == 0){
				xo += 20;
				yo += 0;
			}
			if(rotation == 90){
				xo += 0;
				yo += 20;
			}
			if(rotation == 180){
				xo -= 20;
				yo += 0;
			}
			if(rotation == -90){
				xo += 0;
				yo += -20;
			}
		}
		obj.transform.localPosition += new Vector3(xo, yo, 0);
	}

	/// <summary>
	/// The slot must already hold a created level, or the null reference throws
	/// NullReferenceException.
	/// </summary>
	public static Level getCurrentLevel(){
		return levels[currentLevelIndex].GetComponent<Level>();
	}
	public static Level getLevel(int index){
		return levels[index].GetComponent<Level>();
	}
	
	/// <summary>
	/// The number after the prefix is a 1-based sprite index, clamped at the top. For example,
	/// "ground3" uses groundSprites[2], and "ground99" with 10 sprites uses the last one. A
	/// non-numeric suffix makes Int32.Parse throw FormatException, and "ground0" gives index -1.
	/// Ground tiles use tile2_pref, while background and girder tiles use backTile_pref.
	/// </summary>
	public GameObject	createAutoTile(int type, string name, bool flipped = false){
		string sub = string.Empty;
		Sprite[] spriteArray = null;
		GameObject tile = null;
		
		if(type == 1){//ground
			sub = name.Remove(0, 6);
			spriteArray = groundSprites;
			tile = GameObject.Instantiate(tile2_pref) as GameObject;
		}
		if(type == 2){//background
			sub = name.Remove(0, 4);
			spriteArray = backgroundSprites;
			tile = GameObject.Instantiate(backTile_pref) as GameObject;
		}
		if(type == 3){//girder
			sub = name.Remove(0, 6);
			spriteArray = girderSprites;
			tile = GameObject.Instantiate(backTile_pref) as GameObject;
		}
		
		int index = System.Int32.Parse(sub);
		index-=1;
		if(index > spriteArray.Length-1){
			index = spriteArray.Length-1;
		}
		
		SpriteRenderer sr = tile.renderer as SpriteRenderer;
		sr.sprite = spriteArray[index];
		
		return tile;
	}
	
	/// <summary>
	/// Linear search that returns the first prefab with that exact name. Both "-" and an unknown
	/// name return null.
	/// </summary>
	public	GameObject	getPrefab(string name){
		if(name == "-") return null;
		for(int i = 0; i < prefabs.Length; i++){
			if(prefabs[i].name == name){
				return prefabs[i];
			}
		}
		return null;
	}

	/// <summary>
	/// Every index in levelParameters must already have a created level, or reading levels[i]
	/// throws NullReferenceException. The values are joined with commas and ended with a newline
	/// before logging.
	/// </summary>
	public void generateLevelParameters(){//debug
		string info = "";
		for(int i = 0; i < levelParameters.Length; i++){
			Level level = levels[i].GetComponent<Level>();
			int cost = level.totalGemsInLevel;
			info += cost;

			if(i < levelParameters.Length - 1){
				info += ",";
			}
		}
		info += '\n';
		Debug.Log(info);
	}
}
