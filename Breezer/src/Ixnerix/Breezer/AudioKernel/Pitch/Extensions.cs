/*
 * In-place helpers for float and double arrays: whole-array or inclusive-range clears, a fill, and
 * a block copy between float arrays clipped to both arrays' bounds.
 */
using System;

namespace Ixnerix.Breezer.AudioKernel.Pitch {
    public static class Extensions {
        public static void Clear(this float[] buffer) {
            Array.Clear(buffer, 0, buffer.Length);
        }

        public static void Clear(this double[] buffer) {
            Array.Clear(buffer, 0, buffer.Length);
        }


        public static void Copy(this float[] fromBuffer, float[] toBuffer, int fromStart, int toStart, int length) {
            // A null target or an empty array on either side makes the copy a no-op.
            if (toBuffer == null || fromBuffer.Length == 0 || toBuffer.Length == 0) return;

            int fromBegin = fromStart;
            int fromEnd = fromStart + length - 1;

            int toBegin = toStart;
            int toEnd = toStart + length - 1;

            // A negative begin on either side moves both begins by the same amount, so pairs stay
            // aligned; fromStart -2, toStart 0, length 5 copies from 0..2 into to 2..4.
            if (fromBegin < 0) {
                toBegin -= fromBegin;
                fromBegin = 0;
            }

            if (toBegin < 0) {
                fromBegin -= toBegin;
                toBegin = 0;
            }

            // An end past either array pulls both ends back by the overshoot; if the ranges miss
            // entirely, begin ends past end and nothing is copied.
            if (fromEnd >= fromBuffer.Length) {
                toEnd -= (fromEnd - fromBuffer.Length + 1);
                fromEnd = fromBuffer.Length - 1;
            }

            if (toEnd >= toBuffer.Length) {
                fromEnd -= (toEnd - toBuffer.Length + 1);
                toEnd = toBuffer.Length - 1;
            }

            // Copying top-down when the target starts later lets a shift within one array read
            // each element before overwriting it.
            if (fromBegin < toBegin) {
                int fromIdx = fromEnd;
                int toIdx = toEnd;
                while (fromIdx >= fromBegin) {
                    toBuffer[toIdx] = fromBuffer[fromIdx];
                    fromIdx--;
                    toIdx--;
                }
            }
            else {
                int fromIdx = fromBegin;
                int toIdx = toBegin;
                while (fromIdx <= fromEnd) {
                    toBuffer[toIdx] = fromBuffer[fromIdx];
                    fromIdx++;
                    toIdx++;
                }
            }

        }

        /// <summary>
        /// endIdx is inclusive, so Clear(buf, 2, 5) zeroes four elements.
        /// </summary>
        public static void Clear(this float[] buffer, int startIdx, int endIdx) {
            Array.Clear(buffer, startIdx, endIdx - startIdx + 1);
        }

        public static void Fill(this double[] buffer, double value) {
            for (int i = 0; i < buffer.Length; i++) {
                buffer[i] = value;
            }
        }


    }
}
