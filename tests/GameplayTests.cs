using System.Collections.Generic;
using UnityEngine;
using Xunit;

public class GameplayTests {
	
	/// <summary>Starts on the doghouse of level 1, which tests/levels/SET replaces.</summary>
	static Play at(string set, params (string, object)[] prefs){
		List<(string, object)> all = new List<(string, object)>(prefs){("last cp", 1), ("cp1", 2)};
		return new Play(all.ToArray()).Levels(set).StartGame();
	}
	
	/// <summary>The head's x within level 1.</summary>
	static float headX(Play play){
		return play.Dog.getHeadPosition().x - GameController.getLevel(1).offset * 20;
	}
	
	/// <summary>Presses KEY, then lets frames pass until the head passes x (within level 1).</summary>
	static void stretchTo(Play play, string key, float x, int most = 300){
		play.Run(key);
		float start = headX(play);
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
			Assert.Equal(5, play.Game.totalGems);
			play.Run("wait 70");
			Assert.Equal(7, play.Game.totalGems);
			Assert.Equal(7, PlayerPrefs.GetInt("total gems"));
			Assert.Equal(586, PlayerPrefs.GetInt("total gems collected"));
			Assert.Equal(7, PlayerPrefs.GetInt("gems collected0"));
			Assert.Equal("7", play.Game.ui.gemCount.GetComponent<TextMesh>().text);
			Assert.Equal(1, play.Count("REPORT ACHIEVEMENT: ALL GEMS COLLECTED"));
			
			play.Run("tap cog\nwait 20\ntap restart\nwait 40");
			Assert.NotEqual(GameController.levels[0].transform, GameObject.Find("gem_small").transform.parent);
			Assert.Equal(7, GameController.getLevel(0).totalGemsInLevel);
			play.Run("right\nwait 80");
			Assert.Equal(7, play.Game.totalGems);
		}
		using(Play play = new Play(("total gems collected", 291))){
			play.StartGame();
			play.Run("right\nwait 50");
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
				for(int i = 0; i < 100 && play.Dog.deadTimer == 0; i++){
					play.Run("wait 1");
				}
				play.Run("wait 2");
				Assert.True(play.Dog.deadTimer > 0, key);
				Assert.True(play.Game.impact.activeSelf);
				Assert.NotEqual(-170, Camera.main.transform.position.y, 1);
				Assert.Equal(0, PlayerPrefs.GetInt("singleLifeCompleteIsOn"));
				play.Run("wait 150");
				Assert.Contains("[sound] sfx/blowup", play.Text);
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
			Assert.Equal(3, play.Dog.bodyParts.Count);
			Assert.True(pipes[0].isFull);
			Assert.True(pipes[4].isFull);
			Assert.Equal(-220, play.Dog.getHeadPosition().y, 1);
			Assert.Contains("[sound] sfx/pipe_enter", play.Text);
			
			stretchTo(play, "right", 380);
			Assert.Equal(6, play.Dog.bodyParts.Count);
			Assert.Contains("REPORT ACHIEVEMENT: ENTER 4 PIPES", play.Text);
			play.Run("left\nwait 200");
			Assert.Equal(DogController.STATE.IDLE, DogController.state);
			Assert.Single(play.Dog.bodyParts);
			foreach(PipeEnd pipe in pipes){
				Assert.False(pipe.isFull);
			}
		}
		using(Play play = at("pipes")){
			GameController.getLevel(1).pipes[0].isFull = true;
			play.Run("right\nwait 40");
			Assert.Equal(2, play.Dog.bodyParts.Count);
			Assert.True(headX(play) < 100);
			Assert.Contains("[sound] sfx/no_shake", play.Text);
		}
	}
	
	[Fact]
	public void TheButtonHoldsTheDoorOpenAndItClosesOnWhatIsUnderIt(){
		using(Play play = at("door")){
			Door door = GameController.getLevel(1).doors.Find(d => d.enabled);
			float shut = door.transform.position.y;
			Assert.Equal(shut + 60, door.doorBodies[0].transform.position.y, 1);
			play.Run("right\nwait 31\ndown\nwait 60");
			Assert.True(door.doorBodies[0].transform.position.y < shut + 60);
			Assert.True(play.Dog.deadTimer > 0);
		}
		using(Play play = at("door")){
			Door door = GameController.getLevel(1).doors.Find(d => d.enabled);
			float shut = door.transform.position.y;
			stretchTo(play, "right", 190);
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
			Assert.Equal("door_lock_2", lockRenderer.sprite.name);
			stretchTo(play, "right", 95);
			Assert.Equal("door_lock_1", lockRenderer.sprite.name);
			Assert.Equal(shut, door.doorBodies[0].transform.position.y, 1);
			stretchTo(play, "right", 135);
			play.Run("wait 40");
			Assert.False(door.lockObj.activeSelf);
			Assert.Equal(shut + 60, door.doorBodies[0].transform.position.y, 1);
			Assert.Contains("[sound] sfx/door_lock_break", play.Text);
		}
	}
}
