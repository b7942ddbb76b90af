/*
 * Checks that interstitial ads and the title's cross-promotion popup follow XML configs fetched
 * over HTTP. serve starts one Python server per content root and points the game's web requests at
 * it through a proxy environment variable. configs writes a fresh root holding chosen ads and
 * cross-promotion files. Each Play is created after serve, so its fetch goes to the root just set.
 * Tests then count the logged native calls that load and show ads, or inspect the popup and the
 * saved counters.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using UnityEngine;
using Xunit;

public class ServerTests {
	
	/// <summary>
	/// Maps a content root to the proxy address its server printed, so each root starts a server
	/// only once for the whole test process.
	/// </summary>
	static readonly Dictionary<string, string> proxies = new Dictionary<string, string>();
	
	/// <summary>The config server stand-in serving ROOT (default: its shipped files), as this run's proxy.</summary>
	static void serve(string root = null){
		string script = Path.Combine(AppContext.BaseDirectory, "server", "serve.py");
		root = root ?? Path.Combine(AppContext.BaseDirectory, "server", "files");
		if(!proxies.TryGetValue(root, out string proxy)){
			// Paths are quoted so that spaces survive. Output is redirected because the server's
			// first line is the proxy address read below.
			Process server = Process.Start(new ProcessStartInfo("python3", "\"" + script + "\" --root \"" + root + "\""){RedirectStandardOutput = true});
			// The servers outlive single tests, so they are only killed when the test process
			// exits.
			AppDomain.CurrentDomain.ProcessExit += (s, e) => server.Kill();
			// ReadLine blocks until the server has printed its address.
			proxies[root] = proxy = server.StandardOutput.ReadLine();
		}
		// The variable is set even for a cached root, which switches the next Play to this root.
		Environment.SetEnvironmentVariable("UNITY_WWW_PROXY", proxy);
	}
	
	/// <summary>A root holding this ads config and this cross-promotion config.</summary>
	static string configs(string ads, string crossPromotion){
		// A new GUID for each call keeps roots apart, so a server cached by root never serves
		// another test's files.
		string root = Path.Combine(Path.GetTempPath(), "server-" + Guid.NewGuid());
		string host = Path.Combine(root, "www.ralnozo.example");
		Directory.CreateDirectory(Path.Combine(host, "dev", "sillysausage"));
		Directory.CreateDirectory(Path.Combine(host, "interchange", "crosspromotion", "xml"));
		File.WriteAllText(Path.Combine(host, "dev", "sillysausage", "admob_config.xml"), ads);
		File.WriteAllText(Path.Combine(host, "interchange", "crosspromotion", "xml", "index.xml"), crossPromotion);
		// The shipped images are copied in so the slot image URLs also resolve under the new root.
		string images = Path.Combine(AppContext.BaseDirectory, "server", "files", "www.ralnozo.example", "interchange", "crosspromotion", "images");
		Directory.CreateDirectory(Path.Combine(host, "interchange", "crosspromotion", "images"));
		foreach(string image in Directory.GetFiles(images)){
			File.Copy(image, Path.Combine(host, "interchange", "crosspromotion", "images", Path.GetFileName(image)));
		}
		return root;
	}
	
	const string slots = "<slot image=\"http://www.ralnozo.example/interchange/crosspromotion/images/first.png\" url=\"http://www.games.example/first\"/>"
		+ "<slot image=\"http://www.ralnozo.example/interchange/crosspromotion/images/second.png\" url=\"http://www.games.example/second\"/>";
	
	static int now(){
		// Gives seconds since the Unix epoch shifted by eight hours. Tests pass now() - 60 and
		// now() - 7200 as a last session one minute and two hours ago.
		return (int)(DateTime.UtcNow - new DateTime(1970, 1, 1, 8, 0, 0, DateTimeKind.Utc)).TotalSeconds;
	}
	
	const string ad = "[java] com.ralnozo.sillysausage.Main.displayInterstitial()";
	const string load = "[java] com.ralnozo.sillysausage.Main.loadAds(YOUR_ADMOB_INTERSTITIAL_AD_UNIT_ID)";
	
	static void die(Play play){
		// 250 frames cover the hit, the blowup and the restart in the death level, and the game
		// scene must be loaded again afterwards.
		play.Run("right\nwait 250");
		Assert.Equal("Game", Application.loadedLevelName);
	}
	
	/// <summary>Calls EndOfGame n times, a frame after each, and gives the calls that showed an ad.</summary>
	static List<int> endsShowingAds(Play play, int n){
		List<int> shown = new List<int>();
		// A few frames first give the served config time to arrive before anything is counted.
		play.Run("wait 5");
		for(int i = 0; i < n; i++){
			int before = play.Count(ad);
			// EndOfGame is called directly so the count does not depend on play, and the frame
			// that follows lets any display be logged.
			AdsManager.instance.EndOfGame();
			play.Run("wait 1");
			if(play.Count(ad) > before){
				shown.Add(i);
			}
		}
		return shown;
	}
	
	[Fact]
	public void InterstitialsFollowTheServedConfig(){
		serve();
		CultureInfo culture = CultureInfo.CurrentCulture;
		// a device whose locale writes the config's 0.5 as 0,5
		CultureInfo.CurrentCulture = new CultureInfo("de-DE");
		try{
			using(Play play = new Play(("last cp", 1), ("cp1", 2)).Levels("death")){
				play.StartGame();
				int[] ads = new int[4], loads = new int[4];
				for(int i = 0; i < 4; i++){
					die(play);
					ads[i] = play.Count(ad);
					loads[i] = play.Count(load);
				}
				// Ads show at the second and fourth deaths, and each show is preceded by a load
				// one death earlier, at the first and third.
				Assert.Equal(new int[]{0, 1, 1, 2}, ads);
				Assert.Equal(new int[]{1, 1, 2, 2}, loads);
				// shown half a second after the end of the game, once the next game has loaded
				string text = play.Text;
				// The innermost IndexOf finds the first blowup, the next finds the second blowup,
				// then the game scene entered after it; the ad must be logged later than that
				// scene.
				Assert.True(text.IndexOf(ad) > text.IndexOf("[scene] Game", text.IndexOf("[sound] sfx/blowup", text.IndexOf("[sound] sfx/blowup") + 1)));
			}
		}
		finally{
			CultureInfo.CurrentCulture = culture;
		}
	}
	
	[Fact]
	public void RemovedOrDisabledAdsShowNone(){
		serve();
		// A saved AdsRemoved of true suppresses both loading and showing across two deaths.
		using(Play play = new Play(("last cp", 1), ("cp1", 2), ("AdsRemoved", "true")).Levels("death")){
			play.StartGame();
			die(play);
			die(play);
			Assert.Equal(0, play.Count(ad) + play.Count(load));
		}
		// enabled false blocks every show, even with start 0 and frequency 1 on the end screen.
		serve(configs("<ads><config><display>onEndScreen</display><start>0</start><frequency>1</frequency><enabled>false</enabled></config></ads>", "<crossPromotion/>"));
		using(Play play = new Play()){
			Assert.Empty(endsShowingAds(play, 3));
		}
	}
	
	[Fact]
	public void AdsTakeTheEntriesOfTheirPlatformAndTheHighestSessionNotAboveThisOne(){
		serve(configs("<ads>"
			+ "<config platform=\"ios\"><display>onRestart</display><start>0</start><frequency>1</frequency></config>"
			+ "<config platform=\"android\"><display>onEndScreen</display><start session=\"0\">3</start><start session=\"2\">1</start>"
			+ "<frequency session=\"0\">5</frequency><frequency session=\"3\">2</frequency></config></ads>", "<crossPromotion/>"));
		using(Play play = new Play(("sessionNumber", 2))){
			// The ios entry is ignored. For session 2 the android start entries give 1 (session 2)
			// and frequency gives 5 (session 0, since session 3 is above 2), so ads show at ends 1
			// and 1 + 5 = 6.
			Assert.Equal(new List<int>{1, 6}, endsShowingAds(play, 8));
		}
	}
	
	[Fact]
	public void ARepeatedSessionEndsTheParseKeepingWhatWasRead(){
		// The second start entry for session 1 repeats a session, which raises the
		// ArgumentException asserted below.
		string root = configs("<ads><config><display>onEndScreen</display><forceCrossPromotion>true</forceCrossPromotion>"
			+ "<start session=\"1\">0</start><start session=\"1\">4</start><frequency>7</frequency></config></ads>", "<crossPromotion/>");
		serve(root);
		using(Play play = new Play(("sessionNumber", 1)){ExpectExceptions = true}){
			play.Run("wait 5");
			// display and forceCrossPromotion stand; start and frequency keep their defaults 2 and 3
			Assert.True(AdsManager.instance.forceCrossPromotion);
			// With start 2 and frequency 3, seven ends show ads at ends 2 and 5.
			Assert.Equal(new List<int>{2, 5}, endsShowingAds(play, 7));
			Assert.Contains("[exception] ArgumentException", play.Text);
		}
		serve(root);
		using(Play play = new Play(("sessionNumber", 0)){ExpectExceptions = true}){
			play.Run("wait 5");
			// The same root read with session 0 leaves forceCrossPromotion false.
			Assert.False(AdsManager.instance.forceCrossPromotion);
		}
	}
	
	[Fact]
	public void TheTitleShowsThePromotedGameThatTheRollingCounterPicks(){
		serve();
		using(Play play = new Play(("crossPromotionSessionNumber", 1))){
			play.Run("wait 5");
			// An open popup stops the game clock, so Time.timeScale reads 0 until the popup is
			// dismissed.
			Assert.True(GameObject.Find("popup").renderer.enabled);
			Assert.Equal(0, Time.timeScale);
			play.Run("tap popup\nwait 30");
			Assert.Contains("[url] http://www.games.example/first", play.Text);
			// Tapping the popup opens the first slot's link and asks the native side about the
			// matching package.
			Assert.Contains("[java] com.ralnozo.sillysausage.Main.getIsPackagedInstalled(com.games.first)", play.Text);
			Assert.False(GameObject.Find("popup").renderer.enabled);
			Assert.Equal(1, Time.timeScale);
		}
		serve();
		// With a rolling counter of 0 and a last session one minute ago, the second slot is
		// picked. Closing it opens no link and resumes time.
		using(Play play = new Play(("crossPromotionSessionNumber", 2), ("crossPromotionRollingCounter", 0), ("crossPromotionLastSessionTime", now() - 60))){
			play.Run("wait 5\ntap close\nwait 30");
			Assert.Equal("http://www.games.example/second", CrossPromotion.instance.popupAd.url);
			Assert.DoesNotContain("[url]", play.Text);
			Assert.False(GameObject.Find("popup").renderer.enabled);
			Assert.Equal(1, Time.timeScale);
			play.Run("tap play\nwait 30");
			Assert.Equal("Game", Application.loadedLevelName);
		}
		serve();
		// With no saved promotion values, no popup is shown and popupAd stays null.
		using(Play play = new Play()){
			play.Run("wait 5");
			Assert.False(GameObject.Find("popup").renderer.enabled);
			Assert.Null(CrossPromotion.instance.popupAd);
		}
	}
	
	[Fact]
	public void PromotionSkipsSessionsOffItsFrequencyAndRestartsTheCounterAfterItsResetHours(){
		// Frequency 2, start 1 and a reset of 1 hour.
		string root = configs("<ads/>", "<crossPromotion frequency=\"2\" start=\"1\" reset=\"1\">" + slots + "</crossPromotion>");
		serve(root);
		using(Play play = new Play(("crossPromotionSessionNumber", 2))){
			play.Run("wait 5");
			// Session 2 is off the frequency, so no popup is chosen.
			Assert.Null(CrossPromotion.instance.popupAd);
		}
		serve(root);
		using(Play play = new Play(("crossPromotionSessionNumber", 3), ("crossPromotionRollingCounter", 4), ("crossPromotionLastSessionTime", now() - 60))){
			play.Run("wait 5");
			Assert.Equal("http://www.games.example/second", CrossPromotion.instance.popupAd.url);
			// A minute since the last session keeps the counter, which picks the second slot and
			// is saved as 5.
			Assert.Equal(5, PlayerPrefs.GetInt("crossPromotionRollingCounter"));
		}
		serve(root);
		using(Play play = new Play(("crossPromotionSessionNumber", 3), ("crossPromotionRollingCounter", 4), ("crossPromotionLastSessionTime", now() - 7200))){
			play.Run("wait 5");
			Assert.Equal("http://www.games.example/first", CrossPromotion.instance.popupAd.url);
			// Two hours is past the one-hour reset, so the counter restarts, the first slot is
			// picked and 0 is saved.
			Assert.Equal(0, PlayerPrefs.GetInt("crossPromotionRollingCounter"));
		}
	}
}
