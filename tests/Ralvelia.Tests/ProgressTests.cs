/*
 * Covers what survives a restart and how rank purchases are reported as achievements through
 * PlayGamesPlatform. Also checks how achievements keep values, the text of analytics events and
 * the editor-only debug keys. Persistence is checked the same way throughout: set fields, save,
 * build a new Sim on the same data folder and compare.
 */
using GooglePlayGames;
using UnityEngine;
using Xunit;

namespace Ralvelia.Tests
{
	public class ProgressTests
	{
		[Fact]
		public void WhatThePlayerEarnedSurvivesARestart()
		{
			var sim = Sim.Returning();
			var g = sim.game;
			g.game_gems = 321;
			g.game_skips = 7;
			g.game_rank = GameRank.EXPERT;
			g.cp_unlocked[3] = true;
			g.cp_active = 3;
			g.mt_unlocked[2] = true;
			g.mt_active = 2;
			g.speed_unlocked = true;
			g.best_score_speed = 900;
			// The second argument picks the list: false goes to scores_nrml and true to
			// scores_spd, as the asserts after reload show.
			g.AddNewScore(500, false);
			g.AddNewScore(900, true);
			g.opened_newsletter = true;
			g.low_power_mode = true;
			g.tut_shown[(int)TutType.GRAY] = true;
			g.achievements.AchieveMax(Achievement.COLOR_SCHEMER, 1);
			g.SaveToDevice(true);

			var h = new Sim(sim.dir).Wait(1.5f).game;
			Assert.Equal(321, h.game_gems);
			Assert.Equal(7, h.game_skips);
			Assert.Equal(GameRank.EXPERT, h.game_rank);
			Assert.True(h.cp_unlocked[3] && h.mt_unlocked[2]);
			Assert.Equal(3, h.cp_active);
			Assert.Equal(2, h.mt_active);
			Assert.True(h.speed_unlocked && h.opened_newsletter && h.low_power_mode);
			// The reloaded low_power_mode sets 30 fps at load, as the more-info toggle does.
			Assert.Equal(30, Application.targetFrameRate);
			Assert.Equal(900, h.best_score_speed);
			Assert.Equal(500, h.scores_nrml[0]);
			Assert.Equal(900, h.scores_spd[0]);
			// FIRST_AD2 comes from the save that Sim.Returning made.
			Assert.Equal(TutorialState.FIRST_AD2, h.tutorial_state);
			Assert.True(h.tut_shown[(int)TutType.GRAY]);
			Assert.True(h.achievements.achieve_complete[(int)AchieveType.COLOR_SCHEMER]);
			Assert.Equal(GameState.GS_MAIN_MENU, h.game_state);
		}

		[Fact]
		public void SignInThenABoughtRankCompletesItsAchievementOnceAndReportsIt()
		{
			var sim = Sim.Returning();
			Assert.True(sim.game.game_services_active);
			sim.Press(4).Wait(1);
			sim.game.game_gems = 2000;
			// Worked purchase: 2000 gems buy ranks 31 then 32 for 1700, leaving 300 and ADEPT. The
			// log must hold exactly one EXPERIENCE completion, reported at 100 percent.
			string log = Sim.Output(() => sim.Press(31).Press(32));
			Assert.Equal(GameRank.ADEPT, sim.game.game_rank);
			Assert.Equal(300, sim.game.game_gems);
			Assert.Single(System.Text.RegularExpressions.Regex.Matches(log, "Achievement completed: EXPERIENCE"));
			Assert.Equal(100.0, PlayGamesPlatform.Instance.progress[sim.game.google_ach[(int)AchieveType.EXPERIENCE]]);

			// The catch-up reports completed achievements under the same ids.
			PlayGamesPlatform.Instance.progress.Clear();
			// After the recorded progress is cleared, ForcePreviousAchievements must report the
			// completed achievement again.
			sim.game.ForcePreviousAchievements();
			Assert.Equal(100.0, PlayGamesPlatform.Instance.progress[sim.game.google_ach[(int)AchieveType.EXPERIENCE]]);
		}

		[Fact]
		public void AnAchievementKeepsItsHighestValueAndCompletesAtItsGoal()
		{
			var g = Sim.Returning().game;
			var a = g.achievements;
			// AchieveMax keeps the largest value: 0, then 3, then 1 leaves 3. That completes
			// MUSIC_COLLECTOR and leaves EXPERIENCE untouched.
			a.AchieveMax(Achievement.MUSIC_COLLECTOR, 0);
			Assert.False(a.achieve_complete[(int)AchieveType.MUSIC_COLLECTOR]);
			a.AchieveMax(Achievement.MUSIC_COLLECTOR, 3);
			a.AchieveMax(Achievement.MUSIC_COLLECTOR, 1);
			Assert.Equal(3, a.achieve_value[(int)Achievement.MUSIC_COLLECTOR]);
			Assert.True(a.achieve_complete[(int)AchieveType.MUSIC_COLLECTOR]);
			Assert.False(a.achieve_complete[(int)AchieveType.EXPERIENCE]);
		}

		[Fact]
		public void AnalyticsEventsCarryTheirData()
		{
			var g = Sim.Returning().game;
			// Each event prints as its name followed by key=value pairs in braces. With no data
			// the braces are empty.
			Assert.Contains("Analytics: e0 {}", Sim.Output(() => g.AnalyticsEvent0("e0")));
			Assert.Contains("Analytics: e1 {button=5}", Sim.Output(() => g.AnalyticsEvent1("e1", "button", 5)));
			Assert.Contains("Analytics: e2 {a=1, b=x}", Sim.Output(() => g.AnalyticsEvent2("e2", "a", 1, "b", "x")));
		}

		[Fact]
		public void EditorKeysActOnTheGame()
		{
			// Sim.Returning(true) runs the game with Application.isEditor set.
			var sim = Sim.Returning(true).Press(0).Wait(2);
			var g = sim.game;
			g.grid.DestroyAllBlocks();
			int gems = g.game_gems;
			int difficulty = g.difficulty;
			// Keys A, U, C, L, S and F add 500 gems, turn on ultimate mode, set palette 1 and
			// advance difficulty mod 3. They also leave debug_show_occupied off and
			// autoupdate_grid off.
			sim.Key(KeyCode.A).Key(KeyCode.U).Key(KeyCode.C).Key(KeyCode.L).Key(KeyCode.S).Key(KeyCode.F);
			Assert.Equal(gems + 500, g.game_gems);
			Assert.True(g.ultimate_mode);
			Assert.Equal(1, g.cp_active);
			Assert.Equal((difficulty + 1) % 3, g.difficulty);
			Assert.False(g.debug_show_occupied);
			Assert.False(g.autoupdate_grid);

			sim.Place(0, 10, 3).Place(3, 10, 3).Place(6, 10, 2);
			// D destroys the full row 10 built just above.
			sim.Key(KeyCode.D);
			Assert.False(sim.Alive(0, 10));
			// Dense enough that the new line is never empty.
			g.difficulty = 2;
			g.sub_difficulty = 10;
			sim.Key(KeyCode.N);
			bool created = false;
			for(int x = 0; x < 8; x++)
				created |= sim.Alive(x, 0);
			Assert.True(created);
			// G starts a fall that stays FALLING while autoupdate is off. F turns updating back
			// on, and the grid settles to READY.
			sim.Key(KeyCode.G);
			Assert.Equal(GridState.FALLING, g.grid.state);
			sim.Wait(1);
			Assert.Equal(GridState.FALLING, g.grid.state);
			sim.Key(KeyCode.F).Wait(3);
			Assert.Equal(GridState.READY, g.grid.state);

			// F2 writes a screenshot relative to the current directory. That directory is pointed
			// at the data folder and restored even on failure, and exactly one PNG must appear.
			var cwd = System.Environment.CurrentDirectory;
			System.Environment.CurrentDirectory = sim.dir;
			try { sim.Key(KeyCode.F2); }
			finally { System.Environment.CurrentDirectory = cwd; }
			Assert.Single(System.IO.Directory.GetFiles(System.IO.Path.Combine(sim.dir, "screenshots"), "*.png"));
		}
	}
}
