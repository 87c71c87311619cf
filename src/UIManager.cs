/*
 * Keeps a fixed pool of menu, HUD and popup elements and draws them as quads and text through the
 * game. Elements are claimed from the first free slot, aged by Update (timer, flash, tilt) and
 * drawn by Draw in depth order. Drawing also does the hit-test: each button sets
 * game.mouse_menu_selection while the mouse is over it, so a button drawn later overrides one
 * drawn earlier. DrawElement stores the element's origin, alpha and flash in fields that the
 * layout helpers read, so the helpers only make sense inside a DrawElement call. Initialize must
 * run before any other member, since the pool is null until then.
 */
using UnityEngine;
using System.Linq;

namespace Ralvelia
{
	/// <summary>
	/// One pooled slot; it is reused once alive goes false, which is why CreateUIElement overwrites
	/// every field.
	/// </summary>
	public class UIElement
	{
		public UIElementType type;
		public bool alive = false;
		public Vector2 position;
		public int depth;
		/// <summary>
		/// Popup types read s1 to s3; the menus and the HUD read none of them.
		/// </summary>
		public string s1, s2, s3, s4;
		// Seconds left; -1 stays until destroyed.
		public float timer;
		/// <summary>
		/// Base opacity, 1 on creation; the drawn alpha multiplies it by the fade of timed
		/// elements.
		/// </summary>
		public float alpha;
		public float rotation;
		// Flash set by FlashMenu, decays to 0.
		public float flash;
	}

	public class UIManager
	{
		public const int MAIN_MENU = 0;
		public const int MAX_ELEMENTS = 64;

		// Layout in game units: half the content width, the button row step and a button's
		// half height, the first line under the title and the title's centre.
		const float PANEL_W = 340f;
		const float ROW = 72f;
		const float BUTTON_H = 26f;
		const float TOP = -330f;
		const float TITLE_Y = -470f;

		public RGame game;
		/// <summary>
		/// Null until Initialize; every other member indexes or iterates it.
		/// </summary>
		public UIElement[] ui_element;

		// Set per element while drawing.
		Vector2 origin;
		/// <summary>
		/// Already includes the timer fade; Text writes it into the colour, while Quad hands it to
		/// DrawQuadUI separately.
		/// </summary>
		float alpha;
		float flash;

		public UIManager(RGame g)
		{
			game = g;
		}

		// The menu itself builds in its update; the elements start empty.
		public void Initialize(int first_menu)
		{
			// Builds a fresh pool, so any elements created before are dropped.
			ui_element = new UIElement[MAX_ELEMENTS];
			for(int i = 0; i < MAX_ELEMENTS; i++)
			{
				ui_element[i] = new UIElement();
			}
		}

		public int CreateUIElement(Vector2 pos, int depth, UIElementType type)
		{
			// A timer of -1 keeps the element until a Destroy call removes it.
			return CreateUIElement(pos, depth, type, string.Empty, string.Empty, string.Empty, string.Empty, -1f);
		}

		public int CreateUIElement(Vector2 pos, int depth, UIElementType type, string s1, string s2, float timer)
		{
			return CreateUIElement(pos, depth, type, s1, s2, string.Empty, string.Empty, timer);
		}

		// Returns the element's index, or -1 when every slot is taken.
		public int CreateUIElement(Vector2 pos, int depth, UIElementType type, string s1, string s2, string s3, string s4, float timer)
		{
			// With slots 0 and 1 alive and slot 2 free, the new element takes index 2; a lower
			// slot freed later is refilled before any higher one.
			for(int i = 0; i < MAX_ELEMENTS; i++)
			{
				var e = ui_element[i];
				if(!e.alive)
				{
					e.alive = true;
					e.type = type;
					e.position = pos;
					e.depth = depth;
					e.s1 = s1;
					e.s2 = s2;
					e.s3 = s3;
					e.s4 = s4;
					e.timer = timer;
					e.alpha = 1f;
					e.rotation = 0f;
					e.flash = 0f;
					return i;
				}
			}
			return -1;
		}

		public void DestroyType(UIElementType type)
		{
			// Only alive is cleared; the dead slot keeps its old fields until CreateUIElement
			// reuses it.
			foreach(var e in ui_element)
			{
				if(e.type == type)
				{
					e.alive = false;
				}
			}
		}

		public void DestroyAll()
		{
			foreach(var e in ui_element)
			{
				e.alive = false;
			}
		}

		public void DestroyAllButType(UIElementType type)
		{
			// Elements of the given type survive; all others are marked dead.
			foreach(var e in ui_element)
			{
				if(e.type != type)
				{
					e.alive = false;
				}
			}
		}

		public bool TypeExists(UIElementType type)
		{
			// Dead slots keep their type, so alive has to be checked here.
			return ui_element.Any(e => e.alive && e.type == type);
		}

		public void Update()
		{
			foreach(var e in ui_element)
			{
				if(!e.alive)
				{
					continue;
				}
				// A timer of -1 (menus, tutorial popups) never runs out.
				if(e.timer >= 0f)
				{
					// An element created with timer 0 dies on its first Update; until then it
					// draws with alpha 0.
					e.timer -= RGame.FRAMETIME_ACTUAL;
					if(e.timer <= 0f)
					{
						e.alive = false;
					}
				}
				// Flash loses 2 per second, so a flash of 1 is gone after 0.5 s.
				e.flash = Mathf.Max(0f, e.flash - RGame.FRAMETIME_ACTUAL * 2f);
				// A popup starts tilted by its rotation and settles upright.
				e.rotation -= e.rotation * Mathf.Min(1f, RGame.FRAMETIME_ACTUAL * 4f);
			}
		}

		// Lowest depth first, so the highest ends on top and its buttons win the hit-test.
		public void Draw()
		{
			// OrderBy is stable, so elements of equal depth draw in slot order.
			foreach(var e in ui_element.Where(x => x.alive).OrderBy(x => x.depth))
			{
				DrawElement(e);
			}
		}

		void DrawElement(UIElement e)
		{
			origin = e.position;
			// Timed elements fade out over their last FADE_TIME seconds.
			alpha = e.alpha * ((e.timer >= 0f) ? Mathf.Min(1f, e.timer / RGame.FADE_TIME) : 1f);
			flash = e.flash;
			// first is game.quadIndex before this element draws anything and is handed to
			// PreviousQuadsRotate at the end.
			int first = game.quadIndex;
			// Most layouts run down from TOP, each helper returning the y under what it drew; the
			// pause and game-over panels start higher, at -180.
			float y = TOP;

			switch(e.type)
			{
			case UIElementType.GAME_TITLE:
				game.DrawSpriteUI(origin + Vector2.up * TITLE_Y, 1.5f, 1.5f, game.C_white, alpha, (int)AtlasIndex0.TITLE);
				break;
			case UIElementType.MAIN_MENU:
				y = Heading(game.game_gems + " GEMS   " + game.game_skips + " AD SKIPS   " + game.game_rank, y);
				// Speed mode (1) is offered only once unlocked, or in ultimate mode.
				bool speed = game.speed_unlocked || game.ultimate_mode;
				// ids and labels are filtered by the same index test, so both drop index 1
				// together and stay paired; the ids keep their gaps, so each number keeps its
				// meaning whether or not speed mode is shown.
				var main_ids = new int[] { 0, 1, 4, 5, 6, 7, 9 };
				var main_labels = new string[] { game.grid_save_main.is_valid ? "CONTINUE" : "PLAY", game.grid_save_speed.is_valid ? "CONTINUE SPEED MODE" : "SPEED MODE",
					"OPTIONS", "HIGH SCORES", "WATCH AN AD", "BUY AD SKIPS", "BUY" };
				Grid(y, 1, main_ids.Where(i => speed || i != 1).ToArray(), main_labels.Where((s, i) => speed || i != 1).ToArray(), null);
				break;
			case UIElementType.OPTIONS_MENU:
				y = Heading("OPTIONS   " + game.game_gems + " GEMS", y);
				y = Grid(y, 2, new int[] { 0, 1 }, new string[] { "SOUND", "MUSIC" },
					new string[] { game.option_volume_sfx.ToString(), game.option_volume_music.ToString() });
				y = Grid(y, 2, new int[] { 2, 3 }, new string[] { "RANDOM COLORS", "RANDOM TRACKS" },
					new string[] { OnOff(game.randomize_colors), OnOff(game.randomize_tracks) });
				y = Heading("COLORS", y);
				// Palette buttons are 10 to 14 and track buttons 20 to 24; the lit id adds the
				// same base, so cp_active 2 lights button 12.
				var item_ids = Enumerable.Range(0, 5);
				y = Grid(y, 3, item_ids.Select(i => 10 + i).ToArray(), item_ids.Select(i => game.GetColorName(i)).ToArray(),
					item_ids.Select(i => Cost(game.cp_unlocked[i] || game.ultimate_mode, game.cp_cost[i])).ToArray(), 10 + game.cp_active);
				y = Heading("MUSIC", y);
				y = Grid(y, 3, item_ids.Select(i => 20 + i).ToArray(), item_ids.Select(i => game.GetTrackName(i)).ToArray(),
					item_ids.Select(i => Cost(game.mt_unlocked[i] || game.ultimate_mode, game.mt_cost[i])).ToArray(), 20 + game.mt_active);
				y = Heading("RANK", y);
				// One button per rank_cost entry, ids from 30; a rank counts as owned when
				// game_rank is at or above it, so with game_rank 2 ranks 0 to 2 show OWNED.
				var rank_ids = Enumerable.Range(0, game.rank_cost.Length);
				y = Grid(y, 3, rank_ids.Select(i => 30 + i).ToArray(), rank_ids.Select(i => ((GameRank)i).ToString()).ToArray(),
					rank_ids.Select(i => Cost((int)game.game_rank >= i, game.rank_cost[i])).ToArray(), 30 + (int)game.game_rank);
				y = Grid(y, 2, new int[] { 7, 8 }, new string[] { "MORE INFO", "ADS" }, null);
				// Quitting to the menu is offered only from a paused game.
				int[] back = game.paused ? new int[] { 6, RGame.BACK_INDEX } : new int[] { RGame.BACK_INDEX };
				// back and the labels come from the same paused test, so their lengths match; cols
				// equals the count, which puts them on one row.
				Grid(y, back.Length, back, game.paused ? new string[] { "QUIT TO MENU", "BACK" } : new string[] { "BACK" }, null);
				break;
			case UIElementType.OPTIONS_AD_MENU:
				y = Heading("ADS", y);
				y = Heading("AD SKIPS: " + game.game_skips, y);
				y = Heading("ULTIMATE MODE: " + OnOff(game.ultimate_mode), y);
				Grid(y, 1, new int[] { RGame.BACK_INDEX }, new string[] { "BACK" }, null);
				break;
			case UIElementType.MORE_INFO_MENU:
				y = Heading("MORE INFO", y);
				// The values array lines up with the six ids; the newsletter reward is shown only
				// until opened_newsletter is set.
				Grid(y, 1, new int[] { 0, 1, 2, 3, 4, RGame.BACK_INDEX }, new string[] { "RESTART TUTORIAL", "RATE THE GAME", "MORE GAMES", "NEWSLETTER", "LOW POWER MODE", "BACK" },
					new string[] { "", "", "", game.opened_newsletter ? "" : "+50 GEMS", OnOff(game.low_power_mode), "" });
				break;
			case UIElementType.SHARE_MENU:
				y = Heading("SHARE", y);
				// Once gif_export_started is set, progress shows as a whole percent: gif_progress
				// 0.42 gives 42%.
				Grid(y, 1, new int[] { 1, 2, 3, RGame.BACK_INDEX }, new string[] { "EXPORT GIF", "SHARE LINK", "SHARE GIF", "BACK" },
					new string[] { game.gif_export_started ? (int)(game.game_manager.gif_progress * 100f) + "%" : "", "", "", "" });
				break;
			case UIElementType.SCORE_ADVANCE_MENU:
				y = Heading("STARTING LEVEL", y);
				var level_ids = Enumerable.Range(0, 6);
				// Six levels in two columns make three rows, so y moves down by 3 * ROW = 216.
				y = Grid(y, 2, level_ids.ToArray(), level_ids.Select(i => "SCORE " + game.ConvertToScore2(game.advance_start_score[i])).ToArray(),
					level_ids.Select(i => game.advance_start_diff[i] + " DIFFICULTY").ToArray());
				Grid(y, 1, new int[] { RGame.BACK_INDEX }, new string[] { "BACK" }, null);
				break;
			case UIElementType.HIGH_SCORE_MENU:
				y = Heading("HIGH SCORES", y);
				// Two score columns centred at half PANEL_W left and right of origin, with a small
				// caption above each.
				Text("NORMAL", origin + new Vector2(-PANEL_W * 0.5f, y + 14f), 9f, game.C_hi4);
				Text("SPEED", origin + new Vector2(PANEL_W * 0.5f, y + 14f), 9f, game.C_hi4);
				y += 40f;
				// Rows step 26 down; y ends under the last row so the leaderboard button follows
				// it.
				for(int i = 0; i < RGame.MAX_SCORES; i++, y += 26f)
				{
					Text((i + 1) + ". " + game.ConvertToScore2(game.scores_nrml[i]), origin + new Vector2(-PANEL_W * 0.5f, y), 8f, game.C_white);
					Text((i + 1) + ". " + game.ConvertToScore2(game.scores_spd[i]), origin + new Vector2(PANEL_W * 0.5f, y), 8f, game.C_white);
				}
				Grid(y, 1, new int[] { 1, RGame.BACK_INDEX }, new string[] { "ONLINE LEADERBOARD", "BACK" }, null);
				break;
			case UIElementType.PAUSE_MENU:
				// The panel is drawn before its heading, so the text sits on top of it.
				Quad(origin, PANEL_W + 10f, 200f, game.C_ui1);
				y = Heading("PAUSED", -180f);
				Grid(y, 1, new int[] { 0, 1, 2, 3 }, new string[] { "RESUME", "OPTIONS", "SHARE", "QUIT TO MENU" }, null);
				break;
			case UIElementType.GAME_OVER_MENU:
				Quad(origin, PANEL_W + 10f, 200f, game.C_ui1);
				y = Heading("GAME OVER", -180f);
				y = Heading("SCORE " + game.ConvertToScore2(game.game_score), y);
				// A new best replaces the best-score line; otherwise the best of the current mode
				// is shown.
				y = Heading(game.new_best_score ? "NEW BEST SCORE!" : "BEST " + game.ConvertToScore2(game.speed_mode ? game.best_score_speed : game.best_score_normal), y);
				Grid(y, 1, new int[] { 0, 1, 2 }, new string[] { "PLAY AGAIN", "SHARE", "MAIN MENU" }, null);
				break;
			case UIElementType.HUD:
				// The pause button uses id 100, apart from the menu ids.
				Button(origin + new Vector2(RGame.UI_LEFT + 60f, RGame.UI_TOP + 55f), 100, 44f, "II", "", false);
				Text(game.ConvertToScore2(game.game_score), origin + Vector2.up * (RGame.UI_TOP + 45f), 18f, Mix(game.C_white, game.C_hi4, game.score_flash));
				Text("BEST " + game.ConvertToScore2(game.speed_mode ? game.best_score_speed : game.best_score_normal), origin + Vector2.up * (RGame.UI_TOP + 90f), 8f, game.C_hi4);
				Text(game.game_gems + " GEMS", origin + new Vector2(RGame.UI_RIGHT - 110f, RGame.UI_TOP + 40f), 9f, Mix(game.C_hi4, game.C_white, game.gem_flash));
				Text(game.game_skips + " AD SKIPS", origin + new Vector2(RGame.UI_RIGHT - 110f, RGame.UI_TOP + 75f), 9f, Mix(game.C_hi4, game.C_white, game.skip_flash));
				if(game.speed_mode)
				{
					Text("NEXT LINE " + game.move_timer.ToString("0.0"), origin + new Vector2(-180f, RGame.UI_BOTTOM - 30f), 9f, game.C_white);
				}
				if(game.countdown_showing)
				{
					Text("AD IN " + game.ad_countdown_moves + " MOVES", origin + new Vector2(180f, RGame.UI_BOTTOM - 30f), 9f, Mix(game.C_hi4, game.C_white, game.ad_flash));
				}
				break;
			case UIElementType.MINOR_POPUP:
				PopupPanel(50f);
				// Without s2 the popup is one large line; with s2, that text becomes a smaller
				// caption above s1.
				if(e.s2 == string.Empty)
				{
					Text(e.s1, origin, Fit(e.s1, 11f, PANEL_W - 20f), game.C_white);
				}
				else
				{
					Text(e.s2, origin + Vector2.up * -18f, Fit(e.s2, 8f, PANEL_W - 20f), game.C_hi4);
					Text(e.s1, origin + Vector2.up * 16f, Fit(e.s1, 11f, PANEL_W - 20f), game.C_white);
				}
				break;
			case UIElementType.TUTORIAL_POPUP:
				PopupPanel(80f);
				Text(e.s1, origin + Vector2.up * -44f, Fit(e.s1, 14f, PANEL_W - 20f), game.C_hi4);
				Text(e.s2, origin + Vector2.up * -2f, Fit(e.s2, 10f, PANEL_W - 20f), game.C_white);
				Text(e.s3, origin + Vector2.up * 34f, Fit(e.s3, 10f, PANEL_W - 20f), game.C_white);
				break;
			case UIElementType.AWESOME_POPUP:
				Text(e.s1, origin, Fit(e.s1, 28f, PANEL_W), game.C_hi5);
				break;
			case UIElementType.COMBO_POPUP:
				Text(e.s1, origin, 16f, game.C_hi4);
				break;
			case UIElementType.SCORE_POPUP:
				Text(e.s1, origin, 12f, game.C_hi4);
				break;
			}

			// An element with no tilt skips the rotation call.
			if(e.rotation != 0f)
			{
				game.PreviousQuadsRotate(first, e.position, -e.rotation);
			}
		}

		// Lays the buttons out in rows of cols from y down and returns the y under the last row.
		// values (a second, smaller line per button) may be null.
		float Grid(float y, int cols, int[] ids, string[] labels, string[] values, int lit = -1)
		{
			// With cols 2, cell is 340; button 3 lands in column 1, row 1: x = -340 + 340 * 1.5 =
			// 170, y + 72 * 1.5 = y + 108.
			float cell = PANEL_W * 2f / cols;
			for(int i = 0; i < ids.Length; i++)
			{
				var pos = origin + new Vector2(-PANEL_W + cell * (i % cols + 0.5f), y + ROW * (i / cols + 0.5f));
				// Buttons leave a gap of twice the touch buffer, so touch areas don't overlap.
				Button(pos, ids[i], cell * 0.5f - RGame.UI_TOUCH_BUFFER, labels[i], (values != null) ? values[i] : string.Empty, ids[i] == lit);
			}
			// Adds one ROW per started row: 7 ids in one column give y + 504, 5 ids in three
			// columns give y + 144.
			return y + ROW * ((ids.Length + cols - 1) / cols);
		}

		// Draws one button; while game.mouse_pos is over it (plus UI_TOUCH_BUFFER) it sets
		// mouse_menu_selection to its id. The button drawn last (highest depth) wins.
		void Button(Vector2 pos, int id, float hw, string label, string value, bool lit)
		{
			// The touch box reaches hw + UI_TOUCH_BUFFER sideways, which for a grid button is half
			// a cell, so neighbouring boxes meet without overlapping.
			if(Mathf.Abs(game.mouse_pos.x - pos.x) < hw + RGame.UI_TOUCH_BUFFER && Mathf.Abs(game.mouse_pos.y - pos.y) < BUTTON_H + RGame.UI_TOUCH_BUFFER)
			{
				game.mouse_menu_selection = id;
			}
			// The current menu_selection colour wins over lit, and lit over the plain fill.
			Quad(pos, hw, BUTTON_H, (game.menu_selection == id) ? game.C_hi3 : (lit ? game.C_ui5 : game.C_ui3));
			// With a value the button shows two smaller lines, the label above and the value
			// below.
			if(value == string.Empty)
			{
				Text(label, pos, Fit(label, 11f, hw), game.C_white);
			}
			else
			{
				Text(label, pos + Vector2.up * -9f, Fit(label, 9f, hw), game.C_white);
				Text(value, pos + Vector2.up * 13f, Fit(value, 7f, hw), game.C_hi4);
			}
		}

		float Heading(string s, float y)
		{
			// The text centre sits 20 under y, and the next item starts 40 under it.
			Text(s, origin + Vector2.up * (y + 20f), Fit(s, 11f, PANEL_W), game.C_hi4);
			return y + 40f;
		}

		void PopupPanel(float hh)
		{
			// While a menu asks for it (the share menu), popups cast a shadow to stand out from it.
			if(game.popup_shadow)
			{
				// Drawn before the panel, so only its 8-unit offset shows.
				Quad(origin + new Vector2(8f, 8f), PANEL_W, hh, game.C_black);
			}
			Quad(origin, PANEL_W, hh, game.C_ui1);
		}

		// A solid quad, brightened by the element's flash.
		void Quad(Vector2 pos, float hw, float hh, Color c)
		{
			// A flash of 1 mixes the colour halfway toward white.
			game.DrawQuadUI(pos, hw, hh, Mix(c, game.C_white, flash * 0.5f), alpha, (int)AtlasIndex0.SOLID);
		}

		// Text centred on pos at the element's alpha.
		void Text(string s, Vector2 pos, float scale, Color c)
		{
			// Any alpha already in c is replaced.
			c.a = alpha;
			// DrawString starts 1.38 scale above pos and glyphs are 2 scale tall.
			pos.y += 0.38f * scale;
			game.DrawStringAlignCenter(s, pos, scale, c);
		}

		// The scale, lowered so that s fits within 2 * hw.
		float Fit(string s, float scale, float hw)
		{
			float w = 0f;
			foreach(char ch in s)
			{
				// Widths are summed in font advance units, one lookup per character.
				w += game.cur_font.text_advance[ch];
			}
			// With a summed width of 40, scale 11 and hw 160: 440 exceeds 320, so the scale drops
			// to 320 / 40 = 8; an empty string keeps the given scale.
			return (w * scale > hw * 2f) ? hw * 2f / w : scale;
		}

		Color Mix(Color c1, Color c2, float t)
		{
			t = Mathf.Clamp01(t);
			// t is clamped to 0..1 first, and the result has alpha 1; opacity comes from Text and
			// Quad.
			return new Color(game.WeightedAverage(c1.r, c2.r, t), game.WeightedAverage(c1.g, c2.g, t), game.WeightedAverage(c1.b, c2.b, t));
		}

		string OnOff(bool on)
		{
			return on ? "ON" : "OFF";
		}

		string Cost(bool owned, int cost)
		{
			// An unowned item costing 150 reads "150 GEMS".
			return owned ? "OWNED" : cost + " GEMS";
		}
	}
}
