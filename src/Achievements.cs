using UnityEngine;

public class Achievements : MonoBehaviour 
{
	public static string[] achievements = new string[] {"YOUR_ACHIEVEMENT_ID_0", "YOUR_ACHIEVEMENT_ID_1", "YOUR_ACHIEVEMENT_ID_2", "YOUR_ACHIEVEMENT_ID_3", "YOUR_ACHIEVEMENT_ID_4", "YOUR_ACHIEVEMENT_ID_5", "YOUR_ACHIEVEMENT_ID_6", "YOUR_ACHIEVEMENT_ID_7", "YOUR_ACHIEVEMENT_ID_8", "YOUR_ACHIEVEMENT_ID_9", "YOUR_ACHIEVEMENT_ID_10", "YOUR_ACHIEVEMENT_ID_11", "YOUR_ACHIEVEMENT_ID_12", "YOUR_ACHIEVEMENT_ID_13", "YOUR_ACHIEVEMENT_ID_14"}; 
	
	public enum ACHIEVEMENTS
	{
		//0 complete the game
		COMPLETE_THE_GAME,
		//1 collect 50% of the gems
		COLLECT_50_PERCENT_GEMS,
		//2 collect 80% of the gems
		COLLECT_80_PERCENT_GEMS,
		//3 collect all the gems
		COLLECT_ALL_GEMS,
		//4 sniff your own butt
		SNIFF_YOUR_BUTT,
		//5 go through 4 pipes in one life
		GO_THROUGH_4_PIPES,
		//6 make 40 turns in one life
		MAKE_40_TURNS,
		//7 unlock all doghouses
		UNLOCK_ALL_DOGHOUSES,
		//8 reach doghouse 5
		REACH_DOGHOUSE_5,
		//9 reach doghouse 10
		REACH_DOGHOUSE_10,
		//10 reach doghouse 20
		REACH_DOGHOUSE_20,
		//11 reach doghouse 30
		REACH_DOGHOUSE_30,
		//12 reach doghouse 40
		REACH_DOGHOUSE_40,
		//13 reach doghouse 50
		REACH_DOGHOUSE_50,
		//14 complete level without losing a life
		SINGLE_LIFE_COMPLETION
	}
	
	//report achievement
	public static void report (ACHIEVEMENTS id)
	{
		GameServices.ReportAchievement (achievements[(int)id]);
	}
}
