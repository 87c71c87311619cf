/*
 * A first launch on an empty data folder starts the tutorial in gameplay. A returning player's
 * launch opens the main menu with its title.
 */
using Xunit;

namespace Ralvelia.Tests
{
	public class StartTests
	{
		[Fact]
		public void FirstStartPlaysTheTutorialAndLaterStartsOpenTheMainMenu()
		{
			var sim = new Sim().Wait(1);
			Assert.Equal(GameState.GS_GAMEPLAY, sim.game.game_state);
			Assert.Equal(TutorialState.GO_1, sim.game.tutorial_state);
			Assert.True(sim.Shows(UIElementType.TUTORIAL_POPUP));

			var later = Sim.Returning();
			Assert.Equal(GameState.GS_MAIN_MENU, later.game.game_state);
			Assert.True(later.Shows(UIElementType.MAIN_MENU));
			Assert.True(later.Shows(UIElementType.GAME_TITLE));
		}
	}
}
