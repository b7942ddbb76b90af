/*
 * Test helper: a fresh run of the game in this process, as the start program runs it: its own
 * PlayerPrefs file, the game's statics back to their first values, "Title" loaded, and commands
 * run through Program.run; everything the game prints is kept in Log.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using UnityEngine;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

public class Play : IDisposable {
	
	static readonly TextWriter console = Console.Out;
	public readonly StringWriter Log = new StringWriter();
	public readonly string PrefsPath = Path.GetTempFileName();
	
	static Play(){
		Scenes.register();
	}
	
	/// <summary>Starts the game with these saved PlayerPrefs (key, value).</summary>
	public Play(params (string key, object value)[] prefs){
		File.WriteAllLines(PrefsPath, Array.ConvertAll(prefs, p => p.key + "\t" + p.value));
		Environment.SetEnvironmentVariable("UNITY_PLAYERPREFS", PrefsPath);
		Host.Reset();
		foreach(Type t in typeof(GameController).Assembly.GetTypes()){
			if(t.TypeInitializer != null && !t.IsGenericTypeDefinition){
				t.TypeInitializer.Invoke(null, null);
			}
		}
		Console.SetOut(Log);
		Host.waitForDownloads = true;
		Host.LoadScene("Title");
	}
	
	/// <summary>Plays on the shipped levels with those of tests/levels/SET put in their place.</summary>
	public Play Levels(string set){
		string folder = Path.Combine(Path.GetTempPath(), "resources-" + set);
		string shipped = Path.Combine(AppContext.BaseDirectory, "Resources");
		foreach(string file in Directory.GetFiles(shipped, "*", SearchOption.AllDirectories)){
			string copy = Path.Combine(folder, Path.GetRelativePath(shipped, file));
			Directory.CreateDirectory(Path.GetDirectoryName(copy));
			File.Copy(file, copy, true);
		}
		foreach(string file in Directory.GetFiles(Path.Combine(AppContext.BaseDirectory, "levels", set))){
			File.Copy(file, Path.Combine(folder, "levels", Path.GetFileName(file)), true);
		}
		Environment.SetEnvironmentVariable("UNITY_RESOURCES", folder);
		return this;
	}
	
	/// <summary>Runs commands, one a line, as the start program reads them.</summary>
	public Play Run(string commands){
		foreach(string line in commands.Split('\n')){
			Program.run(line.Trim());
		}
		return this;
	}
	
	/// <summary>Taps play and waits until the Game scene runs with the dog idle.</summary>
	public Play StartGame(){
		return Run("tap play\nwait 150");
	}
	
	public GameController Game => GameController.instance;
	public DogController Dog => GameController.instance.dog;
	public string Text => Log.ToString();
	
	public int Count(string line){
		int n = 0;
		foreach(string l in Text.Split('\n')){
			if(l.TrimEnd() == line) n++;
		}
		return n;
	}
	
	/// <summary>Set by a test that expects a script to throw; otherwise a logged exception fails it.</summary>
	public bool ExpectExceptions;
	
	public void Dispose(){
		Console.SetOut(console);
		Environment.SetEnvironmentVariable("UNITY_RESOURCES", null);
		Environment.SetEnvironmentVariable("UNITY_WWW_PROXY", null);
		File.Delete(PrefsPath);
		if(!ExpectExceptions && Text.Contains("[exception]")){
			throw new Exception("the game logged an exception:\n" + Text.Substring(Text.IndexOf("[exception]")));
		}
	}
}
