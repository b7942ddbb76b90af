/*
 * Fades a black cover up to full, loads the named scene, and in that scene's new instance fades
 * the cover away again. The stay flag and speed cross the load in static fields, written just
 * before LoadLevel and read in Start, which fades out at once or waits for remove(); fadeTimer
 * tells Update which way to step.
 */
using UnityEngine;

public class TransitionController : MonoBehaviour {
	
	//the banner dog runs across the screen with the fade
	public static bool useDog = true;
	
	//carried to the next scene: wait for remove() or fade out by itself
	static bool stayInNextScene = false;
	static float speedInNextScene = 0.08f;
	
	public GameObject cover;
	public UIDog dog;
	
	private float opacity = 1.0f;
	private float speed = 0.08f;
	private int fadeTimer = 0;
	//1 fading in, -1 fading out, 0 still
	
	private bool waiting = false;
	private bool loading = false;
	private string levelToLoad;
	private bool stay;
	
	void Start () {
		Time.timeScale = 1;
		speed = speedInNextScene;
		waiting = stayInNextScene;
		if(!waiting){
			fadeTimer = -1;
		}
		setOpacity(1.0f);
	}
	
	public void fadeIn(string level, bool stay, float speed){
		// A call during a fade in, or after the load has been asked for, is dropped; loading is
		// never cleared in this instance.
		if(fadeTimer == 1 || loading){
			return;
		}
		levelToLoad = level;
		this.stay = stay;
		this.speed = speed;
		fadeTimer = 1;
		waiting = false;
		if(useDog){
			dog.open();
		}
	}
	
	public void remove(){
		if(waiting){
			waiting = false;
			fadeTimer = -1;
		}
	}
	
	void Update () {
		if(fadeTimer == 1){
			// At speed 0.08 from clear, opacity reaches 1 on the 13th frame (0.96, then 1.04
			// clamped), and the load is asked for then.
			setOpacity(opacity + speed);
			if(opacity >= 1.0f){
				fadeTimer = 0;
				loading = true;
				stayInNextScene = stay;
				speedInNextScene = speed;
				Application.LoadLevel(levelToLoad);
			}
		}
		else if(fadeTimer == -1){
			setOpacity(opacity - speed);
			if(opacity <= 0.0f){
				fadeTimer = 0;
			}
		}
	}
	
	void setOpacity(float o){
		opacity = Mathf.Clamp(o, 0.0f, 1.0f);
		SpriteRenderer sr = cover.renderer as SpriteRenderer;
		sr.color = new Color(0, 0, 0, opacity);
		sr.enabled = opacity > 0.0f;
	}
}
