/*
 * Plays short scripted runs of the game through Play and checks how each level element behaves.
 * Most tests start on the doghouse of level 1, with level files taken from a test set. Each run
 * drives the dog with key and wait commands, then reads the live game statics, the saved
 * PlayerPrefs and the logged text lines. Helpers turn positions into level coordinates and wait
 * frame by frame for a condition, up to a set number of frames.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

public class GameplayTests {
	
	/// <summary>Starts on the doghouse of level 1, which tests/levels/SET replaces.</summary>
	static Play at(string set, params (string, object)[] prefs){
		// The caller's prefs come first, and the start on doghouse 1 is always appended after
		// them.
		List<(string, object)> all = new List<(string, object)>(prefs){("last cp", 1), ("cp1", 2)};
		// Levels is called before StartGame, so the resource folder is set before the game is
		// started.
		return new Play(all.ToArray()).Levels(set).StartGame();
	}
	
	/// <summary>The head's x within level 1.</summary>
	static float headX(Play play){
		// The level offset is scaled by 20, the same units per tile that stops divides by.
		return play.Dog.getHeadPosition().x - GameController.getLevel(1).offset * 20;
	}
	
	/// <summary>Presses KEY, then lets frames pass until the head passes x (within level 1).</summary>
	static void stretchTo(Play play, string key, float x, int most = 300){
		play.Run(key);
		float start = headX(play);
		// The product stays positive while the head is on the same side of x as it started, so the
		// loop works in either direction. For example, with start 10 and x 150 it runs while the
		// head is below 150, and it stops on reaching or passing x, or after MOST frames.
		for(int i = 0; i < most && (x - headX(play)) * (x - start) > 0; i++){
			play.Run("wait 1");
		}
	}
	
	static T find<T>(string name) where T : class {
		return GameObject.Find(name).GetComponent<T>();
	}
	
	[Fact]
	public void GemsAddToTheCountersOnceAndReportTheShareCollected(){
		using(Play play = new Play(("total gems collected", 579))){
			play.StartGame();
			play.Run("right\nwait 12");
			// After 12 frames 5 gems are counted, and 7 once the stretch has passed them all. The
			// saved lifetime total becomes 579 + 7 = 586, and the level's own record becomes 7.
			Assert.Equal(5, play.Game.totalGems);
			play.Run("wait 70");
			Assert.Equal(7, play.Game.totalGems);
			Assert.Equal(7, PlayerPrefs.GetInt("total gems"));
			Assert.Equal(586, PlayerPrefs.GetInt("total gems collected"));
			Assert.Equal(7, PlayerPrefs.GetInt("gems collected0"));
			Assert.Equal("7", play.Game.ui.gemCount.GetComponent<TextMesh>().text);
			// The all-gems report is made exactly once.
			Assert.Equal(1, play.Count("REPORT ACHIEVEMENT: ALL GEMS COLLECTED"));
			
			play.Run("tap cog\nwait 20\ntap restart\nwait 40");
			// After the restart the gem is parented elsewhere than the old level 0 object, so the
			// level was built again. Collecting again must leave the total at 7, so gems already
			// taken are not counted twice.
			Assert.NotEqual(GameController.levels[0].transform, GameObject.Find("gem_small").transform.parent);
			Assert.Equal(7, GameController.getLevel(0).totalGemsInLevel);
			play.Run("right\nwait 80");
			Assert.Equal(7, play.Game.totalGems);
		}
		using(Play play = new Play(("total gems collected", 291))){
			play.StartGame();
			play.Run("right\nwait 50");
			// These starting lifetime totals of 291 and 465, plus this run's gems, pass the 50
			// percent report only and the 80 percent report only, respectively.
			Assert.Contains("REPORT ACHIEVEMENT: COLLECT_50_PERCENT_GEMS", play.Text);
			Assert.DoesNotContain("COLLECT_80_PERCENT_GEMS", play.Text);
		}
		using(Play play = new Play(("total gems collected", 465))){
			play.StartGame();
			play.Run("right\nwait 50");
			Assert.Contains("REPORT ACHIEVEMENT: COLLECT_80_PERCENT_GEMS", play.Text);
			Assert.DoesNotContain("ALL GEMS", play.Text);
		}
	}
	
	[Fact]
	public void SpikesAndDicerTilesKillTheDog(){
		foreach(string key in new string[]{"right", "left"}){
			using(Play play = at("hazards", ("singleLifeCompleteIsOn", 1))){
				play.Run(key);
				// Waits up to 100 frames for a hazard to start the dead timer.
				for(int i = 0; i < 100 && play.Dog.deadTimer == 0; i++){
					play.Run("wait 1");
				}
				play.Run("wait 2");
				Assert.True(play.Dog.deadTimer > 0, key);
				Assert.True(play.Game.impact.activeSelf);
				// The camera must have moved away from y -170, compared to one decimal place.
				Assert.NotEqual(-170, Camera.main.transform.position.y, 1);
				// A death clears the single-life flag.
				Assert.Equal(0, PlayerPrefs.GetInt("singleLifeCompleteIsOn"));
				play.Run("wait 150");
				Assert.Contains("[sound] sfx/blowup", play.Text);
				// The Game scene is loaded a second time, back on level 1, its doghouse.
				Assert.Equal(2, play.Count("[scene] Game"));
				Assert.Equal(1, GameController.currentLevelIndex);
			}
		}
	}
	
	[Fact]
	public void PipesTakeTheBodyThroughOnceAndFreeItWhenPulledBack(){
		using(Play play = at("pipes")){
			PipeEnd[] pipes = GameController.getLevel(1).pipes.ToArray();
			stretchTo(play, "right", 150);
			// By x 150 the body has been split into 3 parts through pipes 0 and 4, and the head
			// comes out at y -220.
			Assert.Equal(3, play.Dog.bodyParts.Count);
			Assert.True(pipes[0].isFull);
			Assert.True(pipes[4].isFull);
			Assert.Equal(-220, play.Dog.getHeadPosition().y, 1);
			Assert.Contains("[sound] sfx/pipe_enter", play.Text);
			
			stretchTo(play, "right", 380);
			Assert.Equal(6, play.Dog.bodyParts.Count);
			Assert.Contains("REPORT ACHIEVEMENT: ENTER 4 PIPES", play.Text);
			// Pulling back left brings the dog to a single idle part and frees every pipe the body
			// passed through.
			play.Run("left\nwait 200");
			Assert.Equal(DogController.STATE.IDLE, DogController.state);
			Assert.Single(play.Dog.bodyParts);
			foreach(PipeEnd pipe in pipes){
				Assert.False(pipe.isFull);
			}
		}
		using(Play play = at("pipes")){
			// Marking pipe 0 full beforehand makes the stretch stop short of x 100 with 2 parts
			// and play the refusal sound.
			GameController.getLevel(1).pipes[0].isFull = true;
			play.Run("right\nwait 40");
			Assert.Equal(2, play.Dog.bodyParts.Count);
			Assert.True(headX(play) < 100);
			Assert.Contains("[sound] sfx/no_shake", play.Text);
		}
	}
	
	[Fact]
	public void ALeftStretchEntersAPipeAndLeavesItsJoinedEndLeftward(){
		using(Play play = new Play(("last cp", 9), ("cp9", 2))){
			play.StartGame().Run("left\nwait 120");
			Level level = GameController.getLevel(8);
			Assert.True(level.pipes[1].isFull);
			Assert.Equal(3, play.Dog.bodyParts.Count);
			// The head leaves the joined end of pipe 0 leftward by more than 40 units past its
			// exit. The pipe position is in level units and is shifted by the level offset times
			// 20.
			Assert.True(play.Dog.getHeadPosition().x < level.offset * 20 + level.pipes[0].getExitPosition().x - 40);
			Assert.Contains("[sound] sfx/pipe_enter", play.Text);
			Assert.DoesNotContain("[sound] sfx/no_shake", play.Text);
		}
	}
	
	[Fact]
	public void TheButtonHoldsTheDoorOpenAndItClosesOnWhatIsUnderIt(){
		using(Play play = at("door")){
			Door door = GameController.getLevel(1).doors.Find(d => d.enabled);
			float shut = door.transform.position.y;
			// The door body starts 60 above the door, which is the open height.
			Assert.Equal(shut + 60, door.doorBodies[0].transform.position.y, 1);
			play.Run("right\nwait 31\ndown\nwait 60");
			Assert.True(door.doorBodies[0].transform.position.y < shut + 60);
			// Dropping onto the button too early lets the door come down on the dog and kill it.
			Assert.True(play.Dog.deadTimer > 0);
		}
		using(Play play = at("door")){
			Door door = GameController.getLevel(1).doors.Find(d => d.enabled);
			float shut = door.transform.position.y;
			stretchTo(play, "right", 190);
			// From x 190 the drop leaves the level's doors open for good, and the dog idle and
			// alive.
			play.Run("down\nwait 150");
			Assert.Equal(DogController.STATE.IDLE, DogController.state);
			Assert.True(GameController.getLevel(1).buttonDoorsOpenPermanently);
			Assert.Equal(shut + 60, door.doorBodies[0].transform.position.y, 1);
			Assert.Equal(0, play.Dog.deadTimer);
		}
	}
	
	[Fact]
	public void CollectingEveryKeyOpensTheLockedDoor(){
		using(Play play = at("keys")){
			Door door = GameController.getLevel(1).doors.Find(d => d.enabled);
			SpriteRenderer lockRenderer = door.lockObj.renderer as SpriteRenderer;
			float shut = door.doorBodies[0].transform.position.y;
			// The lock sprite counts the keys still needed: 2 before any key and 1 after the
			// first.
			Assert.Equal("door_lock_2", lockRenderer.sprite.name);
			stretchTo(play, "right", 95);
			Assert.Equal("door_lock_1", lockRenderer.sprite.name);
			Assert.Equal(shut, door.doorBodies[0].transform.position.y, 1);
			stretchTo(play, "right", 135);
			play.Run("wait 40");
			Assert.False(door.lockObj.activeSelf);
			// Once both keys are taken the lock is hidden and the door has risen its 60 units.
			Assert.Equal(shut + 60, door.doorBodies[0].transform.position.y, 1);
			Assert.Contains("[sound] sfx/door_lock_break", play.Text);
		}
	}

	[Fact]
	public void LandingOnTheSwitchSwapsTheSolidTiles(){
		using(Play play = at("switch")){
			Level level = GameController.getLevel(1);
			// Blue and red tiles start as opposite states of one switch, each told apart by isRed.
			ColourTile blue = level.colourTiles.Find(t => !t.isRed), red = level.colourTiles.Find(t => t.isRed);
			Assert.True(blue.GetComponent<BoxCollider2D>().enabled);
			Assert.False(red.GetComponent<BoxCollider2D>().enabled);
			play.Run("right\nwait 27\ndown\nwait 100");
			Assert.Contains("[sound] sfx/switch", play.Text);
			Assert.False(blue.GetComponent<BoxCollider2D>().enabled);
			Assert.True(red.GetComponent<BoxCollider2D>().enabled);
		}
	}
	
	[Fact]
	public void ACloudShrinksUnderTheDogVanishesAtTheNextGrabAndBaresItsMine(){
		using(Play play = at("cloud")){
			CloudPlatform cloud = GameController.getLevel(1).clouds[0];
			GameObject mine = GameController.getLevel(1).mines[0];
			Assert.False(mine.GetComponent<BoxCollider2D>().enabled);
			play.Run("right\nwait 27\ndown\nwait 100");
			// The first landing only shrinks the cloud, and the dog rests on it alive.
			Assert.True(cloud.hasShrunk);
			Assert.Equal(DogController.STATE.IDLE, DogController.state);
			Assert.Equal(0, play.Dog.deadTimer);
			play.Run("right\nwait 40\ndown\nwait 100");
			Assert.False(cloud.gameObject.activeSelf);
			// The next grab removes the cloud and turns on the mine's collider, so the drop onto
			// it below kills.
			Assert.True(mine.GetComponent<BoxCollider2D>().enabled);
			stretchTo(play, "left", 112);
			play.Run("down\nwait 20");
			Assert.True(play.Dog.deadTimer > 0);
		}
	}
	
	[Fact]
	public void FlipTilesFlipAsTheDogPassesAndAnArrowBlocksAStretchAgainstIt(){
		using(Play play = at("flip")){
			float furthest = 0;
			play.Run("right");
			for(int i = 0; i < 150; i++){
				play.Run("wait 1");
				furthest = Mathf.Max(furthest, headX(play));
			}
			Assert.Contains("[sound] sfx/flip_tile", play.Text);
			Assert.Contains("[sound] sfx/grab", play.Text);
			// The furthest the head reaches over 150 frames stays between 150 and 180, where the
			// arrow blocks the stretch.
			Assert.InRange(furthest, 150, 180);
		}
	}
	
	[Fact]
	public void SpeedTilesSpeedTheStretchAndMetalCannotBeGrabbed(){
		using(Play play = at("metal")){
			stretchTo(play, "right", 85);
			float x = headX(play);
			play.Run("wait 4");
			// Over 4 frames the head must gain more than 4 units beyond cruise speed. That shows
			// the speed tiles pushed the stretch faster.
			Assert.True(headX(play) - x > 4 * DogController.CRUISE_SPEED + 4);
			stretchTo(play, "right", 195);
			play.Run("down\nwait 60");
			Assert.DoesNotContain("[sound] sfx/grab", play.Text);
			Assert.Contains("[sound] sfx/no_shake", play.Text);
			// Dropping onto metal gives no grab, and the dog stays EXTENDING.
			Assert.Equal(DogController.STATE.EXTENDING, DogController.state);
		}
	}
	
	/// <summary>The path points an entity stops on, in order, over the frames.</summary>
	static List<Vector2> stops(Play play, EntityOnPath e, float offset, int frames, params Vector2[] corners){
		List<Vector2> points = new List<Vector2>();
		for(int i = 0; i < frames; i++){
			play.Run("wait 1");
			// Local positions are turned into tile coordinates, less OFFSET, with y negated so
			// rows count downward. For example, (170, -110) with an offset of 0.5 gives (8, 5).
			Vector2 p = new Vector2(e.transform.localPosition.x / 20 - offset, -(e.transform.localPosition.y / 20 + offset));
			Vector2 tile = new Vector2(Mathf.Round(p.x), Mathf.Round(p.y));
			// A tile is recorded only when the entity is within 0.06 of one of the given corners,
			// and never twice in a row. Frames spent resting on a corner add one stop.
			if((p - tile).magnitude < 0.06f && System.Array.IndexOf(corners, tile) >= 0 && (points.Count == 0 || points[points.Count - 1] != tile)){
				points.Add(tile);
			}
		}
		return points;
	}
	
	[Fact]
	public void SpinnersAndBladesFollowTheirPathsAndASpinnerTurnsAtAWall(){
		using(Play play = at("movers")){
			List<EntityOnPath> movers = GameController.getLevel(1).pathEntities;
			List<Vector2> loop = stops(play, movers[0], 0.5f, 800, new Vector2(4, 5), new Vector2(8, 5), new Vector2(8, 7), new Vector2(4, 7));
			// From its first stop at (8, 5), the spinner must go round its four corners in this
			// order and come back. That needs at least 5 recorded stops from there, or GetRange
			// throws.
			Assert.Equal(new Vector2[]{new Vector2(8, 5), new Vector2(8, 7), new Vector2(4, 7), new Vector2(4, 5), new Vector2(8, 5)},
				loop.GetRange(loop.IndexOf(new Vector2(8, 5)), 5).ToArray());
			List<Vector2> blade = stops(play, movers[1], 0, 500, new Vector2(12, 5), new Vector2(16, 5));
			int at16 = blade.IndexOf(new Vector2(16, 5));
			// The blade goes back and forth between its two ends.
			Assert.Equal(new Vector2(12, 5), blade[at16 + 1]);
			Assert.Equal(new Vector2(16, 5), blade[at16 + 2]);
			
			EntityOnPath walled = movers[2];
			float furthest = 0;
			for(int i = 0; i < 300; i++){
				play.Run("wait 1");
				furthest = Mathf.Max(furthest, walled.transform.localPosition.x);
			}
			// The third mover never gets past tile x 7, because a wall turns it there.
			Assert.InRange(furthest / 20 - 0.5f, 6.5f, 7.01f);
			Assert.Contains("[sound] sfx/crossbounce", play.Text);
		}
	}
	
	[Theory]
	[InlineData("spinner", "right")]
	[InlineData("blade", "right")]
	[InlineData("knife", "right")]
	[InlineData("crusher", "right")]
	[InlineData("flame", "right")]
	[InlineData("hand", "up")]
	public void MovingHazardsKillTheDogOnContact(string set, string key){
		using(Play play = at(set)){
			// Waits 80 frames after the key, then up to 400 more, for the hazard to reach the dog.
			play.Run(key + "\nwait 80");
			for(int i = 0; i < 400 && play.Dog.deadTimer == 0; i++){
				play.Run("wait 1");
			}
			Assert.True(play.Dog.deadTimer > 0);
		}
	}
	
	[Fact]
	public void AKnifeFiresAtTheDogInItsZoneAndDrawsBack(){
		using(Play play = at("knife")){
			Transform blade = GameObject.Find("blade stretch").transform;
			play.Run("right\nwait 40\ndown\nwait 40");
			// The blade's y scale, above 60, shows how far the knife has fired.
			Assert.True(blade.localScale.y > 60);
			Assert.Contains("[sound] sfx/knife_hit", play.Text);
			int frames = 0;
			while(blade.localScale.y > 0 && frames++ < 200){
				play.Run("wait 1");
			}
			// The blade takes at least 60 frames to draw fully back, while the dog stays alive.
			Assert.InRange(frames, 60, 200);
			Assert.Equal(0, play.Dog.deadTimer);
		}
	}
	
	[Fact]
	public void ACrusherFallsShakesAndRises(){
		using(Play play = at("crusher")){
			Transform top = GameController.getLevel(1).crushers[0].transform;
			// down to the bottom part, a shake there, and back up where it hung
			List<float> heights = new List<float>();
			bool shaken = false;
			for(int i = 0; i < 500; i++){
				play.Run("wait 1");
				heights.Add(top.position.y);
				// A frame at the bottom height with x away from 120 counts as the shake.
				shaken |= top.position.y == -200 && top.localPosition.x != 120;
			}
			int landed = heights.IndexOf(-200);
			Assert.True(landed >= 0);
			// Some frame after the first landing must show the crusher back at -100.
			Assert.Contains(-100, heights.GetRange(landed, heights.Count - landed));
			Assert.True(shaken);
			Assert.Contains("[sound] sfx/crusher", play.Text);
		}
	}
	
	[Fact]
	public void AFlameBurnsInItsCycle(){
		using(Play play = at("flame")){
			Flame flame = GameObject.Find("flame_tip").GetComponent<Flame>();
			for(int i = 0; i < 300; i++){
				play.Run("wait 1");
				// The flame is lit when half the timer, modulo 140, is 71 or more. A timer of 142
				// gives 71 and it is lit, while 140 gives 70 and it is dark.
				Assert.Equal((play.Game.timer / 2) % 140 >= 71, flame.renderer.enabled);
			}
		}
	}
	
	[Fact]
	public void AHandBouncesOffTheWalls(){
		using(Play play = at("hand")){
			Rigidbody2D body = GameObject.Find("hand").GetComponent<Rigidbody2D>();
			int turns = 0;
			Vector2 last = body.velocity;
			for(int i = 0; i < 300; i++){
				play.Run("wait 1");
				// Every frame whose velocity differs from the one before counts as a turn.
				if(body.velocity.y != last.y || body.velocity.x != last.x){
					turns++;
				}
				last = body.velocity;
				Assert.InRange(body.transform.position.y, -240, 0);
			}
			Assert.True(turns >= 2);
			Assert.Contains("[sound] sfx/hand_clang", play.Text);
		}
	}
	
	[Fact]
	public void PassingDoghousesReportsTheMilestonesReached(){
		using(Play play = new Play(("last cp", 7), ("cp7", 2))){
			play.StartGame();
			// Starting on doghouse 7 is enough for the 5 milestone only. Starting on 82 reports
			// each milestone up to 50 exactly once, without moving.
			Assert.Contains("REPORT ACHIEVEMENT: REACH_DOGHOUSE_5", play.Text);
			Assert.DoesNotContain("REACH_DOGHOUSE_10", play.Text);
		}
		using(Play play = new Play(("last cp", 82), ("cp82", 2))){
			play.StartGame();
			foreach(int n in new int[]{5, 10, 20, 30, 40, 50}){
				Assert.Equal(1, play.Count("REPORT ACHIEVEMENT: REACH_DOGHOUSE_" + n));
			}
		}
	}
	
	[Fact]
	public void FortyTurnsInOneLifeAreReported(){
		using(Play play = new Play()){
			play.StartGame();
			for(int i = 0; i < 20; i++){
				play.Run("right\nwait 12\nup\nwait 12");
				// Each round makes two turns, so the 40-turn report first appears after the
				// twentieth round and never before.
				Assert.Equal(i == 19, play.Text.Contains("REPORT ACHIEVEMENT: MAKE_40_TURNS"));
			}
		}
	}
	
	[Fact]
	public void TheHeadComingDownOnTheLegsSniffsTheButt(){
		foreach(int left in new int[]{16, 6}){
			using(Play play = new Play(("last cp", 1), ("cp1", 2))){
				play.StartGame();
				play.Run("right\nwait 12\nup\nwait 16\nleft\nwait " + left + "\ndown\nwait 40");
				// Going left for 16 frames brings the head down on the legs and earns the report.
				// Going left for 6 frames does not.
				Assert.Equal(left == 16, play.Text.Contains("REPORT ACHIEVEMENT: SNIFF YOUR BUTT"));
			}
		}
	}
}
