/*
 * UnityEngine stand-in (see Engine.cs): rendering components that only hold their values,
 * the camera, PlayerPrefs kept in a text file, Resources read from a folder, sound that prints
 * what it plays, WWW over real HTTP and the Java bridge that prints each call.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;

namespace UnityEngine
{
	public class Renderer : Component
	{
		public bool enabled = true;
	}

	public class SpriteRenderer : Renderer
	{
		public Sprite sprite;
		public Color color = new Color(1, 1, 1, 1);
	}

	public class TextMesh : Component
	{
		public string text = "";
	}

	/// <summary>A blank sprite: a name and a rect.</summary>
	public class Sprite : Object
	{
		public Rect rect;
		public float pixelsPerUnit = 1;
		public Bounds bounds => new Bounds { size = new Vector3(rect.width / pixelsPerUnit, rect.height / pixelsPerUnit, 0) };
		/// <summary>
		/// The pivot argument is ignored and the sprite takes the texture's name. Unity's
		/// Sprite.Create uses the pivot to place the sprite about its origin, so bounds here
		/// carries only a size.
		/// </summary>
		public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit) =>
			new Sprite { name = texture.name, rect = rect, pixelsPerUnit = pixelsPerUnit };
	}

	/// <summary>Only the size, read from a PNG header.</summary>
	public class Texture2D : Object
	{
		public int width, height;
		public FilterMode filterMode;

		/// <summary>
		/// Unity's Texture2D has no constructor that takes file bytes and decodes pixels through
		/// LoadImage. This one keeps no pixels and reads only the size, which stays 0 by 0 when the
		/// bytes are not a PNG.
		/// </summary>
		internal Texture2D(byte[] png)
		{
			if (png.Length >= 24 && png[1] == 'P' && png[2] == 'N' && png[3] == 'G')
			{
				width = png[16] << 24 | png[17] << 16 | png[18] << 8 | png[19];
				height = png[20] << 24 | png[21] << 16 | png[22] << 8 | png[23];
			}
		}
	}

	public class Camera : Behaviour
	{
		public float orthographicSize = 5;

		public static Camera main =>
			Host.cameras.FirstOrDefault(c => c.enabled && c.gameObject.activeInHierarchy && c.gameObject.tag == "MainCamera");

		float Unit => 2 * orthographicSize / Screen.height;

		public Vector3 ScreenToWorldPoint(Vector3 p) =>
			new Vector3(transform.position.x + (p.x - Screen.width / 2f) * Unit, transform.position.y + (p.y - Screen.height / 2f) * Unit, transform.position.z + p.z);

		public Vector3 WorldToScreenPoint(Vector3 p) =>
			new Vector3((p.x - transform.position.x) / Unit + Screen.width / 2f, (p.y - transform.position.y) / Unit + Screen.height / 2f, p.z - transform.position.z);
	}

	public class TextAsset : Object
	{
		public string text;
	}

	public class AudioClip : Object { }

	public class AudioSource : Behaviour
	{
		public AudioClip clip;
		public float volume = 1;
		public bool loop;
		public bool isPlaying { get; private set; }
		public void Play() { isPlaying = true; Console.WriteLine("[sound] " + (clip ? clip.name : "(none)")); }
		public void Stop() => isPlaying = false;
	}

	/// <summary>Kept in a plain text file (UNITY_PLAYERPREFS, default playerprefs.txt), a line a key.</summary>
	public static class PlayerPrefs
	{
		static Dictionary<string, string> values;

		static string Path => Environment.GetEnvironmentVariable("UNITY_PLAYERPREFS") ?? "playerprefs.txt";

		static Dictionary<string, string> Values
		{
			get
			{
				if (values != null) return values;
				values = new Dictionary<string, string>();
				if (File.Exists(Path))
					foreach (string line in File.ReadAllLines(Path))
					{
						int tab = line.IndexOf('\t');
						if (tab > 0) values[line.Substring(0, tab)] = line.Substring(tab + 1);
					}
				return values;
			}
		}

		internal static void Reload() => values = null;

		/// <summary>
		/// The value is parsed from the stored text, so a number saved with SetString also comes
		/// back from GetInt. Unity keeps int and string prefs apart and would give the default.
		/// </summary>
		public static int GetInt(string key, int defaultValue = 0) =>
			Values.TryGetValue(key, out string v) && int.TryParse(v, out int i) ? i : defaultValue;
		public static string GetString(string key, string defaultValue = "") => Values.TryGetValue(key, out string v) ? v : defaultValue;
		public static void SetInt(string key, int value) => Values[key] = value.ToString();
		public static void SetString(string key, string value) => Values[key] = value;
		public static bool HasKey(string key) => Values.ContainsKey(key);
		public static void Save() => File.WriteAllLines(Path, Values.Select(p => p.Key + "\t" + p.Value));
	}

	/// <summary>Reads the folder in UNITY_RESOURCES (default: Resources beside the program).</summary>
	public static class Resources
	{
		static string Folder => Environment.GetEnvironmentVariable("UNITY_RESOURCES") ?? System.IO.Path.Combine(AppContext.BaseDirectory, "Resources");

		public static Object Load(string path, Type type = null)
		{
			string file = System.IO.Path.Combine(Folder, path);
			if ((type == null || type == typeof(TextAsset)) && File.Exists(file + ".xml")) return new TextAsset { name = path, text = File.ReadAllText(file + ".xml") };
			if ((type == null || type == typeof(TextAsset)) && File.Exists(file + ".txt")) return new TextAsset { name = path, text = File.ReadAllText(file + ".txt") };
			// The clip is only a name; no sound data is read from the file.
			if ((type == null || type == typeof(AudioClip)) && File.Exists(file + ".wav")) return new AudioClip { name = path };
			return null;
		}
	}

	/// <summary>A real HTTP GET on a background task, through the proxy in UNITY_WWW_PROXY when set.</summary>
	public class WWW
	{
		static readonly Dictionary<string, HttpClient> clients = new Dictionary<string, HttpClient>();
		byte[] bytes;
		volatile bool done;
		readonly Task task;
		public string error { get; private set; }

		static HttpClient Client()
		{
			string proxy = Environment.GetEnvironmentVariable("UNITY_WWW_PROXY") ?? "";
			lock (clients)
			{
				if (clients.TryGetValue(proxy, out HttpClient c)) return c;
				var handler = new HttpClientHandler { UseProxy = proxy != "" };
				if (handler.UseProxy) handler.Proxy = new WebProxy(proxy);
				return clients[proxy] = new HttpClient(handler) { Timeout = TimeSpan.FromSeconds(10) };
			}
		}

		public WWW(string url)
		{
			HttpClient client = Client();
			task = Task.Run(async () =>
			{
				try
				{
					HttpResponseMessage r = await client.GetAsync(url);
					bytes = await r.Content.ReadAsByteArrayAsync();
					if (!r.IsSuccessStatusCode) error = (int)r.StatusCode + " " + r.ReasonPhrase;
				}
				catch (Exception e) { error = e.Message; }
				done = true;
			});
		}

		public bool isDone => done;
		internal void Wait() => task.Wait();
		public string text => bytes == null ? "" : System.Text.Encoding.UTF8.GetString(bytes);
		public Texture2D texture => new Texture2D(bytes ?? new byte[0]);
	}

	/// <summary>The game's Java side (analytics, ads, billing, sign-in): prints each call; nothing is
	/// paid, signed in, installed or available.</summary>
	public class AndroidJavaClass
	{
		readonly string className;
		public AndroidJavaClass(string className) { this.className = className; }

		public void CallStatic(string method, params object[] args) =>
			Console.WriteLine("[java] " + className + "." + method + "(" + string.Join(", ", args.Select(a => a ?? "null")) + ")");

		public T CallStatic<T>(string method, params object[] args)
		{
			CallStatic(method, args);
			return default(T);
		}
	}

	public static class Debug
	{
		public static void Log(object message) => Console.WriteLine(message);
	}

	public static class StackTraceUtility
	{
		public static string ExtractStackTrace() => new System.Diagnostics.StackTrace(1).ToString();
	}
}
