/*
 * Holds metrics for 256 glyphs and turns them into texture coordinates and layout sizes once a
 * font has been loaded. Fill char_infos, char_base and the cell fields first, then call
 * InitTextUVs with the atlas entry the font image sits in. It replaces all five output arrays,
 * indexed by glyph number, on each call.
 */
using UnityEngine;

namespace Ralvelia{
    public class FontInfo{
        public const int NUM_TEXT_CHARS = 256;
        public int char_res_w, char_res_h, char_height, char_base;
        public CharacterInfo[] char_infos = new CharacterInfo[NUM_TEXT_CHARS];
        public Vector2[] text_left_top, text_right_bottom, text_width_height, text_offset;
        public float[] text_advance;

        public FontInfo(){}

        public void InitTextUVs(GameAtlas atl, int tex_index){
            text_left_top = new Vector2[NUM_TEXT_CHARS];
            text_right_bottom = new Vector2[NUM_TEXT_CHARS];
            text_width_height = new Vector2[NUM_TEXT_CHARS];
            text_offset = new Vector2[NUM_TEXT_CHARS];
            text_advance = new float[NUM_TEXT_CHARS];

            int tex_left = atl.coordinates[tex_index].left;
            int tex_top = atl.coordinates[tex_index].top;

            for(int i=0; i<NUM_TEXT_CHARS; i++){
                text_left_top[i].x = (float)(tex_left + char_infos[i].x) / (float)atl.width;
                // Pixel rows count down from the top but V counts up, so the value is flipped: top
                // 0, y 64, atlas height 512 gives 1 - 0.125 = 0.875.
                text_left_top[i].y = 1.0f - (float)(tex_top + char_infos[i].y) / (float)atl.height;
                text_right_bottom[i].x = (float)(tex_left + char_infos[i].x + char_infos[i].width) / (float)atl.width;
                text_right_bottom[i].y = 1.0f - (float)(tex_top + char_infos[i].y + char_infos[i].height) / (float)atl.height;

                // Sizes are scaled so char_base spans 2 units: width 16 with char_base 32 gives
                // 1.0; char_base 0 yields infinity or NaN.
                text_width_height[i].x = 2.0f * char_infos[i].width / char_base;
                text_width_height[i].y = 2.0f * char_infos[i].height / char_base;
                text_offset[i].x = 2.0f * char_infos[i].xoffset / char_base;
                text_offset[i].y = 2.0f * char_infos[i].yoffset / char_base;
                text_advance[i] = 2.0f * char_infos[i].xadvance / char_base;
            }
        }
    }
}
