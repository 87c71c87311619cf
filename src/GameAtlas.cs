using UnityEngine;

namespace Ralvelia
{
	/// <summary>
	/// Pixel rectangle of one atlas entry, top-left origin.
	/// </summary>
	public struct AtlasEntry
	{
		public int left, top, width, height;

		public AtlasEntry(int left, int top, int width, int height)
		{
			this.left = left;
			this.top = top;
			this.width = width;
			this.height = height;
		}
	}

	public class GameAtlas
	{
		public int width, height;
		public int num_entries;
		public string[] names;
		public AtlasEntry[] coordinates;
		public Vector2[] left_top, right_bottom, sprite_size;

		/// <summary>
		/// Needs width, height, num_entries and coordinates. V is flipped as in FontInfo, since
		/// pixel rows count down while v counts up. sprite_size is half the pixel size.
		/// </summary>
		public void InitAtlasInfo()
		{
			names = new string[num_entries];
			left_top = new Vector2[num_entries];
			right_bottom = new Vector2[num_entries];
			sprite_size = new Vector2[num_entries];

			for(int i = 0; i < num_entries; i++)
			{
				AtlasEntry e = coordinates[i];
				left_top[i] = new Vector2((float)e.left / (float)width, 1.0f - (float)e.top / (float)height);
				right_bottom[i] = new Vector2((float)(e.left + e.width) / (float)width, 1.0f - (float)(e.top + e.height) / (float)height);
				sprite_size[i] = new Vector2(e.width * 0.5f, e.height * 0.5f);
			}
		}
	}
}
