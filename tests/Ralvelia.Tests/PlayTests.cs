/*
 * Tests play on the 8-column, 16-row grid. New lines appear in row 0 and pieces settle toward row
 * 15, so row 15 is the bottom. Pieces are laid directly with Sim.Place and moved with Sim.Drag
 * between Grid.CellCentre points. The tests then check grid state, score, popups and saves.
 * Playing gives an emptied board in gameplay, and Move makes one known legal move for tests that
 * only need a move to count.
 */
using UnityEngine;
using Xunit;

namespace Ralvelia.Tests
{
	public class PlayTests
	{
		// A returning player presses PLAY and gets an empty, settled grid to set up.
		static Sim Playing()
		{
			// Play is button 0; two seconds covers the transition into gameplay.
			var sim = Sim.Returning().Press(0).Wait(2);
			Assert.Equal(GameState.GS_GAMEPLAY, sim.game.game_state);
			Assert.Equal(GameplayState.GAMEPLAY, sim.game.gameplay_state);
			// The starting rows, the score and the tutorial popup are cleared so each test can
			// build its own board.
			sim.game.grid.DestroyAllBlocks();
			sim.game.game_score = 0;
			sim.game.ui_front.DestroyType(UIElementType.TUTORIAL_POPUP);
			return sim;
		}

		static int Count(Sim sim)
		{
			// Counts live cells, not pieces, so a width-3 piece adds 3.
			int n = 0;
			foreach(var b in sim.game.grid.blocks)
				if(b.alive) n++;
			return n;
		}

		// One move on an emptied grid.
		static Sim Move(Sim sim)
		{
			// A width-1 piece at (0,15) is dragged one cell right into the free cell (1,15), so
			// the move is legal.
			sim.game.grid.DestroyAllBlocks();
			sim.Place(0, 15, 1);
			return sim.Drag(Grid.CellCentre(0, 15), Grid.CellCentre(1, 15)).Wait(1);
		}

		[Fact]
		public void PlayStartsWithRowsAndAMovedPieceFillsARowThatClearsAndScores()
		{
			var sim = Sim.Returning().Press(0).Wait(2);
			Assert.True(Count(sim) > 0);
			Assert.True(sim.Shows(UIElementType.HUD));

			sim.game.grid.DestroyAllBlocks();
			sim.game.game_score = 0;
			// A high difficulty makes the new line dense enough never to come in empty.
			sim.game.grid.total_blocks_destroyed = 5000;
			// Worked clear: widths 3, 3 and 1 fill x 0–6 of row 15, leaving x 7 open. The piece at
			// (6,14) is dragged to (7,14) and drops in, completing the row for 10 points. The
			// piece at (0,14) then falls into row 15. (6,15) ends up empty because nothing is left
			// above it.
			sim.Place(0, 15, 3).Place(3, 15, 3).Place(6, 15, 1).Place(6, 14, 1).Place(0, 14, 1);
			sim.Drag(Grid.CellCentre(6, 14), Grid.CellCentre(7, 14)).Wait(1);
			Assert.False(sim.Alive(6, 15));
			Assert.True(sim.Alive(0, 15));
			Assert.Equal(10, sim.game.game_score);
			Assert.True(sim.Popup("+10"));
			// Then the move brings in a new line from the top.
			Assert.True(Count(sim) > 1);
			Assert.Equal(GridState.FALLING, sim.game.grid.state);

			// After three seconds the new line has settled, the grid reads READY and the main save
			// is valid.
			sim.Wait(3);
			Assert.Equal(GridState.READY, sim.game.grid.state);
			Assert.True(sim.game.grid_save_main.is_valid);
		}

		[Fact]
		public void APieceSlidesOnlyThroughFreeCellsOfItsRow()
		{
			var sim = Playing();
			// Worked slide: row 15 holds pieces at x 0, x 1–2 and x 5. The width-2 piece dragged
			// toward x 7 stops at x 3–4, against the piece at x 5, because it cannot pass occupied
			// cells.
			sim.Place(0, 15, 1).Place(1, 15, 2).Place(5, 15, 1);
			// With autoupdate off the grid does not advance, so the FALLING state set by the move
			// stays readable.
			sim.game.autoupdate_grid = false;
			sim.Drag(Grid.CellCentre(1, 15), Grid.CellCentre(7, 15));
			Assert.True(sim.Alive(3, 15) && sim.Alive(4, 15) && sim.Alive(5, 15));
			Assert.Equal(1, sim.game.grid.blocks[4, 15].part);
			Assert.False(sim.Alive(1, 15));
			Assert.Equal(GridState.FALLING, sim.game.grid.state);

			// Dragging a piece back to where it was is no move.
			sim.game.grid.state = GridState.READY;
			// From x 0 there is no free cell to the left, so the piece stays put and the grid
			// stays READY.
			sim.Drag(Grid.CellCentre(0, 15), Grid.CellCentre(-1, 15));
			Assert.True(sim.Alive(0, 15));
			Assert.Equal(GridState.READY, sim.game.grid.state);
		}

		[Fact]
		public void SeveralRowsAtOnceScoreMoreAndShowACombo()
		{
			var sim = Playing();
			// Worked combo: rows 14 and 15 are each filled by widths 3, 3 and 2 (x 0–7). They
			// clear together for 40 points, against 10 for a single row, with a 2x combo popup.
			for(int y = 14; y < 16; y++)
				sim.Place(0, y, 3).Place(3, y, 3).Place(6, y, 2);
			Assert.True(sim.game.grid.DestroyFullRows());
			Assert.Equal(40, sim.game.game_score);
			Assert.True(sim.Popup("2x COMBO!"));
			Assert.True(sim.game.combo_flash > 0);
			// A second call finds no full row and returns false.
			Assert.False(sim.game.grid.DestroyFullRows());
		}

		[Fact]
		public void GrayPiecesShatterWhatTheyLandOnAndWhatIsAboveAndBelowWhenCleared()
		{
			var sim = Playing();
			// The gray piece dropped at x 3 lands on the width-2 piece at x 2–3. It destroys the
			// whole piece, including its cell at x 2, then falls to row 15 itself.
			sim.Place(2, 15, 2).Place(3, 10, 1, true);
			sim.game.grid.StartFall(false);
			sim.Wait(2);
			Assert.False(sim.Alive(2, 15));
			Assert.True(sim.Alive(3, 15) && sim.game.grid.blocks[3, 15].gray);

			sim.game.grid.DestroyAllBlocks();
			// Row 14 is full (3 + gray 1 + 3 + 1 = 8 cells). When it clears, the gray cell at x 3
			// destroys the piece above it (x 2–3 in row 13) and the block below (3,15). (6,13),
			// outside that column, survives.
			sim.Place(0, 14, 3).Place(3, 14, 1, true).Place(4, 14, 3).Place(7, 14, 1);
			sim.Place(2, 13, 2).Place(6, 13, 1).Place(3, 15, 1);
			sim.game.grid.DestroyFullRows();
			Assert.False(sim.Alive(2, 13) || sim.Alive(3, 13) || sim.Alive(3, 15));
			Assert.True(sim.Alive(6, 13));
		}

		[Fact]
		public void ABlockInRowOneIsDangerAndInRowZeroEndsTheGame()
		{
			var sim = Playing();
			// Column 0 filled from rows 1 to 15 puts a block in row 1. That raises danger but play
			// goes on. A further block in row 0 ends the game after the fall.
			for(int y = 1; y < 16; y++)
				sim.Place(0, y, 1);
			sim.game.grid.StartFall(false);
			sim.Wait(1);
			Assert.True(sim.game.danger_of_dying);
			Assert.True(sim.Popup("DANGER"));
			Assert.Equal(GameplayState.GAMEPLAY, sim.game.gameplay_state);

			sim.Place(0, 0, 1);
			sim.game.grid.StartFall(false);
			sim.Wait(1);
			Assert.Equal(GameplayState.GAMEOVER, sim.game.gameplay_state);
		}

		[Fact]
		public void NewLinesNeverFillTheirRowAndGetDenserWithDifficulty()
		{
			var sim = Playing();
			// Worked sampling: for each difficulty 0–2, 300 fresh lines are made in row 0 and
			// their live cells summed. Each line must leave at least one of its 8 cells empty.
			// Each cell must be 1–3 wide, with its part leading back to the piece's part-0 cell.
			// Difficulty 2 must total more cells than difficulty 0.
			int[] cells = new int[3];
			for(int d = 0; d < 3; d++)
			{
				sim.game.difficulty = d;
				for(int i = 0; i < 300; i++)
				{
					sim.game.grid.DestroyAllBlocks();
					sim.game.grid.CreateNewBlocks(0);
					int n = 0;
					for(int x = 0; x < 8; x++)
					{
						var b = sim.game.grid.blocks[x, 0];
						if(!b.alive) continue;
						n++;
						Assert.InRange(b.width, 1, 3);
						Assert.True(sim.game.grid.blocks[x - b.part, 0].part == 0);
					}
					Assert.True(n < 8);
					cells[d] += n;
				}
			}
			Assert.True(cells[0] < cells[2]);
		}

		[Fact]
		public void GameOverEntersTheScoreListsAndTheOnlineLeaderboard()
		{
			var sim = Playing();
			// A full column 0 from row 0 to 15 ends the game after the fall. 1234 is recorded in
			// the normal list, as the best score and on the first leaderboard, and the saved game
			// is invalidated.
			sim.game.game_score = 1234;
			for(int y = 0; y < 16; y++)
				sim.Place(0, y, 1);
			sim.game.grid.StartFall(false);
			sim.Wait(2.5f);
			Assert.Equal(1234, sim.game.scores_nrml[0]);
			Assert.Equal(1234, sim.game.best_score_normal);
			Assert.True(sim.game.new_best_score);
			Assert.False(sim.game.grid_save_main.is_valid);
			Assert.True(sim.Shows(UIElementType.GAME_OVER_MENU));
			Assert.Equal(1234L, GooglePlayGames.PlayGamesPlatform.Instance.scores[sim.game.google_lb[0]]);

			// From game over, buttons 2 then 5 reach the high-score menu, whose button 1 prints
			// the list.
			sim.Press(2).Wait(1.5f).Press(5).Wait(1);
			Assert.True(sim.Shows(UIElementType.HIGH_SCORE_MENU));
			Assert.Contains("1234", Sim.Output(() => sim.Press(1)));

			// The score list was saved.
			var again = new Sim(sim.dir).Wait(1.5f);
			Assert.Equal(1234, again.game.scores_nrml[0]);
		}

		[Fact]
		public void PauseResumesOrGoesThroughOptionsAndShareBackToThePauseMenu()
		{
			var sim = Playing();
			// Button 100 pauses and 0 resumes. Buttons 1 (options) and 2 (share) leave the pause
			// menu, and back (9) from either returns to it while still in gameplay.
			sim.Press(100).Wait(0.5f);
			Assert.True(sim.game.paused);
			Assert.True(sim.Shows(UIElementType.PAUSE_MENU));
			sim.Press(0);
			Assert.False(sim.game.paused);
			Assert.False(sim.Shows(UIElementType.PAUSE_MENU));

			sim.Press(100).Wait(0.5f).Press(1).Wait(1);
			Assert.Equal(GameState.GS_OPTIONS, sim.game.game_state);
			sim.Press(9).Wait(1);
			Assert.True(sim.Shows(UIElementType.PAUSE_MENU));
			sim.Press(2).Wait(1);
			Assert.Equal(GameState.GS_SHARE, sim.game.game_state);
			sim.Press(9).Wait(1);
			Assert.Equal(GameState.GS_GAMEPLAY, sim.game.game_state);
			Assert.True(sim.Shows(UIElementType.PAUSE_MENU));
		}

		[Fact]
		public void QuitSavesTheGameAndPlayContinuesItAfterARestart()
		{
			var sim = Playing();
			// A width-3 piece at x 0–2 and a gray width-2 at x 5–6 are saved by quit (pause, then
			// 3). After a restart and play, the board has the third cell at x 2, the gray piece at
			// x 6, the gap at x 3 and score 77.
			sim.Place(0, 15, 3).Place(5, 15, 2, true);
			sim.game.game_score = 77;
			sim.Press(100).Wait(0.5f).Press(3).Wait(1.5f);
			Assert.Equal(GameState.GS_MAIN_MENU, sim.game.game_state);
			Assert.True(sim.game.grid_save_main.is_valid);

			var next = new Sim(sim.dir).Wait(1.5f).Press(0).Wait(1);
			Assert.Equal(GameplayState.GAMEPLAY, next.game.gameplay_state);
			Assert.Equal(77, next.game.game_score);
			Assert.True(next.Alive(2, 15) && next.game.grid.blocks[2, 15].part == 2);
			Assert.True(next.game.grid.blocks[6, 15].gray);
			Assert.False(next.Alive(3, 15));
		}

		[Fact]
		public void WithARankAndNoSaveTheStartingLevelSetsScoreAndDifficulty()
		{
			// A rank with no valid saved game makes play show the score-advance menu. Its button 3
			// starts at a later level, with at least 2000 points and difficulty 2.
			var first = new Sim().Wait(1);
			first.game.tutorial_state = TutorialState.FIRST_AD2;
			first.game.game_rank = GameRank.APPRENTICE;
			first.game.grid_save_main.is_valid = false;
			first.game.SaveToDevice();
			var sim = new Sim(first.dir).Wait(1.5f).Press(0).Wait(1);
			Assert.True(sim.Shows(UIElementType.SCORE_ADVANCE_MENU));
			sim.Press(3).Wait(1);
			Assert.Equal(GameState.GS_GAMEPLAY, sim.game.game_state);
			Assert.True(sim.game.game_score >= 2000);
			Assert.Equal(2, sim.game.difficulty);
		}

		[Fact]
		public void SpeedModeDropsALineWhenTheMoveTimerRunsOut()
		{
			var sim = Sim.Returning();
			// Once unlocked, speed mode is button 1. With move_timer at 7.5 s, after six seconds
			// only the placed block exists. By nine seconds a new line has dropped, kept non-empty
			// by difficulty 2 and sub_difficulty 10.
			sim.game.speed_unlocked = true;
			sim.Press(1).Wait(2);
			Assert.True(sim.game.speed_mode);
			sim.game.grid.DestroyAllBlocks();
			sim.game.difficulty = 2;
			sim.game.sub_difficulty = 10;
			sim.Place(0, 15, 1);
			sim.game.move_timer = 7.5f;
			sim.Wait(6);
			Assert.Equal(1, Count(sim));
			sim.Wait(3);
			Assert.True(Count(sim) > 1);
		}

		[Fact]
		public void TheFirstMoveEndsTheTutorial()
		{
			// A first start is in the tutorial. One move sets tutorial_state to FIRST_AD2 and
			// removes the how-to-play popup.
			var sim = new Sim().Wait(1.5f);
			Move(sim);
			Assert.Equal(TutorialState.FIRST_AD2, sim.game.tutorial_state);
			Assert.False(sim.Popup("HOW TO PLAY"));
		}

		[Fact]
		public void WithUltimateModeOffTheAdCountdownShowsAnInterstitialAndPlayGoesOn()
		{
			var sim = Playing();
			// Worked countdown: no skips, the ad timer past AD_TIMER and 2 countdown moves. The
			// first move lowers the count to 1 and shows the countdown. The second prints an
			// interstitial, resets the count to AD_MOVE_COUNT and restarts the timer below
			// AD_TIMER.
			sim.game.game_skips = 0;
			sim.game.ad_timer = RGame.AD_TIMER + 1;
			sim.game.ad_timer_moves = 0;
			sim.game.ad_countdown_moves = 2;
			Move(sim);
			Assert.Equal(1, sim.game.ad_countdown_moves);
			Assert.True(sim.game.countdown_showing);
			string shown = Sim.Output(() => Move(sim).Wait(3));
			Assert.Contains("interstitial", shown);
			Assert.Equal(1, sim.game.menu_state);
			Assert.Equal(RGame.AD_MOVE_COUNT, sim.game.ad_countdown_moves);
			Assert.True(sim.game.ad_timer < RGame.AD_TIMER);
		}
	}
}
