using UnityEngine;

namespace Ralvelia
{
	/// <summary>
	/// Sound cues and music. Cue ids are the SoundEffect values followed by the MusicCue values.
	/// Track 0 is the menu track, 1..5 the gameplay tracks (MusicTrack + 1). The clips are blank
	/// placeholders.
	/// </summary>
	public class UnityAudioLayer : MonoBehaviour
	{
		public float volume_fx = 1.0f;
		public bool music_enabled = true;
		public static float SOUND_VOLUME_MODIFIER = 1.0f;
		public static float MUSIC_VOLUME_MODIFIER = 1.0f;

		public const int NUM_TRACKS = (int)MusicTrack.COUNT + 1;
		public const int NUM_FX_SOURCES = 8;
		public const int SPECTRUM_SAMPLES = 64;
		public const int FREQUENCY = 44100;

		public int current_track = 0;
		public AudioSource music_source;
		public AudioClip[] music_clips;

		public AudioSource[] fx_sources;
		public int next_fx_source = 0;
		public AudioClip[] cue_clips;
		public float[] cue_time;

		// sound_volume and music_volume are the option levels; music_level is the game's fade.
		public float sound_volume = 1.0f;
		public float music_volume = 1.0f;
		public float music_level = 1.0f;
		public float music_pitch = 1.0f;

		public float[] samples = new float[SPECTRUM_SAMPLES];
		public float[] spectrum = new float[SPECTRUM_SAMPLES / 2];

		public UnityAudioLayer()
		{
			music_clips = new AudioClip[NUM_TRACKS];
			for(int i = 0; i < NUM_TRACKS; i++)
			{
				string name = (i == 0) ? "menu" : ((MusicTrack)(i - 1)).ToString().ToLower();
				music_clips[i] = AudioClip.Create(name, FREQUENCY * 90, 1, FREQUENCY, true);
			}
			music_source = new AudioSource();
			music_source.loop = true;
			music_source.clip = music_clips[current_track];

			cue_clips = new AudioClip[MusicCue.COUNT];
			cue_time = new float[MusicCue.COUNT];
			for(int i = 0; i < MusicCue.COUNT; i++)
			{
				cue_clips[i] = AudioClip.Create("cue" + i, FREQUENCY / 2, 1, FREQUENCY, false);
				cue_time[i] = -1000.0f;
			}
			fx_sources = new AudioSource[NUM_FX_SOURCES];
			for(int i = 0; i < NUM_FX_SOURCES; i++)
			{
				fx_sources[i] = new AudioSource();
			}
		}

		/// <summary>
		/// pitch is an offset from normal pitch: -0.2 plays at 0.8.
		/// </summary>
		public void PlayCue(int cue, float vol = 1.0f, float pitch = 0.0f)
		{
			AudioSource s = fx_sources[next_fx_source];
			next_fx_source = (next_fx_source + 1) % NUM_FX_SOURCES;

			s.clip = cue_clips[cue];
			s.volume = vol * sound_volume;
			s.pitch = 1.0f + pitch;
			s.Play();
			cue_time[cue] = Time.timeSinceLevelLoad;
		}

		public bool CanPlaySoundWithCooldown(int cue, float cooldown)
		{
			return Time.timeSinceLevelLoad - cue_time[cue] >= cooldown;
		}

		/// <summary>
		/// The same track keeps playing unless restart is set. With music off the track is
		/// remembered but not played.
		/// </summary>
		public void PlayMusic(int track, bool restart)
		{
			if(track == current_track && music_source.isPlaying && !restart)
			{
				return;
			}
			current_track = track;
			music_source.Stop();
			music_source.clip = music_clips[track];
			if(music_enabled)
			{
				music_source.Play();
			}
		}

		public void PlayCurrentTrack()
		{
			PlayMusic(current_track, true);
		}

		public void InitVolumeLevels()
		{
			sound_volume = volume_fx * SOUND_VOLUME_MODIFIER;
		}

		public void InitMusicVolume()
		{
			music_volume = (music_enabled ? 1.0f : 0.0f) * MUSIC_VOLUME_MODIFIER;
			music_source.volume = music_volume * music_level;
		}

		public void AdjustMusicVolume(float level)
		{
			music_level = level;
		}

		/// <summary>
		/// The game-over filter (0..1) slows the music down to 0.85 of its pitch.
		/// </summary>
		public void AdjustMusicFilter(float filter)
		{
			music_pitch = 1.0f - filter * 0.15f;
		}

		/// <summary>
		/// Magnitudes of a small DFT over the music samples around the play position.
		/// </summary>
		public void GetSpectrumData()
		{
			music_source.clip.GetData(samples, Mathf.Max(0, music_source.timeSamples - SPECTRUM_SAMPLES / 2));
			for(int k = 0; k < spectrum.Length; k++)
			{
				float re = 0.0f;
				float im = 0.0f;
				for(int n = 0; n < SPECTRUM_SAMPLES; n++)
				{
					float a = 2.0f * Mathf.PI * k * n / SPECTRUM_SAMPLES;
					re += samples[n] * Mathf.Cos(a);
					im -= samples[n] * Mathf.Sin(a);
				}
				spectrum[k] = Mathf.Sqrt(re * re + im * im) / SPECTRUM_SAMPLES;
			}
		}

		/// <summary>
		/// Once a frame: hands the music source its volume and pitch.
		/// </summary>
		public void UpdateAudio()
		{
			music_source.volume = music_volume * music_level;
			music_source.pitch = music_pitch;
		}
	}
}
