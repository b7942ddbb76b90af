/*
 * Drives the pause menu, the doghouse purchase menu and the level select through taps. Each test
 * checks the time scale, the saved prefs, the gem counts and the logged calls these menus produce.
 * Some runs start with gems already taken or doghouses already bought through prefs.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

public class MenuTests {
	
	// from a fresh start the dog walks onto the locked doghouse of level 1 (cost 5)
	const string toFirstDoghouse = "right\nwait 200\ndown\nwait 100";
	
	/// <summary>
	/// With these prefs saved, the run reaches the first doghouse with no gems, as the second pay
	/// test asserts.
	/// </summary>
	static readonly (string, object)[] levelZeroGemsTaken = {("L0X4Y11", 1), ("L0X6Y11", 1), ("L0X7Y11", 1)};
	
	[Fact]
	public void ThePauseMenuStopsTheGameAndHandlesItsButtons(){
		using(Play play = new Play()){
			play.StartGame();
			play.Run("escape\nwait 20");
			Assert.True(play.Game.ui.pauseMenu.isOpen);
			// An open pause menu stops time completely.
			Assert.Equal(0, Time.timeScale);
			play.Run("tap resume\nwait 30");
			Assert.False(play.Game.ui.pauseMenu.gameObject.activeSelf);
			Assert.Equal(1, Time.timeScale);
			
			play.Run("tap cog\nwait 20\ntap music\ntap sfx\nwait 40");
			Assert.Equal(0, SoundManager.instance.musicEnabled);
			Assert.Equal(0, SoundManager.instance.sfxEnabled);
			Assert.Equal(0, PlayerPrefs.GetInt("music enabled"));
			Assert.False(SoundManager.instance.musicIsPlaying);
			play.Run("tap levels\nwait 10");
			// The level select is not yet shown 10 frames after the tap, but it is shown 30 frames
			// after.
			Assert.False(play.Game.ui.levelSelect.gameObject.activeSelf);
			play.Run("wait 20");
			Assert.True(play.Game.ui.levelSelect.gameObject.activeSelf);
			Assert.Equal(0, Time.timeScale);
			play.Run("tap close\nwait 30");
			Assert.Equal(1, Time.timeScale);
			Assert.False(play.Game.ui.pauseMenu.gameObject.activeSelf);
			
			for(int i = 0; i < 3; i++){
				Assert.DoesNotContain("displayInterstitial", play.Text);
				play.Run("tap cog\nwait 20\ntap restart\nwait 40");
				Assert.Equal("Game", Application.loadedLevelName);
				Assert.Equal(0, GameController.currentLevelIndex);
			}
			// Three restarts in a row lead to one interstitial ad call, and none is made before
			// the third.
			Assert.Contains("[java] com.ralnozo.sillysausage.Main.displayInterstitial()", play.Text);
		}
		using(Play play = new Play(("music enabled", 0), ("sfx enabled", 0))){
			play.StartGame();
			Assert.DoesNotContain("music/music_game", play.Text);
			play.Run("tap cog\nwait 20\ntap music\ntap sfx\nwait 2");
			// Turning music back on from disabled prefs starts the game music.
			Assert.Contains("[sound] music/music_game", play.Text);
			Assert.Equal(1, PlayerPrefs.GetInt("sfx enabled"));
		}
	}
	
	[Fact]
	public void TheInterfaceKeepsItsSizeWhileTheCameraZooms(){
		using(Play play = new Play()){
			play.StartGame();
			play.Run("right\nwait 150");
			float zoom = Camera.main.orthographicSize / GlobalSettings.cameraZoomNormalSize;
			Assert.True(zoom > 1.2f);
			// The interface is scaled by the same ratio the camera zoomed out, compared to 2
			// decimals, so it keeps its size on screen.
			Assert.Equal(zoom, play.Game.ui.transform.localScale.x, 2);
		}
	}
	
	[Fact]
	public void PayingUnlocksTheDoghouseWithEnoughGemsAndNothingWithout(){
		using(Play play = new Play()){
			play.StartGame();
			play.Run(toFirstDoghouse);
			CheckpointMenu menu = play.Game.ui.checkpoint;
			Assert.True(menu.isOpen());
			Assert.Equal("5", menu.cost.GetComponent<TextMesh>().text);
			Assert.False(menu.videoButton.gameObject.activeSelf);
			Assert.Equal(0, Time.timeScale);
			play.Run("right\nwait 5");
			// Input while the menu is open does not restart time.
			Assert.Equal(0, Time.timeScale);
			
			play.Run("tap pay\nwait 5");
			Assert.False(menu.isOpen());
			// The 7 gems taken on the way, less the cost of 5, leave 2.
			Assert.Equal(2, play.Game.totalGems);
			Assert.Equal("2", play.Game.ui.gemCount.GetComponent<TextMesh>().text);
			Assert.Equal(2, PlayerPrefs.GetInt("total gems"));
			Assert.Contains("[sound] sfx/gems_spend", play.Text);
			Assert.Equal(2, play.Game.checkpoints[1]);
			Assert.Equal(2, PlayerPrefs.GetInt("cp1"));
			// Checkpoint state 2 marks the doghouse as bought, and it becomes the one the game
			// starts from.
			Assert.Equal(1, PlayerPrefs.GetInt("last cp"));
			Assert.Equal(1, Time.timeScale);
			Assert.DoesNotContain("ALL CHECKPOINTS UNLOCKED", play.Text);
		}
		using(Play play = new Play(levelZeroGemsTaken)){
			play.StartGame();
			play.Run(toFirstDoghouse + "\ntap pay\nwait 5");
			// Without enough gems, pay leaves the menu open and the doghouse unbought.
			Assert.True(play.Game.ui.checkpoint.isOpen());
			Assert.Equal(0, play.Game.totalGems);
			Assert.Equal(1, play.Game.checkpoints[1]);
			play.Run("tap close\nwait 5");
			Assert.False(play.Game.ui.checkpoint.isOpen());
			Assert.Equal(1, Time.timeScale);
			Assert.Equal(1, play.Game.checkpoints[1]);
			// Closing without paying does not move the start point off level 0.
			Assert.Equal(0, PlayerPrefs.GetInt("last cp"));
		}
	}
	
	[Fact]
	public void UnlockingTheFiftiethDoghouseReportsThemAllUnlocked(){
		List<(string, object)> prefs = new List<(string, object)>();
		GameController.LevelParameter[] levels = new GameController().levelParameters;
		for(int i = 2; i < levels.Length; i++){
			// Buys every other doghouse with a cost, so paying for level 1 completes the set.
			if(levels[i].cost > 0){
				prefs.Add(("cp" + i, 2));
			}
		}
		using(Play play = new Play(prefs.ToArray())){
			play.StartGame();
			play.Run(toFirstDoghouse + "\ntap pay\nwait 5");
			Assert.Contains("REPORT ACHIEVEMENT: ALL CHECKPOINTS UNLOCKED", play.Text);
			Assert.Contains("reportAchievement(YOUR_ACHIEVEMENT_ID_7)", play.Text);
		}
	}
	
	[Fact]
	public void DoghousesAreNumberedByTheLevelsWithACost(){
		using(Play play = new Play()){
			play.StartGame();
			GameController.LevelParameter[] levels = play.Game.levelParameters;
			Assert.Equal(1, LevelSelect.getCheckpointDisplayNumber(0));
			Assert.Equal(2, LevelSelect.getCheckpointDisplayNumber(1));
			Assert.Equal(2, LevelSelect.getCheckpointDisplayNumber(2));
			// Display numbers count the levels with a cost. Levels 1 and 2 share number 2, and 82
			// and 83 share 50 because level 83 has no cost.
			Assert.Equal(50, LevelSelect.getCheckpointDisplayNumber(82));
			Assert.Equal(50, LevelSelect.getCheckpointDisplayNumber(83));
			Assert.Equal(0, levels[83].cost);
		}
	}
	
	[Fact]
	public void TheLevelSelectListsTheUnlockedDoghousesAndStartsThere(){
		using(Play play = new Play(("cp3", 2), ("cp9", 2))){
			play.StartGame();
			play.Run("tap cog\nwait 20\ntap levels\nwait 25");
			Assert.NotNull(GameObject.Find("doghouse 1"));
			Assert.NotNull(GameObject.Find("doghouse 3"));
			Assert.NotNull(GameObject.Find("doghouse 6"));
			Assert.Null(GameObject.Find("doghouse 2"));
			play.Run("tap doghouse 6\nwait 40");
			// Doghouse 6 on screen is level 9, which becomes the level played and the saved start
			// point.
			Assert.Equal(9, GameController.currentLevelIndex);
			Assert.Equal(9, PlayerPrefs.GetInt("last cp"));
			Assert.Equal(1, Time.timeScale);
		}
	}
	
	[Fact]
	public void ABoughtGemPackAddsItsGems(){
		using(Play play = new Play(("total gems", 3))){
			play.StartGame();
			GameObject.Find("NativeListener").GetComponent<InAppPurchaseListener>().PurchaseCompleted("YOUR_GEMS_TIER_2_ID");
			// Tier 2 adds 150 gems to the 3 already held.
			Assert.Equal(153, play.Game.totalGems);
			Assert.Equal(153, PlayerPrefs.GetInt("total gems"));
			Assert.Equal("153", play.Game.ui.gemCount.GetComponent<TextMesh>().text);
		}
	}
}
