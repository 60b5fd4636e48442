// Stand-in for Unity's services and plain components: time, keyboard input, saved preferences, cursor,
// screen, audio (remembers what it played, makes no sound), text and renderer components (hold their
// state, draw nothing), the log, and the web form.
using System;
using System.Collections.Generic;
using System.Diagnostics;

namespace UnityEngine{
	public static class Time {
		/// <summary>
		/// Time.time reads this stopwatch live on each get, so it moves within a frame, unlike
		/// Unity, where it holds the time at the start of the frame.
		/// </summary>
		static Stopwatch clock = Stopwatch.StartNew();
		/// <summary>Real seconds since the engine started.</summary>
		public static float time{ get{return (float)clock.Elapsed.TotalSeconds;} }
		public static float deltaTime{ get; internal set; }
	}

	public enum KeyCode { Return, Escape, M }

	public static class Input {
		internal static HashSet<KeyCode> down = new HashSet<KeyCode>();
		internal static HashSet<KeyCode> up = new HashSet<KeyCode>();
		public static bool GetKeyDown(KeyCode key){ return down.Contains(key); }
		public static bool GetKeyUp(KeyCode key){ return up.Contains(key); }
	}

	/// <summary>Held in memory for the life of the process.</summary>
	public static class PlayerPrefs {
		static Dictionary<string, object> prefs = new Dictionary<string, object>();
		static T get<T>(string key, T defaultValue){ return prefs.TryGetValue(key, out object v) && v is T t ? t : defaultValue; }
		public static int GetInt(string key, int defaultValue = 0){ return get(key, defaultValue); }
		public static float GetFloat(string key, float defaultValue = 0){ return get(key, defaultValue); }
		public static string GetString(string key, string defaultValue = ""){ return get(key, defaultValue); }
		public static void SetInt(string key, int value){ prefs[key] = value; }
		public static void SetFloat(string key, float value){ prefs[key] = value; }
		public static void SetString(string key, string value){ prefs[key] = value; }
		public static void DeleteAll(){ prefs.Clear(); }
	}

	public enum CursorMode { Auto }
	public enum CursorLockMode { None, Locked }

	public static class Cursor {
		public static bool visible = true;
		public static CursorLockMode lockState;
		/// <summary>What the cursor was last set to (null: the system cursor).</summary>
		public static Texture2D texture;
		public static Vector2 hotspot;
		public static void SetCursor(Texture2D texture, Vector2 hotspot, CursorMode cursorMode){
			Cursor.texture = texture;
			Cursor.hotspot = hotspot;
		}
	}

	public struct Resolution {
		public int width, height;
	}

	public static class Screen {
		public static int width = 1920;
		public static int height = 1080;
		public static bool fullScreen;
		/// <summary>The stand-in display's modes; the host may set them.</summary>
		public static Resolution[] resolutions = {
			new Resolution{ width = 1280, height = 720 }, new Resolution{ width = 1280, height = 1024 },
			new Resolution{ width = 1920, height = 1080 }
		};
		/// <summary>
		/// Takes effect at once here, unlike Unity, which switches the resolution only after the
		/// current frame ends.
		/// </summary>
		public static void SetResolution(int width, int height, bool fullscreen){
			Screen.width = width;
			Screen.height = height;
			fullScreen = fullscreen;
		}
	}

	public static class Application {
		public static bool isEditor = false;
		public static int loadedLevel = 0;
	}

	public static class Physics {
		public static Vector3 gravity = new Vector3(0, -9.81f, 0);
	}

	public class AudioClip : Object {}

	public static class AudioListener {
		public static float volume = 1;
	}

	public class AudioSource : Behaviour {
		public AudioClip clip;
		public float volume = 1;
		public bool loop;
		public bool isPlaying;
		/// <summary>Each clip played, with its volume scale, in order.</summary>
		public List<(AudioClip clip, float volumeScale)> played = new List<(AudioClip, float)>();
		public void Play(){
			isPlaying = true;
			played.Add((clip, 1));
		}
		public void PlayOneShot(AudioClip clip, float volumeScale = 1){
			played.Add((clip, volumeScale));
		}
	}

	public class Camera : Behaviour {
		public static Camera main{ get{return Array.Find(FindObjectsOfType<Camera>(), c => c.tag == "MainCamera");} }
	}

	public class TextMesh : Component {
		public string text = "";
	}

	public class Material {
		public Color color = Color.white;
	}

	public class Renderer : Component {
		public bool enabled = true;
		public Material material = new Material();
		internal override Component copy(){
			Renderer r = (Renderer)base.copy();
			r.material = new Material{ color = material.color };
			return r;
		}
	}

	public class Collider : Component {
		public bool enabled = true;
	}

	public class WheelCollider : Collider {
		public float motorTorque;
		public float rpm;
	}

	public class Collision {
		public Transform transform;
	}

	public class Texture2D : Object {
		public int width, height;
		public Texture2D(int width, int height){ this.width = width; this.height = height; }
	}

	public class Sprite : Object {
		public Texture2D texture;
	}

	public class TextAsset : Object {
		public string text = "";
	}

	public static class LayerMask {
		/// <summary>
		/// Only "UI" is known, so built-in names such as "Default" give -1 here, unlike Unity,
		/// which gives their fixed layer numbers.
		/// </summary>
		public static int NameToLayer(string layerName){ return layerName == "UI" ? 5 : -1; }
	}

	public static class Canvas {
		public static void ForceUpdateCanvases(){}
	}

	public static class Debug {
		public static void Log(object message){ Console.WriteLine(message); }
		public static void LogError(object message){ Console.Error.WriteLine(message); }
		public static void LogException(Exception e){ Console.Error.WriteLine(e); }
	}

	public class WWWForm {
		internal List<KeyValuePair<string, string>> fields = new List<KeyValuePair<string, string>>();
		public void AddField(string fieldName, string value){ fields.Add(new KeyValuePair<string, string>(fieldName, value ?? "")); }
		public void AddField(string fieldName, int i){ AddField(fieldName, i.ToString()); }
	}
}
