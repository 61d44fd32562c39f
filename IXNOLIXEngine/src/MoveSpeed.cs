/*
 * Spreads a fractional per-frame movement rate over whole frames. Each table row for denominator d
 * and remainder o is a d-frame pattern with exactly o ones, so over any d frames in a row the
 * moves add up to the numerator. Denominators from 1 to 8 are supported, and MaxDenominator
 * reports the upper bound.
 */
using System;
using Pixel3D;

namespace IXNOLIX.Engine
{
    public static class MoveSpeed
    {
        public static int MaxDenominator => table.Length - 1;

        /// <summary>
        /// Indexed [denominator][remainder][frame % denominator]; each pattern with a remainder
        /// above 0 starts with 1, so the first extra move lands on frame 0.
        /// </summary>
        private static readonly int[][][] table =
        {
            new int[][] { }, //0
            new int[][] //1
            {
                new int[] {0} //0
            },
            new int[][] //2
            {
                new int[] {0, 0}, //0
                new int[] {1, 0}, //1
            },
            new int[][] //3
            {
                new int[] {0, 0, 0}, //0
                new int[] {1, 0, 0}, //1
                new int[] {1, 1, 0}, //2
            },
            new int[][] //4
            {
                new int[] {0, 0, 0, 0}, //0
                new int[] {1, 0, 0, 0}, //1
                new int[] {1, 0, 1, 0}, //2
                new int[] {1, 1, 1, 0}, //3
            },
            new int[][] //5
            {
                new int[] {0, 0, 0, 0, 0}, //0
                new int[] {1, 0, 0, 0, 0}, //1
                new int[] {1, 0, 1, 0, 0}, //2
                new int[] {1, 0, 1, 0, 1}, //3
                new int[] {1, 1, 1, 0, 1}  //4
            },
            new int[][] //6
            {
                new int[] {0, 0, 0, 0, 0, 0}, //0
                new int[] {1, 0, 0, 0, 0, 0}, //1
                new int[] {1, 0, 0, 1, 0, 0}, //2
                new int[] {1, 0, 1, 0, 1, 0}, //3 
                new int[] {1, 1, 0, 1, 1, 0}, //4
                new int[] {1, 1, 1, 1, 1, 0}  //5          
            },
            new int[][] //7
            {
                new int[] {0, 0, 0, 0, 0, 0, 0}, //0
                new int[] {1, 0, 0, 0, 0, 0, 0}, //1
                new int[] {1, 0, 0, 1, 0, 0, 0}, //2
                new int[] {1, 0, 1, 0, 1, 0, 0}, //3
                new int[] {1, 1, 0, 1, 0, 1, 0}, //4
                new int[] {1, 1, 0, 1, 1, 0, 1}, //5
                new int[] {1, 1, 1, 1, 1, 1, 0}  //6
            },
            new int[][] //8
            {
                new int[] {0, 0, 0, 0, 0, 0, 0, 0}, //0
                new int[] {1, 0, 0, 0, 0, 0, 0, 0}, //1
                new int[] {1, 0, 0, 0, 1, 0, 0, 0}, //2
                new int[] {1, 0, 0, 1, 0, 0, 1, 0}, //3
                new int[] {1, 0, 1, 0, 1, 0, 1, 0}, //4
                new int[] {1, 1, 1, 0, 1, 0, 1, 0}, //5
                new int[] {1, 1, 1, 0, 1, 1, 1, 0}, //6
                new int[] {1, 1, 1, 1, 1, 1, 1, 0}  //7
            }
        };

        /// <summary>
        /// Gives numerator / denominator whole moves, plus one on frames whose pattern entry is 1.
        /// Example: 7/3 gives cycles 2 and offset 1 with pattern {1,0,0}, so frames 0, 1 and 2 move
        /// 3, 2 and 2, which is 7 in total. The denominator must be 1 to 8 and the numerator
        /// non-negative; negative frames mirror positive ones through Math.Abs.
        /// </summary>
        public static int GetMoveSpeedForFrame(int frame, int numerator, int denominator)
        {
            frame = Math.Abs(frame);

            int cycles = numerator / denominator; // How many full move cycles to make
            int offset = numerator % denominator; // How many extra moves to add.

            return cycles + table[denominator][offset][frame % denominator];
        }

        public static int GetMoveSpeedForFrame(int frame, Fraction rate)
        {
            return GetMoveSpeedForFrame(frame, rate.numerator, rate.denominator);
        }
    }
}
