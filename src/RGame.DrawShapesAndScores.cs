/*
 * Builds quad geometry for a 2D mesh by writing into the shared vertices, colors and UVs arrays,
 * then moves, rotates, scales or fades groups of quads already written, and keeps two descending
 * high-score lists. Each primitive writes four consecutive entries per quad starting at quadIndex
 * * 4, then advances quadIndex; it skips its work when the numTotalQuads budget would be exceeded.
 * Input positions are y-down, and each y is negated before it is stored, so the draw calls and the
 * PreviousQuads modifiers take coordinates in the same space. The modifiers act on quads from a
 * passed-in old_index up to quadIndex - 1, so a caller reads quadIndex before drawing a group and
 * passes that value afterwards.
 */
using UnityEngine;

namespace Ralvelia{
	public partial class RGame{

		/* -- Drawing Methods -- */

		/* -- Inverted Arc --*/
		public void DrawArc360Inverted(Vector2 position, float radius, float thickness, Color c, int tex_index){
			// Builds a ring of ARC360_SEGMENTS quads between inner radius r1 and outer radius r2,
			// with each quad spanning DEGREES_ARC360 of angle starting from 0, so the band is 2 *
			// thickness wide around radius. Example: radius 20 and thickness 3 give r1 = 17 and r2
			// = 23.
			float a1 = 0, sin1, sin2, cos1, cos2;
			int iiter = 0;
			float r1 = radius - thickness;
			float r2 = radius + thickness;

			sin1 = Mathf.Sin(a1);
			cos1 = Mathf.Cos(a1);
			
			// Drawing only happens when more than ARC360_SEGMENTS quads remain. With numTotalQuads
			// = 100 and ARC360_SEGMENTS = 32, quadIndex must be 67 or less.
			if(quadIndex >= numTotalQuads - ARC360_SEGMENTS){ //if run out of the space stop drawing
				return;
			}

			// Every UV takes the horizontal middle of the atlas region, so the texture is sampled
			// along one vertical column and only its y varies across the band: outer vertices get
			// left_top.y and inner ones get right_bottom.y.
			float x1 = (cur_atlas.left_top[tex_index].x + cur_atlas.right_bottom[tex_index].x)*0.5f;

			for(int i=0; i<ARC360_SEGMENTS; i++){

				// The previous step's end angle becomes this quad's start edge, so neighbouring
				// quads share edges exactly and each sine and cosine is computed once.
				sin2 = sin1;
				cos2 = cos1;
				
				// DEGREES_ARC360 is PI/16 (11.25 degrees) per segment. Sin feeds x and cos feeds y, so
				// angle 0 points to +y in vertex space and the angle grows towards +x.
				a1 = (i + 1) * DEGREES_ARC360;
				
				sin1 = Mathf.Sin(a1);
				cos1 = Mathf.Cos(a1);
				
				iiter = quadIndex * 4;
				
				// Vertex order per quad is 3 outer and 2 inner at the start angle, then 1 inner
				// and 0 outer at the end angle. Y uses -position.y because input positions are
				// y-down.
				vertices[iiter + 3].x = position.x + sin2 * r2;
				vertices[iiter + 3].y = -position.y + cos2 * r2;
				
				vertices[iiter + 2].x = position.x + sin2 * r1;
				vertices[iiter + 2].y = -position.y + cos2 * r1;
				
				vertices[iiter + 1].x = position.x + sin1 * r1;
				vertices[iiter + 1].y = -position.y + cos1 * r1;
				
				vertices[iiter].x = position.x + sin1 * r2;
				vertices[iiter].y = -position.y + cos1 * r2;
				
				// All four vertices take the current shared z_offset, so the caller sets the depth
				// before drawing.
				vertices[iiter].z = vertices[iiter + 1].z = vertices[iiter + 2].z = vertices[iiter + 3].z = z_offset;
				
				colors[iiter] = colors[iiter + 1] = colors[iiter + 2] = colors[iiter + 3] = c;	
				
				UVs[iiter].x = x1;
				UVs[iiter + 1].x = x1;
				UVs[iiter + 2].x = x1;
				UVs[iiter + 3].x = x1;

				UVs[iiter].y = cur_atlas.left_top[tex_index].y;
				UVs[iiter+1].y = cur_atlas.right_bottom[tex_index].y;
				UVs[iiter+2].y = cur_atlas.right_bottom[tex_index].y;
				UVs[iiter+3].y = cur_atlas.left_top[tex_index].y;
				
				quadIndex++;
			}
			
		}
		/* -- Segmented Inverted Arc --*/
		public void DrawArc360Segments(Vector2 position, float radius, float thickness, float rot_offset, Color c, int tex_index){
			// Same ring as DrawArc360Inverted, but it starts at rot_offset and only even-numbered
			// steps emit a quad, giving a dashed ring. Odd steps still advance the angle, so each
			// gap is as wide as a dash.
			float a1, sin1, sin2, cos1, cos2;
			int iiter = 0;
			float r1 = radius - thickness;
			float r2 = radius + thickness;
			
			a1 = rot_offset;
			sin1 = Mathf.Sin(a1);
			cos1 = Mathf.Cos(a1);
			
			// The room check reserves ARC360_SEGMENTS quads, although only the even steps write
			// one.
			if(quadIndex >= numTotalQuads - ARC360_SEGMENTS){ //if run out of the space stop drawing
				return;
			}

			for(int i=0; i<ARC360_SEGMENTS; i++){
				sin2 = sin1;
				cos2 = cos1;
				
				a1 = (i + 1) * DEGREES_ARC360 + rot_offset;
				
				sin1 = Mathf.Sin(a1);
				cos1 = Mathf.Cos(a1);
				
				if(i%2 == 0){
					iiter = quadIndex * 4;
					
					vertices[iiter + 3].x = position.x + sin2 * r2;
					vertices[iiter + 3].y = -position.y + cos2 * r2;
					
					vertices[iiter + 2].x = position.x + sin2 * r1;
					vertices[iiter + 2].y = -position.y + cos2 * r1;
					
					vertices[iiter + 1].x = position.x + sin1 * r1;
					vertices[iiter + 1].y = -position.y + cos1 * r1;
					
					vertices[iiter].x = position.x + sin1 * r2;
					vertices[iiter].y = -position.y + cos1 * r2;
					
					vertices[iiter].z = vertices[iiter + 1].z = vertices[iiter + 2].z = vertices[iiter + 3].z = z_offset;
					
					colors[iiter] = colors[iiter + 1] = colors[iiter + 2] = colors[iiter + 3] = c;	
					
					// Unlike the Inverted arcs, the full atlas width is mapped along the arc:
					// vertices 0 and 1 at the end angle get left_top.x, and vertices 2 and 3 at
					// the start angle get right_bottom.x.
					UVs[iiter].x = cur_atlas.left_top[tex_index].x;
					UVs[iiter + 1].x = cur_atlas.left_top[tex_index].x;
					UVs[iiter + 2].x = cur_atlas.right_bottom[tex_index].x;
					UVs[iiter + 3].x = cur_atlas.right_bottom[tex_index].x;
					
					UVs[iiter].y = cur_atlas.left_top[tex_index].y;
					UVs[iiter+1].y = cur_atlas.right_bottom[tex_index].y;
					UVs[iiter+2].y = cur_atlas.right_bottom[tex_index].y;
					UVs[iiter+3].y = cur_atlas.left_top[tex_index].y;
					
					quadIndex++;
				}
			}
		}
		/* -- Inverted Arc --*/
		public void DrawArc360Inverted2(Vector2 position, float radius, float thickness, Color c, int tex_index){
			// Same as DrawArc360Inverted, except that the quad count and the angle step come from
			// ARC360_SEGMENTS2 and DEGREES_ARC3602, in both the room check and the loop.
			float a1 = 0, sin1, sin2, cos1, cos2;
			int iiter = 0;
			float r1 = radius - thickness;
			float r2 = radius + thickness;

			sin1 = Mathf.Sin(a1);
			cos1 = Mathf.Cos(a1);
			
			if(quadIndex >= numTotalQuads - ARC360_SEGMENTS2){ //if run out of the space stop drawing
				return;
			}
			
			float x1 = (cur_atlas.left_top[tex_index].x + cur_atlas.right_bottom[tex_index].x)*0.5f;
			
			for(int i=0; i<ARC360_SEGMENTS2; i++){
				
				sin2 = sin1;
				cos2 = cos1;
				
				a1 = (i + 1) * DEGREES_ARC3602;
				
				sin1 = Mathf.Sin(a1);
				cos1 = Mathf.Cos(a1);
				
				iiter = quadIndex * 4;
				
				vertices[iiter + 3].x = position.x + sin2 * r2;
				vertices[iiter + 3].y = -position.y + cos2 * r2;
				
				vertices[iiter + 2].x = position.x + sin2 * r1;
				vertices[iiter + 2].y = -position.y + cos2 * r1;
				
				vertices[iiter + 1].x = position.x + sin1 * r1;
				vertices[iiter + 1].y = -position.y + cos1 * r1;
				
				vertices[iiter].x = position.x + sin1 * r2;
				vertices[iiter].y = -position.y + cos1 * r2;
				
				vertices[iiter].z = vertices[iiter + 1].z = vertices[iiter + 2].z = vertices[iiter + 3].z = z_offset;
				
				colors[iiter] = colors[iiter + 1] = colors[iiter + 2] = colors[iiter + 3] = c;	
				
				UVs[iiter].x = x1;
				UVs[iiter + 1].x = x1;
				UVs[iiter + 2].x = x1;
				UVs[iiter + 3].x = x1;
				
				UVs[iiter].y = cur_atlas.left_top[tex_index].y;
				UVs[iiter+1].y = cur_atlas.right_bottom[tex_index].y;
				UVs[iiter+2].y = cur_atlas.right_bottom[tex_index].y;
				UVs[iiter+3].y = cur_atlas.left_top[tex_index].y;
				
				quadIndex++;
			}
			
		}
		/* -- 90 Degree Arc --*/
		public void DrawArc90(Vector2 position, float radius, float a1, float thickness, Color c, int tex_index){
			// Draws ARC90_SEGMENTS quads starting at angle a1 in radians, measured the same way as
			// the full arcs, and steps by DEGREES_ARC90 for each quad.
			float angle, sin1, sin2, cos1, cos2;
			int iiter = 0;
			float r1 = radius - thickness;
			float r2 = radius + thickness;
			
			angle = a1;
			sin1 = Mathf.Sin(angle);
			cos1 = Mathf.Cos(angle);
			
			if(quadIndex >= numTotalQuads - ARC90_SEGMENTS){ //if run out of the space stop drawing
				return;
			}
			
			for(int i=0; i<ARC90_SEGMENTS; i++){
				
				sin2 = sin1;
				cos2 = cos1;
				
				angle = a1 + (i + 1) * DEGREES_ARC90;
				
				sin1 = Mathf.Sin(angle);
				cos1 = Mathf.Cos(angle);
				
				iiter = quadIndex * 4;
				
				vertices[iiter + 3].x = position.x + sin2 * r2;
				vertices[iiter + 3].y = -position.y + cos2 * r2;
				
				vertices[iiter + 2].x = position.x + sin2 * r1;
				vertices[iiter + 2].y = -position.y + cos2 * r1;
				
				vertices[iiter + 1].x = position.x + sin1 * r1;
				vertices[iiter + 1].y = -position.y + cos1 * r1;
				
				vertices[iiter].x = position.x + sin1 * r2;
				vertices[iiter].y = -position.y + cos1 * r2;
				
				vertices[iiter].z = vertices[iiter + 1].z = vertices[iiter + 2].z = vertices[iiter + 3].z = z_offset;
				
				colors[iiter] = colors[iiter + 1] = colors[iiter + 2] = colors[iiter + 3] = c;	
				
				// The texture runs along the arc in x and across the band in y. Inner vertices 1
				// and 2 get left_top.y and outer vertices 0 and 3 get right_bottom.y, which
				// reverses the full arcs' y mapping.
				UVs[iiter].x = cur_atlas.left_top[tex_index].x;
				UVs[iiter + 1].x = cur_atlas.left_top[tex_index].x;
				UVs[iiter + 2].x = cur_atlas.right_bottom[tex_index].x;
				UVs[iiter + 3].x = cur_atlas.right_bottom[tex_index].x;

				UVs[iiter + 2].y = cur_atlas.left_top[tex_index].y;
				UVs[iiter+3].y = cur_atlas.right_bottom[tex_index].y;
				UVs[iiter].y = cur_atlas.right_bottom[tex_index].y;
				UVs[iiter+1].y = cur_atlas.left_top[tex_index].y;
				
				quadIndex++;
			}
			
		}
		
		/* -- Ring with Variable Length --*/
		public void DrawRingArc(Vector2 position, float rotation, float radius, float thickness, float pinch, int segments, Color c1, Color c2, int tex_index){
			float a1, alpha1, alpha2, sin1, sin2, cos1, cos2;
			int iiter = 0;
			float r1 = radius - thickness;
			float r2 = radius + thickness;
			
			// The ring spans from rotation - segments * PI/16 to rotation + segments * PI/16,
			// drawn as 2 * segments quads. The starting edge alpha is 0 or 1 depending on how
			// segments compares with half of ARC360_SEGMENTS.
			a1 = rotation - segments * DEGREES_ARC360;
			if(segments < ARC360_SEGMENTS / 2){
				alpha1 = 0;	
			}
			else{
				alpha1 = 1f;
			}
			
			sin1 = Mathf.Sin(a1);
			cos1 = Mathf.Cos(a1);
			
			// The loop runs from -segments to segments - 1, which is exactly the 2 * segments
			// quads this check reserves.
			if(quadIndex >= numTotalQuads - segments*2){ //if run out of the space stop drawing
				return;
			}
			
			for(int i=-segments; i<segments; i++){				
				
				alpha2 = alpha1;
				sin2 = sin1;
				cos2 = cos1;	
				
				// With pinch above zero, the edge alpha falls linearly toward both ends and is
				// capped at 1 in the middle. Example with segments 4 and pinch 0.5: at i = -4 the
				// edge gets (1 - 0.75) / 0.5 = 0.5; at i = -1 it gets 1 / 0.5 = 2, capped to 1; at
				// i = 3 it gets 0, so the far end fades out. With pinch at zero or below, every
				// edge keeps the starting alpha.
				if(pinch > 0){
					alpha1 = Mathf.Min(1f, (1f - Mathf.Abs(((float)(i+1)/(float)segments)))/pinch);
				}	
				
				a1 = rotation + (i + 1) * DEGREES_ARC360;
				
				sin1 = Mathf.Sin(a1);
				cos1 = Mathf.Cos(a1);
			
				iiter = quadIndex * 4;
					
				vertices[iiter + 3].x = position.x + sin2 * r2;
				vertices[iiter + 3].y = -position.y + cos2 * r2;
				
				vertices[iiter + 2].x = position.x + sin2 * r1;
				vertices[iiter + 2].y = -position.y + cos2 * r1;
				
				vertices[iiter + 1].x = position.x + sin1 * r1;
				vertices[iiter + 1].y = -position.y + cos1 * r1;
				
				vertices[iiter].x = position.x + sin1 * r2;
				vertices[iiter].y = -position.y + cos1 * r2;
				
				vertices[iiter].z = vertices[iiter + 1].z = vertices[iiter + 2].z = vertices[iiter + 3].z = z_offset;
				
				// Outer vertices 0 and 3 take c1 and inner vertices 1 and 2 take c2, giving a
				// radial gradient. Alpha is then scaled per edge: vertices 0 and 1 at the end
				// angle by alpha1, and vertices 2 and 3 at the start angle by alpha2, so the fade
				// runs smoothly from quad to quad.
				colors[iiter + 0] = colors[iiter + 3] = c1;
				colors[iiter + 1] = colors[iiter + 2] = c2;
				
				colors[iiter + 0].a *= alpha1;
				colors[iiter + 1].a *= alpha1;
				colors[iiter + 2].a *= alpha2;
				colors[iiter + 3].a *= alpha2;
				
				UVs[iiter].x = cur_atlas.left_top[tex_index].x;
				UVs[iiter + 1].x = cur_atlas.left_top[tex_index].x;
				UVs[iiter + 2].x = cur_atlas.right_bottom[tex_index].x;
				UVs[iiter + 3].x = cur_atlas.right_bottom[tex_index].x;
				
				UVs[iiter + 2].y = cur_atlas.left_top[tex_index].y;
				UVs[iiter+3].y = cur_atlas.right_bottom[tex_index].y;
				UVs[iiter].y = cur_atlas.right_bottom[tex_index].y;
				UVs[iiter+1].y = cur_atlas.left_top[tex_index].y;
				
				quadIndex++;
			}
			
		}
		/* -- Ring with Variable Length --*/
		public void DrawRingVariable(Vector2 position, float rotation, float radius, float thickness, int segments, Color c1, Color c2, int tex_index){
			float a1, sin1, sin2, cos1, cos2;
			int iiter = 0;
			float r1 = radius - thickness;
			float r2 = radius + thickness;
			// Splits DEGREES_360 evenly over segments quads starting at rotation. Example:
			// segments 8 makes each quad cover an eighth of DEGREES_360. With segments 0 the float
			// division gives infinity, the loop does not run and nothing is drawn.
			float deg_arc = DEGREES_360 / segments;
			
			float x1 = (cur_atlas.left_top[tex_index].x + cur_atlas.right_bottom[tex_index].x)*0.5f;
			
			a1 = rotation;
			
			sin1 = Mathf.Sin(a1);
			cos1 = Mathf.Cos(a1);
			
			// Room is checked for 2 * segments quads, although the loop writes only segments
			// quads.
			if(quadIndex >= numTotalQuads - segments*2){ //if run out of the space stop drawing
				return;
			}
			
			for(int i=0; i<segments; i++){				
				sin2 = sin1;
				cos2 = cos1;				
							
				a1 = rotation + (i + 1) * deg_arc;
				
				sin1 = Mathf.Sin(a1);
				cos1 = Mathf.Cos(a1);
				
				iiter = quadIndex * 4;
				
				vertices[iiter + 3].x = position.x + sin2 * r2;
				vertices[iiter + 3].y = -position.y + cos2 * r2;
				
				vertices[iiter + 2].x = position.x + sin2 * r1;
				vertices[iiter + 2].y = -position.y + cos2 * r1;
				
				vertices[iiter + 1].x = position.x + sin1 * r1;
				vertices[iiter + 1].y = -position.y + cos1 * r1;
				
				vertices[iiter].x = position.x + sin1 * r2;
				vertices[iiter].y = -position.y + cos1 * r2;
				
				vertices[iiter].z = vertices[iiter + 1].z = vertices[iiter + 2].z = vertices[iiter + 3].z = z_offset;
				
				// Colors form a c1-outer to c2-inner gradient. UV x is the region's middle column,
				// as in the Inverted arcs, while UV y follows the mapping of DrawArc90.
				colors[iiter + 0] = colors[iiter + 3] = c1;
				colors[iiter + 1] = colors[iiter + 2] = c2;
				
				UVs[iiter].x = x1;
				UVs[iiter + 1].x = x1;
				UVs[iiter + 2].x = x1;
				UVs[iiter + 3].x = x1;

				UVs[iiter + 2].y = cur_atlas.left_top[tex_index].y;
				UVs[iiter+3].y = cur_atlas.right_bottom[tex_index].y;
				UVs[iiter].y = cur_atlas.right_bottom[tex_index].y;
				UVs[iiter+1].y = cur_atlas.left_top[tex_index].y;
				
				quadIndex++;
			}			
		}
		/* -- Rotated Quad Drawing (must be centered) --*/
		public void DrawQuadRotatedOffset(Vector2 position, Vector2 scale, float rotation, Color c, int tex_index){	
			// scale holds half-extents. The height is doubled because the quad hangs from position
			// instead of being centred on it. Example with rotation 0, position (10, 5) and scale
			// (2, 3): vertices 1 and 2 sit at x 8 and 12 on y -5, and vertices 0 and 3 sit six
			// units lower at y -11, all in vertex space.
			scale.y *= 2f;

			// Only one quad is needed, so the check is quadIndex < numTotalQuads. When the buffer
			// is full, the quad is dropped silently.
			if(quadIndex < numTotalQuads){ //offsetted to bottom
				/* -- rotation calcs.. -- */
				float sn = Mathf.Sin(rotation);
				float cs = Mathf.Cos(rotation);
				int iiter = quadIndex * 4;
				// Rotation pivots around position, which stays the midpoint of the edge through
				// vertices 1 and 2.
				vertices[iiter + 0].x = position.x - cs * scale.x - sn * scale.y;
				vertices[iiter + 1].x = position.x - cs * scale.x;
				vertices[iiter + 2].x = position.x + cs * scale.x;
				vertices[iiter + 3].x = position.x + cs * scale.x - sn * scale.y;

				vertices[iiter + 0].y = -position.y - cs * scale.y + sn * scale.x;
				vertices[iiter + 1].y = -position.y + sn * scale.x;
				vertices[iiter + 2].y = -position.y - sn * scale.x;
				vertices[iiter + 3].y = -position.y - cs * scale.y - sn * scale.x;
				
				vertices[iiter].z = vertices[iiter + 0 + 1].z = vertices[iiter + 0 + 2].z = vertices[iiter + 0 + 3].z = z_offset;
				
				colors[iiter] = colors[iiter + 1] = colors[iiter + 2] = colors[iiter + 3] = c;
				
				UVs[iiter].x = cur_atlas.left_top[tex_index].x;
				UVs[iiter + 1].x = cur_atlas.left_top[tex_index].x;
				UVs[iiter + 2].x = cur_atlas.right_bottom[tex_index].x;
				UVs[iiter + 3].x = cur_atlas.right_bottom[tex_index].x;

				UVs[iiter + 2].y = cur_atlas.left_top[tex_index].y;
				UVs[iiter+3].y = cur_atlas.right_bottom[tex_index].y;
				UVs[iiter].y = cur_atlas.right_bottom[tex_index].y;
				UVs[iiter+1].y = cur_atlas.left_top[tex_index].y;
				
				quadIndex++;
			}
		}
		/* -- Line Drawing Method --*/
		public void DrawQuadLine(Vector2 position, Vector2 position2, float thickness, Color c, int tex_index){
			if(quadIndex < numTotalQuads){ //offsetted to CENTER
				/* -- rotation calcs.. -- */
				//direction nrm and idenity
				Vector2 dir = position2 - position; 
				dir.Normalize();
				Vector2 offset;
				offset.x = -dir.y * thickness;
				offset.y = dir.x * thickness;
				
				
				int iiter = quadIndex * 4;

				// The offset is added to x but applied with the opposite sign to the flipped y.
				// This keeps vertex 0 at position + offset and vertex 1 at position - offset in
				// the caller's y-down space, and vertices 3 and 2 do the same at position2.
				vertices[iiter + 1].x = position.x - offset.x;
				vertices[iiter + 0].x = position.x + offset.x;
				vertices[iiter + 3].x = position2.x + offset.x;
				vertices[iiter + 2].x = position2.x - offset.x;

				vertices[iiter + 1].y = -position.y + offset.y;
				vertices[iiter + 0].y = -position.y - offset.y;
				vertices[iiter + 3].y = -position2.y - offset.y;
				vertices[iiter + 2].y = -position2.y + offset.y;
				
				vertices[iiter].z = vertices[iiter + 1].z = vertices[iiter + 2].z = vertices[iiter + 3].z = z_offset;
				
				colors[iiter] = colors[iiter + 1] = colors[iiter + 2] = colors[iiter + 3] = c;
				
				UVs[iiter].x = cur_atlas.left_top[tex_index].x;
				UVs[iiter + 1].x = cur_atlas.left_top[tex_index].x;
				UVs[iiter + 2].x = cur_atlas.right_bottom[tex_index].x;
				UVs[iiter + 3].x = cur_atlas.right_bottom[tex_index].x;
				
				UVs[iiter + 2].y = cur_atlas.left_top[tex_index].y;
				UVs[iiter+3].y = cur_atlas.right_bottom[tex_index].y;
				UVs[iiter].y = cur_atlas.right_bottom[tex_index].y;
				UVs[iiter+1].y = cur_atlas.left_top[tex_index].y;
				
				quadIndex++;
			}
		}
		
		/* -- Line Strip Drawing Method --*/
		public void DrawLineStrip(int count, Vector2[] position, Vector2[] corner, Color c, int tex_index){
			
			//position = centers of the segment ends, corner = offsets of their corners.
			if(quadIndex >= numTotalQuads - count){ //if run out of the space stop drawing
				return;
			}
			
			int iiter;
			// Quad i joins point i to point i + 1, so both arrays need count + 1 entries, and
			// consecutive quads share their end vertices to form a seamless strip. corner[i] is
			// added on one side and subtracted on the other, so at each point the strip reaches
			// corner[i] to either side.
			for(int i=0; i<count; i++){
				
				iiter = quadIndex * 4;
				
				vertices[iiter + 3].x = position[i].x + corner[i].x;
				vertices[iiter + 3].y = -position[i].y - corner[i].y;
				
				vertices[iiter + 2].x = position[i].x - corner[i].x;
				vertices[iiter + 2].y = -position[i].y + corner[i].y;
				
				vertices[iiter].x = position[i+1].x + corner[i+1].x;
				vertices[iiter].y = -position[i+1].y - corner[i+1].y;
				
				vertices[iiter + 1].x = position[i+1].x - corner[i+1].x;
				vertices[iiter + 1].y = -position[i+1].y + corner[i+1].y;
				
				vertices[iiter].z = vertices[iiter + 1].z = vertices[iiter + 2].z = vertices[iiter + 3].z = z_offset;
				
				colors[iiter] = colors[iiter + 1] = colors[iiter + 2] = colors[iiter + 3] = c;
				
				// Texture x runs along the strip, with left_top.x at point i + 1 and
				// right_bottom.x at point i. Texture y runs across it, with the +corner side on
				// left_top.y.
				UVs[iiter].x = cur_atlas.left_top[tex_index].x;
				UVs[iiter + 1].x = cur_atlas.left_top[tex_index].x;
				UVs[iiter + 2].x = cur_atlas.right_bottom[tex_index].x;
				UVs[iiter + 3].x = cur_atlas.right_bottom[tex_index].x;
				
				UVs[iiter].y = cur_atlas.left_top[tex_index].y;
				UVs[iiter+1].y = cur_atlas.right_bottom[tex_index].y;
				UVs[iiter+2].y = cur_atlas.right_bottom[tex_index].y;
				UVs[iiter+3].y = cur_atlas.left_top[tex_index].y;
				
				quadIndex++;
			}
			
		}

		/* -- Line Strip Inner Drawing Method --*/
		public void DrawLineStripInner(int count, Vector2 offset, Vector2[] position, Vector2[] corner, Color c, int tex_index){
			if(quadIndex >= numTotalQuads - count){ //if run out of the space stop drawing
				return;
			}

			// Unlike DrawLineStrip, one edge lies on the polyline itself (vertices 1 and 2) and
			// the other on the polyline moved by corner (vertices 0 and 3), so the band grows to
			// one side only. offset shifts the whole strip, and the arrays need count + 1 entries.
			float x1 = (cur_atlas.left_top[tex_index].x + cur_atlas.right_bottom[tex_index].x)*0.5f;
			
			int iiter;
			for(int i=0; i<count; i++){
				
				iiter = quadIndex * 4;
				
				vertices[iiter + 2].x = offset.x + position[i].x;
				vertices[iiter + 2].y = -offset.y - position[i].y;
				
				vertices[iiter + 3].x = offset.x + position[i].x + corner[i].x;
				vertices[iiter + 3].y = -offset.y - position[i].y - corner[i].y;
				
				vertices[iiter + 1].x = offset.x + position[i+1].x;
				vertices[iiter + 1].y = -offset.y - position[i+1].y;
				
				vertices[iiter + 0].x = offset.x + position[i+1].x + corner[i+1].x;
				vertices[iiter + 0].y = -offset.y - position[i+1].y - corner[i+1].y;
				
				vertices[iiter].z = vertices[iiter + 1].z = vertices[iiter + 2].z = vertices[iiter + 3].z = z_offset;
				
				colors[iiter] = colors[iiter + 1] = colors[iiter + 2] = colors[iiter + 3] = c;
				
				// A single middle UV column is sampled, with the displaced edge on left_top.y and
				// the polyline edge on right_bottom.y, so the texture's vertical profile spans the
				// band.
				UVs[iiter].x = x1;
				UVs[iiter + 1].x = x1;
				UVs[iiter + 2].x = x1;
				UVs[iiter + 3].x = x1;

				UVs[iiter].y = cur_atlas.left_top[tex_index].y;//1
				UVs[iiter+1].y = cur_atlas.right_bottom[tex_index].y;//0
				UVs[iiter+2].y = cur_atlas.right_bottom[tex_index].y;//0
				UVs[iiter+3].y = cur_atlas.left_top[tex_index].y;//1
				
				quadIndex++;
			}			
		}
		
		/* -- Line Strip Inner Drawing Method --*/
		public void DrawLineStripInnerCustom(int count, Vector2 offset, Vector2[] position, Vector2[] corner, float scl1, float scl2, Color c, int tex_index){
			if(quadIndex >= numTotalQuads - count){ //if run out of the space stop drawing
				return;
			}
			
			float x1 = (cur_atlas.left_top[tex_index].x + cur_atlas.right_bottom[tex_index].x)*0.5f;
			
			int iiter;
			for(int i=0; i<count; i++){
				
				iiter = quadIndex * 4;
				
				// Both edges are placed along corner, at scl1 and scl2 times its length from the
				// polyline. With scl1 = 0 and scl2 = 1 the geometry matches DrawLineStripInner,
				// while scl1 = 1 and scl2 = 1.5 give a band that starts one corner length out and
				// is half a corner wide.
				vertices[iiter + 2].x = offset.x + position[i].x + corner[i].x * scl1;
				vertices[iiter + 2].y = -offset.y - position[i].y - corner[i].y * scl1;
				
				vertices[iiter + 3].x = offset.x + position[i].x + corner[i].x * scl2;
				vertices[iiter + 3].y = -offset.y - position[i].y - corner[i].y * scl2;
				
				vertices[iiter + 1].x = offset.x + position[i+1].x + corner[i+1].x * scl1;
				vertices[iiter + 1].y = -offset.y - position[i+1].y - corner[i+1].y * scl1;
				
				vertices[iiter + 0].x = offset.x + position[i+1].x + corner[i+1].x * scl2;
				vertices[iiter + 0].y = -offset.y - position[i+1].y - corner[i+1].y * scl2;
				
				vertices[iiter].z = vertices[iiter + 1].z = vertices[iiter + 2].z = vertices[iiter + 3].z = z_offset;
				
				colors[iiter] = colors[iiter + 1] = colors[iiter + 2] = colors[iiter + 3] = c;
				
				// UVs match DrawLineStripInner: the scl2 edge is on left_top.y and the scl1 edge
				// is on right_bottom.y.
				UVs[iiter].x = x1;
				UVs[iiter + 1].x = x1;
				UVs[iiter + 2].x = x1;
				UVs[iiter + 3].x = x1;

				UVs[iiter].y = cur_atlas.left_top[tex_index].y;//1
				UVs[iiter+1].y = cur_atlas.right_bottom[tex_index].y;//0
				UVs[iiter+2].y = cur_atlas.right_bottom[tex_index].y;//0
				UVs[iiter+3].y = cur_atlas.left_top[tex_index].y;//1
				
				quadIndex++;
			}			
		}
		
		/* -- For Tiling Backgrounds or Simple Quads --*/
		public void DrawTileFull(Vector2 position, float w, float h, Color c, float a){
			if(quadIndex < numTotalQuads){ //offsetted to center
				// w and h are half-extents around position, so the quad is 2w by 2h. The a
				// argument replaces c's own alpha instead of scaling it.
				c.a = a;
				int iiter = quadIndex * 4;
				vertices[iiter + 0].x = position.x - w;
				vertices[iiter + 1].x = position.x - w;
				vertices[iiter + 2].x = position.x + w;
				vertices[iiter + 3].x = position.x + w;
				
				vertices[iiter + 0].y = -position.y - h;
				vertices[iiter + 1].y = -position.y + h;
				vertices[iiter + 2].y = -position.y + h;
				vertices[iiter + 3].y = -position.y - h;
				
				vertices[iiter].z = vertices[iiter + 1].z = vertices[iiter + 2].z = vertices[iiter + 3].z = z_offset; //depth position
				
				colors[iiter] = colors[iiter + 1] = colors[iiter + 2] = colors[iiter + 3] = c;
				
				// UVs cover the whole texture from 0 to 1 instead of an atlas region, so no
				// tex_index is taken. UV (0, 0) goes to the vertex at -w, -h in vertex space.
				UVs[iiter + 0].x = 0;
				UVs[iiter + 1].x = 0;
				UVs[iiter + 2].x = 1;
				UVs[iiter + 3].x = 1;
				
				UVs[iiter + 2].y = 1;
				UVs[iiter+3].y = 0;
				UVs[iiter+0].y = 0;
				UVs[iiter+1].y = 1;
				
				quadIndex++;
			}
		}
	
		/* --Previous Quads MODIFIERS-- */
		public void PreviousQuadsOffset(int old_index, Vector2 offset){
			// The offset is in the caller's y-down space, so its y is flipped like positions.
			// Because the offset is subtracted, quads move against it: offset (5, 3) moves them 5
			// left and 3 up in caller coordinates.
			offset.y *= -1;
			
			int iiter;
			
			// Walks back from the newest quad to old_index inclusive, so nothing changes when
			// old_index equals quadIndex. Only positions move; colors, UVs and z stay as they are.
			for(int i=quadIndex - 1; i >= old_index; i--){
				iiter = i * 4;
				for(int j=0; j<4; j++){
					vertices[iiter + j].x -= offset.x;
					vertices[iiter + j].y -= offset.y;
				}
			}
		}
		
		public void PreviousQuadsRotate(int old_index, Vector2 position, float rotation){
			float cosx, sinx;
			float px, py;
			
			sinx = Mathf.Sin(rotation);
			cosx = Mathf.Cos(rotation);
			// The pivot is flipped into vertex space, and each vertex is then rotated about it by
			// rotation radians with the standard 2D rotation. Because y is flipped, the turn
			// appears in the opposite sense in caller coordinates.
			position.y *= -1;
			
			int iiter;
			for(int i=quadIndex - 1; i >= old_index; i--){
				iiter = i * 4;
				for(int j=0; j<4; j++){
					
					px = vertices[iiter + j].x - position.x;
					py = vertices[iiter + j].y - position.y;

					vertices[iiter + j].x = position.x + cosx * (px) - sinx * (py);
					vertices[iiter + j].y = position.y + sinx * (px) + cosx * (py);

				}
			}
		}
		//scale
		public void PreviousQuadsScale(int old_index, Vector2 position, float scale){
			// Each vertex's distance from the pivot is multiplied by scale, so 0.5 pulls the group
			// halfway toward position and a negative value mirrors it through the pivot.
			position.y *= -1;
			int iiter;
			float px, py;

			for(int i=quadIndex - 1; i >= old_index; i--){
				iiter = i * 4;
				for(int j=0; j<4; j++){
					px = vertices[iiter + j].x - position.x;
					py = vertices[iiter + j].y - position.y;
					vertices[iiter + j].x = position.x + scale * (px);
					vertices[iiter + j].y = position.y + scale * (py);
				}
			}
		}
		
		//varianted scale for HP bars
		public void PreviousQuadsScale(int old_index, Vector2 position, float sx, float sy){
			// Scales x and y distances from the pivot separately. Example: sx 0.25 and sy 1 shrink
			// the group to a quarter of its width about position.x and leave the height unchanged.
			position.y *= -1;
			int iiter;
			float px, py;
			
			for(int i=quadIndex - 1; i >= old_index; i--){
				iiter = i * 4;
				for(int j=0; j<4; j++){
					px = vertices[iiter + j].x - position.x;
					py = vertices[iiter + j].y - position.y;
					vertices[iiter + j].x = position.x + sx * (px);
					vertices[iiter + j].y = position.y + sy * (py);
				}
			}
		}
		
		public void PreviousQuadsAlpha(int old_index, float alpha){
			int iiter;
			
			for(int i=quadIndex - 1; i >= old_index; i--){
				iiter = i * 4;
				// All four vertices get vertex 0's alpha times alpha, so per-vertex alpha
				// differences, such as the edge fades of DrawRingArc, are replaced by vertex 0's
				// value.
				colors[iiter + 0].a = colors[iiter + 1].a = colors[iiter + 2].a = colors[iiter + 3].a = colors[iiter + 0].a * alpha;
			}
		}
		
		public void PreviousQuadsColor(int old_index, Color c){
			int iiter;
			
			for(int i=quadIndex - 1; i >= old_index; i--){
				iiter = i * 4;

				// Only vertex 0 is multiplied by c, and the result is copied to the other three
				// vertices, so gradients such as c1/c2 are lost. Example: c = (1, 1, 1, 0.5)
				// halves vertex 0's alpha and keeps its RGB.
				colors[iiter + 0].r *= c.r;
				colors[iiter + 0].g *= c.g;
				colors[iiter + 0].b *= c.b;
				colors[iiter + 0].a *= c.a;

				colors[iiter + 1] = colors[iiter + 2] = colors[iiter + 3] = colors[iiter + 0];
			}
		}
		
		public void PreviousQuadsModify(int old_index, Vector2 position, float rotation, float scale, float alpha){
			float cosx, sinx;
			float px, py;
			
			// Scale is folded into the sine and cosine, so one matrix both rotates and scales
			// about the pivot. This equals PreviousQuadsRotate followed by PreviousQuadsScale with
			// the same pivot.
			sinx = scale * Mathf.Sin(rotation);
			cosx = scale * Mathf.Cos(rotation);
			position.y *= -1;
			
			int iiter;
			for(int i=quadIndex - 1; i >= old_index; i--){
				iiter = i * 4;
				for(int j=0; j<4; j++){
					
					px = vertices[iiter + j].x - position.x;
					py = vertices[iiter + j].y - position.y;
					
					vertices[iiter + j].x = position.x + cosx * (px) - sinx * (py);
					vertices[iiter + j].y = position.y + sinx * (px) + cosx * (py);
				}
				// Alpha is flattened per quad in the same way as in PreviousQuadsAlpha.
				colors[iiter + 0].a = colors[iiter + 1].a = colors[iiter + 2].a = colors[iiter + 3].a = colors[iiter + 0].a * alpha;
			}
		}

		/* -- Extra Drawing Methods -- */

		public void DrawQuad4Outline(Vector2[] position, Color c, float thickness, int tex_index){
			// Draws the four edges 0-1, 1-2, 2-3 and 3-0, closing the loop, so the array needs at
			// least four points. Each DrawQuadLine checks space on its own, so a nearly full
			// buffer can leave only some edges drawn.
			for(int i=0; i<4; i++){
				if(i < 3){
					DrawQuadLine(position[i+0], position[i+1], thickness, c, tex_index);
				}
				else{
					DrawQuadLine(position[i], position[0], thickness, c, tex_index);
				}
			}
		}
		public void DrawBoxOutline(Vector2 corner1, Vector2 corner2, Color c, float thickness, int tex_index){
			// Builds axis-aligned corners in the order corner1, (corner2.x, corner1.y), corner2,
			// (corner1.x, corner2.y), so any two opposite corners work. A new array is allocated
			// on every call.
			Vector2[] quad4 = new Vector2[4];
			quad4[0].x = corner1.x; quad4[0].y = corner1.y;
			quad4[1].x = corner2.x; quad4[1].y = corner1.y;
			quad4[2].x = corner2.x; quad4[2].y = corner2.y;
			quad4[3].x = corner1.x; quad4[3].y = corner2.y;
			
			DrawQuad4Outline(quad4, c, thickness, tex_index);
		}
		
		public void DrawTri3Outline(Vector2[] position, Color c, float thickness, int tex_index){
			// Draws the three edges 0-1, 1-2 and 2-0.
			for(int i=0; i<3; i++){
				if(i < 2){
					DrawQuadLine(position[i+0], position[i+1], thickness, c, tex_index);
				}
				else{
					DrawQuadLine(position[i], position[0], thickness, c, tex_index);
				}
			}
		}
		public void DrawPolyOutline(Vector2[] position, Color c, float thickness, int tex_index){
			// Draws an open polyline: n points give n - 1 segments, and the last point is not
			// joined back to the first. An empty or single-point array draws nothing.
			for(int i=0; i<position.Length-1; i++){
					DrawQuadLine(position[i+0], position[i+1], thickness, c, tex_index);
			}
		}
		public void DrawPolyOutlineLoop(Vector2[] position, Color c, float thickness, int tex_index){
			// Closed version: n points give n segments, and the modulo joins the last point to the
			// first. A single point gives one zero-width line, and an empty array draws nothing
			// because the loop never runs.
			for(int i=0; i<position.Length; i++){
				DrawQuadLine(position[i%position.Length], position[(i+1) % position.Length], thickness, c, tex_index);
			}
		}
		public void DrawPolyOutlinePairs(Vector2[] position, Color c, float thickness, int tex_index){
			// Draws separate segments 0-1, 2-3 and so on, so with an odd count the last point is
			// unused. Example: five points give segments 0-1 and 2-3.
			for(int i=0; i<position.Length-1; i+=2){
				DrawQuadLine(position[i+0], position[i+1], thickness, c, tex_index);
			}
		}
		
		
		public void AddNewScore(int scr, bool alt_list){
			// Zero and negative scores are never recorded.
			if(scr <= 0)return;
			
			int[] scores;
			// alt_list picks scores_spd instead of scores_nrml, and the chosen array is changed in
			// place.
			if(!alt_list){
				scores = scores_nrml;
			}
			else{
				scores = scores_spd;
			}
			
			// The list is expected to be sorted from highest to lowest with MAX_SCORES entries. The first
			// strictly smaller entry is replaced, so a tie goes below the existing equal score. A
			// score no higher than every entry is dropped.
			for(int i=0; i<MAX_SCORES; i++){
				if(scr > scores[i]){
					InsertScore(i, scr, scores);
					return;
				}
			}
		}
		
		private void InsertScore(int index, int scr, int[] scores){
			
			// Shifts the entries from index onward down one place, dropping the last, then writes
			// scr at index. Example with five entries [50, 40, 30, 20, 10] and 35 at index 2: slot
			// 4 takes 20, slot 3 takes 30 and slot 2 takes 35, giving [50, 40, 35, 30, 20]. At
			// index 0, scores[-1] is never read because the i == index branch writes scr instead.
			for(int i=MAX_SCORES-1; i > index - 1; i--){
				if(index != i){
					scores[i] = scores[i-1];
				}
				else{
					scores[i] = scr;
				}
			} 
		}
	}
}
