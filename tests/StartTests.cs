/*
 * Starts the game from the title and checks the dog's moves, the camera and the building of levels
 * under arrow keys and swipes. Tests read the static GameController and DogController state
 * alongside scene objects.
 */
using UnityEngine;
using Xunit;

public class StartTests {
	
	[Fact]
	public void TheTitleLeadsToTheGameWithTheDogOnTheSavedDoghouse(){
		using(Play play = new Play(("last cp", 3), ("cp3", 2))){
			Assert.Equal("Title", Application.loadedLevelName);
			play.StartGame();
			Assert.Equal("Game", Application.loadedLevelName);
			Assert.Equal(3, GameController.currentLevelIndex);
			// Starting at doghouse 3 builds levels 1 through 5, two on either side, and leaves
			// level 0 unbuilt.
			Assert.Null(GameController.levels[0]);
			for(int i = 1; i <= 5; i++){
				Assert.NotNull(GameController.levels[i]);
			}
			Level level = GameController.getLevel(3);
			Assert.Equal(DogController.STATE.IDLE, DogController.state);
			// The dog stands up to 30 units right of the saved doghouse's pad.
			Assert.InRange(play.Dog.transform.position.x - level.dogHousePad.transform.position.x, 0, 30);
			Assert.Contains("[sound] music/music_game", play.Text);
		}
	}
	
	[Fact]
	public void TheArrowsStretchTheDogAndPullItBack(){
		using(Play play = new Play()){
			play.StartGame();
			Vector3 start = play.Dog.getHeadPosition();
			play.Run("right\nwait 40\ndown\nwait 90");
			Vector3 moved = play.Dog.getHeadPosition();
			Assert.Equal(DogController.STATE.IDLE, DogController.state);
			// A stretch and a drop must carry the head more than 60 units right while keeping its
			// height.
			Assert.True(moved.x > start.x + 60, "moved " + (moved.x - start.x));
			Assert.Equal(start.y, moved.y, 1);
			
			play.Run("right\nwait 40");
			float reach = play.Dog.getHeadPosition().x;
			// Pressing left during a stretch switches to retracting; 100 frames later the head is
			// back where the previous move ended.
			play.Run("left\nwait 20");
			Assert.Equal(DogController.STATE.HEAD_RETRACTING, DogController.state);
			Assert.True(play.Dog.getHeadPosition().x < reach);
			play.Run("wait 100");
			Assert.Equal(DogController.STATE.IDLE, DogController.state);
			Assert.Equal(moved.x, play.Dog.getHeadPosition().x, 1);
		}
	}
	
	[Fact]
	public void SwipesTakeTheDogWhereTheArrowsDo(){
		Vector3[] heads = new Vector3[2];
		string[] moves = {"right\nwait 40\ndown\nwait 90", "swipe right\nwait 40\nswipe down\nwait 90"};
		for(int i = 0; i < 2; i++){
			using(Play play = new Play()){
				heads[i] = play.StartGame().Run(moves[i]).Dog.getHeadPosition();
			}
		}
		// Both positions are compared to one decimal place.
		Assert.Equal(heads[0].x, heads[1].x, 1);
		Assert.Equal(heads[0].y, heads[1].y, 1);
	}
	
	[Fact]
	public void WalkingOnBuildsTheLevelAfterNextAndSwitchesOffTheOneThreeBehind(){
		using(Play play = new Play(("last cp", 3), ("cp3", 2), ("cp5", 2), ("cp7", 2))){
			play.StartGame();
			float zoom = Camera.main.orthographicSize;
			bool zoomedOut = false;
			// Twelve rounds bound the walk; it stops once level 7 is reached.
			for(int i = 0; i < 12 && GameController.currentLevelIndex < 7; i++){
				play.Run("right");
				for(int f = 0; f < 15; f++){
					play.Run("wait 10");
					// Records whether the camera ever widened by more than 5 during a stretch.
					zoomedOut |= Camera.main.orthographicSize > zoom + 5;
				}
				play.Run("down\nwait 100");
				// After each round the camera keeps the dog within 160 units horizontally.
				Assert.InRange(play.Dog.transform.position.x - Camera.main.transform.position.x, -160, 160);
			}
			Assert.Equal(7, GameController.currentLevelIndex);
			Assert.True(zoomedOut);
			// At level 7, level 9 is built and active, level 5 is still active and level 4 is
			// switched off.
			Assert.True(GameController.levels[9].activeSelf);
			Assert.False(GameController.levels[4].activeSelf);
			Assert.True(GameController.levels[5].activeSelf);
		}
	}
}
