/*
 * The start: loads "Title" and runs frames, reading one command a line from standard input:
 * right, left, up, down, escape (that key for one frame), tap NAME, swipe right|left|up|down,
 * wait N, status, quit.
 * Frames are paced at 60 a second when standard input is a terminal, unpaced when it is not.
 */
using UnityEngine;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;

public static class Program {
	
	static bool paced;
	static Stopwatch clock = Stopwatch.StartNew();
	static long frames;
	static readonly Dictionary<string, Vector2> ways = new Dictionary<string, Vector2>{
		{"right", new Vector2(1, 0)}, {"left", new Vector2(-1, 0)}, {"up", new Vector2(0, 1)}, {"down", new Vector2(0, -1)}};
	
	public static void Main(){
		Scenes.register();
		Host.LoadScene("Title");
		
		paced = !Console.IsInputRedirected;
		Host.waitForDownloads = !paced;
		BlockingCollection<string> lines = new BlockingCollection<string>();
		Thread reader = new Thread(() => {
			string line;
			while((line = Console.ReadLine()) != null){
				lines.Add(line);
			}
			lines.CompleteAdding();
		});
		reader.IsBackground = true;
		reader.Start();
		
		while(true){
			string line;
			if(paced){
				if(!lines.TryTake(out line)){
					if(lines.IsCompleted){
						break;
					}
					frame();
					continue;
				}
			}
			else if(!lines.TryTake(out line, Timeout.Infinite)){
				break;
			}
			if(!run(line.Trim())){
				break;
			}
		}
		PlayerPrefs.Save();
	}
	
	static void frame(){
		Host.Frame();
		frames++;
		if(paced){
			long due = frames * 1000 / 60 - clock.ElapsedMilliseconds;
			if(due > 0){
				Thread.Sleep((int)due);
			}
		}
	}
	
	/// <summary>Runs one command; false for quit.</summary>
	public static bool run(string line){
		string[] words = line.Split(new char[]{' '}, 2, StringSplitOptions.RemoveEmptyEntries);
		if(words.Length == 0){
			return true;
		}
		switch(words[0]){
		case "right": Host.PressKey(KeyCode.RightArrow); frame(); break;
		case "left": Host.PressKey(KeyCode.LeftArrow); frame(); break;
		case "up": Host.PressKey(KeyCode.UpArrow); frame(); break;
		case "down": Host.PressKey(KeyCode.DownArrow); frame(); break;
		case "escape": Host.PressKey(KeyCode.Escape); frame(); break;
		case "wait":
			int n = words.Length > 1 ? int.Parse(words[1]) : 1;
			for(int i = 0; i < n; i++){
				frame();
			}
			break;
		case "tap":
			GameObject target = words.Length > 1 ? GameObject.Find(words[1]) : null;
			if(target == null){
				Console.WriteLine("no active object named " + (words.Length > 1 ? words[1] : ""));
				break;
			}
			Vector3 screen = Camera.main.WorldToScreenPoint(target.transform.position);
			Host.MouseDown(screen);
			frame();
			Host.MouseUp(screen);
			frame();
			break;
		case "swipe":
			// a finger down in the middle of the screen, moved 60 pixels that way over 4 frames and
			// lifted: fed for this frame and the next five, as a key is for one
			if(words.Length < 2 || !ways.TryGetValue(words[1], out Vector2 way)){
				Console.WriteLine("swipe right, left, up or down");
				break;
			}
			Vector2 centre = new Vector2(Screen.width / 2, Screen.height / 2);
			Host.Touch(TouchPhase.Began, centre);
			for(int i = 1; i <= 4; i++){
				Host.Touch(TouchPhase.Moved, centre + way * 15 * i);
			}
			Host.Touch(TouchPhase.Ended, centre + way * 60);
			frame();
			break;
		case "status": Console.WriteLine(status()); break;
		case "quit": return false;
		default: Console.WriteLine("unknown command: " + words[0]); break;
		}
		return true;
	}
	
	public static string status(){
		string s = "scene " + Application.loadedLevelName;
		GameController game = GameController.instance;
		if(game && Application.loadedLevelName == "Game"){
			int index = GameController.currentLevelIndex;
			s += " | level " + index + " " + game.levelParameters[index].name;
			if(game.dog && game.dog.bodyParts.Count > 0){
				Vector3 head = game.dog.getHeadPosition();
				s += " | dog " + DogController.state + " head " + Mathf.Round(head.x) + "," + Mathf.Round(head.y);
			}
			s += " | gems " + game.totalGems + " | last cp " + game.lastCheckPointLevel;
		}
		return s + " | time scale " + Time.timeScale;
	}
}
