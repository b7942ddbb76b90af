/*
 * Keeps one persistent sound player that loads every clip from Resources at startup, plays effects
 * through a ring of five audio sources and plays music through a separate looping source. The on
 * and off options come from PlayerPrefs, and a short repeat guard drops the same effect when it is
 * played again too soon. Music fades run in Update from flags that playMusic, fadeInMusic and
 * fadeOutMusic set, while musicIsPlaying tracks whether music is audible.
 */
using UnityEngine;

public class SoundManager : MonoBehaviour {
	
	public AudioClip musicTitleAudioClip;
	public AudioClip musicGameAudioClip;
	
	public AudioClip ralnozoSoundAudioClip;
	
	public AudioClip buttonClickAudioClip;
	public AudioClip gemsSpendAudioClip;
	
	public AudioClip menuOpenAudioClip;
	public AudioClip transitionAudioClip; //shared with select level transition
	public AudioClip titleAppearAudioClip;
	public AudioClip titleStretchAudioClip;
	
	public AudioClip grabAudioClip;
	public AudioClip flipAudioClip;//whn you turn the world, or colour tile
	
	public AudioClip gemAudioClip;
	public AudioClip gemBigAudioClip;
	
	public AudioClip hitAudioClip;
	public AudioClip blowupAudioClip;
	public AudioClip swipeAudioClip;
	public AudioClip barkAudioClip;
	
	public AudioClip handHitAudioClip;
	public AudioClip handClangAudioClip;
	
	public AudioClip flameAudioClip;
	public AudioClip flipTileAudioClip;
	public AudioClip crusherAudioClip;
	
	public AudioClip doorButtonClickAudioClip;
	public AudioClip doorButtonBipAudioClip;
	public AudioClip doorOpenAudioClip;
	public AudioClip doorLockBreakAudioClip;
	
	public AudioClip keyAudioClip;
	
	public AudioClip crossBounceAudioClip;
	public AudioClip knifeOutAudioClip;
	public AudioClip knifeHitAudioClip;
	
	public AudioClip switchAudioClip;
	
	public AudioClip dogLandedAudioClip;
	public AudioClip dogRetractLongAudioClip;
	public AudioClip dogRetractShortAudioClip;
	public AudioClip dogStretchAudioClip;
	public AudioClip dogRetractHeadAudioClip;
	
	public AudioClip checkPointAudioClip;
	public AudioClip noShakeAudioClip;
	public AudioClip pipeAudioClip;
	public AudioClip finishAudioClip;
	
	
	/// <summary>
	/// Effect pool that playSound cycles through, so a sixth sound takes over the oldest source and
	/// cuts it off.
	/// </summary>
	protected AudioSource[] audioSources = new AudioSource[5];
	
	protected AudioSource musicAudioSource;
	/// <summary>
	/// Volume shared by both fades; 0.95 is the ceiling for fading in and the default for
	/// playMusic.
	/// </summary>
	float musicCurrentVolume = 0.95f;
	bool musicFadingOut = false;
	bool musicFadingIn = false;
	
	/// <summary>
	/// Turns false only when a fade out reaches zero, while the music source keeps playing
	/// silently; fadeInMusic relies on this flag to know it may start.
	/// </summary>
	public bool musicIsPlaying = false;
	
	/// <summary>
	/// A value of 0 disables; any other value enables, and a missing PlayerPrefs key counts as 1.
	/// </summary>
	public int musicEnabled = 1;
	public int sfxEnabled = 1;
	
	//stop playing the same sound over and over
	protected AudioClip lastSoundPlayed;
	/// <summary>
	/// Counts Update frames since the last effect started, and every played effect resets it,
	/// whatever the clip.
	/// </summary>
	protected int lastSoundTimer = 0;
	
	//static instance of the sound manager
	public static SoundManager instance;
	
	/// <summary>
	/// Next pool slot to use, wrapping from 4 back to 0.
	/// </summary>
	protected int indexSound = 0;
	
	/// <summary>
	/// Returns before any setup when an instance already exists, so only the first manager reads
	/// options, adds sources, loads clips and survives scene loads.
	/// </summary>
	void Awake () {
		if(instance) { return ; }
		
		//restore options
		if(!PlayerPrefs.HasKey("music enabled")){
			musicEnabled = 1;
		}else{
			musicEnabled = PlayerPrefs.GetInt("music enabled");
		}
		if(!PlayerPrefs.HasKey("sfx enabled")){
			sfxEnabled = 1;
		}else{
			sfxEnabled = PlayerPrefs.GetInt("sfx enabled");
		}
		
		instance = this;
		
		//add audio sources to this
		for(int i = 0; i < 5; ++i){
			audioSources[i] = gameObject.AddComponent<AudioSource>();
		}
		musicAudioSource = gameObject.AddComponent<AudioSource>();
		
		musicTitleAudioClip = (AudioClip)Resources.Load("music/music_intro");
		musicGameAudioClip = (AudioClip)Resources.Load("music/music_game");
		
		ralnozoSoundAudioClip = (AudioClip)Resources.Load("sfx/ralnozo_sound");
		
		buttonClickAudioClip = (AudioClip)Resources.Load("sfx/click");
		menuOpenAudioClip = (AudioClip)Resources.Load("sfx/menu_open");
		transitionAudioClip = (AudioClip)Resources.Load("sfx/transition");
		
		titleAppearAudioClip = (AudioClip)Resources.Load("sfx/title_appear");
		titleStretchAudioClip = (AudioClip)Resources.Load("sfx/title_stretch");
		
		grabAudioClip = (AudioClip)Resources.Load("sfx/grab");
		flipAudioClip = (AudioClip)Resources.Load("sfx/flip");
		
		gemAudioClip = (AudioClip)Resources.Load("sfx/gem");
		gemBigAudioClip = (AudioClip)Resources.Load("sfx/gem_big");
		
		hitAudioClip = (AudioClip)Resources.Load("sfx/hit");
		blowupAudioClip = (AudioClip)Resources.Load("sfx/blowup");
		swipeAudioClip = (AudioClip)Resources.Load("sfx/swipe");
		barkAudioClip = (AudioClip)Resources.Load("sfx/bark");
		
		handHitAudioClip = (AudioClip)Resources.Load("sfx/hand_hit");
		handClangAudioClip = (AudioClip)Resources.Load("sfx/hand_clang");
		
		flameAudioClip = (AudioClip)Resources.Load("sfx/flame");
		flipTileAudioClip = (AudioClip)Resources.Load("sfx/flip_tile");
		crusherAudioClip = (AudioClip)Resources.Load("sfx/crusher");
		
		doorButtonBipAudioClip = (AudioClip)Resources.Load("sfx/door_button_bip");
		doorButtonClickAudioClip = (AudioClip)Resources.Load("sfx/door_button_click");
		doorOpenAudioClip = (AudioClip)Resources.Load("sfx/door_open");
		doorLockBreakAudioClip = (AudioClip)Resources.Load("sfx/door_lock_break");
		keyAudioClip = (AudioClip)Resources.Load("sfx/key");
		
		crossBounceAudioClip = (AudioClip)Resources.Load("sfx/crossbounce");
		knifeOutAudioClip = (AudioClip)Resources.Load("sfx/knife_out");
		knifeHitAudioClip = (AudioClip)Resources.Load("sfx/knife_hit");
		
		switchAudioClip = (AudioClip)Resources.Load("sfx/switch");
		
		dogLandedAudioClip = (AudioClip)Resources.Load("sfx/dog_land");
		dogRetractLongAudioClip = (AudioClip)Resources.Load("sfx/dog_retract");
		dogRetractShortAudioClip = (AudioClip)Resources.Load("sfx/dog_retract_short");
		dogStretchAudioClip = (AudioClip)Resources.Load("sfx/dog_stretch");
		dogRetractHeadAudioClip = (AudioClip)Resources.Load("sfx/dog_retract_head");
		
		checkPointAudioClip = (AudioClip)Resources.Load("sfx/checkpoint_activate");
		noShakeAudioClip = (AudioClip)Resources.Load("sfx/no_shake");
		
		gemsSpendAudioClip = (AudioClip)Resources.Load("sfx/gems_spend");
		
		pipeAudioClip = (AudioClip)Resources.Load("sfx/pipe_enter");
		finishAudioClip = (AudioClip)Resources.Load("sfx/finish");
		
		DontDestroyOnLoad(gameObject);
	}
	
	void Update () {
		lastSoundTimer ++;
		
		//fade out song
		if(musicFadingOut){
			musicFadingIn = false;
			
			musicCurrentVolume -= 0.04f;
			if(musicCurrentVolume <= 0){
				musicCurrentVolume = 0;
				musicFadingOut = false;
				musicIsPlaying = false;
			}
			musicAudioSource.volume = musicCurrentVolume;
		}
		
		//fade in song
		if(musicFadingIn){
			musicFadingOut = false;
			musicIsPlaying = true;
			
			musicCurrentVolume += 0.04f;
			if(musicCurrentVolume >= 0.95f){
				musicCurrentVolume = 0.95f;
				musicFadingIn = false;
			}
			musicAudioSource.volume = musicCurrentVolume;
		}
		
		
	}
	
	//play a sound effect
	public void playSound(AudioClip clip, float v = 0.8f, bool loop = false){
		if(sfxEnabled == 0) return;
		
		// The same clip within 8 frames of the last effect is dropped, while a different clip
		// plays and restarts the count.
		if(clip == lastSoundPlayed && lastSoundTimer < 8) return; //no sound spamming
		
		//start playing the sound
		audioSources[indexSound].volume = v;
		audioSources[indexSound].clip = clip;
		audioSources[indexSound].loop = loop;
		audioSources[indexSound].Play();
		
		//remember last sound played
		lastSoundPlayed = clip;
		lastSoundTimer = 0;
		
		//get ready for next sound
		indexSound ++;
		
		if(indexSound == 5) {
			indexSound = 0;
		}
	}
	
	//stop a playing sound instantly...
	public void stopSound(AudioClip clip){
		for(int i = 0; i < 5; ++i){
			if(audioSources[i].clip == clip){
				audioSources[i].Stop();
			}
		}
	}
	
	
	//play music immediately
	public bool playMusic(AudioClip music, float v = 0.95f){
		if(musicEnabled == 0) return false;
		
		// Restarting the same clip is skipped only while it plays without fading out; otherwise
		// playback starts from the beginning at volume v and any fade out is cancelled.
		if(!musicFadingOut && musicIsPlaying && music == musicAudioSource.clip) return false;
		
		//start music
		musicCurrentVolume = v;
		musicAudioSource.clip = music;
		musicAudioSource.volume = musicCurrentVolume;
		musicAudioSource.loop = true;
		
		musicAudioSource.Play();
		
		musicIsPlaying = true; //keep track of this because we can't access volume through multiple instances
		musicFadingOut = false;
		
		return true;
	}
	
	
	//start fading out music (only if it was playing tho)
	public bool fadeOutMusic(){
		if(musicEnabled == 0) return false;
		if(!musicIsPlaying) return false;
		
		if(!musicFadingOut){
			musicFadingOut = true;
		}
		
		return true;
	}
	
	public bool fadeInMusic(){
		if(musicEnabled == 0) return false;
		// Refuses while musicIsPlaying is true, which includes every frame of an unfinished fade
		// out.
		if(musicIsPlaying) return false; //don't do it if music is full volume already
		
		if(!musicFadingIn){
			musicFadingIn = true;
		}
		
		return true;
	}
}
