/*
 * Keeps settings, unlocks, scores, tutorial progress, achievements and the two grid saves in
 * PlayerPrefs, each value under its own key. LoadFromDevice and SaveToDevice read and write the
 * same keys in the same groups. Helpers spread arrays over indexed keys and a GridSave over
 * per-field and per-cell keys. Both methods fill existing objects in place, so the arrays and the
 * GridSave objects must exist before either runs.
 */
using UnityEngine;
using PlayerPrefs = PreviewLabs.PlayerPrefs;

namespace Ralvelia
{
	public partial class RGame
	{
		/// <summary>
		/// Must run before LoadFromDevice or SaveToDevice, which read and write these GridSave
		/// objects in place.
		/// </summary>
		public void InitGridSaveData()
		{
			grid_save_main = new GridSave();
			grid_save_speed = new GridSave();
		}

		public void UnlockSpeedMode()
		{
			// The flag is set only in memory; the next SaveToDevice stores it.
			speed_unlocked = true;
		}

		// Every key keeps its field's name; array entries add "_<index>". A missing key (first
		// run) leaves the field at its current value.
		public void LoadFromDevice()
		{
			option_volume_sfx = PlayerPrefs.GetInt("option_volume_sfx", option_volume_sfx);
			option_volume_music = PlayerPrefs.GetInt("option_volume_music", option_volume_music);
			randomize_colors = PlayerPrefs.GetBool("randomize_colors", randomize_colors);
			randomize_tracks = PlayerPrefs.GetBool("randomize_tracks", randomize_tracks);
			low_power_mode = PlayerPrefs.GetBool("low_power_mode", low_power_mode);

			game_gems = PlayerPrefs.GetInt("game_gems", game_gems);
			game_skips = PlayerPrefs.GetInt("game_skips", game_skips);
			// Enums are stored as their int values, so reordering GameRank, TutorialState or
			// BlockColor would remap saved data.
			game_rank = (GameRank)PlayerPrefs.GetInt("game_rank", (int)game_rank);
			LoadBools("cp_unlocked", cp_unlocked);
			cp_active = PlayerPrefs.GetInt("cp_active", cp_active);
			LoadBools("mt_unlocked", mt_unlocked);
			mt_active = PlayerPrefs.GetInt("mt_active", mt_active);
			speed_unlocked = PlayerPrefs.GetBool("speed_unlocked", speed_unlocked);

			best_score_normal = PlayerPrefs.GetInt("best_score_normal", best_score_normal);
			best_score_speed = PlayerPrefs.GetInt("best_score_speed", best_score_speed);
			LoadInts("scores_nrml", scores_nrml);
			LoadInts("scores_spd", scores_spd);

			tutorial_state = (TutorialState)PlayerPrefs.GetInt("tutorial_state", (int)tutorial_state);
			LoadBools("tut_shown", tut_shown);
			last_played_doy = PlayerPrefs.GetInt("last_played_doy", last_played_doy);
			opened_newsletter = PlayerPrefs.GetBool("opened_newsletter", opened_newsletter);
			ad_bonuses = PlayerPrefs.GetInt("ad_bonuses", ad_bonuses);

			LoadBools("achieve_complete", achievements.achieve_complete);
			LoadInts("achieve_value", achievements.achieve_value);

			// INIT continues a loaded grid save only if its is_valid came back true.
			LoadGridSave("grid_save_main_", grid_save_main);
			LoadGridSave("grid_save_speed_", grid_save_speed);
		}

		// settings_only (the main-menu side of the options) leaves the stored grid saves as they are.
		public void SaveToDevice(bool settings_only = false)
		{
			PlayerPrefs.SetInt("option_volume_sfx", option_volume_sfx);
			PlayerPrefs.SetInt("option_volume_music", option_volume_music);
			PlayerPrefs.SetBool("randomize_colors", randomize_colors);
			PlayerPrefs.SetBool("randomize_tracks", randomize_tracks);
			PlayerPrefs.SetBool("low_power_mode", low_power_mode);

			PlayerPrefs.SetInt("game_gems", game_gems);
			PlayerPrefs.SetInt("game_skips", game_skips);
			PlayerPrefs.SetInt("game_rank", (int)game_rank);
			SaveBools("cp_unlocked", cp_unlocked);
			PlayerPrefs.SetInt("cp_active", cp_active);
			SaveBools("mt_unlocked", mt_unlocked);
			PlayerPrefs.SetInt("mt_active", mt_active);
			PlayerPrefs.SetBool("speed_unlocked", speed_unlocked);

			PlayerPrefs.SetInt("best_score_normal", best_score_normal);
			PlayerPrefs.SetInt("best_score_speed", best_score_speed);
			SaveInts("scores_nrml", scores_nrml);
			SaveInts("scores_spd", scores_spd);

			PlayerPrefs.SetInt("tutorial_state", (int)tutorial_state);
			SaveBools("tut_shown", tut_shown);
			PlayerPrefs.SetInt("last_played_doy", last_played_doy);
			PlayerPrefs.SetBool("opened_newsletter", opened_newsletter);
			PlayerPrefs.SetInt("ad_bonuses", ad_bonuses);

			SaveBools("achieve_complete", achievements.achieve_complete);
			SaveInts("achieve_value", achievements.achieve_value);

			// Without a pause, the grid saves in memory are already current: Grid.Settle stores
			// the grid after each settled move, and GAMEOVER clears is_valid.
			if(!settings_only)
			{
				// A paused game is stored into the save of its mode first.
				if(paused)
				{
					// Grid.SaveTo also sets is_valid, so quitting from the pause menu leaves a
					// game that can be continued.
					grid.SaveTo(speed_mode ? grid_save_speed : grid_save_main);
				}
				SaveGridSave("grid_save_main_", grid_save_main);
				SaveGridSave("grid_save_speed_", grid_save_speed);
			}

			// One Flush follows all the Set calls, also when settings_only skipped the grid saves.
			PlayerPrefs.Flush();
		}

		private void LoadInts(string key, int[] a)
		{
			// The array's length, not the stored data, sets how many keys are read; entries past
			// the saved ones keep their current values.
			for(int i = 0; i < a.Length; i++)
			{
				a[i] = PlayerPrefs.GetInt(key + "_" + i, a[i]);
			}
		}

		private void SaveInts(string key, int[] a)
		{
			for(int i = 0; i < a.Length; i++)
			{
				// Keys are key + "_" + index, for example scores_nrml_0, scores_nrml_1.
				PlayerPrefs.SetInt(key + "_" + i, a[i]);
			}
		}

		private void LoadBools(string key, bool[] a)
		{
			for(int i = 0; i < a.Length; i++)
			{
				a[i] = PlayerPrefs.GetBool(key + "_" + i, a[i]);
			}
		}

		private void SaveBools(string key, bool[] a)
		{
			for(int i = 0; i < a.Length; i++)
			{
				PlayerPrefs.SetBool(key + "_" + i, a[i]);
			}
		}

		// Keys: prefix + field name; a block's fields are prefix + "block_<x>_<y>_" + field name.
		private void LoadGridSave(string p, GridSave gs)
		{
			// A missing key keeps the in-memory value, so on a first run both saves stay as
			// InitGridSaveData made them.
			gs.is_valid = PlayerPrefs.GetBool(p + "is_valid", gs.is_valid);
			gs.gray_count = PlayerPrefs.GetInt(p + "gray_count", gs.gray_count);
			gs.prev_drop_idx = PlayerPrefs.GetInt(p + "prev_drop_idx", gs.prev_drop_idx);
			gs.breaker_count = PlayerPrefs.GetInt(p + "breaker_count", gs.breaker_count);
			gs.buster_count = PlayerPrefs.GetInt(p + "buster_count", gs.buster_count);
			gs.locked_count = PlayerPrefs.GetInt(p + "locked_count", gs.locked_count);
			gs.buster_countdown = PlayerPrefs.GetInt(p + "buster_countdown", gs.buster_countdown);
			gs.locked_row_countdown = PlayerPrefs.GetInt(p + "locked_row_countdown", gs.locked_row_countdown);
			gs.total_blocks_destroyed = PlayerPrefs.GetInt(p + "total_blocks_destroyed", gs.total_blocks_destroyed);
			gs.drop_destroy_streak = PlayerPrefs.GetInt(p + "drop_destroy_streak", gs.drop_destroy_streak);
			gs.game_score = PlayerPrefs.GetInt(p + "game_score", gs.game_score);
			gs.difficulty = PlayerPrefs.GetInt(p + "difficulty", gs.difficulty);
			for(int i = 0; i < gs.breaker_colors.Length; i++)
			{
				gs.breaker_colors[i] = (BlockColor)PlayerPrefs.GetInt(p + "breaker_colors_" + i, (int)gs.breaker_colors[i]);
			}
			for(int x = 0; x < GridSave.COLS; x++)
			{
				for(int y = 0; y < GridSave.ROWS; y++)
				{
					Block b = gs.blocks[x,y];
					// For prefix grid_save_main_ and cell (2, 5) the keys are
					// grid_save_main_block_2_5_alive, grid_save_main_block_2_5_color and so on.
					string k = p + "block_" + x + "_" + y + "_";
					b.alive = PlayerPrefs.GetBool(k + "alive", b.alive);
					b.color = (BlockColor)PlayerPrefs.GetInt(k + "color", (int)b.color);
					b.gray = PlayerPrefs.GetBool(k + "gray", b.gray);
					b.width = PlayerPrefs.GetInt(k + "width", b.width);
					// falling, landed and outline_boost are not stored; Grid.LoadFrom resets them
					// to a settled block anyway.
					b.part = PlayerPrefs.GetInt(k + "part", b.part);
				}
			}
		}

		private void SaveGridSave(string p, GridSave gs)
		{
			// The keys and their order match LoadGridSave, so a field added to one method must be
			// added to the other.
			PlayerPrefs.SetBool(p + "is_valid", gs.is_valid);
			PlayerPrefs.SetInt(p + "gray_count", gs.gray_count);
			PlayerPrefs.SetInt(p + "prev_drop_idx", gs.prev_drop_idx);
			PlayerPrefs.SetInt(p + "breaker_count", gs.breaker_count);
			PlayerPrefs.SetInt(p + "buster_count", gs.buster_count);
			PlayerPrefs.SetInt(p + "locked_count", gs.locked_count);
			PlayerPrefs.SetInt(p + "buster_countdown", gs.buster_countdown);
			PlayerPrefs.SetInt(p + "locked_row_countdown", gs.locked_row_countdown);
			PlayerPrefs.SetInt(p + "total_blocks_destroyed", gs.total_blocks_destroyed);
			PlayerPrefs.SetInt(p + "drop_destroy_streak", gs.drop_destroy_streak);
			PlayerPrefs.SetInt(p + "game_score", gs.game_score);
			PlayerPrefs.SetInt(p + "difficulty", gs.difficulty);
			for(int i = 0; i < gs.breaker_colors.Length; i++)
			{
				PlayerPrefs.SetInt(p + "breaker_colors_" + i, (int)gs.breaker_colors[i]);
			}
			// Every cell is written, dead ones too, so the keys of an earlier grid are overwritten
			// rather than left behind.
			for(int x = 0; x < GridSave.COLS; x++)
			{
				for(int y = 0; y < GridSave.ROWS; y++)
				{
					Block b = gs.blocks[x,y];
					string k = p + "block_" + x + "_" + y + "_";
					PlayerPrefs.SetBool(k + "alive", b.alive);
					PlayerPrefs.SetInt(k + "color", (int)b.color);
					PlayerPrefs.SetBool(k + "gray", b.gray);
					PlayerPrefs.SetInt(k + "width", b.width);
					PlayerPrefs.SetInt(k + "part", b.part);
				}
			}
		}
	}
}
