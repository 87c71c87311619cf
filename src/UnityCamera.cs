using UnityEngine;

namespace Ralvelia
{
	/// <summary>
	/// Render settings of one colour palette.
	/// </summary>
	public class SRSettings
	{
		public Color clear_color;
	}

	public class UnityCamera : MonoBehaviour
	{
		// Half the view in game units: a 720 x 1280 portrait screen, 1 unit = 1 pixel.
		public const float WIDTH = 360.0f;
		public const float HEIGHT = 640.0f;

		public Vector2 offset;

		public void SetSRSettings(SRSettings s)
		{
			Camera.main.backgroundColor = s.clear_color;
		}

		/// <summary>
		/// Moves the camera by offset, in mesh space.
		/// </summary>
		public void Update()
		{
			Vector3 p = Camera.main.transform.position;
			p.x = offset.x;
			p.y = offset.y;
			Camera.main.transform.position = p;
		}
	}

	public class RCamera
	{
		public RGame game;
		public float shake;
		public Vector2 offset;

		// Shake strength lost per second, and units of offset per unit of strength.
		public const float SHAKE_DECAY = 4.0f;
		public const float SHAKE_RANGE = 3.0f;

		public RCamera(RGame g)
		{
			game = g;
		}

		/// <summary>
		/// add stacks the strength on the current shake; otherwise the stronger shake wins.
		/// </summary>
		public void PlayShake(CameraShakeType type, float strength, bool add)
		{
			if(add)
			{
				shake += strength;
			}
			else
			{
				shake = Mathf.Max(shake, strength);
			}
		}

		public void Update()
		{
			shake = Mathf.Max(0.0f, shake - RGame.FRAMETIME_ACTUAL * SHAKE_DECAY);
			offset = new Vector2(Random.Range(-1.0f, 1.0f), Random.Range(-1.0f, 1.0f)) * (shake * SHAKE_RANGE);
			game.game_manager.camera_script.offset = offset;
		}
	}
}
