/*
 * Handles rewarded-video outcomes: watching unlocks the level's dog-house pad, and either outcome
 * fades the music in.
 */
using UnityEngine;

public class IcentivizedAdListener : MonoBehaviour 
{
	public void VideoWatched ()
	{
		Debug.Log("Video watched");
		
		GameController.getCurrentLevel().dogHousePad.unlock();
		SoundManager.instance.fadeInMusic();
	}
	
	public void VideoNotWatched ()
	{
		Debug.Log("Video not watched");
		SoundManager.instance.fadeInMusic();
	}
}
