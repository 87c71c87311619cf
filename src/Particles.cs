/*
 * Fixed pools of particle and ring records: each manager creates all its slots once in its
 * constructor, and a slot counts as in use only while its alive flag is set. DestroyAll empties a
 * pool by clearing every alive flag, leaving the other fields as they were until the slot is
 * filled again.
 */
using UnityEngine;

namespace Ralvelia
{
	public class Particle
	{
		public bool alive;
		// A resizing particle shrinks with its alpha instead of fading.
		public bool resize;
		public Color color;
		public Vector2 position;
		public Vector2 scale;
		public float rotation;
		public int tex_index;
	}

	public class ParticleManager
	{
		public int MAX_PARTICLES;
		public Particle[] particle;

		public ParticleManager(RGame g, int max_particles)
		{
			MAX_PARTICLES = max_particles;
			particle = new Particle[MAX_PARTICLES];
			// Every slot gets an object up front, so any index below MAX_PARTICLES can be read or
			// written without a null check; max_particles 0 gives an empty pool.
			for(int i = 0; i < MAX_PARTICLES; i++)
			{
				particle[i] = new Particle();
			}
		}

		public void DestroyAll()
		{
			for(int i = 0; i < MAX_PARTICLES; i++)
			{
				particle[i].alive = false;
			}
		}
	}

	public class Ring
	{
		public bool alive;
		// A flashing ring draws color_flash for both colours.
		public bool flash;
		public Vector2 position;
		public float rotation;
		public float radius;
		public float thickness;
		public int segments;
		public Color color1, color2, color_flash;
		public int tex_index;
	}

	public class RingManager
	{
		public int MAX_RINGS;
		public Ring[] ring;

		public RingManager(RGame g, int max_rings)
		{
			MAX_RINGS = max_rings;
			ring = new Ring[MAX_RINGS];
			for(int i = 0; i < MAX_RINGS; i++)
			{
				ring[i] = new Ring();
			}
		}

		public void DestroyAll()
		{
			for(int i = 0; i < MAX_RINGS; i++)
			{
				ring[i].alive = false;
			}
		}
	}

	/// <summary>
	/// MicroStar particle slot; RGame fills msp with these.
	/// </summary>
	public class MSParticle
	{
	}
}
