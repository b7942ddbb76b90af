/*
 * Checks level content across the whole game, with every doghouse opened through saved prefs. One
 * test builds every level and compares its gems and doghouse pad with the level parameters. The
 * other starts before each element level and has the dog cross it alive, with the element present
 * and its sound heard.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

public class LevelTests {
	
	static (string, object)[] allDoghousesOpen(int lastCheckpoint){
		List<(string, object)> prefs = new List<(string, object)>{("last cp", lastCheckpoint)};
		// Marks doghouses 0 to 83 as bought.
		for(int i = 0; i < 84; i++){
			prefs.Add(("cp" + i, 2));
		}
		return prefs.ToArray();
	}
	
	[Fact]
	public void EveryLevelHoldsItsGemsAndItsDoghouse(){
		using(Play play = new Play(allDoghousesOpen(82))){
			play.StartGame();
			GameController game = play.Game;
			for(int i = 0; i < game.levelParameters.Length; i++){
				if(GameController.levels[i] == null){
					// Levels not yet built in this run are built through the private
					// createLevelXml, so every index can be checked.
					game.GetType().GetMethod("createLevelXml", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance)
						.Invoke(game, new object[]{i, 0f, true});
				}
				Level level = GameController.getLevel(i);
				Assert.Equal(game.getTotalGemsInLevel(i), level.totalGemsInLevel);
				// Only level 0 and levels with a cost have a doghouse pad.
				Assert.Equal(i == 0 || game.levelParameters[i].cost > 0, level.dogHousePad != null);
			}
		}
	}
	
	// each element level, from the doghouse before it: the element is there, the dog meets it
	// (what it plays while the dog is in its level) and crosses the level alive
	[Theory]
	[InlineData(2, "spikes", null)]
	[InlineData(4, "dicer_tile_mid1", null)]
	[InlineData(8, "pipe1", "[sound] sfx/pipe_enter")]
	[InlineData(10, "metal_tile", null)]
	[InlineData(13, "dice_blade", null)]
	[InlineData(17, "button", "[sound] sfx/door_open")]
	[InlineData(19, "speed_tile1", null)]
	[InlineData(24, "hand", "[sound] sfx/hand_clang")]
	[InlineData(25, "flip_tile", "[sound] sfx/flip_tile")]
	[InlineData(27, "spinner", "[sound] sfx/crossbounce")]
	[InlineData(45, "cloud", null)]
	[InlineData(49, "key", "[sound] sfx/door_lock_break")]
	[InlineData(53, "knife", null)]
	[InlineData(62, "crusher_bottom", "[sound] sfx/crusher")]
	[InlineData(67, "switch", null)]
	[InlineData(73, "flame_box", "[sound] sfx/flame")]
	public void TheDogCrossesEachElementLevel(int index, string element, string meets){
		int start = index - 1;
		// Steps back to the nearest earlier level with a cost, or to level 0, so the run starts on
		// the doghouse before the element. The throwaway GameController is built only to read the
		// parameters before any Play exists.
		while(start > 0 && new GameController().levelParameters[start].cost == 0){
			start--;
		}
		using(Play play = new Play(allDoghousesOpen(start))){
			play.StartGame();
			// The element must be a child of its own level.
			Assert.Equal(GameController.levels[index].transform, GameObject.Find(element).transform.parent);
			for(int i = 0; i < 20 && GameController.currentLevelIndex <= index; i++){
				// Each round stretches right and drops, and the dog must still be alive. Up to 20
				// rounds are allowed to leave the level.
				play.Run("right\nwait 60\ndown\nwait 110");
				Assert.Equal(0, play.Dog.deadTimer);
			}
			Assert.True(GameController.currentLevelIndex > index);
			if(meets != null){
				Assert.Contains(meets, play.Text);
			}
		}
	}
}
