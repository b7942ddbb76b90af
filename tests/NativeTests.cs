/*
 * Calls the native listener callbacks, the platform service wrappers and the sound manager
 * directly. It then checks the saved prefs, the game state and the logged lines of calls out to
 * the Java side. The sound tests step frames between calls to check fades, the shared effect
 * sources and the repeat delay.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

public class NativeTests {
	
	/// <summary>
	/// Prefix of each logged line made by a call out to the Java side.
	/// </summary>
	const string java = "[java] com.ralnozo.sillysausage.Main.";
	
	static T listener<T>() where T : class {
		return GameObject.Find("NativeListener").GetComponent<T>();
	}
	
	[Fact]
	public void PurchasesRemoveAdsAndTurnPricesIntoReadableOnes(){
		using(Play play = new Play()){
			listener<InAppPurchaseListener>().RemoveAds();
			play.Run("wait 10");
			Assert.Equal("true", PlayerPrefs.GetString("AdsRemoved"));
			Assert.True(AdsManager.instance.AreAdsRemoved());
			listener<InAppPurchaseListener>().RemoveAds();
			play.Run("wait 10");
			// A second removal plays no second spend sound, though it is tracked again.
			Assert.Equal(1, play.Count("[sound] sfx/gems_spend"));
			Assert.Equal(2, play.Count(java + "trackEvent(IAP, AdsRemoved, null)"));
			
			listener<InAppPurchaseListener>().PricesFetched("{\"a\":\"0,99 EUR\",\"b\":\"CHF1.99\",\"c\":\"1.99CHF\"}");
			// Prices are rewritten with a symbol for EUR and with a space between a currency code
			// and the amount, on whichever side the code sits.
			Assert.Equal(new Dictionary<string, string>{{"a", "0,99 €"}, {"b", "CHF 1.99"}, {"c", "1.99 CHF"}}, Store.tierPrices);
		}
	}
	
	[Fact]
	public void AWatchedVideoUnlocksTheDoghouseAndEitherOutcomeBringsTheMusicBack(){
		using(Play play = new Play()){
			play.StartGame();
			play.Run("right\nwait 200\ndown\nwait 100");
			SoundManager sound = SoundManager.instance;
			sound.fadeOutMusic();
			play.Run("wait 30");
			Assert.False(sound.musicIsPlaying);
			listener<IcentivizedAdListener>().VideoNotWatched();
			play.Run("wait 1");
			Assert.True(sound.musicIsPlaying);
			// An unwatched video brings the music back but leaves the doghouse unbought.
			Assert.Equal(1, play.Game.checkpoints[1]);
			
			sound.fadeOutMusic();
			play.Run("wait 30");
			listener<IcentivizedAdListener>().VideoWatched();
			play.Run("wait 1");
			Assert.True(sound.musicIsPlaying);
			// A watched video buys the doghouse and sets it as the start point.
			Assert.Equal(2, play.Game.checkpoints[1]);
			Assert.Equal(1, PlayerPrefs.GetInt("last cp"));
		}
	}
	
	[Fact]
	public void GameServicesCallTheJavaSideWithTheirArguments(){
		using(Play play = new Play()){
			GameServices.TrackEvent("Shop", "Open", "gems");
			GameServices.TrackEventWithValue("Level", "Time", "cp", 3.7);
			GameServices.TrackEventWithValue("Level", "Time", "cp", -2.9);
			GameServices.FetchInAppProducts(new string[]{"a", "b", "c"});
			GameServices.SubmitScore("board", 12);
			Assert.False(GameServices.IsPlayerSignedIn());
			Assert.False(GameServices.IsAppInstalled("com.games.first"));
			Assert.False(GameServices.IsVideoAdAvailable());
			Assert.True(GameServices.IsAdLoaded());
			// Values are cut toward zero, so 3.7 becomes 3 and -2.9 becomes -2, and product ids
			// are joined with semicolons. Each call must be logged exactly once.
			string[] expected = {
				"trackEvent(Shop, Open, gems)", "trackEventWithValue(Level, Time, cp, 3)", "trackEventWithValue(Level, Time, cp, -2)",
				"fetchInAppInfo(a;b;c)", "submitScore(board, 12)", "isPlayerSignedIn()", "getIsPackagedInstalled(com.games.first)",
				"isRewardedVideoAvailable()",
			};
			foreach(string call in expected){
				Assert.Equal(1, play.Count(java + call));
			}
		}
	}
	
	[Fact]
	public void EffectsShareFiveSourcesAndTheSameOneWaitsEightFrames(){
		using(Play play = new Play()){
			play.Run("wait 10");
			SoundManager sound = SoundManager.instance;
			AudioClip[] clips = {sound.gemAudioClip, sound.keyAudioClip, sound.hitAudioClip, sound.barkAudioClip, sound.grabAudioClip, sound.flipAudioClip};
			AudioSource first = sound.gameObject.GetComponent<AudioSource>();
			for(int i = 0; i < 5; i++){
				sound.playSound(clips[i]);
			}
			// Five clips fill the five sources, the first of which is the manager's own
			// AudioSource.
			Assert.Equal(clips[0], first.clip);
			sound.playSound(clips[5]);
			// A sixth clip takes over the first source.
			Assert.Equal(clips[5], first.clip);
			sound.stopSound(clips[0]);
			// Stopping a clip that is no longer on a source leaves that source playing.
			Assert.True(first.isPlaying);
			sound.stopSound(clips[5]);
			Assert.False(first.isPlaying);
			
			play.Run("wait 10");
			sound.playSound(sound.gemAudioClip);
			play.Run("wait 7");
			sound.playSound(sound.gemAudioClip);
			// The same clip played again 7 frames later is dropped, and 8 frames after that play
			// it is heard.
			Assert.Equal(2, play.Count("[sound] sfx/gem"));
			play.Run("wait 1");
			sound.playSound(sound.gemAudioClip);
			Assert.Equal(3, play.Count("[sound] sfx/gem"));
			
			sound.sfxEnabled = 0;
			play.Run("wait 10");
			sound.playSound(sound.gemAudioClip);
			// With effects off, nothing is played.
			Assert.Equal(3, play.Count("[sound] sfx/gem"));
		}
	}
	
	[Fact]
	public void MusicPlaysOnceFadesOutAndFadesBackIn(){
		using(Play play = new Play()){
			play.Run("wait 2");
			SoundManager sound = SoundManager.instance;
			// The title music is already playing, so playing it again and fading in both refuse.
			Assert.False(sound.playMusic(sound.musicTitleAudioClip));
			Assert.False(sound.fadeInMusic());
			Assert.True(sound.fadeOutMusic());
			play.Run("wait 5");
			// Fading in is refused while the fade out is still running.
			Assert.False(sound.fadeInMusic());
			play.Run("wait 20");
			Assert.False(sound.musicIsPlaying);
			// Once the music has faded out, fading out again is refused and fading in is accepted.
			Assert.False(sound.fadeOutMusic());
			Assert.True(sound.fadeInMusic());
			play.Run("wait 30");
			Assert.True(sound.musicIsPlaying);
			// Switching to another clip while music plays is accepted and logged once.
			Assert.True(sound.playMusic(sound.musicGameAudioClip));
			Assert.Equal(1, play.Count("[sound] music/music_game"));
			sound.musicEnabled = 0;
			// With music disabled, both play and fade out refuse.
			Assert.False(sound.playMusic(sound.musicTitleAudioClip));
			Assert.False(sound.fadeOutMusic());
		}
	}
	
	[Fact]
	public void TheBackgroundScrollsAgainstTheCameraAndWraps(){
		using(Play play = new Play()){
			play.StartGame();
			Background background = GameObject.Find("background").GetComponent<Background>();
			float low = float.MaxValue, high = float.MinValue;
			float last = background.transform.localPosition.x;
			int wraps = 0;
			for(int i = 0; i < 3000; i++){
				play.Run("wait 1");
				float x = background.transform.localPosition.x;
				// A drop of more than 100 is taken as the wrap. Every other frame must move by
				// exactly speed.
				if(x < last - 100){
					wraps++;
				}else{
					Assert.Equal(background.speed, x - last, 3);
				}
				last = x;
				low = Mathf.Min(low, x);
				high = Mathf.Max(high, x);
			}
			Assert.Equal(1, wraps);
			// One wrap in 3000 frames, with the positions covering one background size, less at
			// most 1.
			Assert.InRange(high - low, background.size - 1, background.size);
			
			float cam = Camera.main.transform.position.x;
			play.Run("right\nwait 150");
			float moved = Camera.main.transform.position.x - cam;
			Assert.True(moved > 20);
			// While the camera moves, the layer also shifts by the camera's movement times paralax
			// against its own scroll. The expectation counts 151 frames of scrolling for the two
			// commands, and the comparison is made modulo size to allow for a wrap.
			float expected = last + background.speed * 151 - moved * background.paralax;
			Assert.Equal((expected - low) % background.size, (background.transform.localPosition.x - low) % background.size, 1);
		}
	}
}
