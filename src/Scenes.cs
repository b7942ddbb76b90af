/*
 * The scenes and prefabs that the editor would have made, built in code: "Title", "Game" and
 * "Ending", and every prefab the game instantiates, with their components, children, colliders,
 * tags and layers wired as the scripts read them. Art is blank placeholder sprites, one array
 * entry for each frame the scripts index.
 */
using UnityEngine;
using System.Collections.Generic;

public static class Scenes {
	
	/// <summary>
	/// Layer of flip tiles; the dog's and the spinner's ground masks below leave out this layer and
	/// UI_LAYER.
	/// </summary>
	public const int FLIP_TILE_LAYER = 8;
	/// <summary>
	/// 5 is the layer Unity reserves for UI; every button made by button() goes on it.
	/// </summary>
	public const int UI_LAYER = 5;
	
	public static void register(){
		Host.DeclareLayer("FlipTile", FLIP_TILE_LAYER);
		// Registering only stores the builder; Host.LoadScene runs it later, after destroying the
		// old scene's non-persistent roots.
		Host.RegisterScene("Title", buildTitle);
		Host.RegisterScene("Game", buildGame);
		Host.RegisterScene("Ending", buildEnding);
	}
	
	// helpers
	
	static GameObject obj(string name, Transform parent = null, float x = 0, float y = 0){
		GameObject g = new GameObject(name);
		if(parent != null){
			g.transform.parent = parent;
		}
		// The parent is set first, so x and y are local to it: obj("a", p, 15, -10) sits 15 right
		// of and 10 below p's origin, in p's units.
		g.transform.localPosition = new Vector3(x, y, 0);
		return g;
	}
	
	static Sprite[] sprites(string name, int count){
		Sprite[] list = new Sprite[count];
		for(int i = 0; i < count; i++){
			// Blank frames named by index: sprites("gem", 3) gives gem_0, gem_1 and gem_2.
			list[i] = new Sprite(){name = name + "_" + i};
		}
		return list;
	}
	
	static SpriteRenderer image(GameObject g){
		SpriteRenderer sr = g.AddComponent<SpriteRenderer>();
		sr.sprite = new Sprite(){name = g.name};
		return sr;
	}
	
	static GameObject sprite(string name, Transform parent = null, float x = 0, float y = 0){
		GameObject g = obj(name, parent, x, y);
		image(g);
		return g;
	}
	
	static BoxCollider2D box(GameObject g, float w, float h, float ox, float oy){
		BoxCollider2D b = g.AddComponent<BoxCollider2D>();
		b.size = new Vector2(w, h);
		b.offset = new Vector2(ox, oy);
		return b;
	}
	
	// a tile: its origin at the top-left corner, 20 x 20
	static GameObject tile(string name, string tag = "Untagged", int layer = 0){
		GameObject g = sprite(name);
		// A 20 x 20 box centred at (10, -10) covers local x from 0 to 20 and y from -20 to 0.
		box(g, 20, 20, 10, -10);
		g.tag = tag;
		g.layer = layer;
		return g;
	}
	
	static ButtonComponent button(string name, Transform parent, float x, float y){
		GameObject g = sprite(name, parent, x, y);
		// ButtonComponent.isPressed needs this collider and hit-tests the mouse against it; the 24
		// x 24 box reaches 12 units each way from the origin.
		box(g, 24, 24, 0, 0);
		g.layer = UI_LAYER;
		return g.AddComponent<ButtonComponent>();
	}
	
	static TextComponent number(string name, Transform parent, float x, float y){
		GameObject g = obj(name, parent, x, y);
		// The TextMesh goes on first because TextComponent.setValue looks it up on this object at
		// every call.
		g.AddComponent<TextMesh>();
		return g.AddComponent<TextComponent>();
	}
	
	static UIDog uiDog(string name, Transform parent){
		GameObject g = obj(name, parent);
		UIDog dog = g.AddComponent<UIDog>();
		dog.butt = sprite("butt", g.transform);
		dog.torso = sprite("torso", g.transform);
		dog.face = sprite("face", g.transform);
		// Starts inactive: its Awake is held back until something activates it, and every button
		// put under it reports no press while it stays inactive.
		g.SetActive(false);
		return dog;
	}
	
	static Camera camera(){
		GameObject g = obj("Main Camera");
		// The tag Unity uses to pick Camera.main, through which ButtonComponent and Program map
		// between screen and world.
		g.tag = "MainCamera";
		g.transform.localPosition = new Vector3(0, -170, -10);
		Camera c = g.AddComponent<Camera>();
		// In Unity's terms the orthographic size is half the view height, so the view is 212 units
		// tall.
		c.orthographicSize = 106;
		return c;
	}
	
	static TransitionController transition(Transform parent){
		GameObject g = obj("transition", parent, 0, 0);
		TransitionController t = g.AddComponent<TransitionController>();
		t.cover = sprite("cover", g.transform);
		// Its colour and visibility are set by TransitionController.setOpacity, which hides it at
		// opacity 0.
		t.cover.transform.localScale = new Vector3(400, 300, 1);
		// The banner dog starts inactive; fadeIn opens it when useDog is set.
		t.dog = uiDog("banner", g.transform);
		return t;
	}
	
	// scenes
	
	static void buildTitle(){
		Camera cam = camera();
		
		GameObject settings = obj("GlobalSettings");
		settings.AddComponent<GlobalSettings>().characterSprites = new Sprite[0];
		obj("SoundManager").AddComponent<SoundManager>();
		obj("AdsManager").AddComponent<AdsManager>();
		obj("CrossPromotion").AddComponent<CrossPromotion>();
		GameObject listeners = obj("NativeListener");
		listeners.AddComponent<IcentivizedAdListener>();
		listeners.AddComponent<InAppPurchaseListener>();
		// The only object marked persistent here, so Host.LoadScene keeps it and both listeners
		// across scene loads; the other roots built here go with the next LoadScene unless their
		// own scripts mark them.
		Object.DontDestroyOnLoad(listeners);
		
		TransitionController t = transition(cam.transform);
		
		GameObject titleObj = sprite("title", cam.transform, 0, 40);
		TitleScreen title = titleObj.AddComponent<TitleScreen>();
		title.cog = button("cog", cam.transform, 143, 90);
		title.playButton = button("play", cam.transform, 0, -40);
		// TitleScreen fades through this with stay false, so the Game scene's own transition fades
		// out by itself on start.
		title.transition = t;
		
		GameObject popupObj = sprite("popup", cam.transform, 0, 0);
		// The popup's parts are siblings under the camera, not children of the popup object, and
		// all four start with their renderers off.
		popupObj.renderer.enabled = false;
		PopupController popup = popupObj.AddComponent<PopupController>();
		popup.overlay = sprite("overlay", cam.transform);
		popup.overlay.renderer.enabled = false;
		popup.frame = sprite("frame", cam.transform);
		popup.frame.renderer.enabled = false;
		popup.closeButton = sprite("close", cam.transform, 120, 80);
		popup.closeButton.renderer.enabled = false;
		// The close button gets a 24 x 24 box like button() gives, but no ButtonComponent and no
		// UI layer.
		box(popup.closeButton, 24, 24, 0, 0);
		popup.closeButtonStates = sprites("close_button", 2);
		popup.titleScreen = title;
	}
	
	static void buildEnding(){
		Camera cam = camera();
		// Its Start turns the cover fully black and, unless the previous fade asked to stay, fades
		// it out.
		transition(cam.transform);
		sprite("ending", cam.transform).AddComponent<Ending>();
	}
	
	static void buildGame(){
		Camera cam = camera();
		
		GameObject gameObj = obj("GameController");
		GameController game = gameObj.AddComponent<GameController>();
		// Read while the scene is still being built, before any script added here has had Awake,
		// so it takes whatever SoundManager.instance already holds.
		game.soundManager = SoundManager.instance;
		game.ui = buildUI(cam.transform);
		// Under the UI root, so UIController.customUpdate scales the transition along with the UI.
		game.transition = transition(game.ui.transform);
		game.impact = sprite("impact");
		
		GameObject backObj = obj("background", cam.transform, 0, 0);
		Background background = backObj.AddComponent<Background>();
		background.img1 = sprite("img1", backObj.transform, -320, 0);
		background.img2 = sprite("img2", backObj.transform, 0, 0);
		background.img3 = sprite("img3", backObj.transform, 320, 0);
		
		game.groundSprites = sprites("ground", 10);
		game.backgroundSprites = sprites("back", 30);
		game.girderSprites = sprites("girder", 10);
		game.mineSprites = sprites("mine", 15);
		game.metalTileSprites = sprites("metal_tile", 16);
		game.dogBodyOutlinedMidSprite1 = new Sprite(){name = "body_outline_mid1"};
		game.dogBodyOutlinedMidSprite2 = new Sprite(){name = "body_outline_mid2"};
		game.dogBodyTopMidSprite1 = new Sprite(){name = "body_top_mid1"};
		game.dogBodyTopMidSprite2 = new Sprite(){name = "body_top_mid2"};
		game.dogBodyHighlightMidSprite1 = new Sprite(){name = "body_highlight_mid1"};
		game.dogBodyHighlightMidSprite2 = new Sprite(){name = "body_highlight_mid2"};
		game.dogBodyHighlightMidSprite3 = new Sprite(){name = "body_highlight_mid3"};
		game.dogBodyHighlightMidSprite4 = new Sprite(){name = "body_highlight_mid4"};
		
		// Everything made inside Host.Asset is an asset: it is not listed among scene objects, so
		// GameObject.Find can't see it, and its scripts never Awake or update; only copies made by
		// Instantiate run. The returned game is not used here.
		Host.Asset(() => { buildPrefabs(game); return game; });
	}
	
	static UIController buildUI(Transform cam){
		GameObject uiObj = obj("ui", cam, 0, 0);
		// Local z 10 puts the UI at world z 0, since the camera sits at z -10.
		uiObj.transform.localPosition = new Vector3(0, 0, 10);
		UIController ui = uiObj.AddComponent<UIController>();
		Transform root = uiObj.transform;
		
		ui.cogButton = button("cog", root, 0, 0);
		ui.gemCounter = obj("gem counter", root);
		// Sits 20 right of and 10 below the counter; CheckpointMenu.pay writes the new gem total
		// here.
		ui.gemCount = number("gem count", ui.gemCounter.transform, 20, -10);
		ui.extraButtons = obj("extra buttons", root);
		
		// Both tutorial panels carry Tutorial, which hides them at Start once the tutorial has
		// been seen.
		ui.tutorial = sprite("tutorial", root, 0, 40).AddComponent<Tutorial>();
		ui.tutorialKeys = sprite("tutorial keys", root, 0, -40).AddComponent<Tutorial>();
		
		// A banner dog built inactive; its five buttons sit in a row 50 apart, from -100 to 100.
		ui.pauseMenu = uiDog("pause menu", root);
		Transform menu = ui.pauseMenu.transform;
		ui.resumeButton = button("resume", menu, -100, 0);
		ui.restartButton = button("restart", menu, -50, 0);
		ui.levelsButton = button("levels", menu, 0, 0);
		ui.musicButton = button("music", menu, 50, 0);
		ui.sfxButton = button("sfx", menu, 100, 0);
		
		GameObject cpObj = sprite("checkpoint menu", root);
		CheckpointMenu checkpoint = cpObj.AddComponent<CheckpointMenu>();
		checkpoint.cost = number("cost", cpObj.transform, 0, 30);
		checkpoint.payButton = button("pay", cpObj.transform, -60, -20);
		checkpoint.videoButton = button("video", cpObj.transform, 0, -20);
		checkpoint.closeButton = button("close", cpObj.transform, 60, -20);
		// Inactive until CheckpointMenu.open activates it, so its Update and buttons do nothing
		// before then.
		cpObj.SetActive(false);
		ui.checkpoint = checkpoint;
		
		GameObject lsObj = sprite("level select", root);
		LevelSelect levelSelect = lsObj.AddComponent<LevelSelect>();
		levelSelect.closeButton = button("close", lsObj.transform, 140, -90);
		ButtonComponent entry = button("doghouse", lsObj.transform, 0, 0);
		// LevelSelect.activate writes each entry's number through this TextComponent.
		entry.gameObject.AddComponent<TextMesh>();
		entry.gameObject.AddComponent<TextComponent>();
		// The template stays inactive, so it never takes a press itself; clones copy its inactive
		// flag and start unparented, which is why LevelSelect.activate parents and activates each
		// one.
		entry.gameObject.SetActive(false);
		levelSelect.entryTemplate = entry.gameObject;
		lsObj.SetActive(false);
		ui.levelSelect = levelSelect;
		
		return ui;
	}
	
	// prefabs
	
	static void buildPrefabs(GameController game){
		// Prefabs added to this list become game.prefabs in the order added; those kept in their
		// own fields, such as tile1_pref and spinner_pref, are left out.
		List<GameObject> named = new List<GameObject>();
		
		game.tile1_pref = tile("grab_tile1");
		game.tile2_pref = tile("grab_tile2");
		game.tile_metal_pref = tile("metal_tile", "metal");
		game.backTile_pref = sprite("back_tile");
		
		game.mine_pref = sprite("mine");
		box(game.mine_pref, 16, 16, 0, 0);
		game.mine_pref.tag = "deadly";
		
		foreach(string name in new string[]{"dicer_tile_mid1", "dicer_tile_mid2", "dicer_tile_end", "dicer_tile_corner", "spikes"}){
			named.Add(tile(name, "deadly"));
		}
		foreach(string name in new string[]{"pipe2", "pipe3", "pipe4"}){
			named.Add(tile(name));
		}
		
		// a pipe end is a mouth two tiles tall, facing left before it is turned; only its back
		// takes the dog in, so a body leaving it from the middle of the tile is clear of it
		GameObject pipe = sprite("pipe1");
		// Covers local x 14 to 20 and y -40 to 0: the right-hand 6 units of a 20-wide tile, two
		// tiles down.
		box(pipe, 6, 40, 17, -20);
		pipe.tag = "teleporter";
		pipe.AddComponent<PipeEnd>();
		named.Add(pipe);
		
		GameObject padObj = sprite("doghouse_pad");
		// The pad's box covers x 0 to 30 and y -20 to 0, one and a half tiles wide.
		box(padObj, 30, 20, 15, -10);
		padObj.tag = "doghouse";
		named.Add(padObj);
		DogHousePad pad = padObj.AddComponent<DogHousePad>();
		pad.doghouseSrites = sprites("doghouse", 38);
		pad.dogBasketSprites = sprites("dog_basket", 32);
		// The number hangs 20 above the pad's origin, over the middle of its 30-unit width.
		pad.number = number("number", pad.transform, 15, 20);
		
		named.Add(sprite("doghouse"));
		named.Add(sprite("dog_basket"));
		
		GameObject bigHouse = sprite("doghouse_big");
		bigHouse.AddComponent<BigDogHouse>().rainbow = sprite("rainbow", bigHouse.transform);
		named.Add(bigHouse);
		
		GameObject gem = sprite("gem_small");
		Gem gemComp = gem.AddComponent<Gem>();
		gemComp.gemSprites = sprites("gem", 6);
		gemComp.bigGemSprites = sprites("gem_big", 6);
		gemComp.collectSprites = sprites("gem_collect", 11);
		gemComp.bigCollectSprites = sprites("gem_big_collect", 11);
		gemComp.keyCollect = sprite("collect", gem.transform);
		named.Add(gem);
		
		GameObject key = sprite("key");
		Key keyComp = key.AddComponent<Key>();
		keyComp.sprites = sprites("key", 9);
		keyComp.collectSprites = sprites("key_collect", 11);
		keyComp.keyCollect = sprite("collect", key.transform);
		named.Add(key);
		
		foreach(string name in new string[]{"crusher_top", "crusher_bottom"}){
			GameObject crusher = sprite(name);
			if(name == "crusher_bottom"){
				// Only the bottom crusher gets a box, 60 x 40, covering x 0 to 60 and y -40 to 0.
				box(crusher, 60, 40, 30, -20);
			}
			Crusher crusherComp = crusher.AddComponent<Crusher>();
			crusherComp.puffSprites = sprites("puff", 14);
			crusherComp.puffs = new GameObject[4];
			for(int i = 0; i < 4; i++){
				// Four puffs in a row 13 apart, at x 10, 23, 36 and 49, all 38 below the origin.
				crusherComp.puffs[i] = sprite("puff", crusher.transform, 10 + i * 13, -38);
			}
			named.Add(crusher);
		}
		
		GameObject flameBox = tile("flame_box");
		FlameBox flameBoxComp = flameBox.AddComponent<FlameBox>();
		flameBoxComp.sprites = sprites("flame_box", 5);
		flameBoxComp.ignition = sprite("ignition", flameBox.transform);
		named.Add(flameBox);
		foreach(string name in new string[]{"flame_body", "flame_tip"}){
			// Flame body and tip are tagged deadly; the flame box itself is not.
			GameObject flame = tile(name, "deadly");
			flame.AddComponent<Flame>().sprites = sprites(name, 5);
			named.Add(flame);
		}
		
		GameObject cloud = tile("cloud", "cloud");
		CloudPlatform cloudComp = cloud.AddComponent<CloudPlatform>();
		cloudComp.sprites = sprites("cloud", 12);
		cloudComp.particleSprites = sprites("cloud_particle", 6);
		cloudComp.particles = new GameObject[4];
		for(int i = 0; i < 4; i++){
			// All four particles start at the centre of the cloud's tile.
			cloudComp.particles[i] = sprite("particle", cloud.transform, 10, -10);
		}
		named.Add(cloud);
		
		GameObject knife = sprite("knife");
		Knife knifeComp = knife.AddComponent<Knife>();
		knifeComp.bladeStretch = sprite("blade stretch", knife.transform, 10, 0);
		knifeComp.bladeEnd = sprite("blade end", knife.transform, 10, 0);
		// The knife's collider field gets an empty transform 2 below the blade end: a point, not a
		// Collider2D.
		knifeComp.collider = obj("blade tip", knifeComp.bladeEnd.transform, 0, -2).transform;
		named.Add(knife);
		
		GameObject doorEnd = tile("door_end");
		Door door = doorEnd.AddComponent<Door>();
		door.sprites = sprites("door_end", 2);
		door.bodySprite = new Sprite(){name = "door_body"};
		door.lockSprites = sprites("door_lock", 10);
		door.clangSprites = sprites("clang", 8);
		door.clang = sprite("clang", doorEnd.transform);
		door.lockParticles = new GameObject[]{sprite("lock particle", doorEnd.transform), sprite("lock particle", doorEnd.transform)};
		named.Add(doorEnd);
		named.Add(tile("door_body"));
		named.Add(tile("door_tip"));
		named.Add(sprite("door_lock"));
		
		GameObject doorButton = sprite("button");
		doorButton.AddComponent<DoorButton>().sprites = sprites("button", 2);
		named.Add(doorButton);
		
		GameObject hand = sprite("hand");
		box(hand, 14, 14, 0, 0);
		// The hand is the only prefab here with a Rigidbody2D, so Host.Frame steps its active
		// copies each frame while time runs.
		hand.AddComponent<Rigidbody2D>();
		Hand handComp = hand.AddComponent<Hand>();
		handComp.typeSprites = sprites("hand", 2);
		handComp.clangSprites = sprites("clang", 8);
		handComp.knifeCenter = obj("knife center", hand.transform, 5, -5).transform;
		handComp.handCenter = obj("hand center", hand.transform, -3, 3).transform;
		named.Add(hand);
		named.Add(sprite("clang"));
		
		GameObject colourSwitch = tile("switch", "switch");
		ColourSwitch switchComp = colourSwitch.AddComponent<ColourSwitch>();
		switchComp.redSprites = sprites("switch_red", 4);
		switchComp.blueSprites = sprites("switch_blue", 4);
		// The switch's own sprites array is empty; its frames are in the red and blue arrays.
		switchComp.sprites = new Sprite[0];
		named.Add(colourSwitch);
		foreach(string name in new string[]{"red_tile", "blue_tile"}){
			GameObject colourTile = tile(name);
			colourTile.AddComponent<ColourTile>().sprites = sprites(name, 5);
			named.Add(colourTile);
		}
		
		GameObject flipTile = tile("flip_tile", "Untagged", FLIP_TILE_LAYER);
		FlipTile flipComp = flipTile.AddComponent<FlipTile>();
		flipComp.sprites = sprites("flip_tile", 9);
		flipComp.arrowSprites = sprites("flip_tile_arrow", 9);
		named.Add(flipTile);
		
		foreach(string name in new string[]{"speed_tile1", "speed_tile2", "speed_cloud1", "speed_cloud2", "speed_cloud3"}){
			// Speed tiles and clouds are plain sprites of 17 frames, with no collider or tag.
			GameObject speed = sprite(name);
			speed.AddComponent<SpeedTile>().sprites = sprites(name, 17);
			named.Add(speed);
		}
		
		game.spinner_pref = sprite("spinner");
		Spinner spinner = game.spinner_pref.AddComponent<Spinner>();
		spinner.spinnerSprites = sprites("spinner", 3);
		// Four probe points, 12 units from the spinner's centre in each direction.
		spinner.colliderTop = obj("top", spinner.transform, 0, 12).transform;
		spinner.colliderBottom = obj("bottom", spinner.transform, 0, -12).transform;
		spinner.colliderRight = obj("right", spinner.transform, 12, 0).transform;
		spinner.colliderLeft = obj("left", spinner.transform, -12, 0).transform;
		// Every layer bit except 5 and 8: ~((1 << 8) | (1 << 5)) is ~288.
		spinner.groundCollisionMask = ~((1 << FLIP_TILE_LAYER) | (1 << UI_LAYER));
		
		GameObject blade = sprite("dice_blade");
		blade.AddComponent<DiceBlade>().bladeSprites = sprites("dice_blade", 3);
		named.Add(blade);
		
		game.prefabs = named.ToArray();
		
		// the dog
		game.dogLegs = sprite("dog legs");
		// Separate blank pieces of the dog's body, each in its own field and outside game.prefabs.
		game.dogBodyOultineMid = sprite("body outline mid");
		game.dogBodyOultineEnd = sprite("body outline end");
		game.dogBodyTopMid = sprite("body top mid");
		game.dogBodyTopEnd = sprite("body top end");
		game.dogBodyHighlightMid = sprite("body highlight mid");
		game.dogBodyHighlightMid2 = sprite("body highlight mid2");
		game.dogBodyHighlightEnd = sprite("body highlight end");
		
		game.dog_pref = sprite("dog");
		DogController dog = game.dog_pref.AddComponent<DogController>();
		dog.startStraightSprites = sprites("start_straight", 9);
		dog.startSideSprites = sprites("start_side", 9);
		dog.turnUpSideSprites = sprites("turn_up_side", 9);
		dog.turnSideDownSprites = sprites("turn_side_down", 9);
		dog.dogUpLatchSprite = new Sprite(){name = "latch_up"};
		dog.dogSideLatchSprite = new Sprite(){name = "latch_side"};
		dog.dogDownLatchSprite = new Sprite(){name = "latch_down"};
		dog.dogLandSprites = sprites("land", 17);
		dog.noUpSprites = sprites("no_up", 16);
		dog.noSideSprites = sprites("no_side", 16);
		dog.noDownSprites = sprites("no_down", 16);
		dog.headSleepy = sprites("sleepy", 33);
		dog.headSideLook = sprites("side_look", 34);
		dog.headPant = sprites("pant", 16);
		dog.headBlink = sprites("blink", 6);
		dog.headEarFlick = sprites("ear_flick", 6);
		dog.headBark = sprites("bark", 18);
		dog.tailRetractSprite = new Sprite(){name = "tail_retract"};
		dog.tailWaggleSprites = sprites("tail_waggle", 12);
		dog.deathSprites = sprites("death", 20);
		dog.impactSprites = sprites("impact", 8);
		dog.idleSprites = new Sprite[0];
		// the probes stand apart from the dog, which mirrors itself for a left stretch:
		// collision() gives them their place and turn
		dog.colliders = obj("colliders");
		// Probe offsets in the holder: front 4 up, left and right 6 to either side.
		dog.colliderFront = obj("front", dog.colliders.transform, 0, 4).transform;
		dog.colliderLeft = obj("left", dog.colliders.transform, -6, 0).transform;
		dog.colliderRight = obj("right", dog.colliders.transform, 6, 0).transform;
		// Same mask as the spinner's: every layer but flip tiles and UI.
		dog.groundCollisionMask = ~((1 << FLIP_TILE_LAYER) | (1 << UI_LAYER));
	}
}
