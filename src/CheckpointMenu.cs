/*
 * Pop-up that offers to unlock the current level's doghouse pad for gems or a video ad. open()
 * shows it with the level's cost and pauses the game, Update polls its three buttons while it is
 * active, and each way out goes through close(), which hides it and unpauses.
 */
using UnityEngine;

public class CheckpointMenu : MonoBehaviour {
	
	public TextComponent cost;
	public ButtonComponent payButton;
	public ButtonComponent videoButton;
	public ButtonComponent closeButton;
	
	public void open(){
		gameObject.SetActive(true);
		cost.setValue(getCost());
		// The video button is shown only if an ad is ready at opening, and availability is checked
		// again on the press.
		videoButton.gameObject.SetActive(GameServices.IsVideoAdAvailable());
		GameController.instance.pauseGame();
	}
	
	public bool isOpen(){
		return gameObject.activeSelf;
	}
	
	int getCost(){
		return GameController.instance.levelParameters[GameController.currentLevelIndex].cost;
	}
	
	void Update () {
		if(payButton.isPressed()){
			pay();
		}
		if(videoButton.isPressed() && GameServices.IsVideoAdAvailable()){
			SoundManager.instance.fadeOutMusic();
			GameServices.ShowVideoAd();
			close();
		}
		if(closeButton.isPressed()){
			close();
		}
	}
	
	void pay(){
		GameController game = GameController.instance;
		// With too few gems nothing happens and the menu stays open.
		if(game.totalGems < getCost()){
			return;
		}
		
		game.totalGems -= getCost();
		PlayerPrefs.SetInt("total gems", game.totalGems);
		PlayerPrefs.Save();
		game.ui.gemCount.setValue(game.totalGems);
		SoundManager.instance.playSound(SoundManager.instance.gemsSpendAudioClip, 0.8f, false);
		
		GameController.getCurrentLevel().dogHousePad.unlock();
		close();
	}
	
	void close(){
		gameObject.SetActive(false);
		GameController.instance.unpauseGame();
	}
}
