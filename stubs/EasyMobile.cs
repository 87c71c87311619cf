// Stand-in for the EasyMobile plugin: store review, sharing, ads, billing (always unpaid), GIF recording/export and the Giphy upload.
using System.Collections.Generic;
using System.IO;
using UnityEngine;

namespace EasyMobile
{
	public static class StoreReview
	{
		public static void RequestRating()
		{
			Debug.Log("StoreReview: rating dialog requested");
		}
	}

	public static class Sharing
	{
		public static void ShareText(string text)
		{
			Debug.Log("Share text: " + text);
		}

		public static void ShareImage(string path, string text)
		{
			Debug.Log("Share image: " + path + " - " + text);
		}
	}

	public static class Advertising
	{
		// the stand-in network always has an ad loaded
		public static bool IsAdReady()
		{
			return true;
		}

		// the ad is shown to its end at once
		public static void ShowAd(bool rewarded, System.Action on_completed, System.Action on_skipped)
		{
			Debug.Log("Advertising: " + (rewarded ? "rewarded" : "interstitial") + " ad shown");
			if(on_completed != null)
				on_completed();
		}
	}

	public static class InAppPurchasing
	{
		// there is no store: every purchase ends unpaid
		public static void Purchase(string product, System.Action<string> on_completed, System.Action<string> on_failed)
		{
			Debug.Log("InAppPurchasing: " + product + " not paid");
			if(on_failed != null)
				on_failed(product);
		}

		// nothing was ever paid for, so nothing is owned
		public static bool IsProductOwned(string product)
		{
			Debug.Log("InAppPurchasing: " + product + " not owned");
			return false;
		}
	}

	public class Recorder
	{
		public int width, height, fps;
		public float length_seconds;
		internal float start_time;

		public Recorder(int width, int height, int fps, float length_seconds)
		{
			this.width = width;
			this.height = height;
			this.fps = fps;
			this.length_seconds = length_seconds;
		}
	}

	public class AnimatedClip
	{
		public int width, height, fps, frame_count;
	}

	public static class Gif
	{
		public static void StartRecording(Recorder r)
		{
			r.start_time = Time.timeSinceLevelLoad;
		}

		// keeps at most the last length_seconds of frames
		public static AnimatedClip StopRecording(Recorder r)
		{
			float elapsed = Time.timeSinceLevelLoad - r.start_time;
			int frames = Mathf.Min((int)(elapsed * r.fps), (int)(r.length_seconds * r.fps));
			return new AnimatedClip { width = r.width, height = r.height, fps = r.fps, frame_count = Mathf.Max(1, frames) };
		}

		// A looping GIF89a of the clip's frames. The renderer stand-in has no pixels to record,
		// so every frame is blank (colour 0 of a black/white table).
		public static void ExportGif(AnimatedClip clip, string path, System.Action<float> on_progress, System.Action<string> on_completed)
		{
			Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(path)));
			const int min_code_size = 2;
			byte[] frame = Lzw(new byte[clip.width * clip.height], min_code_size);
			int delay = 100 / Mathf.Max(1, clip.fps);

			using(FileStream f = File.Create(path))
			{
				BinaryWriter w = new BinaryWriter(f);
				w.Write(new byte[] { (byte)'G', (byte)'I', (byte)'F', (byte)'8', (byte)'9', (byte)'a' });
				w.Write((ushort)clip.width);
				w.Write((ushort)clip.height);
				w.Write(new byte[] { 0xF0, 0, 0 }); // global table of 2 colours, background 0
				w.Write(new byte[] { 0, 0, 0, 255, 255, 255 });
				w.Write(new byte[] { 0x21, 0xFF, 11 });
				w.Write(System.Text.Encoding.ASCII.GetBytes("NETSCAPE2.0"));
				w.Write(new byte[] { 3, 1, 0, 0, 0 }); // loop forever

				for(int i = 0; i < clip.frame_count; i++)
				{
					w.Write(new byte[] { 0x21, 0xF9, 4, 0x04 });
					w.Write((ushort)delay);
					w.Write(new byte[] { 0, 0 });
					w.Write((byte)0x2C);
					w.Write((ushort)0);
					w.Write((ushort)0);
					w.Write((ushort)clip.width);
					w.Write((ushort)clip.height);
					w.Write((byte)0);
					w.Write((byte)min_code_size);
					for(int o = 0; o < frame.Length; o += 255)
					{
						int n = Mathf.Min(255, frame.Length - o);
						w.Write((byte)n);
						w.Write(frame, o, n);
					}
					w.Write((byte)0);
					if(on_progress != null)
						on_progress((i + 1) / (float)clip.frame_count);
				}
				w.Write((byte)0x3B);
				w.Flush();
			}
			if(on_completed != null)
				on_completed(path);
		}

		// GIF LZW: variable code size up to 12 bits, clear code when the table is full, LSB-first packing
		static byte[] Lzw(byte[] pixels, int min_code_size)
		{
			List<byte> output = new List<byte>();
			Dictionary<int, int> table = new Dictionary<int, int>();
			int clear = 1 << min_code_size;
			int end = clear + 1;
			int next = end + 1;
			int size = min_code_size + 1;
			int acc = 0, bits = 0;

			void Emit(int code)
			{
				acc |= code << bits;
				bits += size;
				while(bits >= 8)
				{
					output.Add((byte)acc);
					acc >>= 8;
					bits -= 8;
				}
			}

			Emit(clear);
			int prefix = pixels[0];
			for(int i = 1; i < pixels.Length; i++)
			{
				int k = pixels[i];
				int key = (prefix << 8) | k;
				int code;
				if(table.TryGetValue(key, out code))
				{
					prefix = code;
					continue;
				}
				Emit(prefix);
				if(next < 4096)
				{
					table[key] = next++;
					if(next > (1 << size) && size < 12)
						size++;
				}
				else
				{
					Emit(clear);
					table.Clear();
					next = end + 1;
					size = min_code_size + 1;
				}
				prefix = k;
			}
			Emit(prefix);
			// the reader adds the last entry before the end code and may widen for it
			if(next == (1 << size) && size < 12)
				size++;
			Emit(end);
			if(bits > 0)
				output.Add((byte)acc);
			return output.ToArray();
		}
	}

	// Replacement for the Giphy upload: the "upload" is a copy into a local folder, answered with its file:// URL.
	public static class Giphy
	{
		public static void Upload(string path, System.Action<string> on_completed, System.Action<string> on_failed)
		{
			if(!File.Exists(path))
			{
				if(on_failed != null)
					on_failed("Giphy: no file " + path);
				return;
			}
			string dir = Path.Combine(Application.persistentDataPath, "giphy");
			Directory.CreateDirectory(dir);
			string copy = Path.Combine(dir, Path.GetFileName(path));
			File.Copy(path, copy, true);
			if(on_completed != null)
				on_completed(new System.Uri(Path.GetFullPath(copy)).AbsoluteUri);
		}
	}
}
