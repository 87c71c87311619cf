/*
 * Central shared state for the game: render layers, block outline geometry, colour slots, timers,
 * scores, unlock tables and the particle, ring, camera, grid and UI objects. The constructor
 * builds these in a fixed order: it stores the manager, runs the UI-size and game-services setup,
 * takes the audio layer from the manager, then creates the particle and ring managers, camera,
 * grid, micro-star particles and UI. It finishes by initialising globals and clearing pause.
 * Almost every field is public and mutable, so any code holding this RGame can read or change it.
 */
using UnityEngine;

namespace Ralvelia {
//*******************************************************************
//	RGame
//
//*******************************************************************

public partial class RGame {
	/// <summary>
	/// Four render layers. The constructor body doesn't assign them, so they stay null until
	/// something else sets them.
	/// </summary>
	public UnityRenderLayer url_base;
	public UnityRenderLayer url_add;
	public UnityRenderLayer url_base2;
	public UnityRenderLayer url_overlay;
	
	/// <summary>
	/// Starts at 1.0, while the other fade values in this class mostly start at 0.
	/// </summary>
	public float main_bg_fade = 1.0f;
	
	public bool hide_ui = false;
	
	public float room_glow_fade=0;

	public bool ui_bg;
	public float ui_bg_fade;

	/// <summary>
	/// gif_fade, gif_frame and gif_frame_timer all start at zero, since C# zero-initialises fields
	/// with no initializer.
	/// </summary>
	public float gif_fade;
	public int gif_frame;
	public float gif_frame_timer;
	
	//fps counter
	public float[] dbg_graph = new float[DBG_MAX];
	/// <summary>
	/// A const can be referenced above its declaration, so dbg_graph is sized to 500 floats.
	/// </summary>
	public const int DBG_MAX = 500;
	public int dbg_counter = 0;

	/// <summary>
	/// A 16-row by 8-column board.
	/// </summary>
	public const int ROWS = 16;
	public const int COLS = 8;
	
	/// <summary>
	/// Spacing between grid cells in layout units. The block outlines below add whole multiples of
	/// it to extend a shape by extra cells.
	/// </summary>
	public const float GRID_SZ = 65.0f;
	
	/// <summary>
	/// Each per-cell array holds COLS*ROWS = 8*16 = 128 floats. row_flash holds one float for each
	/// of the 16 rows.
	/// </summary>
	public float[] grid_vol = new float[(COLS*ROWS)];
	public float[] grid_fade = new float[(COLS*ROWS)];
	public float[] row_flash = new float[ROWS];
		
	public float prev_td=0.0f;
	public float spd_fade=0.0f;
	public float outline_fade=0.0f;
	float tutorial_arrow_fade=0.0f;
	float tutorial_cycle=0.0f;
	
	float pause_speed_fade = 1.0f;	

	/// <summary>
	/// Closed outline of a one-cell block. It has five points, and the last repeats the first. The
	/// square runs from -31.85 to 31.85 on both axes, so it is 63.7 wide, which is 1.3 narrower
	/// than a 65 cell.
	/// </summary>
	public Vector2[] block_verts1x1 = { new Vector2(-BSZ,-BSZ),new Vector2(-BSZ,BSZ),new Vector2(BSZ,BSZ),new Vector2(BSZ,-BSZ),new Vector2(-BSZ,-BSZ) };
	/// <summary>
	/// Same five-point length as block_verts1x1. Each entry is ±CZ (±13) on each axis, with the
	/// signs pointing back toward the centre from each matching corner.
	/// </summary>
	public Vector2[] block_corner1x1 = { new Vector2(CZ,CZ),new Vector2(CZ,-CZ),new Vector2(-CZ,-CZ),new Vector2(-CZ,CZ),new Vector2(CZ,CZ) };

	/// <summary>
	/// Two-by-two outline, extended by one GRID_SZ to the right and downward. x runs from -31.85 to
	/// 96.85 and y from -96.85 to 31.85, giving 128.7 = 2*65 - 1.3 on each side.
	/// </summary>
	public Vector2[] block_verts2x2 = { new Vector2(-BSZ,-(BSZ+GRID_SZ)),new Vector2(-BSZ,BSZ), new Vector2(BSZ+GRID_SZ,BSZ),    new Vector2(BSZ+GRID_SZ,-(BSZ+GRID_SZ)),new Vector2(-BSZ,-(BSZ+GRID_SZ)) };
	public Vector2[] block_verts2x1 = { new Vector2(-BSZ,-BSZ),new Vector2(-BSZ,BSZ), new Vector2(BSZ+GRID_SZ,BSZ),    new Vector2(BSZ+GRID_SZ,-BSZ),new Vector2(-BSZ,-BSZ) };
	/// <summary>
	/// Three-wide outline, extended by GRID_SZ on both left and right. x runs from -96.85 to 96.85,
	/// a width of 193.7 = 3*65 - 1.3.
	/// </summary>
	public Vector2[] block_verts3x1 = { new Vector2(-(BSZ+GRID_SZ),-BSZ),new Vector2(-(BSZ+GRID_SZ),BSZ), new Vector2(BSZ+GRID_SZ,BSZ),    new Vector2(BSZ+GRID_SZ,-BSZ),new Vector2(-(BSZ+GRID_SZ),-BSZ) };
	public Vector2[] block_verts1x2 = { new Vector2(-BSZ,-(BSZ+GRID_SZ)),new Vector2(-BSZ,BSZ), new Vector2(BSZ,BSZ),    new Vector2(BSZ,-(BSZ+GRID_SZ)),new Vector2(-BSZ,-(BSZ+GRID_SZ)) };
	public Vector2[] block_verts1x3 = { new Vector2(-BSZ,-(BSZ+GRID_SZ)),new Vector2(-BSZ,BSZ+GRID_SZ), new Vector2(BSZ,BSZ+GRID_SZ),    new Vector2(BSZ,-(BSZ+GRID_SZ)),new Vector2(-BSZ,-(BSZ+GRID_SZ)) };

		                        
	/// <summary>
	/// The L outlines have seven points, including the closing repeat of the first. Each one adds a
	/// cell on two sides of the centre cell by stepping out by GRID_SZ, with an inner corner at
	/// ±BSZ.
	/// </summary>
	public Vector2[] block_vertsL1 = { new Vector2(-(BSZ+GRID_SZ),-BSZ),new Vector2(-(BSZ+GRID_SZ),BSZ), new Vector2(-BSZ,BSZ),    new Vector2(-BSZ,BSZ+GRID_SZ), new Vector2(BSZ,BSZ+GRID_SZ), new Vector2(BSZ,-BSZ), new Vector2(-(BSZ+GRID_SZ),-BSZ) };
	/// <summary>
	/// Seven entries to match block_vertsL1 one for one. The L2 to L4 corner tables pair the same
	/// way with their vertex lists.
	/// </summary>
	public Vector2[] block_cornerL1 = { new Vector2(CZ,CZ),new Vector2(CZ,-CZ), new Vector2(CZ,-CZ),    new Vector2(CZ,-CZ), new Vector2(-CZ,-CZ), new Vector2(-CZ,CZ), new Vector2(CZ,CZ) };

	public Vector2[] block_vertsL2 = { new Vector2(-BSZ,-BSZ),new Vector2(-BSZ,BSZ+GRID_SZ), new Vector2(BSZ,BSZ+GRID_SZ),    new Vector2(BSZ,BSZ), new Vector2(BSZ+GRID_SZ,BSZ), new Vector2(BSZ+GRID_SZ,-BSZ), new Vector2(-BSZ,-BSZ) };
	public Vector2[] block_cornerL2 = { new Vector2(CZ,CZ),new Vector2(CZ,-CZ), new Vector2(-CZ,-CZ),    new Vector2(-CZ,-CZ), new Vector2(-CZ,-CZ), new Vector2(-CZ,CZ), new Vector2(CZ,CZ) };

	public Vector2[] block_vertsL3 = { new Vector2(-(BSZ+GRID_SZ),-BSZ),new Vector2(-(BSZ+GRID_SZ),BSZ), new Vector2(BSZ,BSZ),    new Vector2(BSZ,-(BSZ+GRID_SZ)), new Vector2(-BSZ,-(BSZ+GRID_SZ)), new Vector2(-BSZ,-BSZ), new Vector2(-(BSZ+GRID_SZ),-BSZ) };
	public Vector2[] block_cornerL3 = { new Vector2(CZ,CZ),new Vector2(CZ,-CZ), new Vector2(-CZ,-CZ),    new Vector2(-CZ,CZ), new Vector2(CZ,CZ), new Vector2(CZ,CZ), new Vector2(CZ,CZ) };

	public Vector2[] block_vertsL4 = { new Vector2(-BSZ,-(BSZ+GRID_SZ)),new Vector2(-BSZ,BSZ), new Vector2(BSZ+GRID_SZ,BSZ),    new Vector2(BSZ+GRID_SZ,-BSZ), new Vector2(BSZ,-BSZ), new Vector2(BSZ,-(BSZ+GRID_SZ)), new Vector2(-BSZ,-(BSZ+GRID_SZ)) };
	public Vector2[] block_cornerL4 = { new Vector2(CZ,CZ),new Vector2(CZ,-CZ), new Vector2(-CZ,-CZ),    new Vector2(-CZ,CZ), new Vector2(-CZ,CZ), new Vector2(-CZ,CZ), new Vector2(CZ,CZ) };


	/// <summary>
	/// Both score tables hold MAX_SCORES (20) ints. That constant is declared further down, which
	/// const declarations allow.
	/// </summary>
	public int[] scores_nrml = new int[MAX_SCORES];
	public int[] scores_spd = new int[MAX_SCORES];
	
	// Atlases, fonts file IDs.

	public const float BSZ = 31.85f;
	public const float CZ = 13.0f;

	/// <summary>
	/// NUM_ATLASES and NUM_FONTS are both 1. Only a single atlas and a single font are counted.
	/// </summary>
	public GameAtlas[] atlas;
	public GameAtlas cur_atlas;
	private const int NUM_ATLASES=1;

	public FontInfo[] font;
	public FontInfo cur_font;
	private const int NUM_FONTS=1;

	// Render buffers for in-Unity rendering.
	
	public Vector3[] vertices;
	public Vector2[] UVs;
	public Color[] colors;
	public int numTotalQuads=0;

	public int quadIndex;
	public float z_offset = 0.0f;

	private UnityRenderLayer url_drawing;
	private const float STRING_OFFSETX = 0.135f;
	private const float STRING_OFFSETY = 1.38f;

	// Convenience globals. These are added to soon after RGame creation.
	
	public const int ARC360_SEGMENTS = 32;
	/// <summary>
	/// One step of a 32-segment circle: 2π/32 ≈ 0.196 radians.
	/// </summary>
	public const float DEGREES_ARC360 = (2.0f*Mathf.PI)/ARC360_SEGMENTS;

	public const int ARC360_SEGMENTS2 = 64;
	/// <summary>
	/// Finer 64-segment step: 2π/64 ≈ 0.098 radians.
	/// </summary>
	public const float DEGREES_ARC3602 = (2.0f*Mathf.PI)/ARC360_SEGMENTS2;

	public const int ARC90_SEGMENTS = 8;
	public const float DEGREES_ARC90 = (2.0f*Mathf.PI)/ARC360_SEGMENTS;

	/// <summary>
	/// HSB hues of 0, 0.33 and 0.66 at full saturation and brightness give red, green and blue. The
	/// greys below use zero saturation, with brightness 1, 0.6 and 0.
	/// </summary>
	public Color C_red = HSBColor.ConvertToColor(0.0f,1.0f,1.0f);
	public Color C_green = HSBColor.ConvertToColor(0.33f,1.0f,1.0f);
	public Color C_blue = HSBColor.ConvertToColor(0.66f,1.0f,1.0f);

	public Color C_white = HSBColor.ConvertToColor(0.0f,0.0f,1.0f);
	public Color C_gray = HSBColor.ConvertToColor(0.0f,0.0f,0.6f);
	public Color C_black = HSBColor.ConvertToColor(0.0f,0.0f,0.0f);
	
	/// <summary>
	/// Every palette slot from here to C_danger2 starts as black (0,0,0).
	/// </summary>
	public Color C_bg = new Color(0.0f,0.0f,0.0f);
	public Color C_alt0 = new Color(0.0f,0.0f,0.0f);
	public Color C_alt1 = new Color(0.0f,0.0f,0.0f);
	public Color C_alt2 = new Color(0.0f,0.0f,0.0f);
	public Color C_alt3 = new Color(0.0f,0.0f,0.0f);
	public Color C_alt4 = new Color(0.0f,0.0f,0.0f);
	public Color C_alt5 = new Color(0.0f,0.0f,0.0f);
	public Color C_alt6 = new Color(0.0f,0.0f,0.0f);
	public Color C_alt7 = new Color(0.0f,0.0f,0.0f);
	
	public Color C_ui0 = new Color(0.0f,0.0f,0.0f);
	public Color C_ui1 = new Color(0.0f,0.0f,0.0f);
	public Color C_ui2 = new Color(0.0f,0.0f,0.0f);
	public Color C_ui3 = new Color(0.0f,0.0f,0.0f);
	public Color C_ui4 = new Color(0.0f,0.0f,0.0f);
	public Color C_ui5 = new Color(0.0f,0.0f,0.0f);
	public Color C_ui6 = new Color(0.0f,0.0f,0.0f);
	public Color C_ui7 = new Color(0.0f,0.0f,0.0f);
	
	public Color C_hi1 = new Color(0.0f,0.0f,0.0f);
	public Color C_hi2 = new Color(0.0f,0.0f,0.0f);
	public Color C_hi3 = new Color(0.0f,0.0f,0.0f);
	public Color C_hi4 = new Color(0.0f,0.0f,0.0f);
	public Color C_hi5 = new Color(0.0f,0.0f,0.0f);

	public Color C_danger1 = new Color(0.0f,0.0f,0.0f);
	public Color C_danger2 = new Color(0.0f,0.0f,0.0f);

	public float music_fade = 1.0f;
	public float music_fade_speed = 2.0f;
	public float music_volume = 1.0f;

	/// <summary>
	/// Both track indexes start at -1. last_sample_pos uses the same initial value.
	/// </summary>
	public int music_track_playing = -1;
	public int music_track_next = -1;

	public int last_sample_pos = -1;

	public bool slow_frametime = false;

	// Precomputed angle constants.
	
	public const float DEGREES_360 = 2.0f*Mathf.PI;
	public const float DEGREES_270 = (3.0f/4.0f)*DEGREES_360;
	public const float DEGREES_180 = (2.0f/4.0f)*DEGREES_360;
	public const float DEGREES_135 = (3.0f/8.0f)*DEGREES_360;
	public const float DEGREES_120 = (1.0f/3.0f)*DEGREES_360;
	public const float DEGREES_90 =  (1.0f/4.0f)*DEGREES_360;
	public const float DEGREES_60 =  (1.0f/6.0f)*DEGREES_360;
	public const float DEGREES_45 =  (1.0f/8.0f)*DEGREES_360;
	public const float DEGREES_30 =  (1.0f/12.0f)*DEGREES_360;
	public const float DEGREES_22_5 =  (1.0f/16.0f)*DEGREES_360;
	public const float DEGREES_15 =  (1.0f/24.0f)*DEGREES_360;
	public const float DEGREES_1 =  (1.0f/360.0f)*DEGREES_360;
	/// <summary>
	/// Evaluates to 0.
	/// </summary>
	public const float DEGREES_0 =   0.0f * Mathf.PI;

	// Player profile variables.
	
	public const int MAX_SCORES = 20;

	public bool mouse_locked = false;

	// Mouse input.

	public bool mouse_moved = false;
	public Vector2 mouse_position;

	public RaycastHit raycast_hit; 

	public float pulse0;
	public float pulse_out0=0.0f;
	public float pulse;
	public float pulse_out=0.0f;
	public float pulse2;
	public float pulse_out2=0.0f;
	public float pulse4;
	public float pulse_out4=0.0f;

	public bool pause_hide = false;
	public bool running_slow = false;
	public int frame_counter_2=0;
	public int frame_counter_3=0;

	// Global states and params. This is getting cluttered, should be (and is) in a lot of other places.

	public Achievements achievements;

	public bool paused = false;

	public int option_volume_sfx;
	public int option_volume_music;

	public int option_brightness;

	public int ss_trigger_cnt=0;
	public bool ss_delayed = false;
	public bool ss_mode = false;
	public bool purchase_attempt = false;
		
	public bool music_fade_out=false;

	/// <summary>
	/// target_color_switch_score starts at 9999999, far above the 2000 step held in COLOR_SWITCH.
	/// </summary>
	public const int COLOR_SWITCH = 2000;
	public int target_color_switch_score=9999999;

	public const int AD_SKIP_LIMIT = 20;

	public bool gif_export_started = false;

	public int last_played_doy = 0;
	public int last_score_increase = 0;
	
	public bool was_in_danger2=false;
	public bool was_in_danger=false;
	
	public bool popup_shadow = false;

	public float wfx_cycle = 0.0f;
	public float wfx_str = 0.0f;
	public const float WFX_RANGE = 5.0f;

	// The many particle and ring managers

	public ParticleManager pm_back;
	public ParticleManager pm_front;
	public ParticleManager pm_add;

	public RingManager pm_ring;
	public RingManager pm_ring_add;

	public UIManager ui_front;

	public RCamera camera;

	public UnityAudioLayer audio;

	public UnityManager game_manager;

	// Grid

	public Grid grid;

	public const int NUM_MAPS=1;
	public int cur_map_idx = 0;

	// State of the game in general

	public GameState game_state;
	public GameState next_game_state;

	public int menu_state;
	public float menu_timer=0.0f;
	public int advance_blocks=0;
	public int advance_score=0;
	public int advance_diff=0;
	/// <summary>
	/// These four arrays each hold six entries. Index 3, for example, gives a start score of 2000,
	/// 1200 blocks, the label "HIGH" and difficulty 2. Index 5 gives 6000, 4500, "MAX" and 2.
	/// </summary>
	public int[] advance_start_score = { 0 , 1000 , 1000, 2000, 2000, 6000 } ;
	public int[] advance_start_blocks = { 0 , 600 , 700, 1200, 1400, 4500 } ;
	public string[] advance_start_diff = { "LOW" , "MEDIUM" , "MEDIUM", "HIGH", "HIGH", "MAX" } ;
	public int[] advance_start_difficulty = { 0 , 1 , 1, 2, 2, 2 } ;
	
	public GameplayState gameplay_state;
	public float gameplay_timer = 0.0f;
	
	public int micro_state;

	public int menu_selection = 0;
	public int menu_ui = -1;
	public int mouse_menu_selection = 0;
	public bool menu_use_mouse = true;

	public int save_slot = 0;

	public bool load_data = false;
		
	public bool speed_mode;
	public bool speed_unlocked;

	public bool low_power_mode;
	public bool randomize_colors;
	public bool randomize_tracks;
	public bool new_game;
	public bool can_continue=false;

	public int random_prev_color1 = -1;
	public int random_prev_color2 = -1;
	public int random_prev_track1 = -1;
	public int random_prev_track2 = -1;
	
	public bool use_local = true;

	/// <summary>
	/// Nine flags, one per tutorial slot, all false at start.
	/// </summary>
	public bool[] tut_shown = new bool[9];

	public const float FADE_TIME = 0.5f;
	public const int BACK_INDEX = 9;
	
	/// <summary>
	/// Static, so these four edges are shared by every RGame instance rather than owned by one.
	/// They start at 0.
	/// </summary>
	public static float UI_TOP = 0;
	public static float UI_BOTTOM = 0;
	public static float UI_LEFT = 0;
	public static float UI_RIGHT = 0;

	public int ad_bonuses = 0;
	public const int AD_BONUS_LIMIT = 99999;

	public const float AD_TIMER = 270.0f;

	/// <summary>
	/// Starts at AD_MOVE_TIMER_MIN (10). The count-down value below starts at AD_MOVE_COUNT (5).
	/// </summary>
	public int ad_timer_moves = AD_MOVE_TIMER_MIN;
	public const int AD_MOVE_TIMER_MIN = 10;
	public const int AD_MOVE_COUNT = 5;
	
	// Particle fader

	public float particle_fade = 1.0f;

	public bool slowdown = false;
	public float slowdown_filter = 0.0f;
	public float slowmo_timer = 0.0f;
	public float slowdown_amount = 1.0f;
	public float slowdown_goal = 0.3f;

	public bool game_over_filter_on = false;
	public float game_over_filter = 0.0f;

	public const int ULTIMATE_GEMS = 50;
	public const int NORMAL_GEMS = 10;

	public int row_step;
	public float pulse_wave;
	
	public int bg_color=0;
	public float bg_flash=0.0f;
	public float combo_flash = 0.0f;
	
	public bool watching_complete = false;
	public bool watching_skipped = false;
	
	public IAPStatus iap_status;

	public TutorialState tutorial_state;
	
	public bool opened_newsletter = false;
	public bool first_share = false;

	public bool easy_mode = false;
	
	public int lower_line_move_count = 0;
	
	public int game_score = 0;

	public int best_score_normal = 0;
	public int best_score_speed = 0;
	public bool new_best_score = false;

	public int prev_score = 0;
	public float score_flash = 0;
	public string ss_name = "";
	
	public const float POPUP_OFFSET = -300;
	public float TOP_OFFSET = 300.0f;
	public float SIDE_OFFSET = 460.0f;

	public int game_gems = 0;
	public float gem_flash = 0;

	public int game_skips = 0;
	public float skip_flash = 0;

	public int difficulty;
	public int sub_difficulty=0;

	public bool danger_of_dying = false;
	public float danger_fade = 0;
	
	public bool show_drop_button = false;
	public float drop_button_fade = 0;
	
	/// <summary>
	/// Six rank costs rising from 0 to 10000.
	/// </summary>
	public int[] rank_cost = new int[] { 0 , 500 , 1200 , 2500 , 5000 , 10000 };

	public GameRank game_rank;

	/// <summary>
	/// Five entries each. Slot 0 is unlocked with cost 0, and slots 1 to 4 start locked at 200
	/// each. cp_active starts on slot 0.
	/// </summary>
	public bool[] cp_unlocked = new bool[] {true,false,false,false,false};
	public int[] cp_cost = new int[] { 0 , 200 , 200 , 200 , 200 } ;
	public int cp_active = 0;

	/// <summary>
	/// Same layout as the cp tables: slot 0 is free and unlocked, and the other four cost 200.
	/// </summary>
	public bool[] mt_unlocked = new bool[] {true,false,false,false,false};
	public int[] mt_cost = new int[] { 0 , 200 , 200 , 200 , 200 } ;
	public int mt_active = 0;

	public bool has_unlocked_something = false;
	
	public float share_flash = 0;
	public bool share_flashing = false;

	public int grid_mousex;
	public int grid_mousey;

	public int mouse_diff_posx;
	public bool mouse_highlighting = false;
	public float mouse_first_posx;
	public int total_movex;
	
	public bool loaded_session = false;
	public bool no_particles_effects = false;

	public float mouse_gx;
	public float mouse_gy;
		
		public float ad_timer=0;
		public float ad_flash=0;
		public bool countdown_showing=false;
		public float ad_after_timer=0;
		public int ad_countdown_moves = AD_MOVE_COUNT;

		/// <summary>
		/// Four slot flags, all false at start.
		/// </summary>
		public bool[] popup_slot = new bool[4];
		
		public int game_session_gems = 0;
		public bool gems_doubled = false;

		public bool show_game_over_rate = false;
		public bool game_over_rate_used = false;
		private int move_count_no_lower = 0;
	public int game_over_rate_count = 2;
	
	public int save_version;
	public GridSave grid_save_main;
	public GridSave grid_save_speed;

	// Input handler.
	
	public Vector2 mouse_pos;
	public int mouse_frames;
	public bool mouse_up;

	public Vector2 raw_touch_pos;
	public int touch_frames;
	public bool touch_up;

	public int count_select;
	public bool select_up;

	public Vector2 screen_size;

	/// <summary>
	/// Equals (0, 20): Vector2.up is (0,1), scaled by 20.
	/// </summary>
	public Vector2 POPUP_CENTER = Vector2.up*20;

	public bool autoupdate_grid = true;

	public bool start_new_session = true;
	/// <summary>
	/// move_timer starts at 7.5, and the integer warning threshold is 10.
	/// </summary>
	public float move_timer = 7.5f;
	public int move_timer_warning = 10;
	
	// MicroStar particles.

	public const int MAX_MSP=40;
	/// <summary>
	/// The constructor replaces this array with a new one of the same size.
	/// </summary>
	public MSParticle[] msp = new MSParticle[MAX_MSP];
	/// <summary>
	/// breaker_offset builds its ±10 offsets from this constant.
	/// </summary>
	public const float BOSZ=10.0f;
	/// <summary>
	/// Four offsets of ±BOSZ on each axis, one per quadrant.
	/// </summary>
	public Vector2[] breaker_offset = { new Vector2(-BOSZ,-BOSZ),new Vector2(-BOSZ,BOSZ),new Vector2(BOSZ,-BOSZ),new Vector2(BOSZ,BOSZ) };

	public string[] google_lb = { "YOUR_LEADERBOARD_ID_1" , "YOUR_LEADERBOARD_ID_2" };
	public string[] google_ach = { "YOUR_ACHIEVEMENT_ID_1","YOUR_ACHIEVEMENT_ID_2","YOUR_ACHIEVEMENT_ID_3","YOUR_ACHIEVEMENT_ID_4","YOUR_ACHIEVEMENT_ID_5",
	                               "YOUR_ACHIEVEMENT_ID_6","YOUR_ACHIEVEMENT_ID_7","","","YOUR_ACHIEVEMENT_ID_8" };

	public Texture2D ss_tex=null;
	
	public string share_platform_string = "#Slydris2 from @ralvelia is available now on Android: https://play.google.com/store/apps/details?id=com.ralvelia.slydris2";

	public GamePlatform platform;

	public bool game_services_active = false;
	public bool sign_in_tried = false;
	
	/// <summary>
	/// gm must be non-null, because audio_layer_script is read from it a few lines down.
	/// game_manager is stored first so the initialiser calls and that read can reach it.
	/// </summary>
	public RGame(UnityManager gm) {
		game_manager = gm;
	
		InitUISizes();

		InitGameServices();
		
		audio = game_manager.audio_layer_script;

		// Capacity is 500. The front and additive managers get 3000 each.
		pm_back = new ParticleManager(this,500);
		pm_front = new ParticleManager(this,3000);
		pm_add = new ParticleManager(this,3000);

		// Both ring managers are created with 400, and each receives this RGame, as the particle
		// managers do.
		pm_ring = new RingManager(this,400);
		pm_ring_add = new RingManager(this,400);

		// The camera and grid are built before the UI, so both already exist when ui_front is
		// initialised.
		camera = new RCamera(this);
		
		grid = new Grid(this);

		// Every one of the 40 slots gets its own MSParticle, so no entry in msp is left null.
		msp = new MSParticle[MAX_MSP];
		for(int n=0;n<MAX_MSP;++n) {
			msp[n] = new MSParticle();
		}
		
		// The UI is created and then initialised with UIManager.MAIN_MENU.
		ui_front = new UIManager(this);
		ui_front.Initialize(UIManager.MAIN_MENU);

		// Runs after every manager, the camera, the grid and the UI exist.
		InitializeGlobals();
		
		// Pause is cleared as the last constructor step, after InitializeGlobals has run.
		paused = false;
		
	}
	
	/// <summary>
	/// These two flags are declared after the constructor but, as field initialisers, still run
	/// before its body. They start as false and true.
	/// </summary>
	public bool ultimate_mode = false;

	public bool debug_show_occupied = true;

}

} // end namespace
