/*
 * Fills the vertex, UV and colour arrays of a UnityRenderLayer with textured quads for sprites,
 * text and particles. InitAtlasUVs builds the atlas and font tables once. StartDrawing then binds
 * one layer's arrays and resets the quad counter, each Draw call writes four vertices at
 * quadIndex*4 and advances the counter, and EndDrawing hands the final count back to the layer.
 * Each quad-writing method uses the same corner order, negates y before storing it, stamps
 * z_offset on all four corners, and silently drops the quad once numTotalQuads is reached. Sprite
 * and glyph texture coordinates come from cur_atlas and cur_font, so both must be set before any
 * drawing.
 */
using UnityEngine;

namespace Ralvelia{
	public partial class RGame {

		/// <summary>
		/// Writes every live ring and particle of the pm_ring and pm_front pools into the layer
		/// bound by StartDrawing. Rings are written first, so they occupy earlier quad slots than
		/// the particles, and a full buffer cuts off particles before rings. tex_index values are
		/// looked up in cur_atlas, so the bound layer's atlas must hold the particle textures.
		/// </summary>
		public void DrawParticlesFront(){
			for(int i = 0; i<pm_ring.MAX_RINGS; i++){
				if(pm_ring.ring[i].alive){
					if(pm_ring.ring[i].flash){
						// A flashing ring passes color_flash as both colours, so it is drawn in
						// one flat colour. In both branches the thickness is clamped with
						// Mathf.Min so it never exceeds the radius; for example, radius 5 with
						// thickness 8 is passed as 5.
						DrawRingVariable (
							pm_ring.ring[i].position,
							pm_ring.ring[i].rotation,
							pm_ring.ring[i].radius,
							Mathf.Min (pm_ring.ring[i].thickness,
							pm_ring.ring[i].radius),
							pm_ring.ring[i].segments,
							pm_ring.ring[i].color_flash,
							pm_ring.ring[i].color_flash,
							pm_ring.ring[i].tex_index);
					} else {
						DrawRingVariable (
							pm_ring.ring[i].position,
							pm_ring.ring[i].rotation,
							pm_ring.ring[i].radius,
							Mathf.Min (pm_ring.ring[i].thickness,
							pm_ring.ring[i].radius),
							pm_ring.ring[i].segments,
							pm_ring.ring[i].color1,
							pm_ring.ring[i].color2,
							pm_ring.ring[i].tex_index);
					}
				}
			}

			// Particles go through DrawQuadRotated, which does not multiply by sprite_size, so a
			// particle's scale is the half-width and half-height of the quad in layer units rather
			// than a multiple of the sprite's size.
			for(int i = 0; i<pm_front.MAX_PARTICLES; i++){
				if(pm_front.particle[i].alive){
					if(pm_front.particle[i].resize){
						// Resizing particles turn fading into shrinking: the alpha becomes a size
						// factor and the quad is drawn fully opaque. For example, alpha 0.5 gives
						// 0.5*1.2 = 0.6 of the stored scale at alpha 1, and alpha 1 gives 1.2
						// times the scale.
						float scaleA = (pm_front.particle[i].color.a)*1.2f;
						Color color = pm_front.particle[i].color;
						color.a = 1.0f;
						DrawQuadRotated (
							pm_front.particle[i].position,
							pm_front.particle[i].scale*scaleA,
							pm_front.particle[i].rotation,
							color,
							pm_front.particle[i].tex_index);
					} else{
						DrawQuadRotated (
							pm_front.particle[i].position,
							pm_front.particle[i].scale,
							pm_front.particle[i].rotation,
							pm_front.particle[i].color,
							pm_front.particle[i].tex_index);
					}
				}
			}
		}

		/// <summary>
		/// Same pass as DrawParticlesFront, but over the pm_ring_add and pm_add pools, with the
		/// same rules for flashing rings, thickness clamping and resizing particles. Which layer
		/// these quads land in depends only on the StartDrawing call made before it.
		/// </summary>
		public void DrawParticlesAdd(){
			for(int i = 0; i<pm_ring_add.MAX_RINGS; i++){
				if(pm_ring_add.ring[i].alive){
					if(pm_ring_add.ring[i].flash){
						DrawRingVariable (
							pm_ring_add.ring[i].position,
							pm_ring_add.ring[i].rotation,
							pm_ring_add.ring[i].radius,
							Mathf.Min (pm_ring_add.ring[i].thickness,
							pm_ring_add.ring[i].radius),
							pm_ring_add.ring[i].segments,
							pm_ring_add.ring[i].color_flash,
							pm_ring_add.ring[i].color_flash,
							pm_ring_add.ring[i].tex_index);
					} else {
						DrawRingVariable (
							pm_ring_add.ring[i].position,
							pm_ring_add.ring[i].rotation,
							pm_ring_add.ring[i].radius,
							Mathf.Min (pm_ring_add.ring[i].thickness,
							pm_ring_add.ring[i].radius),
							pm_ring_add.ring[i].segments,
							pm_ring_add.ring[i].color1,
							pm_ring_add.ring[i].color2,
							pm_ring_add.ring[i].tex_index);
					}
				}
			}

			// Mirrors the front particle loop: a resizing particle's alpha scales its size by
			// alpha*1.2, and its colour is then forced opaque.
			for(int i = 0; i<pm_add.MAX_PARTICLES; i++){
				if(pm_add.particle[i].alive){
					if(pm_add.particle[i].resize){
						float scaleA = (pm_add.particle[i].color.a)*1.2f;
						Color color = pm_add.particle[i].color;
						color.a = 1.0f;
						DrawQuadRotated (
							pm_add.particle[i].position,
							pm_add.particle[i].scale*scaleA,
							pm_add.particle[i].rotation,
							color,
							pm_add.particle[i].tex_index);
					} else{
						DrawQuadRotated (
							pm_add.particle[i].position,
							pm_add.particle[i].scale,
							pm_add.particle[i].rotation,
							pm_add.particle[i].color,
							pm_add.particle[i].tex_index);
					}
				}
			}
		}

		/// <summary>
		/// Must run before StartDrawing and before any string is drawn, because those read the
		/// atlas array and cur_font. Every atlas and font slot gets a fresh object, but only
		/// atlas[0] and font[0] are filled with data here; the other slots keep whatever a new
		/// GameAtlas or FontInfo holds.
		/// </summary>
		public void InitAtlasUVs(){
			//atlas 0
			atlas = new GameAtlas[NUM_ATLASES];

			for(int i = 0; i<NUM_ATLASES; i++){
				atlas[i] = new GameAtlas();
			}

			// InitAtlasInfo runs after InitAtlas0 has filled the entries, and the names loop runs
			// after both, so num_entries and the names array are read only once that setup is
			// done.
			InitAtlas0(atlas[0]);
			atlas[0].InitAtlasInfo();
			for(int n = 0; n<atlas[0].num_entries; n++){
				// Each entry's name is the lower-cased AtlasIndex0 member with the same number, so
				// entry 3 is named after whichever member has the value 3. An index with no
				// matching enum member becomes its digits, because enum ToString falls back to the
				// number.
				atlas[0].names[n] = ((AtlasIndex0)n).ToString().ToLower();
			}

			//font 0
			font = new FontInfo[NUM_FONTS];
			for(int i = 0; i<NUM_FONTS; i++){
				font[i] = new FontInfo();
			}

			// The font's text UVs are built against atlas[0], so the glyphs must live in that
			// atlas. Any layer that draws text must therefore bind atlas 0, or the glyph UVs will
			// point into the wrong texture.
			InitCharInfo0(font[0]);
			font[0].InitTextUVs(atlas[0], 0);
			cur_font = font[0];
		}

		/// <summary>
		/// Binds the layer's arrays directly rather than copying them, so every later Draw call
		/// writes straight into the layer's buffers. quadIndex restarts at 0, so the quads of any
		/// earlier pass are overwritten from the start.
		/// </summary>
		public void StartDrawing(UnityRenderLayer url){
			// An atlas_index outside 0..atlas.Length-1 leaves cur_atlas as it was, so that layer
			// draws with the previously bound atlas.
			if(url.atlas_index < atlas.Length && url.atlas_index > -1){
				cur_atlas = atlas[url.atlas_index];
			}
			// numTotalQuads caps every Draw call; the vertex, UV and colour arrays are indexed up
			// to numTotalQuads*4-1, so they need at least that many elements.
			numTotalQuads = url.MXnumQuads;
			quadIndex = 0;
			vertices = url.MXvertices;
			UVs = url.MXUVs;
			colors = url.MXcolors;
			url_drawing = url;
		}

		/// <summary>
		/// Reports how many quads were written since StartDrawing; it must follow the matching
		/// StartDrawing, because url_drawing is the layer bound there.
		/// </summary>
		public void EndDrawing(){
			url_drawing.EndDrawing(quadIndex);
		}

		/// <summary>
		/// Draws s with its pen starting at position, moving right by each glyph's advance. Spaces
		/// take no quad but still advance the pen.
		/// </summary>
		public void DrawStringAlignLeft(string s, Vector2 position, float scale, Color c){
			int letter = 0;

			// The fixed STRING_OFFSETX/Y nudge scales with the text, so the baseline shift stays
			// proportional at any size.
			position.y -= (STRING_OFFSETY*scale);
			position.x += (STRING_OFFSETX*scale);

			for(int i = 0; i<s.Length; i++){
				// The character code is used directly as an index into the font tables, so every
				// character in s must have an entry in text_offset, text_width_height,
				// text_advance and the UV tables.
				letter = s[i];
				// Once the quad budget is used up, the remaining glyphs are skipped but the pen
				// still advances, so the visible text is simply cut off.
				if(s[i]!=' ' && quadIndex<numTotalQuads){

					int vertexIndex = quadIndex*4;

					vertices[vertexIndex].x = 		position.x + cur_font.text_offset[letter].x*scale;
					vertices[vertexIndex+1].x = 	position.x + cur_font.text_offset[letter].x*scale;
					vertices[vertexIndex+2].x = 	position.x + cur_font.text_offset[letter].x*scale + cur_font.text_width_height[letter].x*scale;
					vertices[vertexIndex+3].x = 	position.x + cur_font.text_offset[letter].x*scale + cur_font.text_width_height[letter].x*scale;

					// Glyph y values are negated like the sprite quads. The glyph's top edge sits
					// at position.y plus its scaled offset, and corners 0 and 3 lie one scaled
					// glyph height beyond it, giving the same corner order as the sprites: 0
					// bottom-left, 1 top-left, 2 top-right, 3 bottom-right.
					vertices[vertexIndex].y = 		-(position.y + cur_font.text_offset[letter].y*scale) - cur_font.text_width_height[letter].y*scale;
					vertices[vertexIndex+1].y = 	-(position.y + cur_font.text_offset[letter].y*scale);
					vertices[vertexIndex+2].y = 	-(position.y + cur_font.text_offset[letter].y*scale);
					vertices[vertexIndex+3].y = 	-(position.y + cur_font.text_offset[letter].y*scale) - cur_font.text_width_height[letter].y*scale;

					vertices[vertexIndex].z = 		vertices[vertexIndex+1].z = vertices[vertexIndex+2].z = vertices[vertexIndex+3].z = z_offset;

					colors[vertexIndex] = 			colors[vertexIndex+1] = colors[vertexIndex+2] = colors[vertexIndex+3] = c;

					// The U values follow the left/right corners and the V values follow the
					// top/bottom corners, so corner 1 samples the glyph's top-left texel and
					// corner 3 its bottom-right texel.
					UVs[vertexIndex].x = 		cur_font.text_left_top[letter].x;
					UVs[vertexIndex+1].x = 		cur_font.text_left_top[letter].x;
					UVs[vertexIndex+2].x = 		cur_font.text_right_bottom[letter].x;
					UVs[vertexIndex+3].x = 		cur_font.text_right_bottom[letter].x;

					UVs[vertexIndex+2].y = 		cur_font.text_left_top[letter].y;
					UVs[vertexIndex+3].y = 		cur_font.text_right_bottom[letter].y;
					UVs[vertexIndex].y = 		cur_font.text_right_bottom[letter].y;
					UVs[vertexIndex+1].y = 		cur_font.text_left_top[letter].y;

					quadIndex++;
				}

				// Advancing happens outside the space check, so spaces and dropped glyphs still
				// take up their width.
				position.x += cur_font.text_advance[letter]*scale;
			}
		}

		/// <summary>
		/// Right-aligns s so that its pen ends at position.x. A first pass moves the pen left by
		/// the string's total scaled advance, then the same glyph loop as DrawStringAlignLeft runs.
		/// </summary>
		public void DrawStringAlignRight(string s, Vector2 position, float scale, Color c){
			int letter = 0;

			position.y -= (STRING_OFFSETY*scale);
			position.x += (STRING_OFFSETX*scale);

			// For example, "AB" with advances of 10 each at scale 1 starts 20 units left of
			// position.x (plus the STRING_OFFSETX shift) and ends back at it. Spaces count here
			// too, so trailing spaces push the visible text left.
			for(int i = 0; i<s.Length; i++){
				letter = s[i];
				position.x -= cur_font.text_advance[letter]*scale;
			}

			for(int i = 0; i<s.Length; i++){
				letter = s[i];
				if(s[i]!=' ' && quadIndex<numTotalQuads){

					int vertexIndex = quadIndex*4;

					vertices[vertexIndex].x = 		position.x + cur_font.text_offset[letter].x*scale;
					vertices[vertexIndex+1].x = 	position.x + cur_font.text_offset[letter].x*scale;
					vertices[vertexIndex+2].x = 	position.x + cur_font.text_offset[letter].x*scale + cur_font.text_width_height[letter].x*scale;
					vertices[vertexIndex+3].x = 	position.x + cur_font.text_offset[letter].x*scale + cur_font.text_width_height[letter].x*scale;

					vertices[vertexIndex].y = 		-(position.y + cur_font.text_offset[letter].y*scale) - cur_font.text_width_height[letter].y*scale;
					vertices[vertexIndex+1].y = 	-(position.y + cur_font.text_offset[letter].y*scale);
					vertices[vertexIndex+2].y = 	-(position.y + cur_font.text_offset[letter].y*scale);
					vertices[vertexIndex+3].y = 	-(position.y + cur_font.text_offset[letter].y*scale) - cur_font.text_width_height[letter].y*scale;

					vertices[vertexIndex].z = 		vertices[vertexIndex+1].z = vertices[vertexIndex+2].z = vertices[vertexIndex+3].z = z_offset;

					colors[vertexIndex] = 			colors[vertexIndex+1] = colors[vertexIndex+2] = colors[vertexIndex+3] = c;

					UVs[vertexIndex].x = 		cur_font.text_left_top[letter].x;
					UVs[vertexIndex+1].x = 		cur_font.text_left_top[letter].x;
					UVs[vertexIndex+2].x = 		cur_font.text_right_bottom[letter].x;
					UVs[vertexIndex+3].x = 		cur_font.text_right_bottom[letter].x;

					UVs[vertexIndex+2].y = 		cur_font.text_left_top[letter].y;
					UVs[vertexIndex+3].y = 		cur_font.text_right_bottom[letter].y;
					UVs[vertexIndex].y = 		cur_font.text_right_bottom[letter].y;
					UVs[vertexIndex+1].y = 		cur_font.text_left_top[letter].y;

					quadIndex++;

				}

				position.x += cur_font.text_advance[letter]*scale;
			}

		}

		/// <summary>
		/// Centres s on position.x: the pen starts half of the total scaled advance to the left,
		/// then the left-aligned glyph loop runs.
		/// </summary>
		public void DrawStringAlignCenter(string s, Vector2 position, float scale, Color c){
			int letter = 0;

			position.y -= (STRING_OFFSETY*scale);
			position.x += (STRING_OFFSETX*scale);

			// For example, "AB" with advances of 10 each at scale 2 starts (10+10)*2*0.5 = 20
			// units left and ends 20 units right of the offset position.
			for(int i = 0; i<s.Length; i++){
				letter = s[i];
				position.x -= cur_font.text_advance[letter]*scale*0.5f;
			}

			for(int i = 0; i<s.Length; i++){
				letter = s[i];
				if(s[i]!=' ' && quadIndex<numTotalQuads){

					int vertexIndex = quadIndex*4;

					vertices[vertexIndex].x = 		position.x + cur_font.text_offset[letter].x*scale;
					vertices[vertexIndex+1].x = 	position.x + cur_font.text_offset[letter].x*scale;
					vertices[vertexIndex+2].x = 	position.x + cur_font.text_offset[letter].x*scale + cur_font.text_width_height[letter].x*scale;
					vertices[vertexIndex+3].x = 	position.x + cur_font.text_offset[letter].x*scale + cur_font.text_width_height[letter].x*scale;

					vertices[vertexIndex].y = 		-(position.y + cur_font.text_offset[letter].y*scale) - cur_font.text_width_height[letter].y*scale;
					vertices[vertexIndex+1].y = 	-(position.y + cur_font.text_offset[letter].y*scale);
					vertices[vertexIndex+2].y = 	-(position.y + cur_font.text_offset[letter].y*scale);
					vertices[vertexIndex+3].y = 	-(position.y + cur_font.text_offset[letter].y*scale) - cur_font.text_width_height[letter].y*scale;

					vertices[vertexIndex].z = 		vertices[vertexIndex+1].z = vertices[vertexIndex+2].z = vertices[vertexIndex+3].z = z_offset;

					colors[vertexIndex] = 			colors[vertexIndex+1] = colors[vertexIndex+2] = colors[vertexIndex+3] = c;

					UVs[vertexIndex].x = 		cur_font.text_left_top[letter].x;
					UVs[vertexIndex+1].x = 		cur_font.text_left_top[letter].x;
					UVs[vertexIndex+2].x = 		cur_font.text_right_bottom[letter].x;
					UVs[vertexIndex+3].x = 		cur_font.text_right_bottom[letter].x;

					UVs[vertexIndex+2].y = 		cur_font.text_left_top[letter].y;
					UVs[vertexIndex+3].y = 		cur_font.text_right_bottom[letter].y;
					UVs[vertexIndex].y = 		cur_font.text_right_bottom[letter].y;
					UVs[vertexIndex+1].y = 		cur_font.text_left_top[letter].y;

					quadIndex++;

				}

				position.x += cur_font.text_advance[letter]*scale;
			}
		}

		/// <summary>
		/// Draws a sprite centred on position and turned by rotation. scale is a multiple of the
		/// sprite's atlas size, and that product is the half-extent of the quad.
		/// </summary>
		public void DrawSpriteRotated(Vector2 position, Vector2 scale, float rotation, Color c, int tex_index){

			// After this step scale holds half-extents. For example, a sprite_size of (16, 8) with
			// scale (1, 1) gives a quad 32 wide and 16 tall. The scale and the sprite size are
			// looked up even when the buffer is full.
			scale.x *= cur_atlas.sprite_size[tex_index].x;
			scale.y *= cur_atlas.sprite_size[tex_index].y;

			// When the buffer is full the sprite is dropped without notice; callers get no
			// indication of it.
			if(quadIndex<numTotalQuads){

				float sin, cos;

				int vertexIndex = quadIndex*4;

				// With rotation 0, sin is 0 and cos is 1, so the formulas reduce to the
				// axis-aligned quad of DrawSprite. With a quarter turn (sin 1, cos 0), corner 0
				// moves to x = position.x - scale.y and y = -position.y + scale.x.
				sin = Mathf.Sin(rotation);
				cos = Mathf.Cos(rotation);

				//clockwise rotation
				vertices[vertexIndex].x 	=		position.x - cos*scale.x - sin*scale.y;
				vertices[vertexIndex+1].x = 	position.x - cos*scale.x + sin*scale.y;
				vertices[vertexIndex+2].x = 	position.x + cos*scale.x + sin*scale.y;
				vertices[vertexIndex+3].x = 	position.x + cos*scale.x - sin*scale.y;

				// y is negated so that a position whose y grows downward on screen maps into the
				// layer's y-up space; the rotation terms are applied after that flip.
				vertices[vertexIndex].y = 		-position.y - cos*scale.y + sin*scale.x;
				vertices[vertexIndex+1].y = 	-position.y + cos*scale.y + sin*scale.x;
				vertices[vertexIndex+2].y = 	-position.y + cos*scale.y - sin*scale.x;
				vertices[vertexIndex+3].y = 	-position.y - cos*scale.y - sin*scale.x;

				// All four corners share one depth, z_offset, so quads on the same layer are
				// distinguished only by their order in the buffer.
				vertices[vertexIndex].z = 		vertices[vertexIndex+1].z = vertices[vertexIndex+2].z = vertices[vertexIndex+3].z = z_offset;

				colors[vertexIndex] = 			colors[vertexIndex+1] = colors[vertexIndex+2] = colors[vertexIndex+3] = c;

				//UVs now depend on atlas
				UVs[vertexIndex].x = 		cur_atlas.left_top[tex_index].x;
				UVs[vertexIndex+1].x = 		cur_atlas.left_top[tex_index].x;
				UVs[vertexIndex+2].x = 		cur_atlas.right_bottom[tex_index].x;
				UVs[vertexIndex+3].x = 		cur_atlas.right_bottom[tex_index].x;

				UVs[vertexIndex+2].y = 		cur_atlas.left_top[tex_index].y;
				UVs[vertexIndex+3].y = 		cur_atlas.right_bottom[tex_index].y;
				UVs[vertexIndex].y = 		cur_atlas.right_bottom[tex_index].y;
				UVs[vertexIndex+1].y = 		cur_atlas.left_top[tex_index].y;

				quadIndex++;
			}
		}

		/// <summary>
		/// Same as the previous overload, with flip mirroring the texture left to right; the
		/// geometry is unchanged.
		/// </summary>
		public void DrawSpriteRotated(Vector2 position, Vector2 scale, float rotation, Color c, int tex_index, bool flip){

			scale.x *= cur_atlas.sprite_size[tex_index].x;
			scale.y *= cur_atlas.sprite_size[tex_index].y;

			if(quadIndex<numTotalQuads){

				float sin, cos;

				int vertexIndex = quadIndex*4;

				sin = Mathf.Sin(rotation);
				cos = Mathf.Cos(rotation);

				//clockwise rotation
				vertices[vertexIndex].x 	=		position.x - cos*scale.x - sin*scale.y;
				vertices[vertexIndex+1].x = 	position.x - cos*scale.x + sin*scale.y;
				vertices[vertexIndex+2].x = 	position.x + cos*scale.x + sin*scale.y;
				vertices[vertexIndex+3].x = 	position.x + cos*scale.x - sin*scale.y;

				vertices[vertexIndex].y = 		-position.y - cos*scale.y + sin*scale.x;
				vertices[vertexIndex+1].y = 	-position.y + cos*scale.y + sin*scale.x;
				vertices[vertexIndex+2].y = 	-position.y + cos*scale.y - sin*scale.x;
				vertices[vertexIndex+3].y = 	-position.y - cos*scale.y - sin*scale.x;

				vertices[vertexIndex].z = 		vertices[vertexIndex+1].z = vertices[vertexIndex+2].z = vertices[vertexIndex+3].z = z_offset;

				colors[vertexIndex] = 			colors[vertexIndex+1] = colors[vertexIndex+2] = colors[vertexIndex+3] = c;

				//UVs now depend on atlas
				if(flip == true){
					UVs[vertexIndex+2].x = 		cur_atlas.left_top[tex_index].x;
					UVs[vertexIndex+3].x = 		cur_atlas.left_top[tex_index].x;
					UVs[vertexIndex].x = 		cur_atlas.right_bottom[tex_index].x;
					UVs[vertexIndex+1].x = 		cur_atlas.right_bottom[tex_index].x;
				} else{
					UVs[vertexIndex].x = 		cur_atlas.left_top[tex_index].x;
					UVs[vertexIndex+1].x = 		cur_atlas.left_top[tex_index].x;
					UVs[vertexIndex+2].x = 		cur_atlas.right_bottom[tex_index].x;
					UVs[vertexIndex+3].x = 		cur_atlas.right_bottom[tex_index].x;
				}

				UVs[vertexIndex+2].y = 		cur_atlas.left_top[tex_index].y;
				UVs[vertexIndex+3].y = 		cur_atlas.right_bottom[tex_index].y;
				UVs[vertexIndex].y = 		cur_atlas.right_bottom[tex_index].y;
				UVs[vertexIndex+1].y = 		cur_atlas.left_top[tex_index].y;

				quadIndex++;
			}
		}

		/// <summary>
		/// Draws a sprite hinged at position instead of centred on it: corners 1 and 2 are placed
		/// on a line through position, and corners 0 and 3 are pushed out along the rotated y axis.
		/// </summary>
		public void DrawSpriteRotatedOffset(Vector2 position, Vector2 scale, float rotation, Color c, int tex_index, bool flip){

			scale.x *= cur_atlas.sprite_size[tex_index].x;
			// Doubling the half-height makes the one-sided quad exactly as tall as a centred
			// sprite. For example, sprite height 8 at scale 1 gives corners 0 and 3 a distance of
			// 16 from the hinge line, the same total height as DrawSprite's -8..+8.
			scale.y *= cur_atlas.sprite_size[tex_index].y*2;

			if(quadIndex<numTotalQuads){

				float sin, cos;

				int vertexIndex = quadIndex*4;

				sin = Mathf.Sin(rotation);
				cos = Mathf.Cos(rotation);

				//clockwise rotation
				vertices[vertexIndex].x 	=		position.x - cos*scale.x - sin*scale.y;
				// At rotation 0, corners 1 and 2 sit at -position.y and corners 0 and 3 at
				// -position.y - scale.y, so the sprite hangs entirely on one side of position,
				// with its top edge through it.
				vertices[vertexIndex+1].x = 	position.x - cos*scale.x;
				vertices[vertexIndex+2].x = 	position.x + cos*scale.x;
				vertices[vertexIndex+3].x = 	position.x + cos*scale.x - sin*scale.y;

				vertices[vertexIndex].y = 		-position.y - cos*scale.y + sin*scale.x;
				vertices[vertexIndex+1].y = 	-position.y + sin*scale.x;
				vertices[vertexIndex+2].y = 	-position.y - sin*scale.x;
				vertices[vertexIndex+3].y = 	-position.y - cos*scale.y - sin*scale.x;

				vertices[vertexIndex].z = 		vertices[vertexIndex+1].z = vertices[vertexIndex+2].z = vertices[vertexIndex+3].z = z_offset;

				colors[vertexIndex] = 			colors[vertexIndex+1] = colors[vertexIndex+2] = colors[vertexIndex+3] = c;

				//UVs now depend on atlas
				if(flip == true){
					UVs[vertexIndex+2].x = 		cur_atlas.left_top[tex_index].x;
					UVs[vertexIndex+3].x = 		cur_atlas.left_top[tex_index].x;
					UVs[vertexIndex].x = 		cur_atlas.right_bottom[tex_index].x;
					UVs[vertexIndex+1].x = 		cur_atlas.right_bottom[tex_index].x;
				} else{
					UVs[vertexIndex].x = 		cur_atlas.left_top[tex_index].x;
					UVs[vertexIndex+1].x = 		cur_atlas.left_top[tex_index].x;
					UVs[vertexIndex+2].x = 		cur_atlas.right_bottom[tex_index].x;
					UVs[vertexIndex+3].x = 		cur_atlas.right_bottom[tex_index].x;
				}

				UVs[vertexIndex+2].y = 		cur_atlas.left_top[tex_index].y;
				UVs[vertexIndex+3].y = 		cur_atlas.right_bottom[tex_index].y;
				UVs[vertexIndex].y = 		cur_atlas.right_bottom[tex_index].y;
				UVs[vertexIndex+1].y = 		cur_atlas.left_top[tex_index].y;

				quadIndex++;
			}
		}

		/// <summary>
		/// Hinged variant like DrawSpriteRotatedOffset, but the rotation is shifted by DEGREES_180
		/// before the corners are built. The V coordinates are then assigned in the reverse order.
		/// </summary>
		public void DrawSpriteRotatedOffset2(Vector2 position, Vector2 scale, float rotation, Color c, int tex_index, bool flip){

			scale.x *= cur_atlas.sprite_size[tex_index].x;
			scale.y *= cur_atlas.sprite_size[tex_index].y*2;
			// The shift applies to both the sine and the cosine, so it moves every corner term,
			// including the hinge line through corners 1 and 2.
			rotation += DEGREES_180;

			if(quadIndex<numTotalQuads){

				float sin, cos;

				int vertexIndex = quadIndex*4;

				sin = Mathf.Sin(rotation);
				cos = Mathf.Cos(rotation);

				//clockwise rotation
				vertices[vertexIndex].x 	=		position.x - cos*scale.x - sin*scale.y;
				vertices[vertexIndex+1].x = 	position.x - cos*scale.x;
				vertices[vertexIndex+2].x = 	position.x + cos*scale.x;
				vertices[vertexIndex+3].x = 	position.x + cos*scale.x - sin*scale.y;

				vertices[vertexIndex].y = 		-position.y - cos*scale.y + sin*scale.x;
				vertices[vertexIndex+1].y = 	-position.y + sin*scale.x;
				vertices[vertexIndex+2].y = 	-position.y - sin*scale.x;
				vertices[vertexIndex+3].y = 	-position.y - cos*scale.y - sin*scale.x;

				vertices[vertexIndex].z = 		vertices[vertexIndex+1].z = vertices[vertexIndex+2].z = vertices[vertexIndex+3].z = z_offset;

				colors[vertexIndex] = 			colors[vertexIndex+1] = colors[vertexIndex+2] = colors[vertexIndex+3] = c;

				//UVs now depend on atlas
				if(flip == true){
					UVs[vertexIndex+2].x = 		cur_atlas.left_top[tex_index].x;
					UVs[vertexIndex+3].x = 		cur_atlas.left_top[tex_index].x;
					UVs[vertexIndex].x = 		cur_atlas.right_bottom[tex_index].x;
					UVs[vertexIndex+1].x = 		cur_atlas.right_bottom[tex_index].x;
				} else{
					UVs[vertexIndex].x = 		cur_atlas.left_top[tex_index].x;
					UVs[vertexIndex+1].x = 		cur_atlas.left_top[tex_index].x;
					UVs[vertexIndex+2].x = 		cur_atlas.right_bottom[tex_index].x;
					UVs[vertexIndex+3].x = 		cur_atlas.right_bottom[tex_index].x;
				}

				// Unlike DrawSpriteRotatedOffset, corners 0 and 3 take left_top.y and corners 1
				// and 2 take right_bottom.y, swapping the texture's top and bottom rows relative
				// to the corners.
				UVs[vertexIndex+3].y = 		cur_atlas.left_top[tex_index].y;
				UVs[vertexIndex+2].y = 		cur_atlas.right_bottom[tex_index].y;
				UVs[vertexIndex+1].y = 		cur_atlas.right_bottom[tex_index].y;
				UVs[vertexIndex].y = 		cur_atlas.left_top[tex_index].y;

				quadIndex++;
			}
		}


		/// <summary>
		/// Axis-aligned sprite centred on position, with no rotation. scale multiplies the atlas
		/// sprite size to give half-extents. For example, position (100, 50), a sprite_size of (4,
		/// 4) and scale (2, 2) span x 92..108 and y -58..-42 after the negation.
		/// </summary>
		public void DrawSprite(Vector2 position, Vector2 scale, Color c, int tex_index){

			scale.x *= cur_atlas.sprite_size[tex_index].x;
			scale.y *= cur_atlas.sprite_size[tex_index].y;

			if(quadIndex<numTotalQuads){
				int vertexIndex = quadIndex*4;

				vertices[vertexIndex].x 	=		position.x - scale.x;
				vertices[vertexIndex+1].x = 	position.x - scale.x;
				vertices[vertexIndex+2].x = 	position.x + scale.x;
				vertices[vertexIndex+3].x = 	position.x + scale.x;

				vertices[vertexIndex].y = 		-position.y - scale.y;
				vertices[vertexIndex+1].y = 	-position.y + scale.y;
				vertices[vertexIndex+2].y = 	-position.y + scale.y;
				vertices[vertexIndex+3].y = 	-position.y - scale.y;

				vertices[vertexIndex].z = 		vertices[vertexIndex+1].z = vertices[vertexIndex+2].z = vertices[vertexIndex+3].z = z_offset;

				colors[vertexIndex] = 			colors[vertexIndex+1] = colors[vertexIndex+2] = colors[vertexIndex+3] = c;

				//UVs now depend on atlas
				UVs[vertexIndex].x = 		cur_atlas.left_top[tex_index].x;
				UVs[vertexIndex+1].x = 		cur_atlas.left_top[tex_index].x;
				UVs[vertexIndex+2].x = 		cur_atlas.right_bottom[tex_index].x;
				UVs[vertexIndex+3].x = 		cur_atlas.right_bottom[tex_index].x;

				UVs[vertexIndex+2].y = 		cur_atlas.left_top[tex_index].y;
				UVs[vertexIndex+3].y = 		cur_atlas.right_bottom[tex_index].y;
				UVs[vertexIndex].y = 		cur_atlas.right_bottom[tex_index].y;
				UVs[vertexIndex+1].y = 		cur_atlas.left_top[tex_index].y;

				quadIndex++;
			}
		}

		/// <summary>
		/// UI sprite with separate width and height factors; w and h become half-extents after
		/// being multiplied by the sprite size, just like scale in DrawSprite.
		/// </summary>
		public void DrawSpriteUI(Vector2 position, float w, float h, Color c, float a, int tex_index){

			w *= cur_atlas.sprite_size[tex_index].x;
			h *= cur_atlas.sprite_size[tex_index].y;

			if(quadIndex<numTotalQuads){
				int vertexIndex = quadIndex*4;

				// Color is a struct, so replacing its alpha changes only this local copy; the
				// caller's colour is unchanged and its own alpha is ignored.
				c.a = a;

				vertices[vertexIndex].x 	=		position.x - w;
				vertices[vertexIndex+1].x = 	position.x - w;
				vertices[vertexIndex+2].x = 	position.x + w;
				vertices[vertexIndex+3].x = 	position.x + w;

				vertices[vertexIndex].y = 		-position.y - h;
				vertices[vertexIndex+1].y = 	-position.y + h;
				vertices[vertexIndex+2].y = 	-position.y + h;
				vertices[vertexIndex+3].y = 	-position.y - h;

				vertices[vertexIndex].z = 		vertices[vertexIndex+1].z = vertices[vertexIndex+2].z = vertices[vertexIndex+3].z = z_offset;

				colors[vertexIndex] = 			colors[vertexIndex+1] = colors[vertexIndex+2] = colors[vertexIndex+3] = c;

				//UVs now depend on atlas
				UVs[vertexIndex].x = 		cur_atlas.left_top[tex_index].x;
				UVs[vertexIndex+1].x = 		cur_atlas.left_top[tex_index].x;
				UVs[vertexIndex+2].x = 		cur_atlas.right_bottom[tex_index].x;
				UVs[vertexIndex+3].x = 		cur_atlas.right_bottom[tex_index].x;

				UVs[vertexIndex+2].y = 		cur_atlas.left_top[tex_index].y;
				UVs[vertexIndex+3].y = 		cur_atlas.right_bottom[tex_index].y;
				UVs[vertexIndex].y = 		cur_atlas.right_bottom[tex_index].y;
				UVs[vertexIndex+1].y = 		cur_atlas.left_top[tex_index].y;

				quadIndex++;
			}

		}

		/// <summary>
		/// Same geometry and alpha override as DrawSpriteUI, but with the texture mirrored left to
		/// right.
		/// </summary>
		public void DrawSpriteUIFlip(Vector2 position, float w, float h, Color c, float a, int tex_index){

			w *= cur_atlas.sprite_size[tex_index].x;
			h *= cur_atlas.sprite_size[tex_index].y;

			if(quadIndex<numTotalQuads){
				int vertexIndex = quadIndex*4;

				c.a = a;

				vertices[vertexIndex].x 	=		position.x - w;
				vertices[vertexIndex+1].x = 	position.x - w;
				vertices[vertexIndex+2].x = 	position.x + w;
				vertices[vertexIndex+3].x = 	position.x + w;

				vertices[vertexIndex].y = 		-position.y - h;
				vertices[vertexIndex+1].y = 	-position.y + h;
				vertices[vertexIndex+2].y = 	-position.y + h;
				vertices[vertexIndex+3].y = 	-position.y - h;

				vertices[vertexIndex].z = 		vertices[vertexIndex+1].z = vertices[vertexIndex+2].z = vertices[vertexIndex+3].z = z_offset;

				colors[vertexIndex] = 			colors[vertexIndex+1] = colors[vertexIndex+2] = colors[vertexIndex+3] = c;

				//UVs now depend on atlas
				UVs[vertexIndex+2].x = 		cur_atlas.left_top[tex_index].x;
				UVs[vertexIndex+3].x = 		cur_atlas.left_top[tex_index].x;
				UVs[vertexIndex].x = 		cur_atlas.right_bottom[tex_index].x;
				UVs[vertexIndex+1].x = 		cur_atlas.right_bottom[tex_index].x;

				UVs[vertexIndex+2].y = 		cur_atlas.left_top[tex_index].y;
				UVs[vertexIndex+3].y = 		cur_atlas.right_bottom[tex_index].y;
				UVs[vertexIndex].y = 		cur_atlas.right_bottom[tex_index].y;
				UVs[vertexIndex+1].y = 		cur_atlas.left_top[tex_index].y;

				quadIndex++;
			}

		}

		/// <summary>
		/// Rotated form of DrawSpriteUI: w and h act as scale.x and scale.y in the
		/// DrawSpriteRotated formulas, and the alpha is replaced by a.
		/// </summary>
		public void DrawSpriteUIRotated(Vector2 position, float w, float h, float rotation, Color c, float a, int tex_index){

			w *= cur_atlas.sprite_size[tex_index].x;
			h *= cur_atlas.sprite_size[tex_index].y;

			if(quadIndex<numTotalQuads){
				c.a = a;

				float sin, cos;

				int vertexIndex = quadIndex*4;

				sin = Mathf.Sin(rotation);
				cos = Mathf.Cos(rotation);

				//clockwise rotation
				vertices[vertexIndex].x 	=		position.x - cos*w - sin*h;
				vertices[vertexIndex+1].x = 	position.x - cos*w + sin*h;
				vertices[vertexIndex+2].x = 	position.x + cos*w + sin*h;
				vertices[vertexIndex+3].x = 	position.x + cos*w - sin*h;

				vertices[vertexIndex].y = 		-position.y - cos*h + sin*w;
				vertices[vertexIndex+1].y = 	-position.y + cos*h + sin*w;
				vertices[vertexIndex+2].y = 	-position.y + cos*h - sin*w;
				vertices[vertexIndex+3].y = 	-position.y - cos*h - sin*w;

				vertices[vertexIndex].z = 		vertices[vertexIndex+1].z = vertices[vertexIndex+2].z = vertices[vertexIndex+3].z = z_offset;

				colors[vertexIndex] = 			colors[vertexIndex+1] = colors[vertexIndex+2] = colors[vertexIndex+3] = c;

				//UVs now depend on atlas
				UVs[vertexIndex].x = 		cur_atlas.left_top[tex_index].x;
				UVs[vertexIndex+1].x = 		cur_atlas.left_top[tex_index].x;
				UVs[vertexIndex+2].x = 		cur_atlas.right_bottom[tex_index].x;
				UVs[vertexIndex+3].x = 		cur_atlas.right_bottom[tex_index].x;

				UVs[vertexIndex+2].y = 		cur_atlas.left_top[tex_index].y;
				UVs[vertexIndex+3].y = 		cur_atlas.right_bottom[tex_index].y;
				UVs[vertexIndex].y = 		cur_atlas.right_bottom[tex_index].y;
				UVs[vertexIndex+1].y = 		cur_atlas.left_top[tex_index].y;

				quadIndex++;
			}

		}

		/// <summary>
		/// Rotated quad whose scale is used as given, with no sprite_size multiplier, so callers
		/// such as the particle passes set the half-extents in layer units. flip defaults to false.
		/// </summary>
		public void DrawQuadRotated(Vector2 position, Vector2 scale, float rotation, Color c, int tex_index, bool flip = false){

			if(quadIndex<numTotalQuads){

				float sin, cos;

				int vertexIndex = quadIndex*4;

				sin = Mathf.Sin(rotation);
				cos = Mathf.Cos(rotation);

				//clockwise rotation
				vertices[vertexIndex].x 	=		position.x - cos*scale.x - sin*scale.y;
				vertices[vertexIndex+1].x = 	position.x - cos*scale.x + sin*scale.y;
				vertices[vertexIndex+2].x = 	position.x + cos*scale.x + sin*scale.y;
				vertices[vertexIndex+3].x = 	position.x + cos*scale.x - sin*scale.y;

				vertices[vertexIndex].y = 		-position.y - cos*scale.y + sin*scale.x;
				vertices[vertexIndex+1].y = 	-position.y + cos*scale.y + sin*scale.x;
				vertices[vertexIndex+2].y = 	-position.y + cos*scale.y - sin*scale.x;
				vertices[vertexIndex+3].y = 	-position.y - cos*scale.y - sin*scale.x;

				vertices[vertexIndex].z = 		vertices[vertexIndex+1].z = vertices[vertexIndex+2].z = vertices[vertexIndex+3].z = z_offset;

				colors[vertexIndex] = 			colors[vertexIndex+1] = colors[vertexIndex+2] = colors[vertexIndex+3] = c;

				//UVs now depend on atlas
				if(flip == false){
					UVs[vertexIndex].x = 		cur_atlas.left_top[tex_index].x;
					UVs[vertexIndex+1].x = 		cur_atlas.left_top[tex_index].x;
					UVs[vertexIndex+2].x = 		cur_atlas.right_bottom[tex_index].x;
					UVs[vertexIndex+3].x = 		cur_atlas.right_bottom[tex_index].x;

					UVs[vertexIndex+2].y = 		cur_atlas.left_top[tex_index].y;
					UVs[vertexIndex+3].y = 		cur_atlas.right_bottom[tex_index].y;
					UVs[vertexIndex].y = 		cur_atlas.right_bottom[tex_index].y;
					UVs[vertexIndex+1].y = 		cur_atlas.left_top[tex_index].y;
				} else{
					UVs[vertexIndex+2].x = 		cur_atlas.left_top[tex_index].x;
					UVs[vertexIndex+3].x = 		cur_atlas.left_top[tex_index].x;
					UVs[vertexIndex].x = 		cur_atlas.right_bottom[tex_index].x;
					UVs[vertexIndex+1].x = 		cur_atlas.right_bottom[tex_index].x;

					UVs[vertexIndex+2].y = 		cur_atlas.left_top[tex_index].y;
					UVs[vertexIndex+3].y = 		cur_atlas.right_bottom[tex_index].y;
					UVs[vertexIndex].y = 		cur_atlas.right_bottom[tex_index].y;
					UVs[vertexIndex+1].y = 		cur_atlas.left_top[tex_index].y;
				}

				quadIndex++;
			}
		}

		/// <summary>
		/// Rotated quad that fades to transparent toward one edge. Two corners get alpha 0 and the
		/// other two keep c.a, and the values in between are interpolated across the quad.
		/// </summary>
		public void DrawQuadRotatedFadedLR(Vector2 position, Vector2 scale, float rotation, Color c, int tex_index, bool fade_left){

			if(quadIndex<numTotalQuads){
				float sin, cos;

				int vertexIndex = quadIndex*4;

				sin = Mathf.Sin(rotation);
				cos = Mathf.Cos(rotation);


				//clockwise rotation
				vertices[vertexIndex].x 	=		position.x - cos*scale.x - sin*scale.y;
				vertices[vertexIndex+1].x = 	position.x - cos*scale.x + sin*scale.y;
				vertices[vertexIndex+2].x = 	position.x + cos*scale.x + sin*scale.y;
				vertices[vertexIndex+3].x = 	position.x + cos*scale.x - sin*scale.y;

				vertices[vertexIndex].y = 		-position.y - cos*scale.y + sin*scale.x;
				vertices[vertexIndex+1].y = 	-position.y + cos*scale.y + sin*scale.x;
				vertices[vertexIndex+2].y = 	-position.y + cos*scale.y - sin*scale.x;
				vertices[vertexIndex+3].y = 	-position.y - cos*scale.y - sin*scale.x;

				vertices[vertexIndex].z = 		vertices[vertexIndex+1].z = vertices[vertexIndex+2].z = vertices[vertexIndex+3].z = z_offset;

				colors[vertexIndex] = 			colors[vertexIndex+1] = colors[vertexIndex+2] = colors[vertexIndex+3] = c;

				// Corners 0 and 1 are the left edge at rotation 0, so fade_left makes that side
				// transparent; otherwise corners 2 and 3, the right edge, are cleared. This is
				// done after all four corners were given c, so the other edge keeps the caller's
				// alpha.
				if(fade_left == true){
					colors[vertexIndex].a = 0.0f;
					colors[vertexIndex+1].a = 0.0f;
				} else{
					colors[vertexIndex+2].a = 0.0f;
					colors[vertexIndex+3].a = 0.0f;
				}
				//UVs now depend on atlas
				UVs[vertexIndex].x = 		cur_atlas.left_top[tex_index].x;
				UVs[vertexIndex+1].x = 		cur_atlas.left_top[tex_index].x;
				UVs[vertexIndex+2].x = 		cur_atlas.right_bottom[tex_index].x;
				UVs[vertexIndex+3].x = 		cur_atlas.right_bottom[tex_index].x;

				UVs[vertexIndex+2].y = 		cur_atlas.left_top[tex_index].y;
				UVs[vertexIndex+3].y = 		cur_atlas.right_bottom[tex_index].y;
				UVs[vertexIndex].y = 		cur_atlas.right_bottom[tex_index].y;
				UVs[vertexIndex+1].y = 		cur_atlas.left_top[tex_index].y;

				quadIndex++;
			}
		}
	}
}
