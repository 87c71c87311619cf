using System.IO;
using System.IO.Compression;
using UnityEngine;
using Xunit;

namespace Ralvelia.Tests
{
	public class DrawTests
	{
		// The RGB of pixel (x, y) of a PNG with 8-bit RGB rows, all of filter 0.
		static int[] Pixel(string file, int x, int y)
		{
			var bytes = File.ReadAllBytes(file);
			// Width is the big-endian value at byte 16, after the 8 signature bytes and IHDR's
			// length and type.
			int w = (bytes[16] << 24) | (bytes[17] << 16) | (bytes[18] << 8) | bytes[19];
			// IDAT's data starts at 41: the 8 signature bytes, the 25-byte IHDR chunk (13 data
			// bytes plus length, type and CRC), then IDAT's own length and type.
			int idat = 33 + 8;
			var rows = new MemoryStream();
			using(var z = new ZLibStream(new MemoryStream(bytes, idat, bytes.Length - idat - 16), CompressionMode.Decompress))
				z.CopyTo(rows);
			var p = rows.ToArray();
			// Each row is a filter byte plus 3 bytes a pixel, so at width 720 pixel (5, 5) sits at
			// 5 * 2161 + 1 + 15 = 10821.
			int i = y * (w * 3 + 1) + 1 + x * 3;
			return new int[] { p[i], p[i + 1], p[i + 2] };
		}

		static int[] Rgb(Color c)
		{
			// Adding 0.5 before truncating rounds to nearest, as WritePng does: a channel of 0.5
			// gives 128.
			return new int[] { (int)(Mathf.Clamp01(c.r) * 255f + 0.5f), (int)(Mathf.Clamp01(c.g) * 255f + 0.5f), (int)(Mathf.Clamp01(c.b) * 255f + 0.5f) };
		}

		[Fact]
		public void AShotShowsTheBackgroundGridAndMenuInThePaletteColours()
		{
			var sim = Sim.Returning();
			sim.game.bg_flash = 0;
			sim.game.combo_flash = 0;
			sim.Frames(1);
			string file = Path.Combine(sim.dir, "s.png");
			Application.CaptureScreenshot(file);
			Assert.Equal(Rgb(sim.game.C_bg), Pixel(file, 5, 5));
			var play = sim.Find(0);
			var button = Pixel(file, (int)(360 + play.x - 60), (int)(640 + play.y + 20));
			Assert.Equal(Rgb(sim.game.C_ui3), button);

			sim.Press(0).Wait(2);
			sim.game.grid.DestroyAllBlocks();
			sim.Place(0, 15, 2, false, BlockColor.ALT5);
			sim.game.debug_show_occupied = false;
			sim.Frames(1);
			Application.CaptureScreenshot(file);
			var edge = Grid.CellCentre(0, 15) + new Vector2(-RGame.BSZ + 4, 0);
			// Boosting can push a channel past 1; Rgb clamps it like the writer, so such a channel
			// is expected as 255.
			var outline = sim.game.C_alt5 * (1f + sim.game.grid.blocks[0, 15].outline_boost);
			Assert.Equal(Rgb(outline), Pixel(file, (int)(360 + edge.x), (int)(640 + edge.y)));
		}

		[Fact]
		public void TextWritesOneQuadForEachCharacterThatIsNoSpaceAndArcsStopAtTheBufferEnd()
		{
			var g = Sim.Returning().game;
			g.StartDrawing(g.url_overlay);
			g.DrawStringAlignCenter("AB C", new Vector2(100f, 50f), 10f, Color.white);
			Assert.Equal(3, g.quadIndex);
			// Centred: the string's advance is split evenly around x, glyphs 1.5 * scale wide.
			float advance = 4 * 1.625f * 10f;
			Assert.Equal(100f - advance * 0.5f + 1.35f, g.vertices[0].x, 2);
			Assert.Equal(15f, g.vertices[2].x - g.vertices[0].x, 3);
			g.EndDrawing();
			Assert.Equal(3 * 6, g.url_overlay.mesh.triangles.Length);

			// A full circle needs 32 segments; with 21 quads left it ends at the buffer's end.
			g.StartDrawing(g.url_overlay);
			g.quadIndex = g.numTotalQuads - 21;
			g.DrawArc(Vector2.zero, 50f, 0f, RGame.DEGREES_360, 5f, Color.white, (int)AtlasIndex0.SOLID);
			Assert.Equal(g.numTotalQuads, g.quadIndex);
			g.EndDrawing();
		}

		[Fact]
		public void TheAtlasAndFontPlaceEveryEntryAndGlyph()
		{
			var g = Sim.Returning().game;
			var atl = g.atlas[0];
			Assert.Equal("solid", atl.names[(int)AtlasIndex0.SOLID]);
			// v counts up from the bottom: the solid entry spans 0.5..0.53125 in u and 1..0.96875
			// in v, 1/32 of the atlas each way.
			Assert.Equal(new Vector2(0.5f, 1f), atl.left_top[(int)AtlasIndex0.SOLID]);
			Assert.Equal(new Vector2(0.53125f, 0.96875f), atl.right_bottom[(int)AtlasIndex0.SOLID]);
			Assert.Equal(new Vector2(128f, 64f), atl.sprite_size[(int)AtlasIndex0.TITLE]);
			var f = g.cur_font;
			// Font UVs are pixel positions over a 1024-pixel texture with v flipped: 'A' spans
			// pixels (32, 128) to (56, 160), so it is 24 wide and 32 tall.
			Assert.Equal(new Vector2(32f / 1024f, 1f - 128f / 1024f), f.text_left_top['A']);
			Assert.Equal(new Vector2(56f / 1024f, 1f - 160f / 1024f), f.text_right_bottom['A']);
			Assert.Equal(1.625f, f.text_advance['A']);
			Assert.Equal(2f, f.text_width_height['A'].y);
		}

		[Fact]
		public void ScoresEnterTheListInOrderAndTheLowestFallsOff()
		{
			var g = Sim.Returning().game;
			g.AddNewScore(0, false);
			Assert.Equal(0, g.scores_nrml[0]);
			for(int i = 1; i <= 20; i++)
				g.AddNewScore(i * 10, false);
			g.AddNewScore(55, false);
			g.AddNewScore(5, false);
			// With 20 slots, 0 drops off once 10..200 are in; 55 lands after 60 at index 15 and
			// pushes 10 off; 5 ranks below every entry and is not kept.
			Assert.Equal(200, g.scores_nrml[0]);
			Assert.Equal(60, g.scores_nrml[14]);
			Assert.Equal(55, g.scores_nrml[15]);
			Assert.Equal(20, g.scores_nrml[19]);
			g.AddNewScore(7, true);
			Assert.Equal(7, g.scores_spd[0]);
		}

		[Fact]
		public void NumberHelpers()
		{
			var g = Sim.Returning().game;
			Assert.Equal("1,234,005", g.ConvertToScore2(1234005));
			Assert.Equal("2,000,000,001", g.ConvertToScore2(2000000001L));
			Assert.Equal("1,000", g.ConvertToScore2(1000));
			Assert.Equal("999", g.ConvertToScore2(999));
			Assert.Equal(0.75f, g.WeightedAverage(1f, 0f, 0.25f));
			Assert.Equal(50f, g.MapRange(10f, 0f, 5f, 100f, 0f));
			Assert.Equal(-0.2f, g.AngleDiff(0.1f, -0.1f), 4);
			// The difference wraps across 0: going from 0.1 short of a full turn to 0.1 gives
			// +0.2, not almost -2π.
			Assert.Equal(0.2f, g.AngleDiff(RGame.DEGREES_360 - 0.1f, 0.1f), 4);
			Assert.Equal("NICE", g.GetScoreAwesomeness(44));
			Assert.Equal("INCONCEIVABLE", g.GetScoreAwesomeness(500));
			g.game_skips = 18;
			Assert.Equal(2, g.WatchSkipCount());
			g.AddSkips();
			Assert.Equal(20, g.game_skips);
			g.game_gems = 600;
			g.UseGems(500);
			Assert.Equal(100, g.game_gems);
		}

		[Fact]
		public void UIElementsFillTheirSlotsAndAreDestroyedByType()
		{
			var ui = Sim.Returning().game.ui_front;
			ui.DestroyAll();
			for(int i = 0; i < UIManager.MAX_ELEMENTS; i++)
				Assert.Equal(i, ui.CreateUIElement(Vector2.zero, 1, UIElementType.SCORE_POPUP, "s", "", -1f));
			Assert.Equal(-1, ui.CreateUIElement(Vector2.zero, 1, UIElementType.HUD));
			ui.DestroyAllButType(UIElementType.GAME_TITLE);
			Assert.False(ui.TypeExists(UIElementType.SCORE_POPUP));
			int title = ui.CreateUIElement(Vector2.zero, 1, UIElementType.GAME_TITLE);
			ui.CreateUIElement(Vector2.zero, 1, UIElementType.MAIN_MENU);
			ui.ui_element[title].flash = 1f;
			ui.DestroyAllButType(UIElementType.GAME_TITLE);
			Assert.True(ui.TypeExists(UIElementType.GAME_TITLE));
			Assert.False(ui.TypeExists(UIElementType.MAIN_MENU));
			ui.Update();
			Assert.True(ui.ui_element[title].flash < 1f);
		}
	}
}
