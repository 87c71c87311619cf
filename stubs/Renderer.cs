// Stand-in for the Unity renderer: Application.CaptureScreenshot rasterises the registered meshes into a PNG.
using System.IO;
using System.IO.Compression;

namespace UnityEngine
{
	public static partial class Application
	{
		// Draws every mesh's triangles in creation order, alpha blended with their vertex colours,
		// over the camera's background, and writes a PNG of Screen.width*scale x Screen.height*scale.
		public static void CaptureScreenshot(string file, int scale = 1)
		{
			// The PNG exists as soon as this returns, whereas Unity writes the file only after the
			// current frame has rendered.
			int w = Screen.width * scale;
			int h = Screen.height * scale;
			float[] pixels = new float[w * h * 3];
			Camera cam = Camera.main;

			Color bg = cam.backgroundColor;
			float bg_r = Mathf.Clamp01(bg.r), bg_g = Mathf.Clamp01(bg.g), bg_b = Mathf.Clamp01(bg.b);
			for(int i = 0; i < pixels.Length; i += 3)
			{
				pixels[i] = bg_r;
				pixels[i + 1] = bg_g;
				pixels[i + 2] = bg_b;
			}

			// mesh space (y up, centred on the camera) to pixels (y down, origin top-left)
			float ox = Screen.width / 2f - cam.transform.position.x;
			float oy = Screen.height / 2f + cam.transform.position.y;

			// Only x, y and vertex colours are drawn: z, uv, textures and materials are ignored,
			// so overlap follows creation order alone, not depth.
			Mesh.all.RemoveAll(r => !r.TryGetTarget(out _));
			foreach(System.WeakReference<Mesh> r in Mesh.all)
			{
				Mesh m;
				if(!r.TryGetTarget(out m) || m.vertices == null || m.triangles == null)
					continue;
				for(int t = 0; t + 2 < m.triangles.Length; t += 3)
				{
					int i0 = m.triangles[t], i1 = m.triangles[t + 1], i2 = m.triangles[t + 2];
					Vector3 v0 = m.vertices[i0], v1 = m.vertices[i1], v2 = m.vertices[i2];
					FillTriangle(pixels, w, h,
						(v0.x + ox) * scale, (oy - v0.y) * scale, VertexColor(m, i0),
						(v1.x + ox) * scale, (oy - v1.y) * scale, VertexColor(m, i1),
						(v2.x + ox) * scale, (oy - v2.y) * scale, VertexColor(m, i2));
				}
			}

			WritePng(file, w, h, pixels);
		}

		static Color VertexColor(Mesh m, int i)
		{
			return m.colors == null ? Color.white : m.colors[i];
		}

		static Color Clamped(Color c)
		{
			return new Color(Mathf.Clamp01(c.r), Mathf.Clamp01(c.g), Mathf.Clamp01(c.b), Mathf.Clamp01(c.a));
		}

		// Bounding-box fill sampling pixel centres with edge functions; shared edges follow the
		// top-left rule so that two triangles of a quad never blend the same pixel twice.
		static void FillTriangle(float[] pixels, int w, int h,
			float x0, float y0, Color c0, float x1, float y1, Color c1, float x2, float y2, Color c2)
		{
			float area = (x1 - x0) * (y2 - y0) - (y1 - y0) * (x2 - x0);
			if(area == 0f)
				return;
			if(area < 0f)
			{
				float tx = x1, ty = y1;
				Color tc = c1;
				x1 = x2; y1 = y2; c1 = c2;
				x2 = tx; y2 = ty; c2 = tc;
				area = -area;
			}

			int min_x = System.Math.Max(0, (int)System.Math.Ceiling(System.Math.Min(x0, System.Math.Min(x1, x2)) - 0.5f));
			int max_x = System.Math.Min(w - 1, (int)System.Math.Floor(System.Math.Max(x0, System.Math.Max(x1, x2)) - 0.5f));
			int min_y = System.Math.Max(0, (int)System.Math.Ceiling(System.Math.Min(y0, System.Math.Min(y1, y2)) - 0.5f));
			int max_y = System.Math.Min(h - 1, (int)System.Math.Floor(System.Math.Max(y0, System.Math.Max(y1, y2)) - 0.5f));
			if(min_x > max_x || min_y > max_y)
				return;

			c0 = Clamped(c0);
			c1 = Clamped(c1);
			c2 = Clamped(c2);
			bool flat = c0.r == c1.r && c0.g == c1.g && c0.b == c1.b && c0.a == c1.a
				&& c0.r == c2.r && c0.g == c2.g && c0.b == c2.b && c0.a == c2.a;

			// edge k is opposite vertex k: e(p) = (b - a) x (p - a)
			bool tl0 = TopLeft(x1, y1, x2, y2), tl1 = TopLeft(x2, y2, x0, y0), tl2 = TopLeft(x0, y0, x1, y1);
			float inv_area = 1f / area;

			for(int py = min_y; py <= max_y; py++)
			{
				float sy = py + 0.5f;
				int row = py * w;
				for(int px = min_x; px <= max_x; px++)
				{
					float sx = px + 0.5f;
					float e0 = (x2 - x1) * (sy - y1) - (y2 - y1) * (sx - x1);
					float e1 = (x0 - x2) * (sy - y2) - (y0 - y2) * (sx - x2);
					float e2 = (x1 - x0) * (sy - y0) - (y1 - y0) * (sx - x0);
					if(!Inside(e0, tl0) || !Inside(e1, tl1) || !Inside(e2, tl2))
						continue;

					float r, g, b, a;
					if(flat)
					{
						r = c0.r; g = c0.g; b = c0.b; a = c0.a;
					}
					else
					{
						float l0 = e0 * inv_area, l1 = e1 * inv_area, l2 = e2 * inv_area;
						r = c0.r * l0 + c1.r * l1 + c2.r * l2;
						g = c0.g * l0 + c1.g * l1 + c2.g * l2;
						b = c0.b * l0 + c1.b * l1 + c2.b * l2;
						a = c0.a * l0 + c1.a * l1 + c2.a * l2;
					}

					int i = (row + px) * 3;
					pixels[i] += (r - pixels[i]) * a;
					pixels[i + 1] += (g - pixels[i + 1]) * a;
					pixels[i + 2] += (b - pixels[i + 2]) * a;
				}
			}
		}

		// with y down and the winding made positive, top edges run right and left edges run up
		static bool TopLeft(float ax, float ay, float bx, float by)
		{
			return (ay == by && bx > ax) || by < ay;
		}

		static bool Inside(float e, bool top_left)
		{
			return e > 0f || (e == 0f && top_left);
		}

		static uint[] crc_table;

		static uint Crc32(byte[] data, int start, int count)
		{
			if(crc_table == null)
			{
				crc_table = new uint[256];
				for(uint n = 0; n < 256; n++)
				{
					uint c = n;
					for(int k = 0; k < 8; k++)
						c = (c & 1) != 0 ? 0xEDB88320u ^ (c >> 1) : c >> 1;
					crc_table[n] = c;
				}
			}
			uint crc = 0xFFFFFFFFu;
			for(int i = start; i < start + count; i++)
				crc = crc_table[(crc ^ data[i]) & 0xFF] ^ (crc >> 8);
			return crc ^ 0xFFFFFFFFu;
		}

		static void WriteChunk(Stream s, string type, byte[] data)
		{
			byte[] chunk = new byte[4 + data.Length];
			for(int i = 0; i < 4; i++)
				chunk[i] = (byte)type[i];
			System.Array.Copy(data, 0, chunk, 4, data.Length);
			WriteUInt32(s, (uint)data.Length);
			s.Write(chunk, 0, chunk.Length);
			WriteUInt32(s, Crc32(chunk, 0, chunk.Length));
		}

		static void WriteUInt32(Stream s, uint v)
		{
			s.WriteByte((byte)(v >> 24));
			s.WriteByte((byte)(v >> 16));
			s.WriteByte((byte)(v >> 8));
			s.WriteByte((byte)v);
		}

		// 8-bit RGB, filter 0 on every row
		static void WritePng(string file, int w, int h, float[] pixels)
		{
			byte[] raw = new byte[h * (w * 3 + 1)];
			int o = 0;
			for(int y = 0; y < h; y++)
			{
				raw[o++] = 0;
				for(int i = y * w * 3; i < (y + 1) * w * 3; i++)
					raw[o++] = (byte)(Mathf.Clamp01(pixels[i]) * 255f + 0.5f);
			}

			MemoryStream idat = new MemoryStream();
			using(ZLibStream z = new ZLibStream(idat, CompressionLevel.Fastest, true))
				z.Write(raw, 0, raw.Length);

			MemoryStream ihdr = new MemoryStream();
			WriteUInt32(ihdr, (uint)w);
			WriteUInt32(ihdr, (uint)h);
			ihdr.Write(new byte[] { 8, 2, 0, 0, 0 }, 0, 5);

			string dir = Path.GetDirectoryName(Path.GetFullPath(file));
			Directory.CreateDirectory(dir);
			using(FileStream f = File.Create(file))
			{
				f.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 }, 0, 8);
				WriteChunk(f, "IHDR", ihdr.ToArray());
				WriteChunk(f, "IDAT", idat.ToArray());
				WriteChunk(f, "IEND", new byte[0]);
			}
		}
	}
}
