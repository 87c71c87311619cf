namespace Ralvelia{
	public enum GameState { GS_INIT, GS_MAIN_MENU, GS_GAMEPLAY, GS_OPTIONS, GS_OPTIONS_AD, GS_MORE_INFO, GS_SHARE, GS_LEADERBOARD, GS_SCORE_ADVANCE };
	public enum GameplayState { INIT, GAMEPLAY, GAMEOVER };
	// The main menu builds itself in state 0, and MakeMove sets menu_state = 5 for an ad.
	public enum MenuState { EMPTY = 0, AD = 5 };
	public enum TutorialState { INIT, START, GO_1, FIRST_AD2, FIRST_AD3 };
	public enum TutType { BREAKER, BUSTER, DANGER, GRAY, LOCKED };
	public enum IAPStatus { NONE, ATTEMPT_TO_BUY, SUCCEEDED, FAILED };
	// Parallel with rank_cost.
	public enum GameRank { NOVICE, APPRENTICE, ADEPT, EXPERT, MASTER, LEGEND };
	public enum InputButtonType { UI_SELECT };
	public enum SoundEffect { MENU_DENY, MENU_ACTIVATE, MENU_CYCLE, MENU_CANCEL, COUNT };
	// Cue ids carry on after the SoundEffect values, so one PlayCue serves both.
	public static class MusicCue {
		public const int NACHO_1 = (int)SoundEffect.COUNT;
		public const int NACHO_2 = NACHO_1 + 1;
		public const int PLUNK_1 = NACHO_1 + 2;
		public const int PLUNK_3 = NACHO_1 + 3;
		public const int PLUNK_6 = NACHO_1 + 4;
		public const int CLICK_0 = NACHO_1 + 5;
		public const int ZOOP_3 = NACHO_1 + 6;
		public const int YES_3 = NACHO_1 + 7;
		public const int COUNT = NACHO_1 + 8;
	}
	public enum CameraShakeType { STANDARD_DROP };
	// Parallel with GetTrackName and GetColorName.
	public enum MusicTrack { SLYDER, COBALT, TWISTED, FLUID, THUNDER, COUNT };
	public enum ColorPalette { ROYAL, JUICY, CRIMSON, HALCYON, JUNGLE, COUNT };
	public enum Difficulty { LOW, MEDIUM, HIGH, COUNT };
	public enum Achievement { EXPERIENCE, MUSIC_COLLECTOR, COLOR_SCHEMER };
	// Index in achieve_complete and google_ach.
	public enum AchieveType { EXPERIENCE, MUSIC_COLLECTOR, COLOR_SCHEMER };
	public enum UIElementType { GAME_TITLE, MAIN_MENU, OPTIONS_MENU, OPTIONS_AD_MENU, MORE_INFO_MENU, SHARE_MENU, SCORE_ADVANCE_MENU, HIGH_SCORE_MENU,
		PAUSE_MENU, GAME_OVER_MENU, HUD, MINOR_POPUP, AWESOME_POPUP, TUTORIAL_POPUP, SCORE_POPUP, COMBO_POPUP };
	// Entry 0 is the font sheet.
	public enum AtlasIndex0 { FONT, SOLID, TITLE };
}
