/*
 * Hides its object at start when hasSeenTutorial is non-zero, or when deactivate() is called.
 */
using UnityEngine;

public class Tutorial : MonoBehaviour {
	
	void Start () {
		if(GameController.instance.hasSeenTutorial != 0){
			deactivate();
		}
	}
	
	public void deactivate(){
		gameObject.SetActive(false);
	}
}
