/*
 * Stores an 8 by 16 block grid with the counters, countdowns, score and difficulty of a game in
 * progress. The constructor puts a Block at every cell, so no cell starts null.
 */
using UnityEngine;

namespace Ralvelia{
    public class GridSave{
        public const int COLS = 8;
        public const int ROWS = 16;
        public bool is_valid;
        public int gray_count = -1;
        public int prev_drop_idx = -1;
        public int breaker_count;
        public int buster_count, locked_count;
        public int buster_countdown, locked_row_countdown;
        public int total_blocks_destroyed, drop_destroy_streak, game_score;
        public int difficulty;
        /// <summary>
        /// Indexed [column, row], matching the x and y given to each Block.
        /// </summary>
        public Block[,] blocks = new Block[COLS,ROWS];
        public BlockColor[] breaker_colors = new BlockColor[5];

        public GridSave(){
            for (int x = 0; x < COLS; x++){
                for (int y = 0; y < ROWS; y++){
                    blocks[x,y] = new Block(null, x, y);
                }
            }
        }
    }
}
