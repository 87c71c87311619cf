/*
 * Checks the game's audio through the same frame-stepping Sim. It covers track switching with a
 * timed fade, shuffled tracks, volume levels and the sound cooldown. It also checks the palette
 * switch that fires at a score threshold and the camera shake that goes with it.
 */
using UnityEngine;
using Xunit;

namespace Ralvelia.Tests
{
	public class MusicTests
	{
		[Fact]
		public void TheMenuTrackFadesIntoTheChosenGameplayTrack()
		{
			var sim = Sim.Returning();
			var audio = sim.game.audio;
			// On a returning start the menu plays track 0 at volume 0.75.
			Assert.Equal(0, audio.current_track);
			Assert.True(audio.music_source.isPlaying);
			Assert.Equal(0.75f, audio.music_source.volume, 3);

			// Worked fade: gameplay track 2 is chosen and play is pressed. At 0.75 s the fade is
			// below 1 and track 0 still plays. By 1.5 s current_track is 3, one more than
			// mt_active. A second later the fade is back at 1 and the volume at 0.75.
			sim.game.mt_active = 2;
			sim.Press(0).Wait(0.75f);
			Assert.True(sim.game.music_fade < 1f);
			Assert.Equal(0, audio.current_track);
			sim.Wait(0.75f);
			Assert.Equal(3, audio.current_track);
			sim.Wait(1);
			Assert.Equal(1f, sim.game.music_fade);
			Assert.Equal(0.75f, audio.music_source.volume, 3);
		}

		[Fact]
		public void AnInstantSwitchKeepsPlayingTheNewTrack()
		{
			var sim = Sim.Returning();
			// With the fade at 0 and the instant flag set, track 4 plays, and the fade and volume
			// recover within a second.
			sim.game.music_fade = 0f;
			sim.game.PlayMusicTrack(4, true);
			sim.Wait(1);
			Assert.Equal(4, sim.game.audio.current_track);
			Assert.Equal(1f, sim.game.music_fade);
			Assert.True(sim.game.audio.music_source.volume > 0.5f);
		}

		[Fact]
		public void ShuffledTracksMoveOnToAnotherTrack()
		{
			var sim = Sim.Returning();
			sim.game.randomize_tracks = true;
			sim.game.mt_active = 0;
			// With shuffle on, starting play moves mt_active off 0 and plays track mt_active + 1.
			// random_prev_track1 records the track that was left.
			sim.Press(0).Wait(3);
			Assert.NotEqual(0, sim.game.mt_active);
			Assert.Equal(sim.game.mt_active + 1, sim.game.audio.current_track);
			Assert.Equal(0, sim.game.random_prev_track1);
		}

		[Fact]
		public void MusicAndSoundLevelsSetTheVolumes()
		{
			var sim = Sim.Returning();
			sim.game.option_volume_music = 0;
			sim.game.option_volume_sfx = 2;
			sim.game.ResetSound();
			// Worked levels: music level 0 gives volume 0 and sound level 2 gives 0.5. Music level
			// 1 then gives 0.25. Each takes effect one frame after ResetSound.
			sim.Frames(1);
			Assert.Equal(0f, sim.game.audio.music_source.volume);
			Assert.Equal(0.5f, sim.game.audio.sound_volume);
			sim.game.option_volume_music = 1;
			sim.game.ResetSound();
			sim.Frames(1);
			Assert.Equal(0.25f, sim.game.audio.music_source.volume, 3);
			// A second call at the same instant is refused, so the cooldown blocks repeats.
			Assert.True(sim.game.PlaySoundCooldown(SoundEffect.MENU_DENY, 1f, 0f, 1f));
			Assert.False(sim.game.PlaySoundCooldown(SoundEffect.MENU_DENY, 1f, 0f, 1f));
		}

		[Fact]
		public void AScoreSwitchChangesThePaletteWithAShakeThatDiesAway()
		{
			var sim = Sim.Returning();
			sim.game.randomize_colors = true;
			// A score one past target_color_switch_score triggers a switch. The palette changes,
			// the target rises by COLOR_SWITCH and the clear colour follows. The shake starts on
			// the next frame and is back at zero, with camera x at 0, within a second.
			sim.game.game_score = sim.game.target_color_switch_score + 1;
			int target = sim.game.target_color_switch_score;
			int palette = sim.game.cp_active;
			sim.game.MaybeRandomizeColors();
			Assert.NotEqual(palette, sim.game.cp_active);
			Assert.Equal(target + RGame.COLOR_SWITCH, sim.game.target_color_switch_score);
			Assert.Equal(sim.manager.srs[sim.game.cp_active].clear_color, Camera.main.backgroundColor);
			sim.Frames(1);
			Assert.True(sim.game.camera.shake > 0f);
			sim.Wait(1);
			Assert.Equal(0f, sim.game.camera.shake);
			Assert.Equal(0f, Camera.main.transform.position.x);
		}
	}
}
