// Stand-in for the Unity engine: maths types, input, time, screen, camera, meshes, audio and Social that the game calls.
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
	public struct Vector2
	{
		public float x, y;

		public Vector2(float x, float y)
		{
			this.x = x;
			this.y = y;
		}

		public static Vector2 up { get { return new Vector2(0f, 1f); } }
		public static Vector2 zero { get { return new Vector2(0f, 0f); } }

		public float magnitude { get { return (float)System.Math.Sqrt(x * x + y * y); } }

		/// <summary>
		/// Tiny vectors are still divided here, where Unity zeroes any below its small epsilon.
		/// </summary>
		public void Normalize()
		{
			float m = magnitude;
			if(m > 0f)
			{
				x /= m;
				y /= m;
			}
		}

		public static Vector2 operator +(Vector2 a, Vector2 b) { return new Vector2(a.x + b.x, a.y + b.y); }
		public static Vector2 operator -(Vector2 a, Vector2 b) { return new Vector2(a.x - b.x, a.y - b.y); }
		public static Vector2 operator -(Vector2 a) { return new Vector2(-a.x, -a.y); }
		public static Vector2 operator *(Vector2 a, float d) { return new Vector2(a.x * d, a.y * d); }
		public static Vector2 operator *(float d, Vector2 a) { return new Vector2(a.x * d, a.y * d); }
		public static Vector2 operator /(Vector2 a, float d) { return new Vector2(a.x / d, a.y / d); }
	}

	public struct Vector3
	{
		public float x, y, z;

		public Vector3(float x, float y, float z)
		{
			this.x = x;
			this.y = y;
			this.z = z;
		}

		public Vector3(float x, float y)
		{
			this.x = x;
			this.y = y;
			z = 0f;
		}

		public static implicit operator Vector3(Vector2 v) { return new Vector3(v.x, v.y, 0f); }
		public static implicit operator Vector2(Vector3 v) { return new Vector2(v.x, v.y); }
	}

	public struct Color
	{
		public float r, g, b, a;

		public Color(float r, float g, float b)
		{
			this.r = r;
			this.g = g;
			this.b = b;
			a = 1f;
		}

		public Color(float r, float g, float b, float a)
		{
			this.r = r;
			this.g = g;
			this.b = b;
			this.a = a;
		}

		public static Color operator *(Color c, float d) { return new Color(c.r * d, c.g * d, c.b * d, c.a * d); }

		public static Color white { get { return new Color(1f, 1f, 1f, 1f); } }
		public static Color black { get { return new Color(0f, 0f, 0f, 1f); } }
	}

	public static class Mathf
	{
		public const float PI = (float)System.Math.PI;

		public static float Sin(float f) { return (float)System.Math.Sin(f); }
		public static float Cos(float f) { return (float)System.Math.Cos(f); }
		public static float Min(float a, float b) { return a < b ? a : b; }
		public static int Min(int a, int b) { return a < b ? a : b; }
		public static float Max(float a, float b) { return a > b ? a : b; }
		public static int Max(int a, int b) { return a > b ? a : b; }
		public static float Abs(float f) { return System.Math.Abs(f); }
		public static int Abs(int i) { return System.Math.Abs(i); }
		public static float Atan2(float y, float x) { return (float)System.Math.Atan2(y, x); }
		public static float Sqrt(float f) { return (float)System.Math.Sqrt(f); }
		public static float Clamp(float v, float min, float max) { return v < min ? min : (v > max ? max : v); }
		public static int Clamp(int v, int min, int max) { return v < min ? min : (v > max ? max : v); }
		public static float Clamp01(float v) { return Clamp(v, 0f, 1f); }
		public static int FloorToInt(float f) { return (int)System.Math.Floor(f); }
		public static int RoundToInt(float f) { return (int)System.Math.Round(f); }
	}

	public static class Random
	{
		static System.Random rng = new System.Random();

		public static float value { get { return (float)rng.NextDouble(); } }

		// max exclusive; an empty range gives min, as the engine does
		public static int Range(int min, int max) { return max > min ? rng.Next(min, max) : min; }

		/// <summary>
		/// Never returns max, since NextDouble stays below 1, while Unity's float Range and value
		/// can return their upper bound.
		/// </summary>
		public static float Range(float min, float max) { return min + (max - min) * (float)rng.NextDouble(); }
	}

	public static class Debug
	{
		public static void Log(object message)
		{
			System.Console.WriteLine(message);
		}
	}

	public static partial class Application
	{
		public static bool isEditor = false;
		public static int targetFrameRate;
		static string data_path;

		public static string persistentDataPath
		{
			get
			{
				if(data_path == null)
					data_path = Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.LocalApplicationData), "Ralvelia");
				Directory.CreateDirectory(data_path);
				return data_path;
			}
			set { data_path = value; }
		}

		public static void OpenURL(string url)
		{
			System.Console.WriteLine("OpenURL: " + url);
		}
	}

	public enum KeyCode { A, C, D, F, G, L, N, S, U, F2 }

	public static class Input
	{
		// pixels, origin bottom-left
		public static Vector3 mousePosition;
		static bool[] mouse_buttons = new bool[3];
		static HashSet<KeyCode> keys_down = new HashSet<KeyCode>();

		public static bool GetMouseButton(int button) { return mouse_buttons[button]; }
		/// <summary>
		/// Stays true until the host calls SetKeyDown(key, false), whereas Unity's GetKeyDown is
		/// true only in the frame the key went down.
		/// </summary>
		public static bool GetKeyDown(KeyCode key) { return keys_down.Contains(key); }

		// host side: what the device reports this frame
		public static void SetMouseButton(int button, bool held) { mouse_buttons[button] = held; }

		public static void SetKeyDown(KeyCode key, bool down)
		{
			if(down)
				keys_down.Add(key);
			else
				keys_down.Remove(key);
		}
	}

	public static class Time
	{
		public static float deltaTime = 1f / 60f;
		public static float timeSinceLevelLoad;
	}

	public static class Screen
	{
		/// <summary>
		/// Fixed values, where Unity reports the actual screen size.
		/// </summary>
		public const int width = 720;
		public const int height = 1280;
	}

	public class Texture2D {}
	public struct RaycastHit {}
	public class MonoBehaviour {}

	public class Transform
	{
		public Vector3 position;
	}

	public class Camera
	{
		static Camera main_camera;
		public Color backgroundColor = Color.black;
		public Transform transform = new Transform();

		/// <summary>
		/// Created on first use, so never null, while Unity gives null when no camera is tagged
		/// MainCamera.
		/// </summary>
		public static Camera main
		{
			get
			{
				if(main_camera == null)
					main_camera = new Camera();
				return main_camera;
			}
		}
	}

	public class Mesh
	{
		// every live mesh in creation order: the draw order of the renderer stand-in
		internal static List<System.WeakReference<Mesh>> all = new List<System.WeakReference<Mesh>>();

		public Vector3[] vertices;
		public Vector2[] uv;
		public Color[] colors;
		public int[] triangles;

		public Mesh()
		{
			all.Add(new System.WeakReference<Mesh>(this));
		}
	}

	public class AudioClip
	{
		public string name;
		public int frequency = 44100;
		public int samples;

		// a silent placeholder
		public void GetData(float[] data, int offset)
		{
			// offset is ignored and the whole array zeroed, where Unity reads the clip's samples
			// starting at offset.
			System.Array.Clear(data, 0, data.Length);
		}

		public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
		{
			return new AudioClip { name = name, samples = lengthSamples, frequency = frequency };
		}
	}

	public class AudioSource
	{
		public AudioClip clip;
		public float volume = 1f;
		public float pitch = 1f;
		public bool loop;
		bool playing;
		float start_time;

		public void Play()
		{
			playing = clip != null;
			start_time = Time.timeSinceLevelLoad;
		}

		public void Stop()
		{
			playing = false;
		}

		long SamplesAdvanced()
		{
			return System.Math.Max(0L, (long)((Time.timeSinceLevelLoad - start_time) * clip.frequency * pitch));
		}

		public bool isPlaying
		{
			get
			{
				if(playing && (clip == null || (!loop && SamplesAdvanced() >= clip.samples)))
					playing = false;
				return playing;
			}
		}

		public int timeSamples
		{
			get
			{
				if(!isPlaying || clip.samples <= 0)
					return 0;
				return (int)(SamplesAdvanced() % clip.samples);
			}
		}
	}

	public interface ILocalUser
	{
		void Authenticate(System.Action<bool> callback);
	}

	public interface ISocialPlatform
	{
		ILocalUser localUser { get; }
		void ReportScore(long score, string board, System.Action<bool> callback);
		void ReportProgress(string id, double progress, System.Action<bool> callback);
		void ShowLeaderboardUI();
	}

	public static class Social
	{
		/// <summary>
		/// Null until a platform assigns itself, so the calls below throw before that; Unity
		/// supplies a default platform.
		/// </summary>
		public static ISocialPlatform Active;

		public static ILocalUser localUser { get { return Active.localUser; } }

		public static void ReportScore(long score, string board, System.Action<bool> callback)
		{
			Active.ReportScore(score, board, callback);
		}

		public static void ReportProgress(string id, double progress, System.Action<bool> callback)
		{
			Active.ReportProgress(id, progress, callback);
		}

		public static void ShowLeaderboardUI()
		{
			Active.ShowLeaderboardUI();
		}
	}
}
