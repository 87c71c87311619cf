using UnityEngine;

namespace Ralvelia
{
	/// <summary>
	/// One draw layer: the buffers RGame writes quads into between StartDrawing and EndDrawing,
	/// and the mesh they are handed to. Layers draw in the order they are created.
	/// </summary>
	public class UnityRenderLayer
	{
		public int atlas_index;
		public int MXnumQuads;
		public Vector3[] MXvertices;
		public Vector2[] MXUVs;
		public Color[] MXcolors;
		public int[] MXtriangles;
		public int drawn_quads = -1;
		public Mesh mesh;

		public UnityRenderLayer(int atlas_index, int num_quads)
		{
			this.atlas_index = atlas_index;
			MXnumQuads = num_quads;
			MXvertices = new Vector3[num_quads * 4];
			MXUVs = new Vector2[num_quads * 4];
			MXcolors = new Color[num_quads * 4];

			// Corners 0 left/low, 1 left/high, 2 right/high, 3 right/low: two clockwise triangles.
			MXtriangles = new int[num_quads * 6];
			for(int q = 0; q < num_quads; q++)
			{
				MXtriangles[q * 6] = q * 4;
				MXtriangles[q * 6 + 1] = q * 4 + 1;
				MXtriangles[q * 6 + 2] = q * 4 + 2;
				MXtriangles[q * 6 + 3] = q * 4;
				MXtriangles[q * 6 + 4] = q * 4 + 2;
				MXtriangles[q * 6 + 5] = q * 4 + 3;
			}

			mesh = new Mesh();
			EndDrawing(0);
		}

		/// <summary>
		/// Only the first quads quads become triangles; the rest of the buffer stays hidden.
		/// </summary>
		public void EndDrawing(int quads)
		{
			mesh.vertices = MXvertices;
			mesh.uv = MXUVs;
			mesh.colors = MXcolors;

			if(quads != drawn_quads)
			{
				mesh.triangles = new int[quads * 6];
				System.Array.Copy(MXtriangles, mesh.triangles, quads * 6);
				drawn_quads = quads;
			}
		}
	}
}
