/*
 * The emitter sprite runs on the same 140-tick cycle as Flame, but its phase starts at 70, one
 * tick earlier.
 */
using UnityEngine;

public class FlameBox : MonoBehaviour {
	
	
	private const int FLAME_TIMER = 140;
	/*
	 0-70  -> inactiv
	 70-71 -> ignition
	 71-72 - flaming
	 73-137 - flaming
	 137-138 - off
	 */
	
	
	public Level level;
	public Sprite[] sprites;
	private SpriteRenderer sr;
	
	public GameObject ignition;
	
	// Use this for initialization
	void Start () {
		level = transform.parent.gameObject.GetComponent<Level>();
		
		sr = renderer as SpriteRenderer;
		
		ignition.SetActive(false);
	}
	
	// Update is called once per frame
	void FixedUpdate () {
		
		int timer = (GameController.instance.timer/2)%FLAME_TIMER;
		
		if(timer < 70){
			sr.sprite = sprites[0];
		}
		else{
			
			timer -= 70;
			
			if(timer < 2){
				// The sound plays only on the first tick, and only on the current level.
				if(timer == 0){
					if(level == GameController.getCurrentLevel()){
						SoundManager.instance.playSound(SoundManager.instance.flameAudioClip,.8f,false);
					}
				}
				sr.sprite = sprites[timer+1];
				ignition.SetActive(true);
				// The ignition object is left active only during tick 0.
				if(timer == 1){
					ignition.SetActive(false);
				}
			}
			else{
				// Alternates sprites[3] and sprites[4].
				sr.sprite = sprites[(timer%2)+3];
			}
			
		}
	}
}
