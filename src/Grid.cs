using UnityEngine;

namespace Ralvelia {
	public enum GridState { READY, FALLING };

	/// <summary>
	/// The play field, blocks[column, row], row 0 at the top. A move starts FALLING: pieces with
	/// free cells below drop one row per fall step, then gray pieces shatter, full rows clear and
	/// a new line comes in at the top, until nothing changes; then READY.
	/// </summary>
	public class Grid {
		public const int COLS = RGame.COLS;
		public const int ROWS = RGame.ROWS;
		// Fall steps per second.
		public const float FALL_SPEED = 10f;

		public RGame game;
		public Block[,] blocks = new Block[COLS, ROWS];
		public GridState state = GridState.READY;
		public float state_timer = 0;
		public float fall_amt = 0;
		// A new line drops in once the current fall has settled.
		public bool drop_line = false;

		public int total_blocks_destroyed = 0;
		// Clearing passes in the current drop; each pass scores that many times more.
		public int drop_destroy_streak = 0;

		// The centre of cell (x, y) in game space; the grid is centred on the screen.
		public static Vector2 CellCentre(float x, float y) {
			return new Vector2((x - (COLS - 1) * 0.5f) * RGame.GRID_SZ, (y - (ROWS - 1) * 0.5f) * RGame.GRID_SZ);
		}

		public Grid(RGame game) {
			this.game = game;
			for(int x = 0; x < COLS; x++) {
				for(int y = 0; y < ROWS; y++) {
					blocks[x, y] = new Block(this, x, y);
				}
			}
		}

		// Fills some free cells of the row with new pieces, never the whole row.
		public void CreateNewBlocks(int row) {
			float density = 0.35f + 0.1f * game.difficulty + 0.02f * game.sub_difficulty;
			float gray_chance = 0.03f + 0.04f * game.difficulty + 0.01f * game.sub_difficulty;

			int free = 0;
			for(int x = 0; x < COLS; x++) {
				if(!blocks[x, row].alive) free++;
			}

			int px = 0;
			while(px < COLS) {
				if(blocks[px, row].alive || Random.value > density) {
					px++;
					continue;
				}
				int room = 0;
				while(room < 3 && px + room < COLS && !blocks[px + room, row].alive) room++;
				int w = Mathf.Min(Random.Range(1, room + 1), free - 1);
				if(w <= 0) break;

				bool gray = Random.value < gray_chance;
				BlockColor color = (BlockColor)Random.Range(0, (int)BlockColor.COUNT);
				for(int i = 0; i < w; i++) {
					Block b = blocks[px + i, row];
					b.alive = true;
					b.color = color;
					b.gray = gray;
					b.width = w;
					b.part = i;
					b.falling = false;
					b.landed = false;
					b.outline_boost = 0;
				}
				if(gray) game.CreateTutPopup2(TutType.GRAY);
				free -= w;
				px += w;
			}
		}

		// Clears every full row and scores it; returns whether any row was cleared.
		public bool DestroyFullRows() {
			bool[] full = new bool[ROWS];
			int rows = 0;
			int top_row = 0;
			for(int y = ROWS - 1; y >= 0; y--) {
				full[y] = true;
				for(int x = 0; x < COLS; x++) {
					if(!blocks[x, y].alive) full[y] = false;
				}
				if(full[y]) {
					rows++;
					top_row = y;
				}
			}
			if(rows == 0) return false;

			int destroyed = 0;
			for(int y = 0; y < ROWS; y++) {
				if(!full[y]) continue;
				for(int x = 0; x < COLS; x++) {
					// A cleared gray cell shatters the pieces straight above and below it.
					if(blocks[x, y].gray) {
						if(y > 0 && !full[y - 1]) destroyed += ShatterPiece(x, y - 1);
						if(y < ROWS - 1 && !full[y + 1]) destroyed += ShatterPiece(x, y + 1);
					}
				}
			}
			for(int y = 0; y < ROWS; y++) {
				if(!full[y]) continue;
				for(int x = 0; x < COLS; x++) {
					blocks[x, y].alive = false;
					destroyed++;
				}
				game.row_flash[y] = 1f;
			}

			// 1 row 10, 2 rows 40, 3 rows 90, ... times the pass count of this drop.
			drop_destroy_streak++;
			int points = 10 * rows * rows * drop_destroy_streak;
			game.game_score += points;
			game.last_score_increase += points;
			game.score_flash = 1f;
			total_blocks_destroyed += destroyed;
			UpdateDifficulty();

			game.CreateScorePopup("+" + points, 1.5f);
			if(rows > 1) game.CreateComboPopup(rows, CellCentre(0, top_row).y);
			game.CreateAwesomePopup(game.last_score_increase);
			game.AddComboFlash(rows);
			game.camera.PlayShake(CameraShakeType.STANDARD_DROP, rows, false);
			game.audio.PlayCue(MusicCue.PLUNK_3, 0.7f);
			game.MaybeRandomizeColors();
			return true;
		}

		// Difficulty rises every 600 blocks destroyed (up to HIGH), sub_difficulty every 450 (up to 10).
		public void UpdateDifficulty() {
			game.difficulty = Mathf.Max(game.difficulty, Mathf.Min(2, total_blocks_destroyed / 600));
			game.sub_difficulty = Mathf.Min(10, total_blocks_destroyed / 450);
		}

		// A gray piece that has just landed on a piece shatters that piece; returns whether one did.
		public bool MaybeShatter() {
			int shattered = 0;
			for(int y = 0; y < ROWS; y++) {
				for(int x = 0; x < COLS; x++) {
					Block b = blocks[x, y];
					if(!b.alive || !b.gray || b.landed || b.part != 0) continue;
					bool on_block = false;
					for(int i = 0; i < b.width; i++) {
						if(y == ROWS - 1 || blocks[x + i, y + 1].alive) on_block = true;
					}
					if(!on_block) continue;
					for(int i = 0; i < b.width; i++) {
						blocks[x + i, y].landed = true;
						if(y < ROWS - 1) shattered += ShatterPiece(x + i, y + 1);
					}
				}
			}
			if(shattered > 0) {
				total_blocks_destroyed += shattered;
				game.camera.PlayShake(CameraShakeType.STANDARD_DROP, 1f, false);
				game.audio.PlayCue(MusicCue.PLUNK_1, 0.6f);
			}
			return shattered > 0;
		}

		// Destroys the whole piece that holds cell (x, y); returns its cell count.
		int ShatterPiece(int x, int y) {
			Block b = blocks[x, y];
			if(!b.alive) return 0;
			int left = x - b.part;
			int w = b.width;
			for(int i = 0; i < w; i++) {
				blocks[left + i, y].alive = false;
			}
			return w;
		}

		// Moves the piece whose leftmost cell is (x, y) one cell left (dir -1) or right (dir 1), if free.
		public bool MovePiece(int x, int y, int dir) {
			int w = blocks[x, y].width;
			int to = (dir > 0) ? x + w : x - 1;
			if(to < 0 || to >= COLS || blocks[to, y].alive) return false;
			if(dir > 0) {
				for(int i = w - 1; i >= 0; i--) blocks[x + i + 1, y].CopyFrom(blocks[x + i, y]);
				blocks[x, y].alive = false;
			}
			else {
				for(int i = 0; i < w; i++) blocks[x + i - 1, y].CopyFrom(blocks[x + i, y]);
				blocks[x + w - 1, y].alive = false;
			}
			return true;
		}

		// Starts resolving the grid; new_line drops a new line in once it has settled.
		public void StartFall(bool new_line) {
			drop_line = new_line;
			drop_destroy_streak = 0;
			state = GridState.FALLING;
			state_timer = 0;
			fall_amt = 0;
			game.danger_of_dying = false;
		}

		public void ClearHighlight(bool instant) {
			game.mouse_highlighting = false;
			if(instant) {
				foreach(Block b in blocks) b.outline_boost = 0;
			}
		}

		public void FadeAwayGrid() {
			for(int i = 0; i < COLS * ROWS; i++) {
				game.grid_fade[i] = Mathf.Max(0, game.grid_fade[i] - RGame.FRAMETIME_ACTUAL * 2f);
			}
		}

		public void DestroyAllBlocks() {
			foreach(Block b in blocks) {
				b.alive = false;
				b.falling = false;
				b.outline_boost = 0;
			}
			state = GridState.READY;
			fall_amt = 0;
			drop_line = false;
			total_blocks_destroyed = 0;
			drop_destroy_streak = 0;
		}

		public void Update() {
			float dt = RGame.FRAMETIME_ACTUAL;
			for(int i = 0; i < COLS * ROWS; i++) {
				game.grid_fade[i] = Mathf.Min(1, game.grid_fade[i] + dt * 2f);
			}
			for(int y = 0; y < ROWS; y++) {
				game.row_flash[y] = Mathf.Max(0, game.row_flash[y] - dt * 2f);
			}
			foreach(Block b in blocks) {
				b.outline_boost = Mathf.Max(0, b.outline_boost - dt * 3f);
			}

			if(state != GridState.FALLING || !game.autoupdate_grid) return;

			// A negative state_timer holds the grid still (after a clear or shatter).
			state_timer += dt;
			if(state_timer < 0) return;
			fall_amt -= dt * FALL_SPEED;
			if(fall_amt <= 0) {
				fall_amt = 1f;
				if(!FallStep()) Settle();
			}
		}

		// Every piece with free cells below drops one row; returns whether any did.
		bool FallStep() {
			bool moved = false;
			foreach(Block b in blocks) b.falling = false;
			for(int y = ROWS - 2; y >= 0; y--) {
				for(int x = 0; x < COLS; x++) {
					Block b = blocks[x, y];
					if(!b.alive || b.part != 0) continue;
					bool free = true;
					for(int i = 0; i < b.width; i++) {
						if(blocks[x + i, y + 1].alive) free = false;
					}
					if(!free) continue;
					for(int i = 0; i < b.width; i++) {
						blocks[x + i, y + 1].CopyFrom(blocks[x + i, y]);
						blocks[x + i, y + 1].falling = true;
						blocks[x + i, y].alive = false;
					}
					moved = true;
				}
			}
			return moved;
		}

		// Nothing falls any more: shatter, clear, drop the new line, or finish.
		void Settle() {
			fall_amt = 0;
			foreach(Block b in blocks) b.falling = false;

			if(MaybeShatter() || DestroyFullRows()) {
				state_timer = -0.25f;
				return;
			}
			if(drop_line) {
				drop_line = false;
				CreateNewBlocks(0);
				return;
			}

			state = GridState.READY;
			bool top = false;
			bool danger = false;
			for(int x = 0; x < COLS; x++) {
				if(blocks[x, 0].alive) top = true;
				if(blocks[x, 1].alive) danger = true;
			}
			// The top row must stay open.
			if(top) {
				game.gameplay_state = GameplayState.GAMEOVER;
				game.menu_state = 0;
				game.menu_timer = 0;
				return;
			}
			game.danger_of_dying = danger;
			if(danger) game.CreateTutPopup2(TutType.DANGER);
			SaveTo(game.speed_mode ? game.grid_save_speed : game.grid_save_main);
		}

		public void Draw() {
			for(int y = 0; y < ROWS; y++) {
				for(int x = 0; x < COLS; x++) {
					Color c = game.C_ui1 * (1f + game.row_flash[y] * 2f);
					c.a = 0.3f * game.grid_fade[x + y * COLS];
					game.DrawQuad(CellCentre(x, y), new Vector2(RGame.BSZ, RGame.BSZ), c, (int)AtlasIndex0.SOLID);
				}
			}
			for(int y = 0; y < ROWS; y++) {
				for(int x = 0; x < COLS; x++) {
					if(blocks[x, y].alive && blocks[x, y].part == 0) blocks[x, y].Draw(game.grid_fade[x + y * COLS]);
				}
			}
			if(game.debug_show_occupied) {
				for(int y = 0; y < ROWS; y++) {
					for(int x = 0; x < COLS; x++) {
						if(!blocks[x, y].alive) continue;
						Color c = game.C_white;
						c.a = 0.4f * game.grid_fade[x + y * COLS];
						game.DrawQuad(CellCentre(x, y), new Vector2(4f, 4f), c, (int)AtlasIndex0.SOLID);
					}
				}
			}
		}

		public void SaveTo(GridSave gs) {
			for(int x = 0; x < COLS; x++) {
				for(int y = 0; y < ROWS; y++) {
					gs.blocks[x, y].CopyFrom(blocks[x, y]);
				}
			}
			gs.total_blocks_destroyed = total_blocks_destroyed;
			gs.drop_destroy_streak = drop_destroy_streak;
			gs.game_score = game.game_score;
			gs.difficulty = game.difficulty;
			gs.is_valid = true;
		}

		public void LoadFrom(GridSave gs) {
			for(int x = 0; x < COLS; x++) {
				for(int y = 0; y < ROWS; y++) {
					Block b = blocks[x, y];
					b.CopyFrom(gs.blocks[x, y]);
					// A saved grid has settled.
					b.falling = false;
					b.landed = true;
					b.outline_boost = 0;
				}
			}
			total_blocks_destroyed = gs.total_blocks_destroyed;
			drop_destroy_streak = gs.drop_destroy_streak;
			game.game_score = gs.game_score;
			game.difficulty = gs.difficulty;
			UpdateDifficulty();
			state = GridState.READY;
			fall_amt = 0;
			drop_line = false;
		}
	}
}
