/*
 * When the ending scene starts, reports the completion achievement, also the single-life one when
 * the saved "singleLifeCompleteIsOn" is 1, and plays the finish sound.
 */
using UnityEngine;

public class Ending : MonoBehaviour {
	
	void Start () {
		Debug.Log("REPORT ACHIEVEMENT: COMPLETE_THE_GAME");
		Achievements.report(Achievements.ACHIEVEMENTS.COMPLETE_THE_GAME);
		
		if(PlayerPrefs.GetInt("singleLifeCompleteIsOn") == 1){
			Debug.Log("REPORT ACHIEVEMENT: SINGLE_LIFE_COMPLETION");
			Achievements.report(Achievements.ACHIEVEMENTS.SINGLE_LIFE_COMPLETION);
		}
		
		SoundManager.instance.playSound(SoundManager.instance.finishAudioClip, 1.0f, false);
	}
}
