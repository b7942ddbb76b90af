/*
 * Plays the title music on start and fades into the Game scene once the play button is pressed.
 */
using UnityEngine;

public class TitleScreen : MonoBehaviour {
	
	public ButtonComponent cog;
	public ButtonComponent playButton;
	public TransitionController transition;
	
	void Start () {
		SoundManager.instance.playMusic(SoundManager.instance.musicTitleAudioClip);
	}
	
	void Update () {
		if(playButton.isPressed()){
			transition.fadeIn("Game", false, 0.08f);
		}
	}
}
