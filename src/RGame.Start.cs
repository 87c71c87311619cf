using UnityEngine;

namespace Ralvelia
{
	public partial class RGame
	{
		/// <summary>
		/// Atlas 0, 1024 x 1024 px, one entry per AtlasIndex0 member. Entry 0 is the font sheet.
		/// The texture itself is a blank placeholder.
		/// </summary>
		public void InitAtlas0(GameAtlas atl)
		{
			atl.width = 1024;
			atl.height = 1024;
			atl.num_entries = 3;
			atl.coordinates = new AtlasEntry[atl.num_entries];
			atl.coordinates[(int)AtlasIndex0.FONT] = new AtlasEntry(0, 0, 512, 512);
			atl.coordinates[(int)AtlasIndex0.SOLID] = new AtlasEntry(512, 0, 32, 32);
			atl.coordinates[(int)AtlasIndex0.TITLE] = new AtlasEntry(512, 64, 256, 128);
		}

		/// <summary>
		/// A fixed-cell font: 256 glyphs in 16 x 16 cells of 32 x 32 px over the font entry.
		/// </summary>
		public void InitCharInfo0(FontInfo fnt)
		{
			fnt.char_base = 32;
			fnt.char_height = 32;
			for(int i = 0; i < FontInfo.NUM_TEXT_CHARS; i++)
			{
				fnt.char_infos[i].x = (i % 16) * 32;
				fnt.char_infos[i].y = (i / 16) * 32;
				fnt.char_infos[i].width = 24;
				fnt.char_infos[i].height = 32;
				fnt.char_infos[i].xoffset = 0;
				fnt.char_infos[i].yoffset = 0;
				fnt.char_infos[i].xadvance = 26;
			}
		}

		/// <summary>
		/// The full-screen background: C_bg at main_bg_fade, brightened by the flashes, tinted
		/// toward C_danger1 by danger_fade and darkened by the game-over filter.
		/// </summary>
		public void DrawBackground()
		{
			Color c = C_bg * (1.0f + bg_flash * 0.5f + combo_flash * 0.25f);

			float tint = danger_fade * 0.3f;
			c.r += (C_danger1.r - c.r) * tint;
			c.g += (C_danger1.g - c.g) * tint;
			c.b += (C_danger1.b - c.b) * tint;

			c = c * (1.0f - game_over_filter * 0.5f);

			DrawQuadUI(SCREEN_CENTER, UnityCamera.WIDTH, UnityCamera.HEIGHT, c, main_bg_fade, (int)AtlasIndex0.SOLID);
		}
	}
}
