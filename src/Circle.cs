/*
 * A center point and radius, used by Collision.PointvsCircle for range checks.
 */
using Microsoft.Xna.Framework;

namespace MiningGame
{
    public class Circle
    {
        public Vector2 Middle;
        public float Radius;

        public Circle(Vector2 pos, float rad)
        {
            Middle = pos;
            Radius = rad;
        }
    }
}
