/*
 * Linear interpolation helpers for floats and for Vector2s, with the vector version interpolating
 * each component separately.
 */
using System;

using Microsoft.Xna.Framework;

namespace MiningGame {
    public class Math {

        public static float Lerp(float firstFloat, float secondFloat, float by) {
            // by = 0 gives the first value and 1 gives the second. For example, Lerp(10, 20, 0.25)
            // is 12.5, and by is not clamped.
            return firstFloat * (1 - by) + secondFloat * by;
        }

        public static Vector2 Lerp(Vector2 firstVector, Vector2 secondVector, float by) {
            float retX = Lerp(firstVector.X, secondVector.X, by);
            float retY = Lerp(firstVector.Y, secondVector.Y, by);
            return new Vector2(retX, retY);
        }
    }
}
