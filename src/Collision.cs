/*
 * Static geometry tests: overlap of two edge-stored rectangles, point-in-circle, and the overlap
 * depth along one axis used to push a moving box back out.
 */
using Microsoft.Xna.Framework;

namespace MiningGame
{
    public static class Collision
    {
        public static bool AABBvsAABB(Bounds a, Bounds b)
        {
            // Edges that only touch, such as a.Right equal to b.Left, count as no overlap.
            if (a.Right <= b.Left || a.Left >= b.Right || a.Bottom <= b.Top || a.Top >= b.Bottom)
                return false;
            else
                return true;
        }

        /// <summary>
        /// dir 1 gives the forward overlap: front 20 and leftBound 16 give 4. dir -1 measures from
        /// the other side. Any other dir gives 0.
        /// </summary>
        public static float DistanceCollision(float dir, float front, float leftBound, float back, float rightBound)
        {
            if (dir == 1)
                return front - leftBound;
            if (dir == -1)
                return rightBound - back;

            return 0f;
        }

        public static bool PointvsCircle(Vector2 point, Circle circle)
        {
            if (Vector2.Distance(point, circle.Middle) <= circle.Radius)
                return true;
            else
                return false;
        }
    }
}
