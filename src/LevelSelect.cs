/*
 * Builds one numbered doghouse button for each level whose checkpoint value is 2 and restarts from
 * the one pressed. activate() rebuilds the list on every opening; Update saves the pressed entry's
 * level index as "last cp" and fades into Game, and close hides the panel and unpauses.
 */
using UnityEngine;
using System.Collections.Generic;

public class LevelSelect : MonoBehaviour {
	
	public ButtonComponent closeButton;
	
	//one entry: a button with a number, copied for each unlocked doghouse
	public GameObject entryTemplate;
	
	private List<ButtonComponent> entries = new List<ButtonComponent>();
	private List<int> entryLevels = new List<int>();
	
	//the number on a doghouse: level 0's is 1, and each level with a cost adds one
	public static int getCheckpointDisplayNumber(int index){
		// Level 0's cost is never read. With costs 0, 5, 0, 3, index 3 gives 1 + 1 (level 1) + 1
		// (level 3) = 3.
		int number = 1;
		for(int i = 1; i <= index; i++){
			if(GameController.instance.levelParameters[i].cost > 0){
				number++;
			}
		}
		return number;
	}
	
	public void activate(){
		gameObject.SetActive(true);
		
		for(int i = 0; i < entries.Count; i++){
			Destroy(entries[i].gameObject);
		}
		entries.Clear();
		entryLevels.Clear();
		
		int[] checkpoints = GameController.instance.checkpoints;
		for(int i = 0; i < checkpoints.Length; i++){
			if(checkpoints[i] == 2){
				int number = getCheckpointDisplayNumber(i);
				GameObject entry = Instantiate(entryTemplate) as GameObject;
				entry.name = "doghouse " + number;
				entry.transform.parent = transform;
				// Ten entries a row, 30 apart: the 13th entry (Count 12) is in column 2, row 1, at
				// (-75, 30).
				entry.transform.localPosition = new Vector3(-135 + (entries.Count % 10) * 30, 60 - (entries.Count / 10) * 30, -1);
				entry.SetActive(true);
				entry.GetComponent<TextComponent>().setValue(number);
				entries.Add(entry.GetComponent<ButtonComponent>());
				entryLevels.Add(i);
			}
		}
	}
	
	void Update () {
		for(int i = 0; i < entries.Count; i++){
			if(entries[i].isPressed()){
				PlayerPrefs.SetInt("last cp", entryLevels[i]);
				PlayerPrefs.Save();
				GameController.instance.transition.fadeIn("Game", true, 0.08f);
			}
		}
		if(closeButton.isPressed()){
			gameObject.SetActive(false);
			GameController.instance.unpauseGame();
		}
	}
}
