/*
 * Runs the game's per-frame loop and many small helpers: Update caps and scales the frame step,
 * advances music, audio and the current state's handler, and the other members build color
 * palettes, pick music tracks and palettes at random, spawn popups, and do math and formatting.
 * The palette index cp_active feeds UpdateColors, which rebuilds every shared color ramp at once.
 * Music is driven through music_track_next, music_fade and music_volume: PlayMusicTrack and
 * MusicFadeOut set them, and UpdateMusicTrack moves them forward each frame. Update sets
 * FRAMETIME_ACTUAL before anything else in the frame runs, so the timed helpers it calls use the
 * capped, slowed step. InitUISizes has to run before CreateScorePopup, which places its popup from
 * UI_BOTTOM.
 */
using UnityEngine;
using System.Linq;

namespace Ralvelia {
    public partial class RGame : object 
    {
        // Colors
        public void UpdateColors()
        {
            // The danger colors get their default values first. Palettes 0 and 4 keep them, and
            // palettes 1 to 3 overwrite them inside their case.
            C_danger1 = HSBColor.ConvertToColor(0.01f, 1.0f, 0.8f);
            C_danger2 = HSBColor.ConvertToColor(0.01f, 1.0f, 1.0f);

            float block_h;
            float block_s;
            float block_b;
            float bg_h;
            float bg_s;
            float bg_b;
            float hi_h;
            float hi_s;
            float hi_b;

            // Out-of-range values of cp_active fall into the default branch. The last line of the
            // method, however, still uses cp_active directly as an index into srs.
            switch (cp_active)
            {
                case 0: // default
                default:
                    block_h = 0.08f;
                    block_s = 0.95f;
                    block_b = 0.90f;
                    bg_h = 0.6f;
                    bg_s = 0.97f;
                    bg_b = 0.95f;
                    hi_h = 0.52f;
                    hi_s = 0.5f;
					hi_b = 1.0f;
					break;
                case 1: // juicy
                    block_h = 0.77f;
                    block_s = 0.95f;
                    block_b = 0.99f;
                    bg_h = 0.045f;
                    bg_s = 0.97f;
                    bg_b = 0.99f;
                    hi_h = 0.12f;
                    hi_s = 0.5f;
                    hi_b = 0.99f;
                    C_danger1 = HSBColor.ConvertToColor(0.99f, 1.0f, 0.8f);
                    C_danger2 = HSBColor.ConvertToColor(0.99f, 1.0f, 1.0f);
                    break;
                case 2: // crimson
                    block_h = 0.63f;
                    block_s = 0.95f;
                    block_b = 0.85f;
                    bg_h = 0.005f;
                    bg_s = 0.95f;
                    bg_b = 0.80f;
                    hi_h = 0.015f;
                    hi_s = 0.7f;
                    hi_b = 1.2f;
                    C_danger1 = HSBColor.ConvertToColor(0.79f, 1.0f, 0.8f);
                    C_danger2 = HSBColor.ConvertToColor(0.79f, 1.0f, 1.0f);
                    break;
                case 3: // halcyon
                    block_h = 0.015f;
                    block_s = 0.95f;
                    block_b = 0.98f;
                    bg_h = 0.1f;
                    bg_s = 0.94f;
                    bg_b = 0.84f;
                    hi_h = 0.1f;
                    hi_s = 0.7f;
					hi_b = 0.9f;
                    C_danger1 = HSBColor.ConvertToColor(0.75f, 1.0f, 0.8f);
                    C_danger2 = HSBColor.ConvertToColor(0.75f, 1.0f, 1.0f);
                    break;
                case 4: // jungle
                    block_h = 0.75f;
                    block_s = 0.98f;
                    block_b = 1.0f;
                    bg_h = 0.28f;
                    bg_s = 0.95f;
                    bg_b = 0.85f;
                    hi_h = 0.18f;
                    hi_s = 0.6f;
					hi_b = 1.0f;
					break;
            }

            // Each base hue becomes a six-step ramp. Brightness runs from 0.25 to 1.0 of the base,
            // and saturation runs from 1.05 to 0.96 of it. For example, with the default block_b
            // of 0.90, C_alt0 has brightness 0.225, C_alt3 has 0.63 and C_alt5 has 0.90.
            C_alt0 = HSBColor.ConvertToColor(block_h, block_s * 1.05f, 0.25f * block_b);
            C_alt1 = HSBColor.ConvertToColor(block_h, block_s * 1.04f, 0.40f * block_b);
            C_alt2 = HSBColor.ConvertToColor(block_h, block_s * 1.02f, 0.55f * block_b);
            C_alt3 = HSBColor.ConvertToColor(block_h, block_s * 1.00f, 0.70f * block_b);
            C_alt4 = HSBColor.ConvertToColor(block_h, block_s * 0.98f, 0.85f * block_b);
            C_alt5 = HSBColor.ConvertToColor(block_h, block_s * 0.96f, 1.00f * block_b);
            // Multiplying a Unity Color by a float scales all four channels, alpha included. So
            // C_alt6 and C_alt7 are brighter copies of C_alt5, not new HSB conversions.
            C_alt6 = C_alt5 * 1.25f;
            C_alt7 = C_alt5 * 1.50f;

            C_ui0 = HSBColor.ConvertToColor(bg_h, bg_s * 1.05f, 0.25f * bg_b);
            C_ui1 = HSBColor.ConvertToColor(bg_h, bg_s * 1.04f, 0.40f * bg_b);
            C_ui2 = HSBColor.ConvertToColor(bg_h, bg_s * 1.02f, 0.55f * bg_b);
            C_ui3 = HSBColor.ConvertToColor(bg_h, bg_s * 1.00f, 0.70f * bg_b);
            C_ui4 = HSBColor.ConvertToColor(bg_h, bg_s * 0.98f, 0.85f * bg_b);
            C_ui5 = HSBColor.ConvertToColor(bg_h, bg_s * 0.96f, 1.00f * bg_b);
            C_ui6 = C_ui5 * 1.25f;
            C_ui7 = C_ui5 * 1.50f;

            // The background is the darkest UI step scaled to 40 percent, so it follows the bg hue
            // of the palette.
            C_bg = C_ui0 * 0.4f;

            // The highlight ramp uses brightness factors from 0.65 to 1.05. With crimson's hi_b of
            // 1.2, C_hi4 and C_hi5 are asked for brightness 1.2 and 1.26.
            C_hi1 = HSBColor.ConvertToColor(hi_h, hi_s * 1.04f, 0.65f * hi_b);
            C_hi2 = HSBColor.ConvertToColor(hi_h, hi_s * 1.02f, 0.80f * hi_b);
            C_hi3 = HSBColor.ConvertToColor(hi_h, hi_s * 1.00f, 0.90f * hi_b);
            C_hi4 = HSBColor.ConvertToColor(hi_h, hi_s * 0.95f, 1.00f * hi_b);
            C_hi5 = HSBColor.ConvertToColor(hi_h, hi_s * 0.90f, 1.05f * hi_b);

            // This pushes the matching camera settings for the palette, so a change of cp_active
            // affects both the colors and the camera.
            game_manager.camera_script.SetSRSettings(game_manager.srs[cp_active]);
        }

        /// <summary>
        /// Fills the same ramps as UpdateColors from fixed values, without reading cp_active and
        /// without touching camera settings. The UI base here uses saturation 0.95 and brightness
        /// 0.90, which differ from the 0.97 and 0.95 in UpdateColors' case 0.
        /// </summary>
        public void InitDefaultColors()
        {
            float block_h = 0.08f; // hues
            float block_s = 0.95f; // saturations
            float block_b = 0.90f; // brightnesses
            C_alt0 = HSBColor.ConvertToColor(block_h, block_s * 1.05f, 0.25f * block_b);
            C_alt1 = HSBColor.ConvertToColor(block_h, block_s * 1.04f, 0.40f * block_b);
            C_alt2 = HSBColor.ConvertToColor(block_h, block_s * 1.02f, 0.55f * block_b);
            C_alt3 = HSBColor.ConvertToColor(block_h, block_s * 1.00f, 0.70f * block_b);
            C_alt4 = HSBColor.ConvertToColor(block_h, block_s * 0.98f, 0.85f * block_b);
            C_alt5 = HSBColor.ConvertToColor(block_h, block_s * 0.96f, 1.00f * block_b);
            C_alt6 = C_alt5 * 1.25f;
            C_alt7 = C_alt5 * 1.50f;

            float ui_h = 0.6f;
            float ui_s = 0.95f;
            float ui_b = 0.90f;
            C_ui0 = HSBColor.ConvertToColor(ui_h, ui_s * 1.05f, 0.25f * ui_b);
            C_ui1 = HSBColor.ConvertToColor(ui_h, ui_s * 1.04f, 0.40f * ui_b);
            C_ui2 = HSBColor.ConvertToColor(ui_h, ui_s * 1.02f, 0.55f * ui_b);
            C_ui3 = HSBColor.ConvertToColor(ui_h, ui_s * 1.00f, 0.70f * ui_b);
            C_ui4 = HSBColor.ConvertToColor(ui_h, ui_s * 0.98f, 0.85f * ui_b);
            C_ui5 = HSBColor.ConvertToColor(ui_h, ui_s * 0.96f, 1.00f * ui_b);
            C_ui6 = C_ui5 * 1.25f;
            C_ui7 = C_ui5 * 1.50f;

            C_bg = C_ui0 * 0.4f;

            float hi_h = 0.52f;
            float hi_s = 0.5f;
            float hi_b = 1f;
            C_hi1 = HSBColor.ConvertToColor(hi_h, hi_s * 1.04f, 0.65f * hi_b);
            C_hi2 = HSBColor.ConvertToColor(hi_h, hi_s * 1.02f, 0.80f * hi_b);
            C_hi3 = HSBColor.ConvertToColor(hi_h, hi_s * 1.00f, 0.90f * hi_b);
            C_hi4 = HSBColor.ConvertToColor(hi_h, hi_s * 0.95f, 1.00f * hi_b);
            C_hi5 = HSBColor.ConvertToColor(hi_h, hi_s * 0.90f, 1.05f * hi_b);

            C_danger1 = HSBColor.ConvertToColor(0.01f, 1.0f, 0.8f);
            C_danger2 = HSBColor.ConvertToColor(0.01f, 1.0f, 1.0f);
        }
        
        // Music
        public void PlayMusicTrack(int track, bool instant = false)
        {
            // A non-instant call always takes the fade path. An instant call switches at once
            // unless a different track is playing and still audible. If a non-instant call names
            // the track already playing, next equals playing, so UpdateMusicTrack simply keeps
            // fading in and the track does not restart.
            if ((music_track_playing != track && music_fade > 0f) || !instant)
            {
                music_track_next = track;
                music_fade_out = true;
                // At speed 2, a full fade from 1 down to 0 takes half a second of FRAMETIME_ACTUAL
                // in UpdateMusicTrack.
                music_fade_speed = 2.0f;
            }
            else
            {
                // The immediate path sets playing and next to the same track, so UpdateMusicTrack
                // takes its fade-in branch from the next frame on.
                music_track_playing = track;
                music_track_next = track;
                music_fade = 1.0f;
                music_fade_out = false;
                audio.PlayMusic(track, false);
            }
        }

        /// <summary>
        /// Called once per frame from Update. It runs the fade between tracks, may pick a new
        /// random track, and always ends by sending the effective volume, which is music_fade times
        /// music_volume, to the audio layer.
        /// </summary>
        public void UpdateMusicTrack(bool force_random = false)
        {
            // Fade out old track
            if (music_track_next != music_track_playing)
            {
                // The fade-out rate comes from music_fade_speed. That is 2 after PlayMusicTrack,
                // or the caller's value after MusicFadeOut.
                music_fade = Mathf.Max(0f, music_fade - FRAMETIME_ACTUAL * music_fade_speed);
                // The next track starts only once the output is fully silent. A next value of -1,
                // set by MusicFadeOut, leaves the music silent with nothing queued. The new track
                // then starts at full fade, with no ramp.
                if (music_fade * music_volume <= 0f && music_track_next != -1)
                {
                    audio.PlayMusic(music_track_next, false);
                    music_fade = 1.0f;
                    music_track_playing = music_track_next;
                }
            }
            else // Fade in new track
            {
                // Both fade and volume climb at 2 per second up to 1. That lets music_volume
                // recover after Update lowers it during a pause or an ad.
                music_fade = Mathf.Min(1.0f, music_fade + (FRAMETIME_ACTUAL * 2));
                music_volume = Mathf.Min(1.0f, music_volume + (FRAMETIME_ACTUAL * 2));
            }
            
            // Randomization
            if (randomize_tracks)
            {
                // A random pick runs only while a track is playing (current_track above 0) and its
                // sample position has moved past last_sample_pos, or when the caller forces it.
                if (audio.current_track > 0 || force_random)
                {
                    int current_sample = audio.music_source.timeSamples;
                    if (last_sample_pos < current_sample || force_random)
                    {
                        // Create temporary selection bool
                        bool[] candidates = new bool[5];
                        for (int i = 0; i < 5; i++)
                            candidates[i] = true;
                        
                        // Remove current and past tracks
                        candidates[mt_active] = false;
                        if (random_prev_track1 >= 0)
                            candidates[random_prev_track1] = false;
                        if (random_prev_track2 >= 0)
                            candidates[random_prev_track2] = false;
                        random_prev_track2 = random_prev_track1;
                        random_prev_track1 = mt_active;

                        // Determine random selection
                        bool reroll = (Random.value < 0.5f);
                        for (int i = 0; i < 5; i++)
                        {
                            if (candidates[i])
                            {
                                if (reroll)
                                {
                                    reroll = false;
                                    continue;
                                }
                                else
                                {
                                    Debug.Log("Playing new music track: " + i);
                                    mt_active = i;
                                    // The huge value makes the sample comparison fail on later
                                    // frames. Another random pick then needs force_random, or
                                    // last_sample_pos to be lowered.
                                    last_sample_pos = 1999999999;
                                    // Track numbers are one above the candidate index, so index 0
                                    // plays track 1. The switch then fades through PlayMusicTrack.
                                    PlayMusicTrack(i + 1, false);
                                    break;
                                }
                            }
                        }
                    }
                }
            }

            // These two calls run every frame, whether or not a fade or a pick happened this
            // frame.
            audio.GetSpectrumData();
            audio.AdjustMusicVolume(music_fade * music_volume);
        }

        public void MaybeRandomizeColors(bool force = false)
        {
            // The threshold advances only one COLOR_SWITCH step per call, and a forced switch
            // leaves it untouched. For example, with COLOR_SWITCH 2000 and a threshold of 6000, a
            // score of 6001 switches the palette and moves the threshold to 8000.
            if (game_score > target_color_switch_score || force)
            {
                if (!force)
                {
                    target_color_switch_score += COLOR_SWITCH;
                }
                
                // The threshold has already moved by this point, even when randomizing is off, so
                // passing a threshold with randomize_colors false changes nothing on screen.
                if (randomize_colors)
                { 
                    // Create temporary selection bool
                    bool[] candidates = new bool[5];
                    for (int i = 0; i < 5; i++)
                        candidates[i] = true;
            
                    // Remove current and past options
                    candidates[cp_active] = false;
                    if (random_prev_color1 >= 0)
                        candidates[random_prev_color1] = false;
                    if (random_prev_color2 >= 0)
                        candidates[random_prev_color2] = false;
                    random_prev_color2 = random_prev_color1;
                    random_prev_color1 = cp_active;

                    // Determine random selection
                    bool reroll = (Random.value < 0.5f);
                    for (int i = 0; i < 5; i++)
                    {
                        if (candidates[i])
                        {
                            if (reroll)
                            {
                                reroll = false;
                                continue;
                            }
                            else
                            {
                                Debug.Log("Switching color schemes: " + i);
                                cp_active = i;
                                AddBGFlash(2f);
                                camera.PlayShake(CameraShakeType.STANDARD_DROP, 2f, false);

                                // cp_active is set before this call, so UpdateColors rebuilds
                                // every ramp and the camera settings for the new palette. The
                                // flash, shake and cues mark the switch.
                                UpdateColors();

                                audio.PlayCue((int) SoundEffect.MENU_CYCLE, 0.20f, -0.2f);
                                audio.PlayCue((int) SoundEffect.MENU_ACTIVATE, 0.50f, -0.3f);

                                break;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Any index outside 1 to 4 returns the name for palette 0, the same fallback that
        /// UpdateColors uses.
        /// </summary>
        public string GetColorName(int idx)
        {
            switch (idx)
            {
                case 0:
                default:
                    return "ROYAL";
                case 1:
                    return "JUICY";
                case 2:
                    return "CRIMSON";
                case 3:
                    return "HALCYON";
                case 4:
                    return "JUNGLE";
            }
        }

        /// <summary>
        /// Any index outside 1 to 4 returns the first name. The index here is the zero-based
        /// candidate index, one below the number passed to PlayMusicTrack.
        /// </summary>
        public string GetTrackName(int idx)
        {
            switch (idx)
            {
                case 0:
                default:
                    return "SLYDER";
                case 1:
                    return "COBALT";
                case 2:
                    return "TWISTED";
                case 3:
                    return "FLUID";
                case 4:
                    return "THUNDER";
            }
        }

        /// <summary>
        /// Returns true only when the audio layer allows the cue again under the given cooldown, so
        /// callers can tell whether the sound actually played.
        /// </summary>
        public bool PlaySoundCooldown(SoundEffect se, float vol = 1f, float pitch = 0f, float cooldown = 0.05f)
        {
            if (audio.CanPlaySoundWithCooldown((int) se, cooldown))
            {
                audio.PlayCue((int) se, vol, pitch);
                return true;
            }

            return false;
        }
        
        // UI Elements
        public void CreatePopup(string s1, string s2, float timer = 3.0f, float offset = POPUP_OFFSET, bool remove_popups = true)
        {
            // By default, any existing minor popup is removed so only the new one shows. Passing
            // false lets several minor popups exist at once.
            if (remove_popups)
                ui_front.DestroyType(UIElementType.MINOR_POPUP);
            ui_front.CreateUIElement(Vector2.up * offset, 8000, UIElementType.MINOR_POPUP, s1, s2, timer);
        }

        public void CreateAwesomePopup(int score_diff)
        {
            // The old awesome popup is always cleared, even when score_diff is below 30 and
            // nothing new is shown.
            ui_front.DestroyType(UIElementType.AWESOME_POPUP);
            if (score_diff >= 30)
            {
                // A big score also shows the ad flash when the countdown is at 1 or less. The
                // countdown is raised back to at least 1, and menu_state is set to 1.
                if (ad_countdown_moves <= 1)
                {
                    ad_flash = 1f;
                    ad_countdown_moves = Mathf.Max(ad_countdown_moves, 1);
                    menu_state = 1;
                }

                string s1 = GetScoreAwesomeness(score_diff);
                // Longer popups come with bigger scores. For example, score_diff 250 gives a timer
                // of 2.5 seconds and a rotation of 1.5.
                float timer = 2f + score_diff * 0.002f;
                
                int x = ui_front.CreateUIElement(Vector2.zero, 8000, UIElementType.AWESOME_POPUP, s1, string.Empty, timer);
                // The returned value is used as an index only when it is above -1.
                if (x > -1)
                {
                    ui_front.ui_element[x].rotation = 1f + score_diff * 0.002f;
                }
            }
        }

        public void CreateTutPopup(string s1, string s2, string s3, float timer = -1f)
        {
            ui_front.DestroyType(UIElementType.TUTORIAL_POPUP);
            ui_front.CreateUIElement(Vector2.up * -140f, 8000, UIElementType.TUTORIAL_POPUP, s1, s2, s3, string.Empty, timer);
        }

        /// <summary>
        /// Unlike CreateTutPopup, this never replaces a visible tutorial popup. It returns whether
        /// a new one was created.
        /// </summary>
        public bool CreateTutPopupMaybe(string s1, string s2, string s3, float timer = -1f)
        {
            if (ui_front.TypeExists(UIElementType.TUTORIAL_POPUP))
                return false;

            ui_front.CreateUIElement(Vector2.up * -140f, 8000, UIElementType.TUTORIAL_POPUP, s1, s2, s3, string.Empty, timer);
            return true;
        }

        public void CreateScorePopup(string s1, float timer)
        {
            ui_front.DestroyType(UIElementType.SCORE_POPUP);
            // The popup sits 63 units above UI_BOTTOM, which InitUISizes sets. Only one score
            // popup exists at a time.
            ui_front.CreateUIElement(Vector2.up * (UI_BOTTOM - 63f), 8000, UIElementType.SCORE_POPUP, s1, string.Empty, timer);
        }

        /// <summary>
        /// Combo popups do not remove earlier ones, so several can overlap.
        /// </summary>
        public void CreateComboPopup(int combo_sz, float y_offset)
        {
            // Bigger combos last longer but start fainter and more tilted. For example, combo 5
            // gives a 1.5 second timer, alpha lowered by 0.3, and a rotation of 0.2.
            float timer = 1f + combo_sz * 0.1f;

            string s1 = combo_sz + "x COMBO!";
            int x = ui_front.CreateUIElement(Vector2.up * y_offset, 7500, UIElementType.COMBO_POPUP, s1, string.Empty, timer);
            if (x > -1)
            {
                ui_front.ui_element[x].alpha -= combo_sz * 0.06f;
                ui_front.ui_element[x].rotation = combo_sz * 0.04f;
            }
        }

        public void CreateTutPopup2(TutType tut_type)
        {
            // Each tip shows at most once, only after the tutorial has passed GO_1, and only while
            // no tutorial popup is already on screen.
            if ((int)tutorial_state > (int)TutorialState.GO_1 && !tut_shown[(int)tut_type] && !ui_front.TypeExists(UIElementType.TUTORIAL_POPUP))
            {
                // The type is marked as shown before the switch, so a type with no case here is
                // still marked and never retried.
                tut_shown[(int)tut_type] = true;
                float timer = 10f;

                switch (tut_type)
                {
                    case TutType.BREAKER:
                        CreateTutPopup("COLOR BREAKER", "CLEAR IT TO SHATTER", "ALL BLOCKS OF THE SAME COLOR", timer);
                        break;
                    case TutType.BUSTER:
                        CreateTutPopup("TRIPLE BLASTER", "CLEAR ANY PART OF IT", "AND ALL THREE ROWS ARE CLEARED", timer);
                        break;
                    case TutType.DANGER:
                        CreateTutPopup("DANGER", "TOP ROW MUST REMAIN OPEN", "OR THE GAME WILL END ", timer);
                        break;
                    case TutType.GRAY:
                        CreateTutPopup("SHATTER BLOCK", "SHATTERS WHATEVER IT LANDS ON", "CLEAR IT TO SHATTER UP AND DOWN", timer);
                        break;
                    case TutType.LOCKED:
                        CreateTutPopup("LOCKED BLOCK", "CAN'T BE MOVED LEFT OR RIGHT", "SHATTER IT TO BREAK THE LOCK", timer);
                        break;
                }
            }
        }

        /// <summary>
        /// Maps a score gain to a label by descending thresholds. For example, 230 gives
        /// INCREDIBLE. CreateAwesomePopup calls this only for 30 or more, so gains of 30 to 44 show
        /// NICE.
        /// </summary>
        public string GetScoreAwesomeness(int combo)
        {
            // Scores at or above the top tier's 500 take precedence over the 400 tier.
            if (combo >= 500)
            {
                return "INCONCEIVABLE";
            }
            else if (combo >= 400)
            {
                return "IMPOSSIBLE";
            }
            else if (combo >= 350)
            {
                return "UNBELIEVABLE";
            }
            else if (combo >= 300)
            {
                return "SPECTACULAR";
            }
            else if (combo >= 250)
            {
                return "SENSATIONAL";
            }
            else if (combo >= 225)
            {
                return "INCREDIBLE";
            }
            else if (combo >= 200)
            {
                return "MAGNIFICIENT";
            }
            else if (combo >= 175)
            {
                return "AMAZING";
            }
            else if (combo >= 150)
            {
                return "OUTSTANDING";
            }
            else if (combo >= 125)
            {
                return "FANTASTIC";
            }
            else if (combo >= 100)
            {
                return "WONDERFUL";
            }
            else if (combo >= 80)
            {
                return "IMPRESSIVE";
            }
            else if (combo >= 60)
            {
                return "EXCELLENT";
            }
            else if (combo >= 45)
            {
                return "SUPERB";
            }
            else
            {
                return "NICE";
            }
        }
        
        // Resources
        public void AddBGFlash(float flash)
        {
            // A flash never drops below its own strength, and a flash that is already running
            // grows by a quarter of the new one. For example, bg_flash 0 plus 2 gives 2, and
            // bg_flash 3 plus 2 gives 3.5. There is no upper cap.
            bg_flash = Mathf.Max(bg_flash + (flash * 0.25f), flash);
        }
        
        public void AddGems(int gems)
        {
            game_gems += gems;
            // The gem flash rises by 1.5 per change, up to a cap of 3.
            gem_flash = Mathf.Min(3f, gem_flash + 1.5f);
        }
        
        public void UseGems(int gems)
        {
			// The balance is not checked here, so callers decide whether a spend is allowed.
			game_gems -= gems;
            gem_flash = Mathf.Min(3f, gem_flash + 1.5f);
        }
        
        /// <summary>
        /// The reward shrinks as skips pile up: 3 at 17 or fewer, 2 at 18, 1 from 19, and 0 once
        /// game_skips reaches AD_SKIP_LIMIT. The nesting means the limit is checked only above 18.
        /// </summary>
        public int WatchSkipCount()
        {
            int skips = 3;
            if (game_skips > 17)
            {
                skips = 2;
                if (game_skips > 18)
                {
                    skips = 1;
                    if (game_skips >= AD_SKIP_LIMIT)
                    {
                        skips = 0;
                    }
                }
            }

            return skips;
        }
        public void AddSkips()
        {
            int amt = WatchSkipCount();
            // Skips are capped at AD_SKIP_LIMIT. For example, 17 + 3 = 20.
            game_skips = Mathf.Min(AD_SKIP_LIMIT, game_skips + amt);
            skip_flash = Mathf.Min(3f, skip_flash + 1.5f);
        }
        
        // Music
        public void MusicFadeOut(float fade_spd = 0.5f)
        {
            // A next value of -1 makes UpdateMusicTrack fade to silence without starting a track.
            // At the default speed of 0.5, a fade from full takes two seconds.
            music_fade_speed = fade_spd;
            music_fade_out = true;
            music_track_next = -1;
        }
        
        // Misc
        public void InitializeGlobals()
        {
            // The option defaults below are assigned before the saved prefs are read and loaded.
            achievements = new Achievements(this);

            option_volume_music = 3;
            option_volume_sfx = 4;
            option_brightness = 1;

            // Seeding both history slots at random means the very first random track or palette
            // pick already excludes up to two extra choices.
            random_prev_track1 = Random.Range(0, (int) MusicTrack.COUNT);
            random_prev_track2 = Random.Range(0, (int)MusicTrack.COUNT);
            random_prev_color1 = Random.Range(0, (int) ColorPalette.COUNT);
            random_prev_color2 = Random.Range(0, (int) ColorPalette.COUNT);

            PreviewLabs.PlayerPrefs.ReadPrefs();
			
			InitGridSaveData();

			LoadFromDevice();
			
			// Colors, frame rate and sound are applied after LoadFromDevice, so they use whatever
			// values the load leaves behind.
			UpdateColors();

			Application.targetFrameRate = (low_power_mode) ? 30 : 60;	

            ResetSound();
            
            pause_hide = false;

            ForcePreviousAchievements();
        }

        /// <summary>
        /// Has a side effect: when it returns false it records today, so a second call on the same
        /// day returns true. Only the day of the year is compared, so the same day number in
        /// another year also counts as played. Any exception returns false.
        /// </summary>
        public bool HasPlayedToday()
        {
            try
            {
                if (last_played_doy == System.DateTime.Today.Date.DayOfYear)
                {
                    Debug.Log("Today's DOY: " + last_played_doy);
                    return true;
                }
                else
                {
                    Debug.Log("Last Played DOY: " + last_played_doy);
                    last_played_doy = System.DateTime.Today.DayOfYear;
                    return false;
                }
            }
            catch
            {
                Debug.Log("Tried to get the day, and failed");
                return false;
            }
        }

        public void ResetSound()
        {
            // A level of 0 mutes effects or disables music. Each level step adds 0.25 to the
            // modifier, so the default sfx level of 4 gives 1.0 and music level 3 gives 0.75.
            game_manager.audio_layer_script.volume_fx = (option_volume_sfx > 0) ? 1f : 0f ;
            game_manager.audio_layer_script.music_enabled = (option_volume_music > 0) ? true : false;
            
            UnityAudioLayer.SOUND_VOLUME_MODIFIER = 0.25f * option_volume_sfx;
            UnityAudioLayer.MUSIC_VOLUME_MODIFIER = 0.25f * option_volume_music;

            audio.InitVolumeLevels();
            audio.InitMusicVolume();
        }

        public void GridWaveEffect()
        {
            if (grid.state == GridState.READY)
            {
                // While the grid is ready, the wave position advances 5 units per second and wraps
                // at 26, and its strength rises over half a second. In any other state the
                // strength fades out at the same rate.
                wfx_cycle = (wfx_cycle + (FRAMETIME_ACTUAL * 5f)) % 26;
                wfx_str = Mathf.Min(1f, wfx_str + (FRAMETIME_ACTUAL * 2f));
            }
            else
            {
                wfx_str = Mathf.Max(0f, wfx_str - (FRAMETIME_ACTUAL * 2f));
            }
            
            if (wfx_str > 0f)
            {
                for (int i = 0; i < ROWS; i++)
                {
                    // The wave centre for row i is at wfx_cycle minus 5, so it enters above row 0
                    // and sweeps downward through the rows. Boost falls off linearly with
                    // distance. For example, with a range of 2, a row 1 unit away gets half of
                    // wfx_str.
                    float temp = Mathf.Abs(wfx_cycle - 5f - i);
                    if (temp < WFX_RANGE)
                    {
                        temp = (1f - (temp / WFX_RANGE)) * wfx_str;
                        for (int j = 0; j < COLS; j++)
                        {
                            if (grid.blocks[j, i].alive)
                            {
                                // Taking the maximum keeps any stronger boost a block already has,
                                // so the wave never lowers it.
                                grid.blocks[j, i].outline_boost = Mathf.Max(grid.blocks[j, i].outline_boost, temp);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Only darkens: a brightness of 1 or more returns the color unchanged. Alpha is never
        /// scaled.
        /// </summary>
        public Color AdjustBrightness(Color color, float brightness)
        {
            Color temp = color;

            // Only adjust things that are < 100 % - no jimmies allowed
            if (brightness < 1f)
            {
                temp.r = temp.r * brightness;
                temp.g = temp.g * brightness;
                temp.b = temp.b * brightness;
            }
            
            return temp;
        }

        /// <summary>
        /// Maps value_1 linearly from one range to another, with each range given max first. For
        /// example, (10, 0, 5, 1, 0) gives 0.5. The result is not clamped, and a zero-width first
        /// range divides by zero.
        /// </summary>
        public float MapRange(float range_1_max, float range_1_min, float value_1, float range_2_max, float range_2_min)
        {
            float range_1_dist = range_1_max - range_1_min;
            float percent_of_range_1 = (value_1 - range_1_min) / range_1_dist;
            float value_2 = percent_of_range_1 * (range_2_max - range_2_min) + range_2_min;
            return value_2;
        }

        public float WeightedAverage(float a, float b, float b_weight)
        {
            // Linear blend: a b_weight of 0 returns a and 1 returns b. Weights outside 0..1
            // extrapolate.
            return (a * (1f - b_weight)) + (b * b_weight);
        }

        public byte RandomByteRange(byte min, byte max)
        {
            // The byte arguments widen to int, so Unity's int overload is used and max is
            // exclusive. For example, (2, 5) yields 2, 3 or 4.
            return (byte)(Random.Range(min, max));
        }

        public bool RandomBool()
        {
            return Random.Range(0f, 1f) < 0.5f;
        }

        public Vector2 RandomUnitVector()
        {
            // The angle is passed to Mathf.Sin and Mathf.Cos, which take radians.
            float angle = Random.Range(0f, DEGREES_360);
            return AngleToVector(angle);
        }

        public Vector2 AngleToVector(float angle)
        {
            Vector2 result = Vector2.zero;
            // An angle of 0 gives (0, -1), and a quarter turn gives (1, 0).
            result.x = Mathf.Sin(angle);
            result.y = -Mathf.Cos(angle);
            return result;
        }

        public float VectorToAngle(Vector2 vec)
        {
            // For example, (0, 1) gives 0. Applied to AngleToVector(0), which is (0, -1), it
            // returns pi rather than 0.
            return Mathf.Atan2(-vec.x, vec.y);
        }

        public float PointDistance(Vector2 vec1, Vector2 vec2)
        {
            Vector2 vec3 = Vector2.zero;
            vec3.x = vec1.x - vec2.x;
            vec3.y = vec1.y - vec2.y;
            return vec3.magnitude;
        }

        // Returns the direction from 1 point to another in radians
        public float PointDirection(Vector2 vec1, Vector2 vec2)
        {
            Vector2 vec3;
            vec3.x = vec1.x - vec2.x;
            vec3.y = vec1.y - vec2.y;
            // With vec1 at (1, 0) and vec2 at the origin the result is 0. With vec1 at (0, 1) it
            // is minus a quarter turn, because y is negated.
            return Mathf.Atan2(-vec3.y, vec3.x);
        }

        public float ClampAngle(float a1)
        {
            // get angle between -360 and 360
            float a2 = a1 % DEGREES_360;

            // lower limit is -pi
            if (a2 > DEGREES_180)
            {
                a2 -= DEGREES_360;
            }
            else if (a2 < -DEGREES_180)
            {
                a2 += DEGREES_360;
            }

            return a2;
        }

        /// <summary>
        /// Returns the signed turn from a1 to a2, taking the shorter way round after both are
        /// folded by ClampAngle.
        /// </summary>
        public float AngleDiff(float a1, float a2)
        {
            // convert to -180..180
            float angle1 = ClampAngle(a1);
            float angle2 = ClampAngle(a2);

            float result = angle2 - angle1;

            // shorter direction
            if (Mathf.Abs(result) < DEGREES_180)
            {
                return result;
            }
            else
            {
                // do other direction
                if (angle1 > angle2)
                {
                    angle1 -= DEGREES_360;
                }
                else
                {
                    angle1 += DEGREES_360;
                }

                result = angle2 - angle1;

                return result;
            }
        }

        /// <summary>
        /// Formats with comma groups by splitting at each power of a thousand and zero-padding the
        /// inner groups. For example, 1234567 gives 1,234,567 and 1005 gives 1,005. Negative values
        /// fall to the last branch and are returned without commas.
        /// </summary>
        public string ConvertToScore2(long i)
        {
            string s = string.Empty;
                
            if (i >= 1000000000L)
            {
                // The leading group is not padded and, for values of a trillion or more, can have
                // more than three digits.
                s += ((i - (i % 1000000000L)) / 1000000000L).ToString();
                s += ",";
                s += PadThousandString(((i % 1000000000L) - (i % 1000000L)) / 1000000L);
                s += ",";
                s += PadThousandString(((i % 1000000L) - (i % 1000L)) / 1000L);
                s += ",";
                s += PadThousandString((i % 1000L));
            }
            else if (i >= 1000000L)
            {
                s += ((i - (i % 1000000L)) / 1000000L).ToString();
                s += ",";
                s += PadThousandString(((i % 1000000L) - (i % 1000L)) / 1000L);
                s += ",";
                s += PadThousandString((i % 1000L));
            }
            else if (i >= 1000L)
            {
                s += ((i - (i % 1000L)) / 1000L).ToString();
                s += ",";
                s += PadThousandString((i % 1000L));
            }
            else
            {
                return i.ToString();
            }

            return s;
        }

        /// <summary>
        /// Pads a group to three digits. For example, 5 becomes 005 and 42 becomes 042. It expects
        /// 0 to 999.
        /// </summary>
        public string PadThousandString(long i)
        {
            if (i >= 100)
                return i.ToString();
            else if (i >= 10)
                return "0" + i.ToString();
            else
                return "00" + i.ToString();
        }

        public int ConvertTexture0(string temp_name, int temp_idx)
        {
            // temp_idx is not used. Enum.Parse is case-sensitive here and throws for a name
            // AtlasIndex0 does not define.
            return (int)System.Enum.Parse(typeof(AtlasIndex0), temp_name);
        }

        public void InitUISizes()
        {
            // The play area bounds are the screen centre plus or minus the camera's half sizes.
            // Popups placed from UI_BOTTOM depend on these values being set first.
            TOP_OFFSET = UnityCamera.HEIGHT;
            SIDE_OFFSET = UnityCamera.WIDTH;

            // Initialize UI Values
            UI_TOP = SCREEN_CENTER.y - TOP_OFFSET;
            UI_BOTTOM = SCREEN_CENTER.y + TOP_OFFSET;
            UI_LEFT = SCREEN_CENTER.x - SIDE_OFFSET;
            UI_RIGHT = SCREEN_CENTER.x + SIDE_OFFSET;
        }
        
        public void Initialize()
        {
            // Both states are set so the first Update, which copies next_game_state into
            // game_state, stays in GS_INIT.
            game_state = next_game_state = GameState.GS_INIT;

            menu_timer = 0f;
            menu_state = 0;
        }

        public void Update()
        {
            // State changes requested during a frame take effect only at the start of the next
            // Update.
            game_state = next_game_state;

            // The step is capped at FRAMETIME_MINIMUM, so one long frame cannot make timers and
            // fades jump too far.
            FRAMETIME_ACTUAL = Mathf.Min(FRAMETIME_MINIMUM, Time.deltaTime);
            FRAMETIME_RATIO = FRAMETIME_ACTUAL / FRAMETIME_IDEAL;
            if (FRAMETIME_ACTUAL > FRAMETIME_TOO_SLOW)
            {
                slow_frametime = true;
            }
            else
            {
                slow_frametime = false;
            }

            slowmo_timer -= FRAMETIME_ACTUAL;
            // While slow motion is active in unpaused gameplay, the step is scaled at once by
            // slowdown_goal. Afterwards, slowdown_amount recovers by 0.01 per frame, not per
            // second. For example, from 0.5 it takes 50 frames to reach full speed.
            if (slowmo_timer > 0f && game_state == GameState.GS_GAMEPLAY && !paused)
            {
                slowdown_amount = slowdown_goal;
                FRAMETIME_ACTUAL *= slowdown_amount;
            }
            else
            {
                slowdown_amount = Mathf.Min(1f, slowdown_amount + 0.01f);
                if (slowdown_amount < 1f)
                {
                    FRAMETIME_ACTUAL *= slowdown_amount;
                }
            }

            if (game_over_filter_on)
            {
                // The game-over filter takes one second to come in and half a second to clear, and
                // is sent to the music every frame.
                game_over_filter = Mathf.Min(1f, game_over_filter + (FRAMETIME_ACTUAL * 1f));
            }
            else 
            {
                game_over_filter = Mathf.Max(0f, game_over_filter - (FRAMETIME_ACTUAL * 2f));
            }
            audio.AdjustMusicFilter(game_over_filter);

            slowdown = false;

            // Input and music run before the state handler, so they use this frame's scaled step.
            UpdateInput();

            UpdateMusicTrack();
			audio.UpdateAudio();
            
            // A successful purchase is handled once: a popup shows unless ultimate mode is already
            // on, and the status is cleared so the next frame does not repeat it.
            if (iap_status == IAPStatus.SUCCEEDED)
            {
                if (!ultimate_mode)
                {
                    if (purchase_attempt)
                    {
                        CreatePopup("ULTIMATE MODE ACTIVATED!", "PURCHASE SUCCESS!", 4f, POPUP_OFFSET);
                    }
                    else
                    {
                        CreatePopup("ULTIMATE MODE REACTIVATED", "PURCHASE RESTORTED", 4f, POPUP_OFFSET);
                    }
                }
                else
                {
                    Debug.Log("Purchase succeeded when Ultimate Mode was already active?");
                }
                ultimate_mode = true;
                iap_status = IAPStatus.NONE;
            }

            switch (game_state)
            {
                case GameState.GS_INIT:
                    menu_timer += FRAMETIME_ACTUAL;
                    main_bg_fade = Mathf.Min(1f, main_bg_fade + FRAMETIME_ACTUAL);
                    // After a quarter second, a first-time player goes straight into gameplay and
                    // everyone else goes to the main menu.
                    if (menu_timer > 0.25f)
                    {
                        if (tutorial_state == TutorialState.INIT)
                        {
                            menu_state = (int)MenuState.EMPTY;
                            menu_timer = 0.5f;
                            next_game_state = GameState.GS_GAMEPLAY;
                            gameplay_state = GameplayState.INIT;
                            gameplay_timer = -0.5f;
                            speed_mode = false;

                            // The first launch of a new day grants one skip, up to AD_SKIP_LIMIT.
                            // HasPlayedToday records the day, so this happens once per day.
                            if (!HasPlayedToday())
                            {
                                game_skips = Mathf.Min(AD_SKIP_LIMIT, game_skips + 1);
                            }
                        }
                        else
                        {
                            menu_state = (int)MenuState.EMPTY;
                            menu_timer = 0.5f;
                            next_game_state = GameState.GS_MAIN_MENU;
                        }
                    }
                    break;
                case GameState.GS_OPTIONS:
                    OptionsUpdate();
                    break;
                case GameState.GS_OPTIONS_AD:
                    OptionsAdUpdate();
                    break;
                case GameState.GS_MORE_INFO:
                    MoreInfoUpdate();
                    break;
                case GameState.GS_SHARE:
                    ShareUpdate();
                    break;
				case GameState.GS_LEADERBOARD:
					LeaderboardUpdate();
					break;
                case GameState.GS_SCORE_ADVANCE:
                    ScoreAdvanceUpdate();
                    break;
                case GameState.GS_MAIN_MENU:
                    main_bg_fade = Mathf.Min(1f, main_bg_fade + (FRAMETIME_ACTUAL * 0.5f));
                    MainMenuUpdate();
                    break;
                case GameState.GS_GAMEPLAY:
                    GameplayUpdate();
                    break;
            }

            if (game_state == GameState.GS_GAMEPLAY)
            {
                if (paused || (menu_state == (int)MenuState.AD))
                {
					// UpdateMusicTrack has already added 2 per second in its fade-in branch, so
					// the net drop here is 1 per second, down to a floor of 0.3.
					music_volume = Mathf.Max(0.3f, music_volume - FRAMETIME_ACTUAL * 3f);
                    mouse_locked = false;
                }
                else
                { 
                    mouse_locked = true;
                }
            }
            else
            {
                mouse_locked = false;
            }

            // The menu selection is cleared after the state handlers run, so it is valid only
            // during the frame it was set.
            mouse_menu_selection = -1;

            // These debug keys work only in the editor: screenshots, free gems, toggling ultimate
            // mode, cycling palettes, forcing grid actions, and changing difficulty.
            if (Application.isEditor)
            {
                if (Input.GetKeyDown(KeyCode.F2))
                {
                    ss_name = "screenshots/s2_ss_" + Time.timeSinceLevelLoad.ToString();

                    if (ss_mode)
                        Application.CaptureScreenshot(ss_name + ".png", 3);
                    else
                        Application.CaptureScreenshot(ss_name + ".png", 3);
                }

                if (Input.GetKeyDown(KeyCode.A))
                {
                    AddGems(500);
                }
                
                if (Input.GetKeyDown(KeyCode.U))
                {
                    ultimate_mode = !ultimate_mode;
                    Debug.Log("Ultimate mode = " + ultimate_mode);
                }

                if (Input.GetKeyDown(KeyCode.C))
                {
                    // Cycles through the palettes and rebuilds colors and camera settings at once.
                    cp_active = ((cp_active + 1) % (int)(ColorPalette.COUNT));
                    UpdateColors();
                }
                
                if (Input.GetKeyDown(KeyCode.G))
                {
                    grid.MaybeShatter();  
                    grid.ClearHighlight(false);
                    grid.state = GridState.FALLING;
                    grid.state_timer = 0f;
                    grid.fall_amt = 1f;
                    danger_of_dying = false;
                }

                if (Input.GetKeyDown(KeyCode.D))
                {
                    grid.DestroyFullRows();
                }

                if (Input.GetKeyDown(KeyCode.N))
                {
                    grid.CreateNewBlocks(0);
                }

                if (Input.GetKeyDown(KeyCode.F))
                {
                    autoupdate_grid = !autoupdate_grid;
                }

                if (Input.GetKeyDown(KeyCode.L))
                {
                    difficulty = (difficulty + 1) % (int)Difficulty.COUNT;
                    Debug.Log("Difficulty: " + difficulty);
                }
                
                if (Input.GetKeyDown(KeyCode.S))
                {
                    debug_show_occupied = !debug_show_occupied;
                }
            }
        }
        
        public void AddSlowMoTime(float amt)
        {
            // An expired timer, already counted below zero by Update, restarts at amt instead of
            // absorbing the negative remainder.
            if (slowmo_timer < 0)
                slowmo_timer = amt;
            else
                slowmo_timer += amt;
        }
        
        public void NewAchievement(int id)
        {
            // The id is cast to AchieveType only to log its name.
            Debug.Log("Achievement completed: " + (AchieveType)(id));

            SendGSAchievement(id);
        }

        public void FlashMenu()
        {
            // A negative menu_ui means no menu element is tracked, so there is nothing to flash.
            if (menu_ui > -1)
            {
                ui_front.ui_element[menu_ui].flash = 1f;
            }
        }

        public void AudioPlayNegative()
        {
            // Two cues are layered for the deny sound: a lower-pitched deny and a cancel.
            audio.PlayCue((int)(SoundEffect.MENU_DENY), 0.4f, -0.2f);
            audio.PlayCue((int)(SoundEffect.MENU_CANCEL), 0.6f, 0f);
        }

        public void AudioPlayCycle()
        {
            // The same pair of cues as a palette switch, at different volumes and pitch.
            audio.PlayCue((int)(SoundEffect.MENU_CYCLE), 0.4f);
            audio.PlayCue((int)(SoundEffect.MENU_ACTIVATE), 0.6f, 0.25f);
        }
    }
}
