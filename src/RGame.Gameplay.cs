/*
 * Runs one frame of the gameplay screen, by gameplay_state. INIT waits for gameplay_timer to pass
 * zero. It then loads the valid GridSave of the current mode or seeds a fresh grid, resets the
 * per-game flags and moves to GAMEPLAY. GAMEPLAY either runs the pause menu, waits out an
 * interstitial while menu_state is AD, or turns presses into piece drags and drives grid.Update.
 * Grid.Settle sets GAMEOVER, whose first frame records the scores and invalidates the mode's save
 * before the game-over menu appears.
 */
using UnityEngine;

namespace Ralvelia
{
	public partial class RGame
	{
		// Set once the interstitial of menu_state AD has been asked for.
		public bool ad_started = false;

		public void GameplayUpdate()
		{
			MouseSelectUpdate(); // so the selection doesn't reset when mouse leaves a UI
			var screen_center = SCREEN_CENTER;

			menu_timer += FRAMETIME_ACTUAL;

			switch(gameplay_state)
			{
			case GameplayState.INIT:
				gameplay_timer += FRAMETIME_ACTUAL;
				// gameplay_timer is set to -0.5 by play again, so the grid is built half a second
				// later.
				if(gameplay_timer > 0)
				{
					// Continue the valid save of this mode, or start anew from the starting level.
					GridSave gs = speed_mode ? grid_save_speed : grid_save_main;
					grid.DestroyAllBlocks();
					if(gs.is_valid)
					{
						grid.LoadFrom(gs);
					}
					else
					{
						game_score = advance_score;
						difficulty = advance_diff;
						grid.total_blocks_destroyed = advance_blocks;
						grid.UpdateDifficulty();
						// The four bottom rows get pieces, and StartFall(false) lets them settle
						// without a line dropping in at the top.
						for(int i = 0; i < 4; i++)
						{
							grid.CreateNewBlocks(ROWS - 1 - i);
						}
						grid.StartFall(false);
					}

					// The next multiple of COLOR_SWITCH strictly above the score: for a step of
					// 100, a score of 250 gives 300 and a score of 300 gives 400.
					target_color_switch_score = (game_score / COLOR_SWITCH + 1) * COLOR_SWITCH;
					PlayMusicTrack(mt_active + 1);
					move_timer = 7.5f;
					danger_of_dying = false;
					new_best_score = false;
					game_over_filter_on = false;
					paused = false;
					menu_state = 1;
					menu_timer = 0;

					if(tutorial_state == TutorialState.INIT || tutorial_state == TutorialState.START)
					{
						CreateTutPopup("HOW TO PLAY", "DRAG A BLOCK LEFT OR RIGHT", "FILL A ROW TO CLEAR IT");
						tutorial_state = TutorialState.GO_1;
					}
					gameplay_state = GameplayState.GAMEPLAY;
				}
				MenuUpdate();
				break;

			case GameplayState.GAMEPLAY:
				// Built here, so that the options and share screens get it back too.
				if(!ui_front.TypeExists(UIElementType.HUD))
				{
					ui_front.CreateUIElement(screen_center, 1000, UIElementType.HUD);
				}

				if(paused)
				{
					switch(menu_state)
					{
					case 0:
						if(menu_timer > 0)
						{
							menu_ui = ui_front.CreateUIElement(screen_center, 4500, UIElementType.PAUSE_MENU);
							menu_state = 1;
						}
						break;
					case 1:
						if(InputPressComplete(InputButtonType.UI_SELECT))
						{
							switch(menu_selection)
							{
							case 0: // resume
								ui_front.DestroyType(UIElementType.PAUSE_MENU);
								paused = false;
								menu_timer = 0;
								AudioPlaySelect();
								break;
							case 1: // options
								next_game_state = GameState.GS_OPTIONS;
								menu_state = 0;
								// A negative menu_timer holds off, by half a second, any state-0
								// menu builder that waits for menu_timer > 0, as OptionsAdUpdate
								// does.
								menu_timer = -0.5f;
								ui_front.DestroyAll();
								AudioPlaySelect();
								break;
							case 2: // share
								next_game_state = GameState.GS_SHARE;
								menu_state = 0;
								menu_timer = -0.5f;
								ui_front.DestroyAll();
								AudioPlaySelect();
								break;
							case 3: // quit to menu
								// SaveToDevice runs while paused is still true, so the current
								// grid goes into its mode's GridSave and a later INIT can continue
								// it.
								SaveToDevice();
								ReturnToMenu();
								AudioPlaySelect();
								break;
							}
						}
						break;
					}
				}
				else if(menu_state == (int)MenuState.AD)
				{
					// The interstitial waits for the grid to settle, then shows; its end restarts
					// the ad cycle.
					grid.Update();
					if(grid.state != GridState.READY)
					{
						// Keeping menu_timer at zero until the grid is READY makes the half-second
						// wait count from the moment it settles.
						menu_timer = 0;
					}
					else if(!ad_started)
					{
						if(menu_timer > 0.5f)
						{
							ad_started = true;
							if(AreAdsReady())
							{
								ShowAd(false);
							}
							else
							{
								// With no ad available the skip flag is set, so the next frame
								// takes the reset branch below.
								watching_skipped = true;
							}
						}
					}
					else if(watching_complete || watching_skipped)
					{
						ad_started = false;
						ad_timer = 0;
						ad_timer_moves = AD_MOVE_TIMER_MIN;
						ad_countdown_moves = AD_MOVE_COUNT;
						countdown_showing = false;
						menu_state = 1;
						menu_timer = 0;
					}
				}
				else
				{
					if(mouse_highlighting)
					{
						if(InputPressing())
						{
							// Slide the held piece one free cell at a time toward the finger.
							int goal = Mathf.RoundToInt((mouse_pos.x - mouse_first_posx) / GRID_SZ);
							// Each loop stops when MovePiece reports a blocked cell, so
							// total_movex can lag goal: a 1.6-cell drag rounds to 2, but a piece
							// blocked after one step stays at 1.
							while(total_movex < goal && grid.MovePiece(grid_mousex, grid_mousey, 1))
							{
								grid_mousex++;
								total_movex++;
							}
							while(total_movex > goal && grid.MovePiece(grid_mousex, grid_mousey, -1))
							{
								grid_mousex--;
								total_movex--;
							}
						}
						else
						{
							grid.ClearHighlight(false);
							// A release back at the start cell (total_movex 0) spends no move and
							// adds no line.
							if(total_movex != 0)
							{
								was_in_danger2 = danger_of_dying;
								// Reset so that DestroyFullRows sums this move's clears into
								// last_score_increase for the awesome popup.
								last_score_increase = 0;
								if(tutorial_state == TutorialState.GO_1)
								{
									tutorial_state = TutorialState.FIRST_AD2;
									ui_front.DestroyType(UIElementType.TUTORIAL_POPUP);
								}
								move_timer = 7.5f;
								MakeMove();
								// true drops a new line in once the grid has settled.
								grid.StartFall(true);
								audio.PlayCue(MusicCue.PLUNK_1, 0.5f);
							}
						}
					}
					else if(InputPressComplete(InputButtonType.UI_SELECT) && menu_selection == 100)
					{
						MakeGamePause();
					}
					else if(InputPressing() && menu_selection == -1 && grid.state == GridState.READY)
					{
						// From game space to cell: a cell centre at (c - (COLS-1)/2) * GRID_SZ
						// maps to c + 0.5, which floors to c.
						grid_mousex = Mathf.FloorToInt(mouse_pos.x / GRID_SZ + COLS * 0.5f);
						grid_mousey = Mathf.FloorToInt(mouse_pos.y / GRID_SZ + ROWS * 0.5f);
						if(grid_mousex >= 0 && grid_mousex < COLS && grid_mousey >= 0 && grid_mousey < ROWS
							&& grid.blocks[grid_mousex, grid_mousey].alive)
						{
							// MovePiece takes the leftmost cell, so subtracting part moves the
							// grab point there; grid_mousex then follows the piece as it slides.
							grid_mousex -= grid.blocks[grid_mousex, grid_mousey].part;
							mouse_highlighting = true;
							mouse_first_posx = mouse_pos.x;
							total_movex = 0;
						}
					}

					ad_timer += FRAMETIME_ACTUAL;
					countdown_showing = !ultimate_mode && ad_timer > AD_TIMER && ad_timer_moves <= 0;

					// Speed mode drops a new line whenever the move timer runs out.
					if(speed_mode && grid.state == GridState.READY)
					{
						move_timer -= FRAMETIME_ACTUAL;
						if(move_timer <= 0)
						{
							move_timer = 7.5f;
							grid.ClearHighlight(false);
							grid.StartFall(true);
						}
					}

					grid.Update();
					GridWaveEffect();
					if(mouse_highlighting)
					{
						// This is set after grid.Update, which lowers outline_boost every frame,
						// so the held piece keeps a full outline.
						grid.blocks[grid_mousex, grid_mousey].outline_boost = 1f;
					}
				}

				ui_front.Update();
				camera.Update();
				BackgroundUpdate();
				break;

			case GameplayState.GAMEOVER:
				// game_over_filter_on marks the one-time work done; the share screen comes back here.
				if(!game_over_filter_on)
				{
					game_over_filter_on = true;
					grid.ClearHighlight(true);
					danger_of_dying = false;
					AddNewScore(game_score, speed_mode);
					new_best_score = false;
					if(speed_mode && game_score > best_score_speed)
					{
						best_score_speed = game_score;
						new_best_score = true;
					}
					else if(!speed_mode && game_score > best_score_normal)
					{
						best_score_normal = game_score;
						new_best_score = true;
					}
					SendGSLeaderboards();
					(speed_mode ? grid_save_speed : grid_save_main).is_valid = false;
					SaveToDevice();
				}

				switch(menu_state)
				{
				case 0:
					// Settle zeroes menu_timer on game over, so the menu appears about one second
					// after the top row fills.
					if(menu_timer > 1f)
					{
						menu_ui = ui_front.CreateUIElement(screen_center, 4500, UIElementType.GAME_OVER_MENU);
						menu_state = 1;
					}
					break;
				case 1:
					if(InputPressComplete(InputButtonType.UI_SELECT))
					{
						switch(menu_selection)
						{
						case 0: // play again
							gameplay_state = GameplayState.INIT;
							gameplay_timer = -0.5f;
							game_over_filter_on = false;
							ui_front.DestroyAll();
							AudioPlaySelect();
							break;
						case 1: // share
							next_game_state = GameState.GS_SHARE;
							menu_state = 0;
							menu_timer = -0.5f;
							ui_front.DestroyAll();
							AudioPlaySelect();
							break;
						case 2: // main menu
							ReturnToMenu();
							AudioPlaySelect();
							break;
						}
					}
					break;
				}
				MenuUpdate();
				break;
			}
		}
	}
}
