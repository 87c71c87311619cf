/*
 * Drives the main, options, more-info, ad, share and purchase menus through Sim. Sim steps the
 * game 1/60 s per frame and taps button centres found by the UI's own hit-test. Each test then
 * checks the game state, the saved settings and the gem balance. Most tests start from
 * Sim.Returning, a second launch over a saved data folder, so the game opens on the main menu.
 * Persistence is checked by building a new Sim on the same dir. Press ids are selection ids of
 * whichever menu is on screen, so button 0 is play on the main menu but the sound level on
 * options.
 */
using System.IO;
using UnityEngine;
using Xunit;

namespace Ralvelia.Tests
{
	public class MenuTests
	{
		/// <summary>
		/// Shared entry point for the options tests. Button 4 on the main menu opens options, and
		/// the one-second wait lets the transition finish before the state and the visible menu are
		/// asserted.
		/// </summary>
		static Sim Options()
		{
			var sim = Sim.Returning().Press(4).Wait(1);
			Assert.Equal(GameState.GS_OPTIONS, sim.game.game_state);
			Assert.True(sim.Shows(UIElementType.OPTIONS_MENU));
			return sim;
		}

		[Fact]
		public void OptionsCycleLevelsAndFlagsAndSaveThemOnBack()
		{
			var sim = Options();
			// The first press on button 0 takes the sound level to 0. The audio volume follows
			// within the tap's frames, with no extra wait.
			sim.Press(0);
			Assert.Equal(0, sim.game.option_volume_sfx);
			Assert.Equal(0f, sim.game.audio.volume_fx);
			// Worked sequence: two more taps on 0 leave sound at level 1. Two taps on 1 leave
			// music at 0, which disables music. One tap each on 2 and 3 turns on both randomize
			// flags.
			sim.Press(0).Press(1).Press(1).Press(2).Press(3);
			Assert.Equal(1, sim.game.option_volume_sfx);
			Assert.Equal(0, sim.game.option_volume_music);
			Assert.False(sim.game.audio.music_enabled);
			Assert.True(sim.game.randomize_colors && sim.game.randomize_tracks);

			// Back (9) saves the options; the 1.5 s wait covers the return to the main menu.
			sim.Press(9).Wait(1.5f);
			Assert.Equal(GameState.GS_MAIN_MENU, sim.game.game_state);
			// A fresh Sim on the same data folder must reload these values, which proves they were
			// written to disk.
			var next = new Sim(sim.dir).Wait(1.5f);
			Assert.Equal(1, next.game.option_volume_sfx);
			Assert.Equal(0, next.game.option_volume_music);
			Assert.True(next.game.randomize_colors && next.game.randomize_tracks);
		}

		[Fact]
		public void PalettesTracksAndRanksCostGemsOrSayNotEnoughGems()
		{
			var sim = Options();
			// At 150 gems, palette button 11 is refused with a popup, and neither the balance nor
			// the active palette changes.
			sim.game.game_gems = 150;
			sim.Press(11);
			Assert.True(sim.Popup("NOT ENOUGH GEMS"));
			Assert.Equal(150, sim.game.game_gems);
			Assert.Equal(0, sim.game.cp_active);

			// Worked purchase: with 1300 gems, palette 1 costs 200, leaving 1100. It is unlocked
			// and made active, and the camera clear colour is taken from the matching srs entry.
			sim.game.game_gems = 1300;
			// The colour is captured before buying so the later NotEqual proves the purchase
			// changed it.
			var clear = Camera.main.backgroundColor;
			sim.Press(11);
			Assert.Equal(1, sim.game.cp_active);
			Assert.True(sim.game.cp_unlocked[1]);
			Assert.Equal(1100, sim.game.game_gems);
			Assert.True(sim.Popup("JUICY ACTIVATED!"));
			Assert.Equal(sim.manager.srs[1].clear_color, Camera.main.backgroundColor);
			Assert.NotEqual(clear, Camera.main.backgroundColor);
			// An owned palette costs nothing the second time.
			sim.Press(10).Press(11);
			Assert.Equal(1100, sim.game.game_gems);

			// Track button 23 sets mt_active to 3 and costs 200, taking the balance from 1100 to
			// 900.
			sim.Press(23);
			Assert.Equal(3, sim.game.mt_active);
			Assert.Equal(900, sim.game.game_gems);

			// Rank 32 is out of reach at 900 gems. Rank 31 (APPRENTICE) costs 500, leaving 400.
			sim.Press(32);
			Assert.True(sim.Popup("NOT ENOUGH GEMS"));
			sim.Press(31);
			Assert.Equal(GameRank.APPRENTICE, sim.game.game_rank);
			Assert.Equal(400, sim.game.game_gems);
			// A rank at or below the current one does nothing.
			sim.Press(30).Press(31);
			Assert.Equal(GameRank.APPRENTICE, sim.game.game_rank);
			Assert.Equal(400, sim.game.game_gems);
		}

		[Fact]
		public void ReachingLegendUnlocksSpeedModeOnTheMainMenu()
		{
			var sim = Options();
			sim.Press(9).Wait(1.5f);
			// Find asserts that it got at least one hit, so NotEmptyException here shows button 1
			// is absent from the main menu before speed mode is unlocked.
			Assert.Throws<Xunit.Sdk.NotEmptyException>(() => sim.Find(1));
			sim.Press(4).Wait(1);
			// Exactly 10000 gems pays for rank 35, leaving 0 and setting speed_unlocked.
			sim.game.game_gems = 10000;
			sim.Press(35);
			Assert.True(sim.game.speed_unlocked);
			Assert.Equal(0, sim.game.game_gems);
			sim.Press(9).Wait(1.5f);
			// Find now returns without throwing, so the speed-mode button is on the main menu.
			sim.Find(1);
		}

		[Fact]
		public void MoreInfoRatesListsGivesNewsletterGemsOnceSwitchesPowerAndRestartsTheTutorial()
		{
			// Button 7 on options opens the more-info screen.
			var sim = Options().Press(7).Wait(1);
			Assert.True(sim.Shows(UIElementType.MORE_INFO_MENU));
			// External actions cannot be observed directly, so Sim.Output checks the console text
			// each press prints.
			Assert.Contains("StoreReview", Sim.Output(() => sim.Press(1)));
			Assert.Contains("OpenURL: http://play.google.com/store/apps/developer", Sim.Output(() => sim.Press(2)));
			int gems = sim.game.game_gems;
			// The first newsletter press prints and the second is a repeat. The balance must grow
			// by exactly 50 over both, so the reward is given once.
			Assert.Contains("newsletter", Sim.Output(() => sim.Press(3)));
			sim.Press(3);
			Assert.Equal(gems + 50, sim.game.game_gems);
			// Button 4 toggles low-power mode: the first press drops the target frame rate to 30,
			// and the second restores 60.
			sim.Press(4);
			Assert.Equal(30, Application.targetFrameRate);
			sim.Press(4);
			Assert.Equal(60, Application.targetFrameRate);

			sim.Press(9).Wait(1);
			Assert.Equal(GameState.GS_OPTIONS, sim.game.game_state);
			// Left over from a game started at a later level.
			sim.game.advance_score = 1000;
			sim.game.advance_blocks = 600;
			sim.game.advance_diff = 1;
			// Button 0 on more-info restarts the tutorial. The asserts show the leftover advance
			// values are ignored: the score stays below 1000 and difficulty is 0.
			sim.Press(7).Wait(1).Press(0).Wait(1.5f);
			Assert.Equal(GameState.GS_GAMEPLAY, sim.game.game_state);
			Assert.Equal(TutorialState.GO_1, sim.game.tutorial_state);
			// Not the 1,000 of the earlier level; a row may clear in the first moments.
			Assert.InRange(sim.game.game_score, 0, 999);
			Assert.Equal(0, sim.game.difficulty);
			Assert.True(sim.Popup("HOW TO PLAY"));
		}

		[Fact]
		public void TheAdsScreenShowsSkipsAndGoesBackToTheOptions()
		{
			// Button 8 on options opens the ads screen, and back (9) returns to options.
			var sim = Options().Press(8).Wait(1);
			Assert.Equal(GameState.GS_OPTIONS_AD, sim.game.game_state);
			Assert.True(sim.Shows(UIElementType.OPTIONS_AD_MENU));
			sim.Press(9).Wait(1);
			Assert.Equal(GameState.GS_OPTIONS, sim.game.game_state);
			Assert.True(sim.Shows(UIElementType.OPTIONS_MENU));
		}

		[Fact]
		public void ShareExportsAGifAndHandsItsLinkAndFileOn()
		{
			// Route to share: play (0), wait for the game, pause (100), then share (2).
			var sim = Sim.Returning().Press(0).Wait(2).Press(100).Wait(0.5f).Press(2).Wait(1);
			Assert.True(sim.Shows(UIElementType.SHARE_MENU));
			// The export (1) finishes within the tap, so progress is already 1 and the file
			// exists.
			sim.Press(1);
			Assert.Equal(1f, sim.manager.gif_progress);
			Assert.True(File.Exists(sim.manager.gif_path));
			// The first six bytes must be the GIF89a signature, so a real GIF was written.
			Assert.Equal("GIF89a", System.Text.Encoding.ASCII.GetString(File.ReadAllBytes(sim.manager.gif_path), 0, 6));
			// The link is a local file URI. Buttons 2 and 3 must print that link and the file
			// path.
			Assert.StartsWith("file://", sim.manager.giphy_url);
			Assert.Contains(sim.manager.giphy_url, Sim.Output(() => sim.Press(2)));
			Assert.Contains("Share image: " + sim.manager.gif_path, Sim.Output(() => sim.Press(3)));
		}

		[Fact]
		public void WatchingAnAdGrantsItsRewardOnceAndGivesTheMenuBack()
		{
			var sim = Sim.Returning();
			int gems = sim.game.game_gems;
			int skips = sim.game.game_skips;
			// Button 6 on the main menu watches an ad; 1.5 s lets it complete.
			sim.Press(6).Wait(1.5f);
			Assert.Equal(gems + 10, sim.game.game_gems);
			Assert.True(sim.game.game_skips > skips);
			// The popup embeds the new skip total, read back from game_skips.
			Assert.True(sim.Popup("GEMS ADDED, AD SKIPS UPDATED (" + sim.game.game_skips + " TOTAL)"));
			Assert.Equal(1, sim.game.menu_state);
			Assert.Equal(1, sim.game.ad_bonuses);
			// A further second with an unchanged balance proves the reward is not paid twice.
			sim.Wait(1);
			Assert.Equal(gems + 10, sim.game.game_gems);
		}

		[Fact]
		public void BuyingSkipsEndsUnpaidAndOnlyASuccessTurnsUltimateModeOn()
		{
			var sim = Sim.Returning();
			Assert.False(sim.game.ultimate_mode);
			// The purchase started by button 7 ends as cancelled: status returns to NONE and
			// ultimate mode stays off.
			sim.Press(7).Wait(1.5f);
			Assert.True(sim.Popup("PURCHASE CANCELLED"));
			Assert.Equal(IAPStatus.NONE, sim.game.iap_status);
			Assert.False(sim.game.ultimate_mode);
			Assert.Equal(1, sim.game.menu_state);

			// Calling PurchaseCompleted with the ultimate product id turns the mode on after one
			// frame.
			sim.manager.PurchaseCompleted(UnityManager.PRODUCT_ULTIMATE);
			sim.Frames(1);
			Assert.True(sim.game.ultimate_mode);
			Assert.True(sim.Popup("ULTIMATE MODE ACTIVATED!"));

			// The mode is not saved: a new start has it off until the store restores it.
			Sim next = null;
			// The restart must print that the product is not owned. A later completion then shows
			// REACTIVATED rather than ACTIVATED.
			Assert.Contains("ultimate_mode not owned", Sim.Output(() => next = new Sim(sim.dir).Wait(1.5f)));
			Assert.False(next.game.ultimate_mode);
			next.manager.PurchaseCompleted(UnityManager.PRODUCT_ULTIMATE);
			next.Frames(1);
			Assert.True(next.game.ultimate_mode);
			Assert.True(next.Popup("ULTIMATE MODE REACTIVATED"));
		}

		[Fact]
		public void TheFirstMenuOfANewDayAddsOneFreeSkip()
		{
			var first = new Sim().Wait(1);
			first.game.tutorial_state = TutorialState.FIRST_AD2;
			// last_played_doy 0 makes the next load see a new day. With 4 skips saved, that start
			// adds one, giving 5.
			first.game.last_played_doy = 0;
			first.game.game_skips = 4;
			first.game.SaveToDevice();
			var sim = new Sim(first.dir).Wait(1.5f);
			Assert.Equal(5, sim.game.game_skips);
			Assert.True(sim.Popup("1 FREE AD SKIP ADDED! (5 TOTAL)"));
			sim.game.SaveToDevice();
			// A third start after saving keeps 5, so the free skip is given once for that day.
			var later = new Sim(first.dir).Wait(1.5f);
			Assert.Equal(5, later.game.game_skips);
		}

		[Fact]
		public void ATapBesideTheButtonsSelectsNothing()
		{
			var sim = Sim.Returning();
			// Touch maps game point (355, 630) to screen (715, 10) and (-355, -630) to (5, 1270),
			// near opposite corners. Neither point may pick a button, so menu_selection stays -1.
			sim.Tap(new Vector2(355f, 630f)).Tap(new Vector2(-355f, -630f)).Wait(1);
			Assert.Equal(GameState.GS_MAIN_MENU, sim.game.game_state);
			Assert.Equal(1, sim.game.menu_state);
			Assert.Equal(-1, sim.game.menu_selection);
		}

		[Fact]
		public void PopupsExpireButTimerlessOnesStay()
		{
			var sim = Sim.Returning();
			// Popup A has a 1 s timer, so the 1.2 s wait removes it. The combo and awesome popups
			// outlast it but are gone after 5 more seconds. The tutorial popup has no timer and
			// stays.
			sim.game.CreatePopup("A", "B", 1f);
			sim.game.CreateTutPopup("T1", "T2", "T3");
			sim.game.CreateComboPopup(5, 0f);
			// A value of 29 creates no awesome popup while 100 shows WONDERFUL, so a threshold
			// between them gates it.
			sim.game.CreateAwesomePopup(29);
			Assert.False(sim.game.ui_front.TypeExists(UIElementType.AWESOME_POPUP));
			sim.game.CreateAwesomePopup(100);
			Assert.True(sim.Popup("WONDERFUL"));
			Assert.True(sim.Popup("A") && sim.Popup("5x COMBO!"));
			sim.Wait(1.2f);
			Assert.False(sim.Popup("A"));
			Assert.True(sim.Popup("5x COMBO!"));
			sim.Wait(5);
			Assert.False(sim.Popup("5x COMBO!") || sim.Popup("WONDERFUL"));
			Assert.True(sim.Popup("T1"));
		}
	}
}
