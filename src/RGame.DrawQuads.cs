/*
 * Appends textured, coloured quads to RGame's shared vertices, colors and UVs arrays. Each quad
 * takes the four entries starting at quadIndex * 4, and quadIndex then advances to the next free
 * slot. Texture coordinates come from the rectangle that cur_atlas stores for tex_index (left_top
 * and right_bottom), so cur_atlas must already point at the intended atlas. Every vertex gets the
 * current z_offset. Input y is negated on output, and sizes are half-extents except in the two bar
 * methods. Variants add rotation, alpha override, mirroring, cropping, edge fades, and three-quad
 * bars whose end caps keep their size while the middle stretches; once slots run out, calls write
 * nothing.
 */
using UnityEngine;

namespace Ralvelia {
    public partial class RGame { 

        /// <summary>
        /// Axis-aligned quad covering position ± scale, so scale is a half-extent. Example:
        /// position (10,5) and scale (2,1) give x from 8 to 12 and output y from -6 to -4. The
        /// colour c is used as given, alpha included.
        /// </summary>
        public void DrawQuad(Vector2 position, Vector2 scale, Color c, int tex_index)
        {
            // When all numTotalQuads slots are taken the call writes nothing and reports nothing.
            // Because quadIndex stays below numTotalQuads, the highest index written is 4 *
            // numTotalQuads - 1, so each of the three arrays must hold at least 4 * numTotalQuads
            // entries.
            if(quadIndex < numTotalQuads)
            {
                // Four consecutive entries per quad; the same i addresses vertices, colors and
                // UVs, so the three arrays stay aligned entry for entry.
                int i = quadIndex * 4;

                // Corner order is 0 = (-x, low y), 1 = (-x, high y), 2 = (+x, high y), 3 = (+x,
                // low y) in output space. Every method in this file keeps that order, so any
                // triangle indexing built on it depends on it.
                vertices[i].x = position.x - scale.x;
                vertices[i + 1].x = position.x - scale.x;
                vertices[i + 2].x = position.x + scale.x;
                vertices[i + 3].x = position.x + scale.x;

                // Output y is the negated input y, so a larger position.y moves the quad to a
                // lower output y; scale.y still widens it symmetrically.
                vertices[i].y = -position.y - scale.y;
                vertices[i + 1].y = -position.y + scale.y;
                vertices[i + 2].y = -position.y + scale.y;
                vertices[i + 3].y = -position.y - scale.y;

                vertices[i].z = vertices[i + 1].z = vertices[i + 2].z = vertices[i + 3].z = z_offset;

                colors[i] = colors[i + 1] = colors[i + 2] = colors[i + 3] = c;

                // Corners 0 and 1 take left_top.x and corners 2 and 3 take right_bottom.x. The
                // high-y corners (1, 2) take left_top.y and the low-y corners (0, 3) take
                // right_bottom.y, so the atlas rectangle's left_top lands on corner 1.
                UVs[i].x = cur_atlas.left_top[tex_index].x;
                UVs[i + 1].x = cur_atlas.left_top[tex_index].x;
                UVs[i + 2].x = cur_atlas.right_bottom[tex_index].x;
                UVs[i + 3].x = cur_atlas.right_bottom[tex_index].x;

                UVs[i + 2].y = cur_atlas.left_top[tex_index].y;
                UVs[i + 3].y = cur_atlas.right_bottom[tex_index].y;
                UVs[i + 0].y = cur_atlas.right_bottom[tex_index].y;
                UVs[i + 1].y = cur_atlas.left_top[tex_index].y;

                // Advancing only after all four entries are written means the next call starts on
                // a fresh slot; skipping this would let the next quad overwrite this one.
                quadIndex++;
            }
        }

        

        /// <summary>
        /// Same geometry and UVs as DrawQuad, but with the half-width and half-height passed
        /// separately and the alpha forced to a.
        /// </summary>
        public void DrawQuadUI(Vector2 position, float w, float h, Color c, float a, int tex_index)
        {
            if (quadIndex < numTotalQuads)
            {
                // Color is a struct, so this changes only the local copy; the caller's colour
                // keeps its alpha.
                c.a = a;
                

                int i = quadIndex * 4;

                vertices[i].x = position.x - w;
                vertices[i + 1].x = position.x - w;
                vertices[i + 2].x = position.x + w;
                vertices[i + 3].x = position.x + w;

                vertices[i].y = -position.y - h;
                vertices[i + 1].y = -position.y + h;
                vertices[i + 2].y = -position.y + h;
                vertices[i + 3].y = -position.y - h;

                vertices[i].z = vertices[i + 1].z = vertices[i + 2].z = vertices[i + 3].z = z_offset;

                colors[i] = colors[i + 1] = colors[i + 2] = colors[i + 3] = c;

                UVs[i].x = cur_atlas.left_top[tex_index].x;
                UVs[i + 1].x = cur_atlas.left_top[tex_index].x;
                UVs[i + 2].x = cur_atlas.right_bottom[tex_index].x;
                UVs[i + 3].x = cur_atlas.right_bottom[tex_index].x;

                UVs[i + 2].y = cur_atlas.left_top[tex_index].y;
                UVs[i + 3].y = cur_atlas.right_bottom[tex_index].y;
                UVs[i + 0].y = cur_atlas.right_bottom[tex_index].y;
                UVs[i + 1].y = cur_atlas.left_top[tex_index].y;

                quadIndex++;
            }
        }

        /// <summary>
        /// Quad of half-size w by h rotated about position by rotation, which Mathf.Sin and
        /// Mathf.Cos take in radians; the alpha is forced to a.
        /// </summary>
        public void DrawQuadUIRotated(Vector2 position, float w, float h, float rotation, Color c, float a, int tex_index)
        {
            if(quadIndex < numTotalQuads)
            {
                float rot_sin = Mathf.Sin(rotation);
                float rot_cos = Mathf.Cos(rotation);

                c.a = a;

                int i = quadIndex * 4;

                // Each corner is the local offset (±w, ±h) rotated by -rotation in output space,
                // i.e. x' = x·cos + y·sin and y' = -x·sin + y·cos. Example at rotation π/2 (sin 1,
                // cos 0): corner 0 comes from local (-w, -h) and lands at (position.x - h,
                // -position.y + w). Rotation 0 reduces to DrawQuadUI.
                vertices[i].x = position.x - rot_cos * w - rot_sin * h;
                vertices[i + 1].x = position.x - rot_cos * w + rot_sin * h;
                vertices[i + 2].x = position.x + rot_cos * w + rot_sin * h;
                vertices[i + 3].x = position.x + rot_cos * w - rot_sin * h;

                vertices[i].y = -position.y - rot_cos * h + rot_sin * w;
                vertices[i + 1].y = -position.y + rot_cos * h + rot_sin * w;
                vertices[i + 2].y = -position.y + rot_cos * h - rot_sin * w;
                vertices[i + 3].y = -position.y - rot_cos * h - rot_sin * w;

                vertices[i].z = vertices[i + 1].z = vertices[i + 2].z = vertices[i + 3].z = z_offset;

                colors[i] = colors[i + 1] = colors[i + 2] = colors[i + 3] = c;

                UVs[i].x = cur_atlas.left_top[tex_index].x;
                UVs[i + 1].x = cur_atlas.left_top[tex_index].x;
                UVs[i + 2].x = cur_atlas.right_bottom[tex_index].x;
                UVs[i + 3].x = cur_atlas.right_bottom[tex_index].x;

                UVs[i + 2].y = cur_atlas.left_top[tex_index].y;
                UVs[i + 3].y = cur_atlas.right_bottom[tex_index].y;
                UVs[i + 0].y = cur_atlas.right_bottom[tex_index].y;
                UVs[i + 1].y = cur_atlas.left_top[tex_index].y;

                quadIndex++;
            }
        }


        /// <summary>
        /// Rotated quad whose half-width is sz and whose half-height follows the sprite's aspect
        /// ratio from cur_atlas.sprite_size, so the texture is not stretched.
        /// </summary>
        public void DrawQuadXS(Vector2 position, float sz, float rotation, Color c, float a, int tex_index)
        {
            float w = sz;
            // h = sz · (size.y / size.x). Example: sprite_size (32,64) and sz 1 give w 1 and h 2.
            // This runs before the slot check, and sprite_size[tex_index].x must be nonzero or h
            // becomes infinite or NaN.
            float h = sz * (cur_atlas.sprite_size[tex_index].y / cur_atlas.sprite_size[tex_index].x);


            if (quadIndex < numTotalQuads)
            {
                float rot_sin = Mathf.Sin(rotation);
                float rot_cos = Mathf.Cos(rotation);

                c.a = a;

                int i = quadIndex * 4;

                vertices[i].x = position.x - rot_cos * w - rot_sin * h;
                vertices[i + 1].x = position.x - rot_cos * w + rot_sin * h;
                vertices[i + 2].x = position.x + rot_cos * w + rot_sin * h;
                vertices[i + 3].x = position.x + rot_cos * w - rot_sin * h;

                vertices[i].y = -position.y - rot_cos * h + rot_sin * w;
                vertices[i + 1].y = -position.y + rot_cos * h + rot_sin * w;
                vertices[i + 2].y = -position.y + rot_cos * h - rot_sin * w;
                vertices[i + 3].y = -position.y - rot_cos * h - rot_sin * w;

                vertices[i].z = vertices[i + 1].z = vertices[i + 2].z = vertices[i + 3].z = z_offset;

                colors[i] = colors[i + 1] = colors[i + 2] = colors[i + 3] = c;

                UVs[i + 0].x = cur_atlas.left_top[tex_index].x;
                UVs[i + 1].x = cur_atlas.left_top[tex_index].x;
                UVs[i + 2].x = cur_atlas.right_bottom[tex_index].x;
                UVs[i + 3].x = cur_atlas.right_bottom[tex_index].x;

                UVs[i + 2].y = cur_atlas.left_top[tex_index].y;
                UVs[i + 3].y = cur_atlas.right_bottom[tex_index].y;
                UVs[i + 0].y = cur_atlas.right_bottom[tex_index].y;
                UVs[i + 1].y = cur_atlas.left_top[tex_index].y;

                quadIndex++;
            }
        }



        /// <summary>
        /// Like DrawQuadUIRotated, but it samples only a centred part of the sprite's atlas
        /// rectangle, scaled by inner; the default 1 samples the whole rectangle.
        /// </summary>
        public void DrawQuadUIRotatedInner(Vector2 position, float w, float h, float rotation, Color c, float a, int tex_index, float inner = 1.0f)
        {

            Vector2 tex_a = cur_atlas.left_top[tex_index];
            Vector2 tex_b = cur_atlas.right_bottom[tex_index];

            // tex_mid is the centre of the atlas rectangle; both corners are pulled toward it, or
            // pushed away from it, by the factor inner.
            Vector2 tex_mid = (tex_a + tex_b) * 0.5f;

            // Example: left_top.x 0.2 and right_bottom.x 0.4 give mid 0.3, so inner 0.5 yields
            // 0.25 and 0.35. Inner 0 collapses every corner to the centre, and values above 1
            // reach outside the sprite's rectangle into neighbouring atlas texels.
            tex_a = tex_mid - (tex_mid - tex_a) * inner;
            tex_b = tex_mid - (tex_mid - tex_b) * inner;
            

            if (quadIndex < numTotalQuads)
            {
                float rot_sin = Mathf.Sin(rotation);
                float rot_cos = Mathf.Cos(rotation);

                c.a = a;

                int i = quadIndex * 4;

                vertices[i].x = position.x - rot_cos * w - rot_sin * h;
                vertices[i + 1].x = position.x - rot_cos * w + rot_sin * h;
                vertices[i + 2].x = position.x + rot_cos * w + rot_sin * h;
                vertices[i + 3].x = position.x + rot_cos * w - rot_sin * h;

                vertices[i].y = -position.y - rot_cos * h + rot_sin * w;
                vertices[i + 1].y = -position.y + rot_cos * h + rot_sin * w;
                vertices[i + 2].y = -position.y + rot_cos * h - rot_sin * w;
                vertices[i + 3].y = -position.y - rot_cos * h - rot_sin * w;

                vertices[i].z = vertices[i + 1].z = vertices[i + 2].z = vertices[i + 3].z = z_offset;

                colors[i] = colors[i + 1] = colors[i + 2] = colors[i + 3] = c;

                UVs[i].x = tex_a.x;
                UVs[i + 1].x = tex_a.x;
                UVs[i + 2].x = tex_b.x;
                UVs[i + 3].x = tex_b.x;

                UVs[i + 2].y = tex_a.y;
                UVs[i + 3].y = tex_b.y;
                UVs[i + 0].y = tex_b.y;
                UVs[i + 1].y = tex_a.y;

                quadIndex++;
            }
        }

        /// <summary>
        /// Unrotated counterpart of DrawQuadUIRotatedInner: geometry as in DrawQuadUI, with UVs
        /// shrunk toward the rectangle centre by inner. The UV math runs before the slot check.
        /// </summary>
        public void DrawQuadUIInner(Vector2 position, float w, float h, Color c, float a, int tex_index, float inner = 1.0f)
        {
            Vector2 tex_a = cur_atlas.left_top[tex_index];
            Vector2 tex_b = cur_atlas.right_bottom[tex_index];

            Vector2 tex_mid = (tex_a + tex_b) * 0.5f;

            tex_a = tex_mid - (tex_mid - tex_a) * inner;
            tex_b = tex_mid - (tex_mid - tex_b) * inner;
            
            if (quadIndex < numTotalQuads)
            {
                c.a = a;

                int i = quadIndex * 4;

                vertices[i].x = position.x - w;
                vertices[i + 1].x = position.x - w;
                vertices[i + 2].x = position.x + w;
                vertices[i + 3].x = position.x + w;

                vertices[i].y = -position.y - h;
                vertices[i + 1].y = -position.y + h;
                vertices[i + 2].y = -position.y + h;
                vertices[i + 3].y = -position.y - h;

                vertices[i].z = vertices[i + 1].z = vertices[i + 2].z = vertices[i + 3].z = z_offset;

                colors[i] = colors[i + 1] = colors[i + 2] = colors[i + 3] = c;

                UVs[i].x = tex_a.x;
                UVs[i + 1].x = tex_a.x;
                UVs[i + 2].x = tex_b.x;
                UVs[i + 3].x = tex_b.x;

                UVs[i + 2].y = tex_a.y;
                UVs[i + 3].y = tex_b.y;
                UVs[i + 0].y = tex_b.y;
                UVs[i + 1].y = tex_a.y;

                quadIndex++;
            }
        }


        /// <summary>
        /// Same geometry as DrawQuadUIRotated, but the texture is mirrored left to right.
        /// </summary>
        public void DrawQuadUIRotatedFlip(Vector2 position, float w, float h, float rotation, Color c, float a, int tex_index)
        {
            if (quadIndex < numTotalQuads)
            {
                float rot_sin = Mathf.Sin(rotation);
                float rot_cos = Mathf.Cos(rotation);

                c.a = a;

                int i = quadIndex * 4;

                vertices[i].x = position.x - rot_cos * w - rot_sin * h;
                vertices[i + 1].x = position.x - rot_cos * w + rot_sin * h;
                vertices[i + 2].x = position.x + rot_cos * w + rot_sin * h;
                vertices[i + 3].x = position.x + rot_cos * w - rot_sin * h;

                vertices[i].y = -position.y - rot_cos * h + rot_sin * w;
                vertices[i + 1].y = -position.y + rot_cos * h + rot_sin * w;
                vertices[i + 2].y = -position.y + rot_cos * h - rot_sin * w;
                vertices[i + 3].y = -position.y - rot_cos * h - rot_sin * w;

                vertices[i].z = vertices[i + 1].z = vertices[i + 2].z = vertices[i + 3].z = z_offset;

                colors[i] = colors[i + 1] = colors[i + 2] = colors[i + 3] = c;

                // The u values are swapped relative to the unflipped methods (corners 2 and 3 get
                // left_top.x, corners 0 and 1 get right_bottom.x), while v is unchanged, so the
                // mirror is horizontal.
                UVs[i + 2].x = cur_atlas.left_top[tex_index].x;
                UVs[i + 3].x = cur_atlas.left_top[tex_index].x;
                UVs[i + 0].x = cur_atlas.right_bottom[tex_index].x;
                UVs[i + 1].x = cur_atlas.right_bottom[tex_index].x;

                UVs[i + 2].y = cur_atlas.left_top[tex_index].y;
                UVs[i + 3].y = cur_atlas.right_bottom[tex_index].y;
                UVs[i + 0].y = cur_atlas.right_bottom[tex_index].y;
                UVs[i + 1].y = cur_atlas.left_top[tex_index].y;


                quadIndex++;
            }
        }

        /// <summary>
        /// Chooses between the mirrored and the plain rotated draw; both consume exactly one slot.
        /// </summary>
        public void DrawQuadUIRotatedMaybeFlip(Vector2 position, float w, float h, float rotation, Color c, float a, int tex_index, bool flip)
        {
            if(flip)
            {
                DrawQuadUIRotatedFlip(position, w, h, rotation, c, a, tex_index);
            }else {
                DrawQuadUIRotated(position, w, h, rotation, c, a, tex_index);
            }
        }



        /// <summary>
        /// Vertical bar built from three quads: a bottom cap, a stretched middle and a top cap.
        /// Here scale.y is the full cap height rather than a half-extent, scale.x is the
        /// half-width, and height is the length of the middle section measured upward from
        /// -position.y in output space.
        /// </summary>
        public void DrawBarVertical(Vector2 position, Vector2 scale, float height, Color c, int tex_index)
        {
            // All three quads are written unconditionally once inside, so three free slots are
            // needed: quadIndex, quadIndex + 1 and quadIndex + 2 must all be below numTotalQuads.
            // With only one or two slots left, the whole bar is dropped.
            if (quadIndex < numTotalQuads - 2)
            {
                int i = quadIndex * 4;
                vertices[i].x = position.x - scale.x;
                vertices[i + 1].x = position.x - scale.x;
                vertices[i + 2].x = position.x + scale.x;
                vertices[i + 3].x = position.x + scale.x;

                // The bottom cap spans output y from -position.y - scale.y up to -position.y.
                // Example: position (0,0), scale (1,0.5) and height 3 give caps from -0.5 to 0 and
                // from 3 to 3.5, with the middle from 0 to 3.
                vertices[i].y = -position.y - scale.y;
                vertices[i + 1].y = -position.y;
                vertices[i + 2].y = -position.y;
                vertices[i + 3].y = -position.y - scale.y;

                vertices[i].z = vertices[i + 1].z = vertices[i + 2].z = vertices[i + 3].z = z_offset;

                colors[i] = colors[i + 1] = colors[i + 2] = colors[i + 3] = c;

                UVs[i].x = cur_atlas.left_top[tex_index].x;
                UVs[i + 1].x = cur_atlas.left_top[tex_index].x;
                UVs[i + 2].x = cur_atlas.right_bottom[tex_index].x;
                UVs[i + 3].x = cur_atlas.right_bottom[tex_index].x;

                // The bottom cap samples the half of the atlas rectangle between right_bottom.y
                // and the vertical midpoint, so the two caps together show the sprite's full
                // height once.
                UVs[i + 2].y = (cur_atlas.left_top[tex_index].y + cur_atlas.right_bottom[tex_index].y) * 0.5f;
                UVs[i + 3].y = cur_atlas.right_bottom[tex_index].y;
                UVs[i + 0].y = cur_atlas.right_bottom[tex_index].y;
                // Copies the midpoint just computed for corner 2, so corners 1 and 2 share one v.
                UVs[i + 1].y = UVs[i + 2].y; 

                quadIndex++;

                // i is recomputed after the increment, so the middle quad lands in the following
                // slot.
                i = quadIndex * 4;
                vertices[i].x = position.x - scale.x;
                vertices[i + 1].x = position.x - scale.x;
                vertices[i + 2].x = position.x + scale.x;
                vertices[i + 3].x = position.x + scale.x;

                // The middle quad is stretched to any height. Because all four corners sample the
                // same v (the midpoint row), its look does not depend on height; u still runs
                // across the full width.
                vertices[i].y = -position.y;
                vertices[i + 1].y = -position.y + height;
                vertices[i + 2].y = -position.y + height;
                vertices[i + 3].y = -position.y;

                vertices[i].z = vertices[i + 1].z = vertices[i + 2].z = vertices[i + 3].z = z_offset;

                colors[i] = colors[i + 1] = colors[i + 2] = colors[i + 3] = c;


                UVs[i].x = cur_atlas.left_top[tex_index].x;
                UVs[i + 1].x = cur_atlas.left_top[tex_index].x;
                UVs[i + 2].x = cur_atlas.right_bottom[tex_index].x;
                UVs[i + 3].x = cur_atlas.right_bottom[tex_index].x;

                UVs[i + 2].y = (cur_atlas.left_top[tex_index].y + cur_atlas.right_bottom[tex_index].y) * 0.5f;
                UVs[i + 3].y = UVs[i + 2].y;
                UVs[i + 0].y = UVs[i + 2].y;
                UVs[i + 1].y = UVs[i + 2].y;

                quadIndex++;

                i = quadIndex * 4;
                vertices[i].x = position.x - scale.x;
                vertices[i + 1].x = position.x - scale.x;
                vertices[i + 2].x = position.x + scale.x;
                vertices[i + 3].x = position.x + scale.x;

                // The top cap starts where the middle ends and extends scale.y higher, sampling
                // from the midpoint up to left_top.y, which mirrors how the bottom cap sampled the
                // lower half.
                vertices[i].y = -position.y + height;
                vertices[i + 1].y = -position.y + height + scale.y;
                vertices[i + 2].y = -position.y + height + scale.y;
                vertices[i + 3].y = -position.y + height;

                vertices[i].z = vertices[i + 1].z = vertices[i + 2].z = vertices[i + 3].z = z_offset;

                colors[i] = colors[i + 1] = colors[i + 2] = colors[i + 3] = c;


                UVs[i].x = cur_atlas.left_top[tex_index].x;
                UVs[i + 1].x = cur_atlas.left_top[tex_index].x;
                UVs[i + 2].x = cur_atlas.right_bottom[tex_index].x;
                UVs[i + 3].x = cur_atlas.right_bottom[tex_index].x;

                UVs[i + 2].y = cur_atlas.left_top[tex_index].y;
                UVs[i + 3].y = (cur_atlas.left_top[tex_index].y + cur_atlas.right_bottom[tex_index].y) * 0.5f;
                UVs[i + 0].y = UVs[i + 3].y;
                UVs[i + 1].y = cur_atlas.left_top[tex_index].y;

                quadIndex++;
            }
        }

        /// <summary>
        /// Rotated quad (same corner math as DrawQuadUIRotated, with scale as the half-extents)
        /// whose alpha is zeroed on the two corners of one edge chosen by dir; the opposite edge
        /// keeps c.a. Vertex-colour interpolation across the quad can then yield a fade toward that
        /// edge.
        /// </summary>
        public void DrawQuadRotatedFaded(Vector2 position, Vector2 scale, float rotation, Color c, int tex_index, int dir)
        {
            if(quadIndex < numTotalQuads)
            {
                float rot_sin = Mathf.Sin(rotation);
                float rot_cos = Mathf.Cos(rotation);

                int i = quadIndex * 4;

                vertices[i].x = position.x - rot_cos * scale.x - rot_sin * scale.y;
                vertices[i + 1].x = position.x - rot_cos * scale.x + rot_sin * scale.y;
                vertices[i + 2].x = position.x + rot_cos * scale.x + rot_sin * scale.y;
                vertices[i + 3].x = position.x + rot_cos * scale.x - rot_sin * scale.y;

                vertices[i].y = -position.y - rot_cos * scale.y + rot_sin * scale.x;
                vertices[i + 1].y = -position.y + rot_cos * scale.y + rot_sin * scale.x;
                vertices[i + 2].y = -position.y + rot_cos * scale.y - rot_sin * scale.x;
                vertices[i + 3].y = -position.y - rot_cos * scale.y - rot_sin * scale.x;

                vertices[i].z = vertices[i + 1].z = vertices[i + 2].z = vertices[i + 3].z = z_offset;

                colors[i] = colors[i + 1] = colors[i + 2] = colors[i + 3] = c;
                // dir 0 clears corners 0 and 1 (local -x edge), 1 clears 1 and 2 (local +y), 2
                // clears 2 and 3 (local +x), and 3 clears 3 and 0 (local -y). Any other value
                // leaves all four alphas at c.a, giving no fade.
                switch(dir) {
                    case 0:
                        colors[i].a = colors[i + 1].a = 0;
                        break;
                    case 1:
                         colors[i + 1].a = colors[i + 2].a = 0;
                        break;
                    case 2:
                        colors[i + 2].a = colors[i + 3].a = 0;
                        break;
                    case 3:
                        colors[i + 3].a = colors[i].a = 0;
                        break;
                } 

                UVs[i].x = cur_atlas.left_top[tex_index].x;
                UVs[i + 1].x = cur_atlas.left_top[tex_index].x;
                UVs[i + 2].x = cur_atlas.right_bottom[tex_index].x;
                UVs[i + 3].x = cur_atlas.right_bottom[tex_index].x;

                UVs[i + 2].y = cur_atlas.left_top[tex_index].y;
                UVs[i + 3].y = cur_atlas.right_bottom[tex_index].y;
                UVs[i + 0].y = cur_atlas.right_bottom[tex_index].y;
                UVs[i + 1].y = cur_atlas.left_top[tex_index].y;

                quadIndex++;
            }
        }

        /// <summary>
        /// Axis-aligned quad like DrawQuad, optionally mirrored top to bottom.
        /// </summary>
        public void DrawQuadFlip(Vector2 position, Vector2 scale, Color c, int tex_index, bool flip)
        {
            if (quadIndex < numTotalQuads)
            {
                int i = quadIndex * 4;

                vertices[i].x = position.x - scale.x;
                vertices[i + 1].x = position.x - scale.x;
                vertices[i + 2].x = position.x + scale.x;
                vertices[i + 3].x = position.x + scale.x;

                vertices[i].y = -position.y - scale.y;
                vertices[i + 1].y = -position.y + scale.y;
                vertices[i + 2].y = -position.y + scale.y;
                vertices[i + 3].y = -position.y - scale.y;

                vertices[i].z = vertices[i + 1].z = vertices[i + 2].z = vertices[i + 3].z = z_offset;

                colors[i] = colors[i + 1] = colors[i + 2] = colors[i + 3] = c;

                if (flip == false)
                {
                    UVs[i].x = cur_atlas.left_top[tex_index].x;
                    UVs[i + 1].x = cur_atlas.left_top[tex_index].x;
                    UVs[i + 2].x = cur_atlas.right_bottom[tex_index].x;
                    UVs[i + 3].x = cur_atlas.right_bottom[tex_index].x;

                    UVs[i + 2].y = cur_atlas.left_top[tex_index].y;
                    UVs[i + 3].y = cur_atlas.right_bottom[tex_index].y;
                    UVs[i + 0].y = cur_atlas.right_bottom[tex_index].y;
                    UVs[i + 1].y = cur_atlas.left_top[tex_index].y;

                }
                else
                {
                    // In the flipped branch u is laid out as before; only v is reversed.
                    UVs[i].x = cur_atlas.left_top[tex_index].x;
                    UVs[i + 1].x = cur_atlas.left_top[tex_index].x;
                    UVs[i + 2].x = cur_atlas.right_bottom[tex_index].x;
                    UVs[i + 3].x = cur_atlas.right_bottom[tex_index].x;

                    // The low-y corners now get left_top.y and the high-y corners right_bottom.y,
                    // which is the opposite of the unflipped branch, so the texture is mirrored
                    // vertically rather than horizontally as in DrawQuadUIRotatedFlip.
                    UVs[i + 0].y = cur_atlas.left_top[tex_index].y;
                    UVs[i + 1].y = cur_atlas.right_bottom[tex_index].y;
                    UVs[i + 2].y = cur_atlas.right_bottom[tex_index].y;
                    UVs[i + 3].y = cur_atlas.left_top[tex_index].y;
                }

                quadIndex++;
            }
        }

        /// <summary>
        /// Full-size axis-aligned quad that samples only a vertically centred band of the sprite,
        /// so that band is stretched over the whole height; flip reverses it as in DrawQuadFlip.
        /// </summary>
        public void DrawQuadPartialY(Vector2 position, Vector2 scale, Color c, float partial, int tex_index, bool flip)
        {
            if(quadIndex < numTotalQuads)
            {
                int i = quadIndex * 4;

                vertices[i].x = position.x - scale.x;
                vertices[i + 1].x = position.x - scale.x;
                vertices[i + 2].x = position.x + scale.x;
                vertices[i + 3].x = position.x + scale.x;

                vertices[i].y = -position.y - scale.y;
                vertices[i + 1].y = -position.y + scale.y;
                vertices[i + 2].y = -position.y + scale.y;
                vertices[i + 3].y = -position.y - scale.y;

                vertices[i].z = vertices[i + 1].z = vertices[i + 2].z = vertices[i + 3].z = z_offset;

                colors[i] = colors[i + 1] = colors[i + 2] = colors[i + 3] = c;

                // The weights 0.5 ∓ partial/2 are symmetric about the middle. Partial 1 gives
                // weights 0 and 1, partial 0.5 gives 0.25 and 0.75, and partial 0 gives 0.5 for
                // both, so the band narrows around the centre as partial shrinks.
                float v_start = WeightedAverage( cur_atlas.left_top[tex_index].y , cur_atlas.right_bottom[tex_index].y, 0.5f - partial * 0.5f);
                float v_end = WeightedAverage(cur_atlas.left_top[tex_index].y, cur_atlas.right_bottom[tex_index].y, 0.5f + partial * 0.5f);
                
                if (flip == false)
                {
                    UVs[i].x = cur_atlas.left_top[tex_index].x;
                    UVs[i + 1].x = cur_atlas.left_top[tex_index].x;
                    UVs[i + 2].x = cur_atlas.right_bottom[tex_index].x;
                    UVs[i + 3].x = cur_atlas.right_bottom[tex_index].x;

                    UVs[i + 2].y = v_start;
                    UVs[i + 3].y = v_end;
                    UVs[i + 0].y = v_end;
                    UVs[i + 1].y = v_start;

                }else{
                    UVs[i].x = cur_atlas.left_top[tex_index].x;
                    UVs[i + 1].x = cur_atlas.left_top[tex_index].x;
                    UVs[i + 2].x = cur_atlas.right_bottom[tex_index].x;
                    UVs[i + 3].x = cur_atlas.right_bottom[tex_index].x;

                    UVs[i + 0].y = v_start;
                    UVs[i + 1].y = v_end;
                    UVs[i + 2].y = v_end;
                    UVs[i + 3].y = v_start;
                }

                quadIndex++;
            }
        }

        /// <summary>
        /// Axis-aligned quad cropped horizontally: left and right are fractions of the full width
        /// 2w measured from the left edge, and the same fractions pick the u range; alpha is forced
        /// to a.
        /// </summary>
        public void DrawQuadPartialX(Vector2 position, float w, float h, Color c, float a, float left, float right, int tex_index)
        {
            if (quadIndex < numTotalQuads)
            {

                int i = quadIndex * 4;

                // The left edge sits at position.x - w + 2w·left and the right edge at position.x
                // - w + 2w·right. Example: position.x 0, w 10, left 0.25 and right 0.5 give x from
                // -5 to 0; left 0 and right 1 give the full ±w.
                vertices[i].x = position.x - w * (1 - left * 2);
                vertices[i + 1].x = position.x - w * (1 - left * 2);
                vertices[i + 2].x = position.x + w * (2 * right - 1);
                vertices[i + 3].x = position.x + w * (2 * right - 1);

                vertices[i].y = -position.y - h;
                vertices[i + 1].y = -position.y + h;
                vertices[i + 2].y = -position.y + h;
                vertices[i + 3].y = -position.y - h;

                vertices[i].z = vertices[i + 1].z = vertices[i + 2].z = vertices[i + 3].z = z_offset;

                
                c.a = a;

                colors[i] = colors[i + 1] = colors[i + 2] = colors[i + 3] = c;

                // left and right are passed as the weights for u, matching the cropped geometry.
                // If left is greater than right, the edges cross, and the u values are passed in
                // the same crossed order.
                float u_left = WeightedAverage(cur_atlas.left_top[tex_index].x, cur_atlas.right_bottom[tex_index].x, left);
                float u_right = WeightedAverage(cur_atlas.left_top[tex_index].x, cur_atlas.right_bottom[tex_index].x, right);

                UVs[i].x = u_left;
                UVs[i + 1].x = u_left;

                UVs[i + 2].x = u_right;
                UVs[i + 3].x = u_right;
                

                UVs[i + 2].y = cur_atlas.left_top[tex_index].y;
                UVs[i + 3].y = cur_atlas.right_bottom[tex_index].y;
                UVs[i + 0].y = cur_atlas.right_bottom[tex_index].y;
                UVs[i + 1].y = cur_atlas.left_top[tex_index].y;

                quadIndex++;
            }
        }



        /// <summary>
        /// Rotated quad cropped to a vertically centred band: unlike DrawQuadPartialY, the geometry
        /// shrinks with the texture band instead of stretching it.
        /// </summary>
        public void DrawQuadPartialRotated(Vector2 position, Vector2 scale, float rotation, Color c, float partial, int tex_index, bool flip)
        {
            if (quadIndex < numTotalQuads)
            {
                float rot_sin = Mathf.Sin(rotation);
                float rot_cos = Mathf.Cos(rotation);

                int i = quadIndex * 4;

                // The local half-height is scale.y · partial while the half-width stays scale.x.
                // Example: scale.y 4 and partial 0.5 give a half-height of 2, matching the middle
                // half of v chosen below.
                vertices[i].x = position.x - rot_cos * scale.x - rot_sin * scale.y * partial;
                vertices[i + 1].x = position.x - rot_cos * scale.x + rot_sin * scale.y * partial;
                vertices[i + 2].x = position.x + rot_cos * scale.x + rot_sin * scale.y * partial;
                vertices[i + 3].x = position.x + rot_cos * scale.x - rot_sin * scale.y * partial;

                vertices[i].y = -position.y - rot_cos * scale.y * partial + rot_sin * scale.x;
                vertices[i + 1].y = -position.y + rot_cos * scale.y * partial + rot_sin * scale.x;
                vertices[i + 2].y = -position.y + rot_cos * scale.y * partial - rot_sin * scale.x;
                vertices[i + 3].y = -position.y - rot_cos * scale.y * partial - rot_sin * scale.x;

                vertices[i].z = vertices[i + 1].z = vertices[i + 2].z = vertices[i + 3].z = z_offset;

                colors[i] = colors[i + 1] = colors[i + 2] = colors[i + 3] = c;
                
                // Same symmetric weights as in DrawQuadPartialY, so partial 1 shows the whole
                // sprite height and smaller values keep only its centre.
                float v_start = WeightedAverage(cur_atlas.left_top[tex_index].y, cur_atlas.right_bottom[tex_index].y, 0.5f - partial * 0.5f);
                float v_end = WeightedAverage(cur_atlas.left_top[tex_index].y, cur_atlas.right_bottom[tex_index].y, 0.5f + partial * 0.5f);

                if (flip == false)
                {
                    UVs[i].x = cur_atlas.left_top[tex_index].x;
                    UVs[i + 1].x = cur_atlas.left_top[tex_index].x;
                    UVs[i + 2].x = cur_atlas.right_bottom[tex_index].x;
                    UVs[i + 3].x = cur_atlas.right_bottom[tex_index].x;

                    UVs[i + 2].y = v_start;
                    UVs[i + 3].y = v_end;
                    UVs[i + 0].y = v_end;
                    UVs[i + 1].y = v_start;
                }
                else
                {
                    UVs[i].x = cur_atlas.left_top[tex_index].x;
                    UVs[i + 1].x = cur_atlas.left_top[tex_index].x;
                    UVs[i + 2].x = cur_atlas.right_bottom[tex_index].x;
                    UVs[i + 3].x = cur_atlas.right_bottom[tex_index].x;

                    UVs[i + 0].y = v_start;
                    UVs[i + 1].y = v_end;
                    UVs[i + 2].y = v_end;
                    UVs[i + 3].y = v_start;
                }

                quadIndex++;
            }
        }



        /// <summary>
        /// Horizontal bar of two end caps around a stretched middle, centred on position. The
        /// inputs w, h and middle are multiples of the sprite's atlas size; h is a half-height
        /// while w and middle are full widths.
        /// </summary>
        public void DrawSpriteBarHorizontal(Vector2 position, float w, float h, float middle, Color c, int tex_index)
        {
            // These conversions, and the position shift below, run before the slot check. position
            // is a by-value struct, so the shift does not reach the caller.
            w *= cur_atlas.sprite_size[tex_index].x;
            h *= cur_atlas.sprite_size[tex_index].y;
            middle *= cur_atlas.sprite_size[tex_index].x;
            
            // Shifting left by half the middle width centres the middle section on the original x.
            // Example: sprite_size.x 16, w 0.5 and middle 4 become w 8 and middle 64, with x moved
            // from 0 to -32; the three quads then span -40..-32, -32..32 and 32..40.
            position.x = position.x - middle * 0.5f;
               
            // As in DrawBarVertical, three consecutive slots must be free, or nothing is drawn.
            if (quadIndex < numTotalQuads - 2)
            {
                // The left cap ends at the shifted x and samples u from left_top.x to the
                // horizontal midpoint of the rectangle, i.e. the sprite's left half.
                int i = quadIndex * 4;

                vertices[i].x = position.x - w;
                vertices[i + 1].x = position.x - w;
                vertices[i + 2].x = position.x;
                vertices[i + 3].x = position.x;

                vertices[i].y = -position.y - h;
                vertices[i + 1].y = -position.y + h;
                vertices[i + 2].y = -position.y + h;
                vertices[i + 3].y = -position.y - h;

                vertices[i].z = vertices[i + 1].z = vertices[i + 2].z = vertices[i + 3].z = z_offset;

                colors[i] = colors[i + 1] = colors[i + 2] = colors[i + 3] = c;


                UVs[i].x = cur_atlas.left_top[tex_index].x;
                UVs[i + 1].x = cur_atlas.left_top[tex_index].x;
                UVs[i + 3].x = UVs[i + 2].x = 
                    (cur_atlas.left_top[tex_index].x + cur_atlas.right_bottom[tex_index].x) * 0.5f;


                UVs[i + 2].y = cur_atlas.left_top[tex_index].y;
                UVs[i + 3].y = cur_atlas.right_bottom[tex_index].y;
                UVs[i + 0].y = cur_atlas.right_bottom[tex_index].y;
                UVs[i + 1].y = cur_atlas.left_top[tex_index].y;

                quadIndex++;


                // The middle quad takes the next slot, from the shifted x to x + middle.
                i = quadIndex * 4;

                vertices[i].x = position.x;
                vertices[i + 1].x = position.x;
                vertices[i + 2].x = position.x + middle;
                vertices[i + 3].x = position.x + middle;

                vertices[i].y = -position.y - h;
                vertices[i + 1].y = -position.y + h;
                vertices[i + 2].y = -position.y + h;
                vertices[i + 3].y = -position.y - h;

                vertices[i].z = vertices[i + 1].z = vertices[i + 2].z = vertices[i + 3].z = z_offset;

                colors[i] = colors[i + 1] = colors[i + 2] = colors[i + 3] = c;

                
                // Every corner samples the midpoint column, so the middle stretches to any width
                // without repeating or squashing the sprite; v still runs over the full height.
                UVs[i + 3].x = UVs[i + 2].x = UVs[i + 1].x = UVs[i].x = 
                    (cur_atlas.left_top[tex_index].x + cur_atlas.right_bottom[tex_index].x) * 0.5f;


                UVs[i + 2].y = cur_atlas.left_top[tex_index].y;
                UVs[i + 3].y = cur_atlas.right_bottom[tex_index].y;
                UVs[i + 0].y = cur_atlas.right_bottom[tex_index].y;
                UVs[i + 1].y = cur_atlas.left_top[tex_index].y;

                quadIndex++;

                // The right cap takes the third slot, starting at the middle's right edge and
                // extending w further.
                i = quadIndex * 4;

                vertices[i].x = position.x + middle;
                vertices[i + 1].x = position.x + middle;
                vertices[i + 2].x = position.x + middle + w;
                vertices[i + 3].x = position.x + middle + w;

                vertices[i].y = -position.y - h;
                vertices[i + 1].y = -position.y + h;
                vertices[i + 2].y = -position.y + h;
                vertices[i + 3].y = -position.y - h;

                vertices[i].z = vertices[i + 1].z = vertices[i + 2].z = vertices[i + 3].z = z_offset;

                colors[i] = colors[i + 1] = colors[i + 2] = colors[i + 3] = c;

                
                // The right cap samples from the midpoint column to right_bottom.x, the sprite's
                // right half, so the caps together show the full sprite width once.
                UVs[i].x = UVs[i + 1].x =  
                    (cur_atlas.left_top[tex_index].x + cur_atlas.right_bottom[tex_index].x) * 0.5f;
                UVs[i + 2].x = cur_atlas.right_bottom[tex_index].x;
                UVs[i + 3].x = cur_atlas.right_bottom[tex_index].x;

                UVs[i + 2].y = cur_atlas.left_top[tex_index].y;
                UVs[i + 3].y = cur_atlas.right_bottom[tex_index].y;
                UVs[i + 0].y = cur_atlas.right_bottom[tex_index].y;
                UVs[i + 1].y = cur_atlas.left_top[tex_index].y;

                quadIndex++;
            }
        }
    }

}
