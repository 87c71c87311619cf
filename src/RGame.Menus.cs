/*
 * Runs the per-frame update for each menu screen: options, more info, share, score advance,
 * leaderboard and main menu. It also holds the shared background animation and the per-move ad
 * countdown. Each screen is a small state machine on menu_state and menu_timer. It first calls
 * MouseSelectUpdate to set menu_selection, then adds frame time to menu_timer, builds its UI
 * element in state 0 once the timer allows, reacts to UI_SELECT in state 1, and always ends with
 * MenuUpdate. Screens hand off by setting next_game_state, resetting menu_state to 0 and setting
 * menu_timer to 0 or -0.5, so the next screen waits before building its UI.
 */
using UnityEngine;
using System.Linq;

namespace Ralvelia
{
	public partial class RGame
	{
		/// <summary>
		/// Layers two cues for select feedback, the second quieter and with a different third
		/// argument.
		/// </summary>
		public void AudioPlaySelect()
		{
			audio.PlayCue(MusicCue.NACHO_1, 0.7f);
			audio.PlayCue(MusicCue.NACHO_2, 0.4f, 0.25f);
		}

		/// <summary>
		/// State 0 builds OPTIONS_MENU once menu_timer passes 0, state 1 handles selections, and
		/// state 2 leaves either back to a paused game or to the main menu.
		/// </summary>
		public void OptionsUpdate()
		{
			MouseSelectUpdate(); // so the selection doesn't reset when mouse leaves a UI
			var screen_center = SCREEN_CENTER;

			// menu_timer counts real frame time upward, so a caller that sets it to -0.5 delays UI
			// creation by half a second.
			menu_timer += FRAMETIME_ACTUAL;

			switch(menu_state)
			{
			case 0: // main options 1
				if(menu_timer > 0)
				{
					ui_front.CreateUIElement(screen_center, 4500, UIElementType.OPTIONS_MENU);
					menu_state = 1;
				}
				break;
			case 1: // main options 1
				if(InputPressComplete(InputButtonType.UI_SELECT))
				{
					switch(menu_selection)
					{
					case 0:
						// Volume levels cycle 0..4 and wrap, so a level of 4 becomes (4+1)%5 = 0.
						option_volume_sfx = (option_volume_sfx + 1) % 5;
						ResetSound();
						AudioPlayCycle();
						break;
					case 1:
						option_volume_music = (option_volume_music + 1) % 5;
						ResetSound();
						// After ResetSound, the current track is restarted only at levels 0 and 1,
						// that is right after wrapping from 4 to 0 or stepping from 0 to 1.
						if(option_volume_music <= 1)
						{
							audio.PlayCurrentTrack();
						}
						AudioPlayCycle();
						break;
					case 2:
						randomize_colors = !randomize_colors;
						AudioPlayCycle();
						break;
					case 3:
						randomize_tracks = !randomize_tracks;
						AudioPlayCycle();
						break;
					// Cases 6, 7 and 8 switch screens; 7 and 8 keep the GAME_TITLE element and
					// wait 0.5 s, while 6 destroys every UI element and waits no extra time.
					case 6:
						next_game_state = GameState.GS_MAIN_MENU;
						menu_timer = 0;
						menu_state = 0;
						ui_front.DestroyAll();
						AudioPlaySelect();
						break;
					case 7:
						next_game_state = GameState.GS_MORE_INFO;
						menu_timer = -0.5f;
						menu_state = 0;
						ui_front.DestroyAllButType(UIElementType.GAME_TITLE);
						AudioPlaySelect();
						break;
                    case 8:
                        next_game_state = GameState.GS_OPTIONS_AD;
						menu_timer = -0.5f;
						menu_state = 0;
						ui_front.DestroyAllButType(UIElementType.GAME_TITLE);
						AudioPlaySelect();
						break;
					// Back goes through state 2 instead of leaving here, so the paused path can
					// wait on the timer before resuming.
					case BACK_INDEX:
						menu_state = 2;
						menu_timer = 0;
						AudioPlaySelect();
						break;
					default:
						// Selection ids are banded: 30 and up are ranks, 20-29 music tracks and
						// 10-19 color themes. The tests run from the highest band down, so their
						// order matters. Subtracting the band base gives the array index, so
						// selection 32 means rank 2 at rank_cost[2].
						if(menu_selection >= 30) // game ranks
						{							
							// A rank at or below the current one does nothing. Buying jumps
							// straight to the selected rank for that rank's cost alone, so from
							// rank 0 selecting 33 charges only rank_cost[3].
							if((int)game_rank >= (menu_selection - 30))
							{
								// already have
							}
							else if(game_gems >= rank_cost[menu_selection - 30])
							{
								// game_rank is set before the popup so the popup text shows the
								// new rank's enum name.
								game_rank = (GameRank)(menu_selection - 30);
								UseGems(rank_cost[menu_selection - 30]);
								CreatePopup("YOU HAVE BECOME A SLYDRIS " + game_rank + "!", "EXPERIENCE UPGRADE", 4f, POPUP_OFFSET);
								if(game_rank == GameRank.LEGEND)
								{
									UnlockSpeedMode();
								}
								achievements.AchieveMax(Achievement.EXPERIENCE, 1);
								audio.PlayCue(MusicCue.PLUNK_3, 0.7f, -0.25f);
								audio.PlayCue(MusicCue.PLUNK_3, 0.3f, 0.5f);
								AudioPlaySelect();
							}
							else
							{
								CreatePopup("NOT ENOUGH GEMS", string.Empty, 2.5f, POPUP_OFFSET);
								AudioPlayNegative();
							}
						}
						else if(menu_selection >= 20) // music tracks
						{
							int new_id = (menu_selection - 20);
							// An owned track, or any track in ultimate_mode, just becomes active.
							// It starts playing at once only when paused, which is when options
							// was opened from gameplay.
							if(mt_unlocked[new_id] || ultimate_mode)
							{
								mt_active = new_id;
								if(paused)
								{
									music_track_playing = mt_active;
									PlayGameplayMusicTrack();
								}
								achievements.AchieveMax(Achievement.MUSIC_COLLECTOR, 1);
								AudioPlayCycle();
							}
							else if(game_gems >= mt_cost[new_id])
							{
								// Buying a track activates it, marks it unlocked, then deducts
								// mt_cost for that index.
								mt_active = new_id;
								if(paused)
								{
									music_track_playing = mt_active;
									PlayGameplayMusicTrack();
								}
								mt_unlocked[new_id] = true;
								UseGems(mt_cost[new_id]);
								CreatePopup(GetTrackName(new_id) + " ACTIVATED!", "NEW MUSIC TRACK", 4f, POPUP_OFFSET);
								achievements.AchieveMax(Achievement.MUSIC_COLLECTOR, 1);
								AudioPlaySelect();
							}
							else
							{
								CreatePopup("NOT ENOUGH GEMS", string.Empty, 2.5f, POPUP_OFFSET);
								AudioPlayNegative();
							}
						}
						else if(menu_selection >= 10) // color themes
						{
							int new_id = (menu_selection - 10);
							// Color themes follow the same own-or-buy pattern; UpdateColors
							// applies the new cp_active.
							if(cp_unlocked[new_id] || ultimate_mode)
							{
								AddBGFlash(0.8f);
								cp_active = new_id;
								UpdateColors();
								achievements.AchieveMax(Achievement.COLOR_SCHEMER, 1);
								AudioPlayCycle();
							}
							else if(game_gems >= cp_cost[new_id])
							{
								cp_active = new_id;
								cp_unlocked[new_id] = true;
								UseGems(cp_cost[new_id]);
								AddBGFlash(0.8f);
								CreatePopup(GetColorName(new_id) + " ACTIVATED!", "NEW COLOR SCHEME", 4f, POPUP_OFFSET);
								UpdateColors();
								achievements.AchieveMax(Achievement.COLOR_SCHEMER, 1);
								AudioPlaySelect();
							}
							else
							{
								CreatePopup("NOT ENOUGH GEMS", string.Empty, 2.5f, POPUP_OFFSET);
								AudioPlayNegative();
							}
						}
						break;
					}
				}
				break;
			// When paused, the code waits until menu_timer exceeds 0.01, at least one frame after
			// the back press reset it, then resumes gameplay and saves. When not paused, it
			// returns to the main menu at once and saves with the true flag.
			case 2:
				if(paused)
				{
					if(menu_timer > 0.01f)
					{
						menu_state = 0;
						menu_timer = -0.5f;
						gameplay_state = GameplayState.GAMEPLAY;
						next_game_state = GameState.GS_GAMEPLAY;
						ui_front.DestroyAll();
						SaveToDevice();
					}
				}
				else
				{
					ui_front.DestroyAllButType(UIElementType.GAME_TITLE);
					next_game_state = GameState.GS_MAIN_MENU;
					menu_state = 0;
					menu_timer = 0;
					SaveToDevice(true);
				}
				break;
			}

			MenuUpdate();
		}

		/// <summary>
		/// Advances a texture index and wraps past TEXTURE_MAX to TEXTURE_MIN, so TEXTURE_MAX
		/// returns TEXTURE_MIN.
		/// </summary>
		public int NextTexture(int i)
		{
			i++;
			if(i > UnityManager.TEXTURE_MAX)
			{
				return UnityManager.TEXTURE_MIN;
			}
			return i;
		}

		/// <summary>
		/// Same wrap as NextTexture but bounded by TEXTURE_MAX_UI.
		/// </summary>
		public int NextTextureUI(int i)
		{
			i++;
			if(i > UnityManager.TEXTURE_MAX_UI)
			{
				return UnityManager.TEXTURE_MIN;
			}
			return i;
		}

		/// <summary>
		/// Follows the same state pattern as the options screen but has no exit state; back leads
		/// straight to the options screen.
		/// </summary>
		public void MoreInfoUpdate()
		{
			MouseSelectUpdate(); // so the selection doesn't reset when mouse leaves a UI
			var screen_center = SCREEN_CENTER;

			menu_timer += FRAMETIME_ACTUAL;

			switch(menu_state)
			{
			case 0: // main menu
				if(menu_timer > 0)
				{
					ui_front.CreateUIElement(screen_center, 4000, UIElementType.MORE_INFO_MENU);
					menu_state = 1;
				}
				break;
			case 1: // main menu
				if(InputPressComplete(InputButtonType.UI_SELECT))
				{
					switch(menu_selection)
					{
					case 0:
						// Starts a fresh non-speed game with the tutorial from its start. It
						// invalidates the main grid save, zeroes the advance values, unpauses and
						// removes all grid blocks.
						next_game_state = GameState.GS_GAMEPLAY;
						gameplay_state = GameplayState.INIT;
						gameplay_timer = -0.5f;
						speed_mode = false;
						grid_save_main.is_valid = false;
						advance_score = 0;
						advance_blocks = 0;
						advance_diff = 0;
						tutorial_state = TutorialState.START;

						// Clears the nine tutorial-shown flags, indices 0 to 8.
						for(int i = 0; i < 9; i++)
						{
							tut_shown[i] = false;
						}

						paused = false;
						grid.DestroyAllBlocks();

						AddBGFlash(2f);

						ui_front.DestroyAll();
						AudioPlaySelect();
						break;
					case 1:
						AnalyticsEvent0("rate_more_info");
						RateTheGame();
						AudioPlaySelect();
						AddBGFlash(0.7f);
						break;
					case 2:
						OpenDeveloperList();
						AudioPlaySelect();
						AddBGFlash(0.7f);
						break;
					case 3:
						OpenNewsletter();
						AudioPlaySelect();
						// opened_newsletter makes the 50-gem reward a one-time grant; later
						// presses only flash the background.
						if(!opened_newsletter)
						{
							opened_newsletter = true;
							AddBGFlash(0.8f);
							AddGems(50);
							CreatePopup("HERE'S 50 GEMS FOR CHECKING IT OUT!", "RALVELIA NEWSLETTER", 3f, POPUP_OFFSET);
						}
						else
						{
							AddBGFlash(0.8f);
						}
						break;
					case 4:
						low_power_mode = !low_power_mode;
						// Low power mode caps the frame rate at 30 instead of 60.
						UnityEngine.Application.targetFrameRate = low_power_mode ? 30 : 60;
						AudioPlayCycle();
						AddBGFlash(0.5f);
						break;
					case BACK_INDEX:
						menu_state = 0;
						menu_timer = -0.5f;
						next_game_state = GameState.GS_OPTIONS;
						ui_front.DestroyAllButType(UIElementType.GAME_TITLE);
						AudioPlaySelect();
						break;
					}
				}
				break;
			}

			MenuUpdate();
		}

		/// <summary>
		/// Picks a random caption for a shared GIF; every caption ends in a space so the caller can
		/// append text. Unity's integer Random.Range excludes its maximum, so Range(0,3) gives 0-2
		/// and Range(0,6) gives 0-5. Each switch covers its full range, so the final return is
		/// reached only if a case is missed.
		/// </summary>
		public string GenerateGIFCaption()
		{
			int next_case;

			if(!paused)
			{
				// At game over, a new best score widens the pick to include three bragging
				// captions.
				if(new_best_score) { next_case = Random.Range(0, 6); }
				else { next_case = Random.Range(0, 3); }

				switch(next_case)
				{
					case 0:
						return "So close, what a game! ";
                    case 1:
                        return "Oh no! It's over! ";
                    case 2:
                        return "Just couldn't quite find an out. ";
                    case 3:
                        return "My best score ever! ";
                    case 4:
                        return "Can you beat this? ";
					case 5:
                        return "Oh yeah! ";
				}

			}
			else
			{
				// The danger set needs both flags. For example, an increase of 60 with
				// was_in_danger2 set uses this set. The same 60 without danger falls to the
				// generic set, since it is not above 70.
				if(was_in_danger2 && last_score_increase > 50)
				{
					next_case = Random.Range(0, 6);
					switch(next_case)
					{
						case 0:
							return "That was a close one! ";
						case 1:
							return "Don't call it a comeback! ";
						case 2:
							return "Totally meant to do that ;) ";
						case 3:
							return "No problem! ";
						case 4:
							return "I laugh in the face of danger! ";
						case 5:
							return "That was a bit unexpected... ";
					}
				}
				else
				if(last_score_increase > 70)
				{
					next_case = Random.Range(0, 6);
					switch(next_case)
					{
						case 0:
							return "Sweet! ";
						case 1:
							return "That worked out nicely... ";
						case 2:
							return "Totally meant to do that ;) ";
						case 3:
							return "Just another day dropping blocks... ";
						case 4:
							return "This put a smile on my face. ";
						case 5:
							return "Oh yeah! ";
					}
				}
				else
				{
					next_case = Random.Range(0, 3);
					switch(next_case)
					{
						case 0:
							return "Check it out! ";
						case 1:
							return "Nice! ";
						case 2:
							return "I like this game! ";
					}
				}

			}
			return "This game rocks! ";
		}

		/// <summary>
		/// Shares the gameplay-side exit of the other screens, and keeps popup_shadow on while the
		/// menu is open.
		/// </summary>
		public void ShareUpdate()
		{
			MouseSelectUpdate(); // so the selection doesn't reset when mouse leaves a UI
			var screen_center = SCREEN_CENTER;

			menu_timer += FRAMETIME_ACTUAL;

			switch(menu_state)
			{
			case 0: // main menu
				if(menu_timer > 0)
				{
					// gif_progress is reset before the share menu appears.
					game_manager.gif_progress = 0;
					ui_front.CreateUIElement(screen_center, 4000, UIElementType.SHARE_MENU);
					menu_state = 1;
					popup_shadow = true;
				}
				break;
			case 1: // main menu
				if(InputPressComplete(InputButtonType.UI_SELECT))
				{
					// A caption is generated on every press, but only cases 2 and 3 use it.
					var caption = GenerateGIFCaption();
					switch(menu_selection)
					{
						case 1:
							
							AnalyticsEvent0("sharemenu_export");
							CreatePopup("EXPORTING AND UPLOADING GIF", "PLEASE WAIT", 4f, 195f);
							// Export sets gif_export_started. Cases 2 and 3 share giphy_url and
							// gif_path as read from game_manager at the time of the press.
							game_manager.ExportRecording();

							AudioPlaySelect();
							gif_export_started = true;
							break;
						case 2:
							AnalyticsEvent0("sharemenu_giphy");
							EasyMobile.Sharing.ShareText(caption + share_platform_string + " - " + game_manager.giphy_url);
							AudioPlaySelect();
							break;
						case 3:
							AnalyticsEvent0("sharemenu_direct");
							EasyMobile.Sharing.ShareImage(game_manager.gif_path, caption + share_platform_string);
							AudioPlaySelect();
							break;
						case BACK_INDEX:
						    popup_shadow = false;
						    menu_state = 2;
						    menu_timer = 0;
						    AudioPlaySelect();
						break;
					}
				}
			break;
			// When paused, gameplay resumes after at least one frame. Otherwise the code returns
			// to gameplay in its GAMEOVER state.
			case 2:
                if(paused)
                {
                    if(menu_timer > 0.01f)
                    {
                        menu_state = 0;
                        menu_timer = -0.5f;
                        gameplay_state = GameplayState.GAMEPLAY;
                        next_game_state = GameState.GS_GAMEPLAY;
                        ui_front.DestroyAll();
                    }
                }
                else
                {
                    ui_front.DestroyAllButType(UIElementType.GAME_TITLE);
                    gameplay_state = GameplayState.GAMEOVER;
                    next_game_state = GameState.GS_GAMEPLAY;
                    menu_state = 0;
                    menu_timer = 0;
                }
                break;
			}

			MenuUpdate();
		}

		/// <summary>
		/// Lets the player pick one of six starting presets before a game.
		/// </summary>
		public void ScoreAdvanceUpdate()
		{
			MouseSelectUpdate(); // so the selection doesn't reset when mouse leaves a UI
			var screen_center = SCREEN_CENTER;

			menu_timer += FRAMETIME_ACTUAL;

			switch(menu_state)
			{
			case 0: // main menu
				if(menu_timer > 0)
				{
					ui_front.CreateUIElement(screen_center, 4000, UIElementType.SCORE_ADVANCE_MENU);
					menu_state = 1;
				}
				break;
			case 1: // main menu
				if(InputPressComplete(InputButtonType.UI_SELECT))
				{
					switch(menu_selection)
					{
						case 0:
						case 1:
						case 2:
						case 3:
						case 4:
						case 5:
							// Selections 0-5 index the three advance_start arrays in parallel, so
							// blocks, score and difficulty always come from the same preset.
							advance_blocks = advance_start_blocks[menu_selection];
							advance_score = advance_start_score[menu_selection];
							advance_diff = advance_start_difficulty[menu_selection];

							next_game_state = GameState.GS_GAMEPLAY;
							gameplay_state = GameplayState.INIT;
							gameplay_timer = -0.5f;
							// game_over_filter_on is turned off so the new game starts without the
							// game-over effect.
							game_over_filter_on = false;
							ui_front.DestroyAll();
							AudioPlaySelect();
							break;
						case BACK_INDEX:
							menu_state = 0;
							menu_timer = 0;
							next_game_state = GameState.GS_MAIN_MENU;
							ui_front.DestroyAllButType(UIElementType.GAME_TITLE);
							AudioPlaySelect();
							break;
						}
				}
				break;
			}

			MenuUpdate();
		}

		/// <summary>
		/// Offers only the leaderboard display (selection 1) and back.
		/// </summary>
		public void LeaderboardUpdate()
		{
			MouseSelectUpdate(); // so the selection doesn't reset when mouse leaves a UI
			var screen_center = SCREEN_CENTER;

			menu_timer += FRAMETIME_ACTUAL;

			switch(menu_state)
			{
			case 0: // main menu
				if(menu_timer > 0)
				{
					ui_front.CreateUIElement(screen_center, 4000, UIElementType.HIGH_SCORE_MENU);
					menu_state = 1;
				}
				break;
			case 1: // main menu
				if(InputPressComplete(InputButtonType.UI_SELECT))
				{
					switch(menu_selection)
					{
						case 1:
							// Logs the selected button index, which is always 1 in this case.
							AnalyticsEvent1("info", "button", menu_selection);

							ShowGSLeaderboard();
							AudioPlaySelect();
							break;
						case BACK_INDEX:
							menu_state = 0;
							menu_timer = 0;
							next_game_state = GameState.GS_MAIN_MENU;
							ui_front.DestroyAllButType(UIElementType.GAME_TITLE);
							AudioPlaySelect();
							break;
						}
				}
				break;
			}

			MenuUpdate();
		}

		// when the mouse moves, it selects the UI then resets
		public bool MouseSelectUpdate()
		{
			// While a press is held or a touch or mouse release happens, the hovered item in
			// mouse_menu_selection becomes menu_selection. The hover value is then cleared to -1,
			// so UI hover must set it again each frame. With no input, both are cleared.
			if(InputPressing() || touch_up || mouse_up)
			{
				var prev_sel = menu_selection;
				menu_selection = mouse_menu_selection;
				mouse_menu_selection = -1;

				// Plays a sound and returns true only when the selection moved to a real item; -1
				// means nothing is under the pointer.
				if(prev_sel != menu_selection && menu_selection != -1)
				{
					// don't play a sound if gameplay UI
					// to help reduce noise from clicking random spot
					if(game_state == GameState.GS_GAMEPLAY && !paused && menu_selection >= 100)
					{
						// do nothing
					}
					else
					{
						audio.PlayCue(MusicCue.PLUNK_6, 0.9f);
					}
					return true;
				}
			}
			else
			{
				menu_selection = -1;
				mouse_menu_selection = -1;
			}
			return false;
		}

		/// <summary>
		/// State 0 waits 0.5 s, then builds the title if it is missing and the main menu. States 3
		/// and 2 run an ad and then handle its result. States 9 and 10 run an in-app purchase.
		/// </summary>
		public void MainMenuUpdate()
		{
			MouseSelectUpdate(); // so the selection doesn't reset when mouse leaves a UI
			var screen_center = SCREEN_CENTER;

			menu_timer += FRAMETIME_ACTUAL;

			switch(menu_state)
			{
			case 0: // main menu

				if(menu_timer > 0.5f)
				{
					if(!ui_front.TypeExists(UIElementType.GAME_TITLE))
					{
						ui_front.CreateUIElement(screen_center, 4000, UIElementType.GAME_TITLE);
					}
					menu_ui = ui_front.CreateUIElement(screen_center, 7000, UIElementType.MAIN_MENU);
					menu_state = 1;
					paused = false;
					menu_timer = 0;
					game_over_filter_on = false;
					PlayMusicTrack(0);
					DelayedGoogleSignIn();
					// free skip
					if(!HasPlayedToday() && !ultimate_mode)
					{
						// Adds one daily free skip capped at AD_SKIP_LIMIT; a count already at the
						// limit stays there.
						game_skips = Mathf.Min(AD_SKIP_LIMIT, game_skips + 1);
						CreatePopup("1 FREE AD SKIP ADDED! (" + game_skips + " TOTAL)", "WELCOME BACK!", 5f, POPUP_OFFSET);
					}
				}
				break;
			case 1: // main menu

				// The menu_selection > -1 guard ignores presses that land on no item.
				if(InputPressComplete(InputButtonType.UI_SELECT) && menu_selection > -1)
				{
					switch(menu_selection)
					{
						case 0:
							// From rank 1, with no valid saved main grid, the player goes to the
							// score-advance screen to pick a start. Otherwise play begins with all
							// advance values zeroed.
							if((int)game_rank >= 1 && !grid_save_main.is_valid)
							{
								next_game_state = GameState.GS_SCORE_ADVANCE;
								menu_state = 0;
								menu_timer = -0.5f;
							}
							else
							{
								advance_score = 0;
								advance_blocks = 0;
								advance_diff = 0;
								next_game_state = GameState.GS_GAMEPLAY;
								gameplay_state = GameplayState.INIT;
								gameplay_timer = -0.5f;
							}

							speed_mode = false;
							ui_front.DestroyAll();
							AudioPlaySelect();
							break;
						case 1:
							// Speed mode uses the same check but needs rank 2 and looks at the
							// speed grid's save.
							if((int)game_rank >= 2 && !grid_save_speed.is_valid)
							{
								next_game_state = GameState.GS_SCORE_ADVANCE;
								menu_state = 0;
								menu_timer = -0.5f;
							}
							else
							{
								advance_score = 0;
								advance_blocks = 0;
								advance_diff = 0;
								next_game_state = GameState.GS_GAMEPLAY;
								gameplay_state = GameplayState.INIT;
								gameplay_timer = -0.5f;
							}

							speed_mode = true;
							// prev_td is reset only when entering speed mode.
							prev_td = 0;
							ui_front.DestroyAll();
							AudioPlaySelect();
							break;
						case 4: // options
							next_game_state = GameState.GS_OPTIONS;
							menu_timer = -0.5f;
							menu_state = 0;
							ui_front.DestroyAllButType(UIElementType.GAME_TITLE);
							AudioPlaySelect();
							break;
						case 5: // high scores
							next_game_state = GameState.GS_LEADERBOARD;
							
							menu_timer = -0.5f;
							menu_state = 0;
							ui_front.DestroyAllButType(UIElementType.GAME_TITLE);
							AudioPlaySelect();
							break;
						// Selection 6 goes to state 3, which waits 0.5 s before ShowAd. Selection
						// 7 goes to state 9, which starts the purchase after 0.5 s. Selection 9
						// goes straight to state 10 and waits on the current iap_status.
						case 6:
							menu_state = 3;
							menu_timer = 0;
							// show ad
							AudioPlaySelect();
							break;
						case 7: // skip ads
							menu_state = 9;
							menu_timer = 0;
							AudioPlaySelect();
							break;
						case 9: // buy
							menu_state = 10;
							menu_timer = 0;
							FlashMenu();

							break;
					}
				}
				break;
			case 2: // ad completed or skipped
				// This state is polled each frame until the ad reports complete or skipped. Once
				// ad_bonuses reaches AD_BONUS_LIMIT, only skips are granted. ultimate_mode grants
				// ULTIMATE_GEMS, and every other player gets NORMAL_GEMS plus skips.
				if(watching_complete)
				{
					if(ad_bonuses >= AD_BONUS_LIMIT)
					{
						AddSkips(); 
						CreatePopup("AD SKIPS UPDATED (" + game_skips + " TOTAL)", "WATCHING COMPLETE", 3f, POPUP_OFFSET);
					}
					else
					if(ultimate_mode)
					{
						AddGems(ULTIMATE_GEMS);
						CreatePopup("50 GEMS ADDED", "WATCHING COMPLETE", 3f, POPUP_OFFSET);
					}
					else
					{
						AddGems(NORMAL_GEMS);
						AddSkips();
						CreatePopup("GEMS ADDED, AD SKIPS UPDATED (" + game_skips + " TOTAL)", "WATCHING COMPLETE", 3f, POPUP_OFFSET);
					}
					// ad_bonuses counts every completed ad watch, including those past the limit.
					ad_bonuses++;
					AnalyticsEvent0("ad_finish_main");
					AddBGFlash(0.7f);
					menu_state = 1;
					menu_timer = 0;
				}
				else if(watching_skipped)
				{
					menu_state = 1;
					menu_timer = 0;
				}
				break;
			case 3: // start ad
				if(menu_timer > 0.5f)
				{
					menu_state = 2;
					menu_timer = 0;
					AnalyticsEvent0("ad_start_main");
					ShowAd(true);
				}
				break;
			case 9: // start iap popup
				if(menu_timer > 0.5f)
				{
					menu_state = 10;
					AnalyticsEvent0("iap_initiate");
					iap_status = IAPStatus.ATTEMPT_TO_BUY;
					purchase_attempt = true;
				}
				break;
			case 10: // pending iap decision from popup
				// The pending purchase is polled each frame. ATTEMPT_TO_BUY keeps waiting, NONE
				// returns to the menu, and FAILED shows a popup and resets to NONE. Any other
				// status leaves the menu in state 10.
				switch(iap_status)
				{
					case IAPStatus.ATTEMPT_TO_BUY:
						// do nothing
						break;
					case IAPStatus.NONE:

						AddBGFlash(0.7f);
						menu_state = 1;
						menu_timer = 0;
						break;
					case IAPStatus.FAILED:
						CreatePopup("PURCHASE CANCELLED", string.Empty, 3f, POPUP_OFFSET);
						AnalyticsEvent0("iap_failed");
						iap_status = IAPStatus.NONE;
						menu_state = 1;
						menu_timer = 0;
						break;
				}
				break;
			}

			MenuUpdate();
		}

		/// <summary>
		/// The grid fades only when the game is not paused, so a paused board stays visible behind
		/// the menus.
		/// </summary>
		public void MainBGUpdate()
		{
			// update grid BG
			if(!paused)
			{
				grid.FadeAwayGrid();
			}
		}

		/// <summary>
		/// Every menu screen ends with this tail: grid background, UI, camera, then the flash and
		/// pulse values.
		/// </summary>
		public void MenuUpdate()
		{
			MainBGUpdate();
			ui_front.Update();
			camera.Update();
			BackgroundUpdate();
		}

		/// <summary>
		/// Clears all five particle managers.
		/// </summary>
		public void ResetParticles()
		{
			pm_front.DestroyAll();
			pm_back.DestroyAll();
			pm_add.DestroyAll();
			pm_ring.DestroyAll();
			pm_ring_add.DestroyAll();
		}

		/// <summary>
		/// Pausing works only during gameplay with menu_state 1. Resetting menu_state and
		/// menu_timer restarts that state machine from state 0.
		/// </summary>
		public void MakeGamePause()
		{
			if(!paused)
			{
				if(game_state == GameState.GS_GAMEPLAY)
				{
					if(menu_state == 1)
					{
						menu_state = 0;
						menu_timer = 0;
						paused = true;
						AudioPlayCycle();
					}
				}
			}
		}

		/// <summary>
		/// Leaves for the main menu unpaused; the main menu's state 0 then waits 0.5 s before
		/// building its UI.
		/// </summary>
		public void ReturnToMenu()
		{
			ui_front.DestroyAll();
			paused = false;
			next_game_state = GameState.GS_MAIN_MENU;
			menu_state = 0;
			menu_timer = 0;
		}

		/// <summary>
		/// Adds sqrt(combo)*0.8, clamped to 0..4. A combo of 4 adds 1.6 and a combo of 9 adds 2.4,
		/// so repeated combos reach 4.
		/// </summary>
		public void AddComboFlash(int combo)
		{
			combo_flash = Mathf.Clamp(combo_flash + Mathf.Sqrt(combo) * 0.8f, 0, 4);
		}

		public void BackgroundUpdate()
		{
			// Gem and skip flashes fade at 2 per second, while ad and bg flashes fade at 1 per
			// second. score_flash shrinks by 0.95 each frame, so its fade depends on frame rate.
			gem_flash = Mathf.Max(0, gem_flash - FRAMETIME_ACTUAL * 2);
			score_flash = score_flash * 0.95f;
			ad_flash = Mathf.Max(0, ad_flash - FRAMETIME_ACTUAL);
			skip_flash = Mathf.Max(0, skip_flash - FRAMETIME_ACTUAL * 2);
			// The combo flash fades twice as fast while the grid is READY.
			combo_flash = Mathf.Max(0, combo_flash - FRAMETIME_ACTUAL * (grid.state == GridState.READY ? 2 : 1));

			if(danger_of_dying)
			{
				// danger_fade rises at 3 per second to 1 and falls at 1 per second to 0.
				danger_fade = Mathf.Min(1, danger_fade + FRAMETIME_ACTUAL * 3);
			}
			else
			{
				danger_fade = Mathf.Max(0, danger_fade - FRAMETIME_ACTUAL);
			}

			// pulse_wave is a 0..1 sawtooth that wraps every 1/1.5 ≈ 0.67 s.
			pulse_wave = (pulse_wave + FRAMETIME_ACTUAL * 1.5f) % 1f;

			bg_flash = Mathf.Max(0, bg_flash - FRAMETIME_ACTUAL);

			// update pulse
			pulse0 = (pulse0 + 0.025f * FRAMETIME_RATIO) % DEGREES_360;
			// Each pulse phase advances at double the previous rate, scaled by FRAMETIME_RATIO,
			// and its sine is mapped into 0..1.
			pulse_out0 = (0.5f + 0.5f * Mathf.Sin(pulse0));

			pulse = (pulse + 0.05f * FRAMETIME_RATIO) % DEGREES_360;
			pulse_out = (0.5f + 0.5f * Mathf.Sin(pulse));

			pulse2 = (pulse2 + 0.1f * FRAMETIME_RATIO) % DEGREES_360;
			pulse_out2 = (0.5f + 0.5f * Mathf.Sin(pulse2));

			pulse4 = (pulse4 + 0.2f * FRAMETIME_RATIO) % DEGREES_360;
			pulse_out4 = (0.5f + 0.5f * Mathf.Sin(pulse4));

			// frame_counter_2 alternates 0 and 1, and frame_counter_3 cycles 0, 1, 2.
			frame_counter_2 = 1 - frame_counter_2;
			frame_counter_3 = (frame_counter_3 + 1) % 3;
		}

		public void AdjustBGMusic()
		{
			PlayMusicTrack(1);
		}

		/// <summary>
		/// Maps music_track_playing 0-4 to PlayMusicTrack 1-5, since track 0 is the main menu
		/// music. Any other value plays nothing.
		/// </summary>
		public void PlayGameplayMusicTrack()
		{
			switch(music_track_playing)
			{
			case 0:
				PlayMusicTrack(1);
				break;
			case 1:
				PlayMusicTrack(2);
				break;
			case 2:
				PlayMusicTrack(3);
				break;
			case 3:
				PlayMusicTrack(4);
				break;
			case 4:
				PlayMusicTrack(5);
				break;
			}
		}

		/// <summary>
		/// Runs once per move and does nothing in ultimate_mode. Until ad_timer passes AD_TIMER and
		/// ad_timer_moves is used up, it only decrements ad_timer_moves. After that, each move
		/// decrements ad_countdown_moves. At zero, a skip is spent and all ad timers are reset;
		/// with no skips left, menu_state becomes 5.
		/// </summary>
		public void MakeMove()
		{
			if(!ultimate_mode)
			{
				// once the ad timer has run out and the move delay has passed,
				// count down moves until an ad shows
				if(ad_timer > AD_TIMER && ad_timer_moves <= 0)
				{
					ad_countdown_moves--;
					ad_flash = 1;
					if(ad_countdown_moves <= 0)
					{
						ad_flash += 0.2f;
						ad_after_timer = 15;

						// nudge the user to buy skips
						if(!ultimate_mode && game_skips == 1
							&& tutorial_state == TutorialState.FIRST_AD2)
						{
							CreatePopup("YOU GET ONE FREE AD SKIP PER DAY", "SLYDRIS 2 IS FREE", 6f, 50, false);
							CreatePopup("NEXT AD WILL SHOW IN AROUND 5 MINUTES", string.Empty, 7f, 100, false);
							tutorial_state = TutorialState.FIRST_AD3;
						}

						if(game_skips > 0)
						{
							game_skips--;
							skip_flash = 1;
							ad_timer = 0;
							ad_timer_moves = AD_MOVE_TIMER_MIN;
							ad_countdown_moves = AD_MOVE_COUNT;
							countdown_showing = false;
							audio.PlayCue(MusicCue.ZOOP_3, 0.7f, 0.25f);
							audio.PlayCue(MusicCue.YES_3, 0.6f, 0.25f);
						}
						else
						{
							menu_state = 5;
							menu_timer = 0;

							// Cue volume and the third argument shrink with the moves left; at
							// ad_countdown_moves 2 they are 0.8-0.3 = 0.5 and 0.5-0.1 = 0.4.
							audio.PlayCue(MusicCue.PLUNK_1, 0.8f - ad_countdown_moves * 0.15f, 0.5f - ad_countdown_moves * 0.05f);
							audio.PlayCue(MusicCue.CLICK_0, 0.25f - ad_countdown_moves * 0.05f, 0.4f - ad_countdown_moves * 0.05f);
						}
					}
					else
					{
						audio.PlayCue(MusicCue.PLUNK_1, 0.8f - ad_countdown_moves * 0.15f, 0.5f - ad_countdown_moves * 0.05f);
						audio.PlayCue(MusicCue.CLICK_0, 0.25f - ad_countdown_moves * 0.05f, 0.4f - ad_countdown_moves * 0.05f);
					}
				}
				else
				{
					ad_timer_moves--;
				}
			}
		}
	}
}
