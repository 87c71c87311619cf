/*
 * Appends textured, colored quads to the shared vertices, colors and UVs buffers to draw bars,
 * frames and arcs, taking texture coordinates from the left_top and right_bottom corners that
 * cur_atlas stores for tex_index. Every method writes each quad into four consecutive entries
 * starting at quadIndex*4, gives all four the same z_offset and color c, then increments
 * quadIndex, so successive calls append after whatever is already queued. Each method first checks
 * that enough quad slots remain below numTotalQuads and otherwise writes nothing. Bars and frames
 * keep their end pieces undistorted by mapping them to halves or quarters of the texture, while
 * their stretched pieces sample a single row, column or point at the texture's midpoint; arcs
 * repeat the whole texture on each short segment. Input y is negated when written, so adding to a
 * vertex y moves away from -position.y in the opposite sense to adding to position.y.
 */
using UnityEngine;

//
//RGame Reference Class
//Contains references to GameAtlas metadata that allows rendering of vector quads by GameRenderer
//
namespace Ralvelia
{
  public partial class RGame
  {
    //Draws a bar that grows in a vertical Direction
    public void DrawQuadBarVertical(Vector2 position, float w, float h, float height, Color c, int tex_index)
    {
      // Shifting by half the bar length centres the stretched middle section on the given point:
      // with position.y = 10 and height = 4, position.y becomes 12 and the middle spans vertex y
      // -12 to -8, centred on -10.
      position.y += height*0.5f;
      
      // dims.x is a half-width, since x spans position.x - w to position.x + w; dims.y is the full
      // height of each end cap.
      Vector2 dims = new Vector2(w,h);
      
      // Three quads are written, so quadIndex must be at most numTotalQuads - 3 for the last one
      // to land inside the buffer; when it is not, nothing is drawn and quadIndex is left
      // unchanged.
      if(quadIndex < numTotalQuads -2)
      {
        // Corner order used by every quad in these methods: entry 0 is left-bottom, 1 left-top, 2
        // right-top, 3 right-bottom, and the UV assignments below follow the same order.
        int idx = quadIndex*4;
        
        vertices[idx].x = position.x - dims.x;
        vertices[idx + 1].x = position.x - dims.x;
        vertices[idx + 2].x = position.x + dims.x;
        vertices[idx + 3].x = position.x + dims.x;
        
        // Bottom cap: a strip h tall directly below the middle section, whose top edge is
        // -position.y.
        vertices[idx].y = -position.y - dims.y;
        vertices[idx + 1].y =  -position.y;
        vertices[idx + 2].y = -position.y;
        vertices[idx + 3].y = -position.y - dims.y;
        
        vertices[idx + 0].z = vertices[idx + 1].z = vertices[idx + 2].z = vertices[idx + 3].z = z_offset;
        
        colors[idx + 0] = colors[idx + 1] = colors[idx + 2] = colors[idx + 3] = c;

        // Every piece of the vertical bar uses the full texture width; only the vertical texture
        // range is split.
        UVs[idx].x = cur_atlas.left_top[tex_index].x;
        UVs[idx + 1].x = cur_atlas.left_top[tex_index].x;
        UVs[idx + 2].x = cur_atlas.right_bottom[tex_index].x;
        UVs[idx + 3].x = cur_atlas.right_bottom[tex_index].x;
        
        // Cap UVs run from the texture's vertical midpoint at the top edge to right_bottom.y at
        // the bottom edge, so the bottom cap shows the lower half of the image at its native
        // proportions.
        UVs[idx + 2].y = (cur_atlas.left_top[tex_index].y + cur_atlas.right_bottom[tex_index].y)*0.5f;
        UVs[idx + 3].y = cur_atlas.right_bottom[tex_index].y;
        
        UVs[idx].y = cur_atlas.right_bottom[tex_index].y;
        UVs[idx + 1].y = UVs[idx + 2].y;
        
        // quadIndex must be advanced before idx is recomputed, or the next quad would overwrite
        // this one.
        quadIndex++;
        idx = quadIndex*4;
        
        vertices[idx].x = position.x - dims.x;
        vertices[idx + 1].x = position.x - dims.x;
        vertices[idx + 2].x = position.x + dims.x;
        vertices[idx + 3].x = position.x + dims.x;
        
        // Middle section: spans exactly height upward from the top of the bottom cap, so a height
        // of zero collapses it and the two caps touch.
        vertices[idx].y = -position.y;
        vertices[idx + 1].y =  (-position.y) + height;
        vertices[idx + 2].y = (-position.y) + height;
        vertices[idx + 3].y = -position.y;
        
        vertices[idx + 0].z = vertices[idx + 1].z = vertices[idx + 2].z = vertices[idx + 3].z = z_offset;
        
        colors[idx + 0] = colors[idx + 1] = colors[idx + 2] = colors[idx + 3] = c;

        UVs[idx].x = cur_atlas.left_top[tex_index].x;
        UVs[idx + 1].x = cur_atlas.left_top[tex_index].x;
        UVs[idx + 2].x = cur_atlas.right_bottom[tex_index].x;
        UVs[idx + 3].x = cur_atlas.right_bottom[tex_index].x;
        
        // All four UV y values sit on the texture midpoint, so this piece samples one row of
        // texels and can be stretched to any height without distorting the caps.
        UVs[idx + 2].y = (cur_atlas.left_top[tex_index].y + cur_atlas.right_bottom[tex_index].y)*0.5f;
        UVs[idx + 3].y = UVs[idx + 2].y;
        
        UVs[idx].y = UVs[idx + 2].y;
        UVs[idx + 1].y = UVs[idx + 2].y;

        quadIndex++;
        idx = quadIndex*4;
        
        vertices[idx].x = position.x - dims.x;
        vertices[idx + 1].x = position.x - dims.x;
        vertices[idx + 2].x = position.x + dims.x;
        vertices[idx + 3].x = position.x + dims.x;
        
        // Top cap: a strip h tall starting where the middle section ends.
        vertices[idx].y = (-position.y) + height ;
        vertices[idx + 1].y =  (-position.y) + height + dims.y;
        vertices[idx + 2].y = (-position.y) + height + dims.y;
        vertices[idx + 3].y = (-position.y) + height ;
        
        vertices[idx + 0].z = vertices[idx + 1].z = vertices[idx + 2].z = vertices[idx + 3].z = z_offset;
        
        colors[idx + 0] = colors[idx + 1] = colors[idx + 2] = colors[idx + 3] = c;

        UVs[idx].x = cur_atlas.left_top[tex_index].x;
        UVs[idx + 1].x = cur_atlas.left_top[tex_index].x;
        UVs[idx + 2].x = cur_atlas.right_bottom[tex_index].x;
        UVs[idx + 3].x = cur_atlas.right_bottom[tex_index].x;
        
        // Upper half of the image: left_top.y on the top edge, midpoint on the bottom edge,
        // mirroring the bottom cap.
        UVs[idx + 2].y = cur_atlas.left_top[tex_index].y;
        UVs[idx + 3].y = (cur_atlas.left_top[tex_index].y + cur_atlas.right_bottom[tex_index].y)*0.5f;
        
        UVs[idx].y = UVs[idx + 3].y;
        UVs[idx + 1].y = cur_atlas.left_top[tex_index].y;

        // After a successful call quadIndex has advanced by exactly three.
        quadIndex++;
      }
    }
    
    //Draws a horizontal progress bar
    public void DrawQuadBarHorizontal(Vector2 position, float w, float h, float middle, Color c, int tex_index)
    {
      // Moves the left end so the middle section is centred on the given x: with position.x = 100
      // and middle = 40, it becomes 80 and the middle spans 80 to 120.
      position.x = position.x - middle*0.5f; 

      // Same three-quad capacity rule as the vertical bar; on failure nothing is written.
      if(quadIndex < numTotalQuads -2)
      {
        int idx = quadIndex*4;
        
        // Left cap: w wide to the left of the middle section; h is a half-height, since y spans
        // -position.y - h to -position.y + h.
        vertices[idx + 0].x = position.x - w;
        vertices[idx + 1].x = position.x - w;
        vertices[idx + 2].x = position.x;
        vertices[idx + 3].x = position.x;
        
        vertices[idx].y = -position.y - h;
        vertices[idx + 1].y =  -position.y + h;
        vertices[idx + 2].y = -position.y + h;
        vertices[idx + 3].y = -position.y - h;
        
        vertices[idx + 0].z = vertices[idx + 1].z = vertices[idx + 2].z = vertices[idx + 3].z = z_offset;
        colors[idx + 0] = colors[idx + 1] = colors[idx + 2] = colors[idx + 3] = c;

        UVs[idx].x = cur_atlas.left_top[tex_index].x;
        UVs[idx + 1].x = cur_atlas.left_top[tex_index].x;
        
        // The right edge of the left cap samples the texture's horizontal midpoint, so the cap
        // shows the left half of the image.
        UVs[idx+3].x = UVs[idx+2].x = (cur_atlas.left_top[tex_index].x + cur_atlas.right_bottom[tex_index].x)*0.5f;
        
        UVs[idx + 2].y = cur_atlas.left_top[tex_index].y;
        UVs[idx + 3].y = cur_atlas.right_bottom[tex_index].y;
        
        UVs[idx].y = cur_atlas.right_bottom[tex_index].y;
        UVs[idx + 1].y = cur_atlas.left_top[tex_index].y;

        quadIndex++;
        idx = quadIndex*4;
        
        // Middle section: middle wide, starting where the left cap ends.
        vertices[idx + 0].x = position.x;
        vertices[idx + 1].x = position.x;
        vertices[idx + 2].x = position.x + middle;
        vertices[idx + 3].x = position.x + middle;
        
        vertices[idx].y = -position.y - h;
        vertices[idx + 1].y =  -position.y + h;
        vertices[idx + 2].y = -position.y + h;
        vertices[idx + 3].y = -position.y - h;
        
        vertices[idx + 0].z = vertices[idx + 1].z = vertices[idx + 2].z = vertices[idx + 3].z = z_offset;
        colors[idx + 0] = colors[idx + 1] = colors[idx + 2] = colors[idx + 3] = c;

        // A single texture column is stretched across the whole middle width, so changing middle
        // never distorts the caps.
        UVs[idx+3].x = UVs[idx+2].x = UVs[idx+1].x = UVs[idx].x = (cur_atlas.left_top[tex_index].x + cur_atlas.right_bottom[tex_index].x)*0.5f;
        
        UVs[idx + 2].y = cur_atlas.left_top[tex_index].y;
        UVs[idx + 3].y = cur_atlas.right_bottom[tex_index].y;
        
        UVs[idx].y = cur_atlas.right_bottom[tex_index].y;
        UVs[idx + 1].y = cur_atlas.left_top[tex_index].y;
        
        quadIndex++;
        idx = quadIndex*4;
        // Right cap: w wide, starting at the end of the middle section.
        vertices[idx + 0].x = position.x + middle;
        vertices[idx + 1].x = position.x + middle;
        vertices[idx + 2].x = position.x + middle + w;
        vertices[idx + 3].x = position.x + middle + w;
        
        vertices[idx].y = -position.y - h;
        vertices[idx + 1].y =  -position.y + h;
        vertices[idx + 2].y = -position.y + h;
        vertices[idx + 3].y = -position.y - h;
        
        vertices[idx + 0].z = vertices[idx + 1].z = vertices[idx + 2].z = vertices[idx + 3].z = z_offset;
        colors[idx + 0] = colors[idx + 1] = colors[idx + 2] = colors[idx + 3] = c;
        
        // The right cap starts at the horizontal midpoint and ends at right_bottom.x, showing the
        // right half of the image.
        UVs[idx].x = UVs[idx + 1].x = (cur_atlas.left_top[tex_index].x + cur_atlas.right_bottom[tex_index].x)*0.5f;
        
        UVs[idx + 2].x = cur_atlas.right_bottom[tex_index].x;
        UVs[idx + 3].x = cur_atlas.right_bottom[tex_index].x;
        
        UVs[idx + 2].y = cur_atlas.left_top[tex_index].y;
        UVs[idx + 3].y = cur_atlas.right_bottom[tex_index].y;
        
        UVs[idx].y = cur_atlas.right_bottom[tex_index].y;
        UVs[idx + 1].y = cur_atlas.left_top[tex_index].y;

        // quadIndex has now advanced by exactly three.
        quadIndex++;
      }
    }
    
    //Draws a square frame with a transparent center
    public void DrawFrameEmptyCenter(Vector2 position, float w, float h, float middle_w, float middle_h, Color c, int tex_index)
    {
      // Centres the inner rectangle on the given point: with position = (50, 50) and middle_w =
      // middle_h = 20, position becomes (40, 40), so the inner area spans x 40 to 60 and vertex y
      // -40 down to -60.
      position.x -= middle_w*0.5f;
      position.y -= middle_h*0.5f;

      // The check asks for nine free quad slots; this method writes eight, skipping the centre.
      if(quadIndex < numTotalQuads -8)
      {
        int idx = quadIndex*4;

        // Top-left corner: column px - w to px, row -position.y to -position.y + h; rows and
        // columns repeat these boundaries throughout the frame.
        vertices[idx + 0].x = position.x - w;
        vertices[idx + 1].x = position.x - w;
        vertices[idx + 2].x = position.x;
        vertices[idx + 3].x = position.x;
        
        vertices[idx].y = -position.y;
        vertices[idx + 1].y =  -position.y + h;
        vertices[idx + 2].y = -position.y + h;
        vertices[idx + 3].y = -position.y;
        
        vertices[idx + 0].z = vertices[idx + 1].z = vertices[idx + 2].z = vertices[idx + 3].z = z_offset;
        colors[idx + 0] = colors[idx + 1] = colors[idx + 2] = colors[idx + 3] = c;
        
        // Corner pieces map to a quarter of the image: here left_top.x to mid x and mid y to
        // left_top.y, the top-left quarter.
        UVs[idx].x = UVs[idx + 1].x = cur_atlas.left_top[tex_index].x;
        
        UVs[idx+3].x = UVs[idx+2].x = (cur_atlas.left_top[tex_index].x + cur_atlas.right_bottom[tex_index].x)*0.5f;
        
        UVs[idx].y = UVs[idx + 3].y = (cur_atlas.left_top[tex_index].y+cur_atlas.right_bottom[tex_index].y)*0.5f;
        UVs[idx + 1].y = UVs[idx + 2].y = cur_atlas.left_top[tex_index].y;

        quadIndex++;
        idx = quadIndex*4;

        // Top edge: spans the inner width middle_w between the two top corners.
        vertices[idx + 0].x = position.x;
        vertices[idx + 1].x = position.x;
        vertices[idx + 2].x = position.x + middle_w;
        vertices[idx + 3].x = position.x + middle_w;
        
        vertices[idx].y = -position.y;
        vertices[idx + 1].y =  -position.y + h;
        vertices[idx + 2].y = -position.y + h;
        vertices[idx + 3].y = -position.y;
        
        vertices[idx + 0].z = vertices[idx + 1].z = vertices[idx + 2].z = vertices[idx + 3].z = z_offset;
        colors[idx + 0] = colors[idx + 1] = colors[idx + 2] = colors[idx + 3] = c;

        // All UV x values are the horizontal midpoint, so the top edge stretches one column of the
        // upper half across middle_w.
        UVs[idx+3].x = UVs[idx+2].x = UVs[idx+1].x = UVs[idx].x = (cur_atlas.left_top[tex_index].x + cur_atlas.right_bottom[tex_index].x)*0.5f;
        
        UVs[idx].y = UVs[idx + 3].y = (cur_atlas.left_top[tex_index].y+cur_atlas.right_bottom[tex_index].y)*0.5f;
        UVs[idx + 1].y = UVs[idx + 2].y = cur_atlas.left_top[tex_index].y;
        
        quadIndex++;
        idx = quadIndex*4;

        // Top-right corner: w wide beyond the inner width, showing the top-right quarter of the
        // image.
        vertices[idx + 0].x = position.x + middle_w;
        vertices[idx + 1].x = position.x + middle_w;
        vertices[idx + 2].x = position.x + middle_w + w;
        vertices[idx + 3].x = position.x + middle_w + w;
        
        vertices[idx].y = -position.y;
        vertices[idx + 1].y =  -position.y + h;
        vertices[idx + 2].y = -position.y + h;
        vertices[idx + 3].y = -position.y;
        
        vertices[idx + 0].z = vertices[idx + 1].z = vertices[idx + 2].z = vertices[idx + 3].z = z_offset;
        colors[idx + 0] = colors[idx + 1] = colors[idx + 2] = colors[idx + 3] = c;

        UVs[idx+2].x = UVs[idx+3].x = cur_atlas.right_bottom[tex_index].x;
        UVs[idx].x = UVs[idx + 1].x = (cur_atlas.left_top[tex_index].x + cur_atlas.right_bottom[tex_index].x)*0.5f;
        
        UVs[idx].y = UVs[idx + 3].y = (cur_atlas.left_top[tex_index].y+cur_atlas.right_bottom[tex_index].y)*0.5f;
        UVs[idx + 1].y = UVs[idx + 2].y = cur_atlas.left_top[tex_index].y;

        quadIndex++;
        idx = quadIndex*4;

        // Left edge: same column as the top-left corner, spanning the inner height middle_h below
        // it.
        vertices[idx + 0].x = position.x - w;
        vertices[idx + 1].x = position.x - w;
        vertices[idx + 2].x = position.x;
        vertices[idx + 3].x = position.x;
        
        vertices[idx].y = -position.y - middle_h;
        vertices[idx + 1].y =  -position.y;
        vertices[idx + 2].y = -position.y;
        vertices[idx + 3].y = -position.y - middle_h;
        
        vertices[idx + 0].z = vertices[idx + 1].z = vertices[idx + 2].z = vertices[idx + 3].z = z_offset;
        colors[idx + 0] = colors[idx + 1] = colors[idx + 2] = colors[idx + 3] = c;
        
        UVs[idx].x = UVs[idx + 1].x = cur_atlas.left_top[tex_index].x;
        
        UVs[idx+3].x = UVs[idx+2].x = (cur_atlas.left_top[tex_index].x + cur_atlas.right_bottom[tex_index].x)*0.5f;
        
        // All UV y values are the vertical midpoint, so this edge stretches a single row of the
        // left half down the inner height.
        UVs[idx].y = UVs[idx + 3].y = UVs[idx + 1].y = UVs[idx+2].y = (cur_atlas.left_top[tex_index].y + cur_atlas.right_bottom[tex_index].y)*0.5f;
        quadIndex++;

        // No quad is written for the centre cell; the next quad is the right edge, leaving the
        // inner rectangle unfilled.
        idx = quadIndex*4;

        vertices[idx + 0].x = position.x + middle_w;
        vertices[idx + 1].x = position.x + middle_w;
        vertices[idx + 2].x = position.x + middle_w + w;
        vertices[idx + 3].x = position.x + middle_w + w;
        
        vertices[idx].y = -position.y - middle_h;
        vertices[idx + 1].y =  -position.y;
        vertices[idx + 2].y = -position.y;
        vertices[idx + 3].y = -position.y - middle_h;
        
        vertices[idx + 0].z = vertices[idx + 1].z = vertices[idx + 2].z = vertices[idx + 3].z = z_offset;
        colors[idx + 0] = colors[idx + 1] = colors[idx + 2] = colors[idx + 3] = c;
        
        UVs[idx+2].x = UVs[idx+3].x = cur_atlas.right_bottom[tex_index].x;
        UVs[idx].x = UVs[idx+1].x = (cur_atlas.left_top[tex_index].x + cur_atlas.right_bottom[tex_index].x)*0.5f;
        
        UVs[idx].y = UVs[idx + 3].y = UVs[idx + 1].y = UVs[idx + 2].y = (cur_atlas.left_top[tex_index].y + cur_atlas.right_bottom[tex_index].y)*0.5f;
        quadIndex++;
        
        // Bottom-left corner: h tall below the inner area.
        idx = quadIndex*4;

        vertices[idx + 0].x = position.x - w;
        vertices[idx + 1].x = position.x - w;
        vertices[idx + 2].x = position.x;
        vertices[idx + 3].x = position.x;
        
        vertices[idx].y = -position.y - middle_h - h;
        vertices[idx + 1].y =  -position.y - middle_h;
        vertices[idx + 2].y = -position.y - middle_h;
        vertices[idx + 3].y = -position.y - middle_h - h;
        
        vertices[idx + 0].z = vertices[idx + 1].z = vertices[idx + 2].z = vertices[idx + 3].z = z_offset;
        colors[idx + 0] = colors[idx + 1] = colors[idx + 2] = colors[idx + 3] = c;
        
        UVs[idx].x = UVs[idx + 1].x = cur_atlas.left_top[tex_index].x;
        
        UVs[idx+3].x = UVs[idx+2].x = (cur_atlas.left_top[tex_index].x + cur_atlas.right_bottom[tex_index].x)*0.5f;
        
        // Top edge at the vertical midpoint and bottom at right_bottom.y gives the lower-left
        // quarter of the image.
        UVs[idx + 1].y = UVs[idx + 2].y = (cur_atlas.left_top[tex_index].y + cur_atlas.right_bottom[tex_index].y)*0.5f;
        UVs[idx].y = UVs[idx + 3].y = cur_atlas.right_bottom[tex_index].y;

        quadIndex++;
        idx = quadIndex*4;

        // Bottom edge: the inner width again, stretching one column of the lower half.
        vertices[idx + 0].x = position.x;
        vertices[idx + 1].x = position.x;
        vertices[idx + 2].x = position.x + middle_w;
        vertices[idx + 3].x = position.x + middle_w;
        
        vertices[idx].y = -position.y - middle_h - h;
        vertices[idx + 1].y =  -position.y - middle_h;
        vertices[idx + 2].y = -position.y - middle_h;
        vertices[idx + 3].y = -position.y - middle_h - h;
        
        vertices[idx + 0].z = vertices[idx + 1].z = vertices[idx + 2].z = vertices[idx + 3].z = z_offset;
        colors[idx + 0] = colors[idx + 1] = colors[idx + 2] = colors[idx + 3] = c;

        UVs[idx+3].x = UVs[idx+2].x = UVs[idx+1].x = UVs[idx].x = (cur_atlas.left_top[tex_index].x + cur_atlas.right_bottom[tex_index].x)*0.5f;
        
        UVs[idx + 1].y = UVs[idx + 2].y = (cur_atlas.left_top[tex_index].y + cur_atlas.right_bottom[tex_index].y)*0.5f;
        UVs[idx].y = UVs[idx + 3].y = cur_atlas.right_bottom[tex_index].y;

        quadIndex++;
        // Bottom-right corner, mapped to the lower-right quarter of the image.
        idx = quadIndex*4;
        vertices[idx + 0].x = position.x + middle_w;
        vertices[idx + 1].x = position.x + middle_w;
        vertices[idx + 2].x = position.x + middle_w + w;
        vertices[idx + 3].x = position.x + middle_w + w;
        
        vertices[idx].y = -position.y - middle_h - h;
        vertices[idx + 1].y =  -position.y - middle_h;
        vertices[idx + 2].y = -position.y - middle_h;
        vertices[idx + 3].y = -position.y - middle_h - h;
        
        vertices[idx + 0].z = vertices[idx + 1].z = vertices[idx + 2].z = vertices[idx + 3].z = z_offset;
        colors[idx + 0] = colors[idx + 1] = colors[idx + 2] = colors[idx + 3] = c;
        
        UVs[idx+2].x = UVs[idx+3].x = cur_atlas.right_bottom[tex_index].x;
        UVs[idx].x = UVs[idx+1].x = (cur_atlas.left_top[tex_index].x + cur_atlas.right_bottom[tex_index].x)*0.5f;
        
        UVs[idx + 1].y = UVs[idx + 2].y = (cur_atlas.left_top[tex_index].y + cur_atlas.right_bottom[tex_index].y)*0.5f;
        UVs[idx].y = UVs[idx + 3].y = cur_atlas.right_bottom[tex_index].y;
        
        // quadIndex has advanced by eight after a successful call.
        quadIndex++;
      }
    }

    //Draws a frame with an center that grows between the edges of the square (doesn't warp image)
    public void DrawFrameFullCenter(Vector2 position, float w, float h, float middle_w, float middle_h, Color c, int tex_index)
    {
      // Same centring shift as DrawFrameEmptyCenter, so both frames share the same outer and inner
      // boundaries for the same arguments.
      position.x -= middle_w*0.5f;
      position.y -= middle_h*0.5f;

      // Nine quads are written, so quadIndex must be at most numTotalQuads - 9, which this check
      // enforces exactly.
      if(quadIndex < numTotalQuads -8)
      {
        int idx = quadIndex*4;

        // The three top-row quads are identical in geometry and UVs to those of
        // DrawFrameEmptyCenter.
        vertices[idx + 0].x = position.x - w;
        vertices[idx + 1].x = position.x - w;
        vertices[idx + 2].x = position.x;
        vertices[idx + 3].x = position.x;
        
        vertices[idx].y = -position.y;
        vertices[idx + 1].y =  -position.y + h;
        vertices[idx + 2].y = -position.y + h;
        vertices[idx + 3].y = -position.y;
        
        vertices[idx + 0].z = vertices[idx + 1].z = vertices[idx + 2].z = vertices[idx + 3].z = z_offset;
        colors[idx + 0] = colors[idx + 1] = colors[idx + 2] = colors[idx + 3] = c;
        
        UVs[idx].x = UVs[idx + 1].x = cur_atlas.left_top[tex_index].x;
        
        UVs[idx+3].x = UVs[idx+2].x = (cur_atlas.left_top[tex_index].x + cur_atlas.right_bottom[tex_index].x)*0.5f;
        
        UVs[idx].y = UVs[idx + 3].y = (cur_atlas.left_top[tex_index].y + cur_atlas.right_bottom[tex_index].y)*0.5f;
        UVs[idx + 1].y = UVs[idx + 2].y = cur_atlas.left_top[tex_index].y;

        quadIndex++;
        idx = quadIndex*4;

        vertices[idx + 0].x = position.x;
        vertices[idx + 1].x = position.x;
        vertices[idx + 2].x = position.x + middle_w;
        vertices[idx + 3].x = position.x + middle_w;
        
        vertices[idx].y = -position.y;
        vertices[idx + 1].y =  -position.y + h;
        vertices[idx + 2].y = -position.y + h;
        vertices[idx + 3].y = -position.y;
        
        vertices[idx + 0].z = vertices[idx + 1].z = vertices[idx + 2].z = vertices[idx + 3].z = z_offset;
        colors[idx + 0] = colors[idx + 1] = colors[idx + 2] = colors[idx + 3] = c;

        UVs[idx+3].x = UVs[idx+2].x = UVs[idx+1].x = UVs[idx].x = (cur_atlas.left_top[tex_index].x + cur_atlas.right_bottom[tex_index].x)*0.5f;
        
        UVs[idx].y = UVs[idx + 3].y = (cur_atlas.left_top[tex_index].y + cur_atlas.right_bottom[tex_index].y)*0.5f;
        UVs[idx + 1].y = UVs[idx + 2].y = cur_atlas.left_top[tex_index].y;
        quadIndex++;
        idx = quadIndex*4;

        vertices[idx + 0].x = position.x + middle_w;
        vertices[idx + 1].x = position.x + middle_w;
        vertices[idx + 2].x = position.x + middle_w + w;
        vertices[idx + 3].x = position.x + middle_w + w;
        
        vertices[idx].y = -position.y;
        vertices[idx + 1].y =  -position.y + h;
        vertices[idx + 2].y = -position.y + h;
        vertices[idx + 3].y = -position.y;
        
        vertices[idx + 0].z = vertices[idx + 1].z = vertices[idx + 2].z = vertices[idx + 3].z = z_offset;
        colors[idx + 0] = colors[idx + 1] = colors[idx + 2] = colors[idx + 3] = c;

        UVs[idx+2].x = UVs[idx+3].x = cur_atlas.right_bottom[tex_index].x;
        UVs[idx].x = UVs[idx + 1].x = (cur_atlas.left_top[tex_index].x + cur_atlas.right_bottom[tex_index].x)*0.5f;
        
        UVs[idx].y = UVs[idx + 3].y = (cur_atlas.left_top[tex_index].y + cur_atlas.right_bottom[tex_index].y)*0.5f;
        UVs[idx + 1].y = UVs[idx + 2].y = cur_atlas.left_top[tex_index].y;

        quadIndex++;
        idx = quadIndex*4;

        vertices[idx + 0].x = position.x - w;
        vertices[idx + 1].x = position.x - w;
        vertices[idx + 2].x = position.x;
        vertices[idx + 3].x = position.x;
        
        vertices[idx].y = -position.y - middle_h;
        vertices[idx + 1].y =  -position.y;
        vertices[idx + 2].y = -position.y;
        vertices[idx + 3].y = -position.y - middle_h;
        
        vertices[idx + 0].z = vertices[idx + 1].z = vertices[idx + 2].z = vertices[idx + 3].z = z_offset;
        colors[idx + 0] = colors[idx + 1] = colors[idx + 2] = colors[idx + 3] = c;
        
        UVs[idx].x = UVs[idx + 1].x = cur_atlas.left_top[tex_index].x;
        
        UVs[idx+3].x = UVs[idx+2].x = (cur_atlas.left_top[tex_index].x + cur_atlas.right_bottom[tex_index].x)*0.5f;
        
        UVs[idx].y = UVs[idx + 3].y = UVs[idx + 1].y = UVs[idx+2].y = (cur_atlas.left_top[tex_index].y + cur_atlas.right_bottom[tex_index].y)*0.5f;
        quadIndex++;

        // Centre cell: covers the whole inner rectangle, middle_w by middle_h, and is the only
        // quad the empty-centre version lacks.
        idx = quadIndex*4;

        vertices[idx + 0].x = position.x;
        vertices[idx + 1].x = position.x;
        vertices[idx + 2].x = position.x + middle_w;
        vertices[idx + 3].x = position.x + middle_w;
        
        vertices[idx].y = -position.y - middle_h;
        vertices[idx + 1].y =  -position.y;
        vertices[idx + 2].y = -position.y;
        vertices[idx + 3].y = -position.y - middle_h;
        
        vertices[idx + 0].z = vertices[idx + 1].z = vertices[idx + 2].z = vertices[idx + 3].z = z_offset;
        colors[idx + 0] = colors[idx + 1] = colors[idx + 2] = colors[idx + 3] = c;

        // Every corner of the centre quad samples the single texture midpoint, so the inner area
        // is filled with one sampled colour however large it grows, while the corners keep their
        // unstretched quarters.
        UVs[idx+3].x = UVs[idx+2].x = UVs[idx+1].x = UVs[idx].x = (cur_atlas.left_top[tex_index].x + cur_atlas.right_bottom[tex_index].x)*0.5f;
        
        UVs[idx].y = UVs[idx + 3].y = UVs[idx + 1].y = UVs[idx + 2].y = (cur_atlas.left_top[tex_index].y + cur_atlas.right_bottom[tex_index].y)*0.5f;
        quadIndex++;

        idx = quadIndex*4;

        vertices[idx + 0].x = position.x + middle_w;
        vertices[idx + 1].x = position.x + middle_w;
        vertices[idx + 2].x = position.x + middle_w + w;
        vertices[idx + 3].x = position.x + middle_w + w;
        
        vertices[idx].y = -position.y - middle_h;
        vertices[idx + 1].y =  -position.y;
        vertices[idx + 2].y = -position.y;
        vertices[idx + 3].y = -position.y - middle_h;
        
        vertices[idx + 0].z = vertices[idx + 1].z = vertices[idx + 2].z = vertices[idx + 3].z = z_offset;
        colors[idx + 0] = colors[idx + 1] = colors[idx + 2] = colors[idx + 3] = c;
        
        UVs[idx+2].x = UVs[idx+3].x = cur_atlas.right_bottom[tex_index].x;
        UVs[idx].x = UVs[idx+1].x = (cur_atlas.left_top[tex_index].x + cur_atlas.right_bottom[tex_index].x)*0.5f;
        
        UVs[idx].y = UVs[idx + 3].y = UVs[idx + 1].y = UVs[idx + 2].y = (cur_atlas.left_top[tex_index].y + cur_atlas.right_bottom[tex_index].y)*0.5f;
        quadIndex++;
        
        // Bottom row: the same three columns, h tall below the inner area.
        idx = quadIndex*4;

        vertices[idx + 0].x = position.x - w;
        vertices[idx + 1].x = position.x - w;
        vertices[idx + 2].x = position.x;
        vertices[idx + 3].x = position.x;
        
        vertices[idx].y = -position.y - middle_h - h;
        vertices[idx + 1].y =  -position.y - middle_h;
        vertices[idx + 2].y = -position.y - middle_h;
        vertices[idx + 3].y = -position.y - middle_h - h;
        
        vertices[idx + 0].z = vertices[idx + 1].z = vertices[idx + 2].z = vertices[idx + 3].z = z_offset;
        colors[idx + 0] = colors[idx + 1] = colors[idx + 2] = colors[idx + 3] = c;
        
        UVs[idx].x = UVs[idx + 1].x = cur_atlas.left_top[tex_index].x;
        
        UVs[idx+3].x = UVs[idx+2].x = (cur_atlas.left_top[tex_index].x + cur_atlas.right_bottom[tex_index].x)*0.5f;
        
        UVs[idx + 1].y = UVs[idx + 2].y = (cur_atlas.left_top[tex_index].y + cur_atlas.right_bottom[tex_index].y)*0.5f;
        UVs[idx].y = UVs[idx + 3].y = cur_atlas.right_bottom[tex_index].y;

        quadIndex++;
        idx = quadIndex*4;

        vertices[idx + 0].x = position.x;
        vertices[idx + 1].x = position.x;
        vertices[idx + 2].x = position.x + middle_w;
        vertices[idx + 3].x = position.x + middle_w;
        
        vertices[idx].y = -position.y - middle_h - h;
        vertices[idx + 1].y =  -position.y - middle_h;
        vertices[idx + 2].y = -position.y - middle_h;
        vertices[idx + 3].y = -position.y - middle_h - h;
        
        vertices[idx + 0].z = vertices[idx + 1].z = vertices[idx + 2].z = vertices[idx + 3].z = z_offset;
        colors[idx + 0] = colors[idx + 1] = colors[idx + 2] = colors[idx + 3] = c;

        UVs[idx+3].x = UVs[idx+2].x = UVs[idx+1].x = UVs[idx].x = (cur_atlas.left_top[tex_index].x + cur_atlas.right_bottom[tex_index].x)*0.5f;
        
        UVs[idx + 1].y = UVs[idx + 2].y = (cur_atlas.left_top[tex_index].y + cur_atlas.right_bottom[tex_index].y)*0.5f;
        UVs[idx].y = UVs[idx + 3].y = cur_atlas.right_bottom[tex_index].y;

        quadIndex++;
        idx = quadIndex*4;
        vertices[idx + 0].x = position.x + middle_w;
        vertices[idx + 1].x = position.x + middle_w;
        vertices[idx + 2].x = position.x + middle_w + w;
        vertices[idx + 3].x = position.x + middle_w + w;
        
        vertices[idx].y = -position.y - middle_h - h;
        vertices[idx + 1].y =  -position.y - middle_h;
        vertices[idx + 2].y = -position.y - middle_h;
        vertices[idx + 3].y = -position.y - middle_h - h;
        
        vertices[idx + 0].z = vertices[idx + 1].z = vertices[idx + 2].z = vertices[idx + 3].z = z_offset;
        colors[idx + 0] = colors[idx + 1] = colors[idx + 2] = colors[idx + 3] = c;
        
        UVs[idx+2].x = UVs[idx+3].x = cur_atlas.right_bottom[tex_index].x;
        UVs[idx].x = UVs[idx+1].x = (cur_atlas.left_top[tex_index].x + cur_atlas.right_bottom[tex_index].x)*0.5f;
        
        UVs[idx + 1].y = UVs[idx + 2].y = (cur_atlas.left_top[tex_index].y + cur_atlas.right_bottom[tex_index].y)*0.5f;
        UVs[idx].y = UVs[idx + 3].y = cur_atlas.right_bottom[tex_index].y;

        // quadIndex has advanced by exactly nine after a successful call.
        quadIndex++;
      }
    }

    //Draws an Arc
    public void DrawArc(Vector2 position, float radius, float a1, float a2, float thickness, Color c, int tex_index)
    {
      // Each segment's start point reuses the previous segment's end values, so only one Sin/Cos
      // pair is computed per segment.
      float angle, sin_start, sin_end, cos_start, cos_end;
      bool last_segment = false;
      int idx = 0;
      
      // The ring is 2 * thickness wide and centred on radius: radius 10 and thickness 2 give an
      // inner ring of 8 and an outer ring of 12.
      float inner_ring = radius - thickness;
      float outer_ring = radius + thickness;

      // Prime sin_end and cos_end with a1 so the first pass copies them into sin_start and cos_start
      // as the start of the first segment.
      angle = a1;

      // Mathf.Sin and Mathf.Cos take radians, so a1, a2 and ARC_SEGMENT are angles in radians.
      sin_end = Mathf.Sin (angle);
      cos_end = Mathf.Cos (angle);
      
      // Requires at least 21 free quads before the first segment. The number actually written is
      // roughly (a2 - a1) / ARC_SEGMENT rounded up, and never fewer than one; the arc is cut short
      // when the buffer fills.
      if(quadIndex < numTotalQuads -20)
      {
        // Each pass advances by one ARC_SEGMENT; the body always runs at least once, so a2 at or
        // below a1 still yields one quad from a1 straight to a2.
        do {
          angle += ARC_SEGMENT;
        
        // The final step is clamped so the arc ends exactly at a2: for a1 = 0, a2 = 1 and a step
        // of 0.3, the ends fall at 0.3, 0.6, 0.9 and then 1.0, giving four quads with the last one
        // shorter.
        if(angle >= a2) {
          angle = a2;
          last_segment = true;
        }
        
        // Copying the previous end makes adjacent segments share the same edge points exactly,
        // leaving no gaps between quads.
        sin_start = sin_end;
        cos_start = cos_end;
        
        sin_end = Mathf.Sin (angle);
        cos_end = Mathf.Cos (angle);
        
        idx = quadIndex*4;
          
        // Sine drives x and cosine drives y, so angle 0 places a point at vertex y -position.y + r
        // directly above the centre and increasing angles sweep toward positive x.
        vertices[idx + 3].x = position.x + sin_start * outer_ring;
        vertices[idx + 3].y = -position.y + cos_start * outer_ring;

        vertices[idx + 2].x = position.x + sin_start * inner_ring;
        vertices[idx + 2].y = -position.y + cos_start * inner_ring;
          
        vertices[idx + 1].x = position.x + sin_end * inner_ring;
        vertices[idx + 1].y = -position.y + cos_end * inner_ring;

        // Corners 3 and 2 are the outer and inner points at the segment start, 1 and 0 the inner
        // and outer points at its end.
        vertices[idx].x = position.x + sin_end * outer_ring;
        vertices[idx].y = -position.y + cos_end * outer_ring;
          
        vertices[idx + 0].z = vertices[idx + 1].z = vertices[idx + 2].z = vertices[idx + 3].z = z_offset;
        colors[idx + 0] = colors[idx + 1] = colors[idx + 2] = colors[idx + 3] = c;
        
        // Each segment carries the full texture: its left edge lies along the end angle, its right
        // edge along the start angle, its top on the inner ring and its bottom on the outer ring.
        UVs[idx].x = cur_atlas.left_top[tex_index].x;
        UVs[idx + 1].x = cur_atlas.left_top[tex_index].x;
        UVs[idx + 2].x = cur_atlas.right_bottom[tex_index].x;
        UVs[idx + 3].x = cur_atlas.right_bottom[tex_index].x;
        
        UVs[idx + 2].y = cur_atlas.left_top[tex_index].y;
        UVs[idx + 3].y = cur_atlas.right_bottom[tex_index].y;
        
        UVs[idx].y = cur_atlas.right_bottom[tex_index].y;
        UVs[idx + 1].y = cur_atlas.left_top[tex_index].y;
        
        // Besides stopping after the clamped final segment, the loop also stops once quadIndex
        // reaches numTotalQuads.
        quadIndex++;
        } while(!last_segment && quadIndex < numTotalQuads);
      }
    }

  }
}
