using UnityEngine;

namespace Ralvelia {
	// Block colours are the palette shades C_alt1 to C_alt5.
	public enum BlockColor { ALT1, ALT2, ALT3, ALT4, ALT5, COUNT };

	/// <summary>
	/// One cell of the grid. A piece is 1 to 3 cells wide in one row; each of its cells holds the
	/// piece's colour, gray flag and width, and its own part (0 = leftmost cell).
	/// </summary>
	public class Block {
		public Grid grid;
		public int x, y;

		public bool alive = false;
		public float outline_boost = 0;
		public BlockColor color;
		public bool gray = false;
		public int width = 1;
		public int part = 0;

		// Moved down one row in the current fall step (drawn fall_amt rows higher).
		public bool falling = false;
		// A gray piece shatters what it lands on only the first time it lands.
		public bool landed = false;

		public Block(Grid grid, int x, int y) {
			this.grid = grid;
			this.x = x;
			this.y = y;
		}

		public void CopyFrom(Block b) {
			alive = b.alive;
			outline_boost = b.outline_boost;
			color = b.color;
			gray = b.gray;
			width = b.width;
			part = b.part;
			falling = b.falling;
			landed = b.landed;
		}

		// Drawn once per piece, from its leftmost cell.
		public void Draw(float alpha) {
			RGame game = grid.game;
			Color c = game.C_gray;
			if(!gray) {
				switch(color) {
				case BlockColor.ALT1: c = game.C_alt1; break;
				case BlockColor.ALT2: c = game.C_alt2; break;
				case BlockColor.ALT3: c = game.C_alt3; break;
				case BlockColor.ALT4: c = game.C_alt4; break;
				default: c = game.C_alt5; break;
				}
			}

			float fy = falling ? grid.fall_amt : 0;
			Vector2 pos = Grid.CellCentre(x + (width - 1) * 0.5f, y - fy);

			Color fill = c * 0.7f;
			fill.a = alpha;
			game.DrawQuad(pos, new Vector2(RGame.BSZ + (width - 1) * RGame.GRID_SZ * 0.5f, RGame.BSZ), fill, (int)AtlasIndex0.SOLID);

			// block_verts2x1 is placed on the left cell, 1x1 and 3x1 on the middle one.
			Vector2[] verts = game.block_verts1x1;
			if(width == 2) {
				verts = game.block_verts2x1;
				pos.x -= RGame.GRID_SZ * 0.5f;
			}
			else if(width == 3) {
				verts = game.block_verts3x1;
			}
			Color line = c * (1f + outline_boost);
			line.a = alpha;
			game.DrawLineStripInner(4, pos, verts, game.block_corner1x1, line, (int)AtlasIndex0.SOLID);
		}
	}
}
