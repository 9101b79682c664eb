/*
 * An axis-aligned rectangle stored as its four edges, built from a top-left corner plus a width
 * and height. Collision tests and tile lookups use it.
 */
using Microsoft.Xna.Framework;

namespace MiningGame
{
    public class Bounds
    {
        public float Left;
        public float Right;
        public float Top;
        public float Bottom;

        public Bounds(float x, float y, float width, float height)
        {
            Left = x;
            // Right and Bottom are computed once here. Later writes to Left or Top do not move
            // them.
            Right = x + width;
            Top = y;
            Bottom = y + height;
        }

        public Bounds(Vector2 pos, float width, float height)
        {
            Left = pos.X;
            Right = pos.X + width;
            Top = pos.Y;
            Bottom = pos.Y + height;
        }
    }
}
