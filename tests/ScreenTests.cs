/*
 * Drives the title, game and ending scenes with scripted taps, arrow presses and frame waits. It
 * checks results in the shared log text, which records sounds, scene loads and native calls, and
 * in the live scene objects. Each test builds its own Play in a using block, so the saved values
 * it passes in apply to that run alone.
 */
using UnityEngine;
using Xunit;

public class ScreenTests {
	
	/// <summary>
	/// True only while the transition cover is drawn and fully opaque (alpha 1 or above), which is
	/// how a test tells that the cover is hiding the level.
	/// </summary>
	static bool coverUp(){
		SpriteRenderer cover = GameController.instance.transition.cover.renderer as SpriteRenderer;
		return cover.enabled && cover.color.a >= 1;
	}
	
	[Fact]
	public void TheTitleFadesIntoTheGameWithItsMusicAndTheSavedGems(){
		using(Play play = new Play(("total gems", 12))){
			play.Run("wait 5");
			Assert.Contains("[sound] music/music_intro", play.Text);
			// Game music must not start while the title is still up.
			Assert.DoesNotContain("music/music_game", play.Text);
			play.Run("tap play\nwait 5");
			// Five frames after the tap the fade is still running, so the title scene has not been
			// replaced yet.
			Assert.Equal("Title", Application.loadedLevelName);
			play.Run("wait 20");
			Assert.Equal("Game", Application.loadedLevelName);
			Assert.Contains("[sound] music/music_game", play.Text);
			Assert.Equal("12", play.Game.ui.gemCount.GetComponent<TextMesh>().text);
			play.Run("wait 30");
			Assert.False(play.Game.transition.cover.renderer.enabled);
		}
	}
	
	[Fact]
	public void ADeadDogBlowsUpAndTheGameStartsAgainAtTheLastDoghouseBehindTheCover(){
		using(Play play = new Play(("last cp", 1), ("cp1", 2)).Levels("death")){
			play.StartGame();
			play.Run("right\nwait 60");
			Assert.True(play.Dog.deadTimer > 0);
			Assert.Contains("[sound] sfx/hit", play.Text);
			// A death reloads the game scene, so the controller found after the blowup must be a
			// different object from the one kept here.
			GameController before = play.Game;
			play.Run("wait 120");
			Assert.Contains("[sound] sfx/blowup", play.Text);
			Assert.NotEqual(before, play.Game);
			Assert.Equal(1, GameController.currentLevelIndex);
			// The blowup clears the single-life flag, so a run that died can no longer earn the
			// single-life report.
			Assert.Equal(0, PlayerPrefs.GetInt("singleLifeCompleteIsOn"));
			play.Run("wait 60");
			Assert.True(coverUp());
			Vector3 head = play.Dog.getHeadPosition();
			// Moving right lowers the cover and carries the head more than 20 units past where it
			// stood under the cover.
			play.Run("right\nwait 30");
			Assert.False(play.Game.transition.cover.renderer.enabled);
			Assert.True(play.Dog.getHeadPosition().x > head.x + 20);
		}
	}
	
	[Fact]
	public void TheBigDoghouseEndsTheGameAndReportsWhatWasDone(){
		foreach(int singleLife in new int[]{1, 0}){
			using(Play play = new Play(("last cp", 82), ("cp82", 2), ("singleLifeCompleteIsOn", singleLife))){
				play.StartGame();
				// Each try stretches right and then drops down; the loop stops once the ending
				// loads, and ten tries bound it if the ending never loads.
				for(int i = 0; i < 10 && Application.loadedLevelName == "Game"; i++){
					play.Run("right\nwait 150\ndown\nwait 110");
				}
				Assert.Equal("Ending", Application.loadedLevelName);
				Assert.False(TransitionController.useDog);
				// Only the log from the game scene onward is searched, so a transition sound from
				// the title fade does not count.
				Assert.DoesNotContain("[sound] sfx/transition", play.Text.Substring(play.Text.IndexOf("[scene] Game")));
				play.Run("wait 2");
				Assert.Contains("[java] com.ralnozo.sillysausage.Main.reportAchievement(YOUR_ACHIEVEMENT_ID_0)", play.Text);
				// The second achievement is reported only when the single-life flag was saved as
				// 1; the outer loop runs both values of the flag.
				Assert.Equal(singleLife == 1, play.Text.Contains("reportAchievement(YOUR_ACHIEVEMENT_ID_14)"));
				Assert.Contains("[sound] sfx/finish", play.Text);
			}
		}
	}
	
	[Fact]
	public void TheTutorialHidesAfterTheSecondArrowAndStaysHidden(){
		using(Play play = new Play()){
			play.StartGame();
			Assert.True(play.Game.ui.tutorial.gameObject.activeSelf);
			Assert.True(play.Game.ui.tutorialKeys.gameObject.activeSelf);
			play.Run("right\nwait 30");
			Assert.True(play.Game.ui.tutorial.gameObject.activeSelf);
			play.Run("down\nwait 90");
			Assert.False(play.Game.ui.tutorial.gameObject.activeSelf);
			Assert.False(play.Game.ui.tutorialKeys.gameObject.activeSelf);
			
			// Restarting through the cog menu must not bring the tutorial back once it has been
			// seen.
			play.Run("tap cog\nwait 20\ntap restart\nwait 40");
			Assert.Equal(1, play.Game.hasSeenTutorial);
			Assert.False(play.Game.ui.tutorial.gameObject.activeSelf);
		}
	}
	
	[Fact]
	public void AnUnclickableButtonIgnoresTaps(){
		using(Play play = new Play()){
			// With the play button made unclickable, tapping it must leave the title loaded even
			// after 40 frames.
			GameObject.Find("play").GetComponent<ButtonComponent>().setClickable(false);
			play.Run("tap play\nwait 40");
			Assert.Equal("Title", Application.loadedLevelName);
		}
	}
}
