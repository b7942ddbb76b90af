/*
 * Keeps the interface at one on-screen size while the camera zooms and, only while the pause menu
 * is open, handles its buttons: resume, restart the Game scene, open level select, and music and
 * sound-effect toggles that are saved to PlayerPrefs at once.
 */
using UnityEngine;

public class UIController : MonoBehaviour {
	
	public ButtonComponent cogButton;
	public GameObject gemCounter;
	public GameObject extraButtons;
	public TextComponent gemCount;
	
	public UIDog pauseMenu;
	public ButtonComponent resumeButton;
	public ButtonComponent restartButton;
	public ButtonComponent levelsButton;
	public ButtonComponent musicButton;
	public ButtonComponent sfxButton;
	
	public LevelSelect levelSelect;
	public Tutorial tutorial;
	public Tutorial tutorialKeys;
	public CheckpointMenu checkpoint;
	
	//called by the game controller every frame, after the camera has moved
	public void customUpdate(){
		
		//keep the same size on screen while the camera zooms
		float scale = Camera.main.orthographicSize / GlobalSettings.cameraZoomNormalSize;
		transform.localScale = new Vector3(scale, scale, 1);
		
		if(!pauseMenu.isOpen){
			return;
		}
		
		if(resumeButton.isPressed()){
			pauseMenu.close();
		}
		if(restartButton.isPressed()){
			AdsManager.instance.RestartPressed();
			GameController.instance.transition.fadeIn("Game", true, 0.08f);
		}
		if(levelsButton.isPressed()){
			GameController.instance.openLevelSelectTimer = 1;
			pauseMenu.close();
		}
		
		SoundManager sound = SoundManager.instance;
		if(musicButton.isPressed()){
			// Turning music on starts the game track; turning it off fades the music out before
			// clearing the flag.
			if(sound.musicEnabled == 0){
				sound.musicEnabled = 1;
				sound.playMusic(sound.musicGameAudioClip);
			}else{
				sound.fadeOutMusic();
				sound.musicEnabled = 0;
			}
			PlayerPrefs.SetInt("music enabled", sound.musicEnabled);
			PlayerPrefs.Save();
		}
		if(sfxButton.isPressed()){
			// 0 becomes 1 and any other value becomes 0.
			sound.sfxEnabled = sound.sfxEnabled == 0 ? 1 : 0;
			PlayerPrefs.SetInt("sfx enabled", sound.sfxEnabled);
			PlayerPrefs.Save();
		}
	}
}
