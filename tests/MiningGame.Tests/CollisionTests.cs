/*
 * Pins down the edge rules of the collision helpers: boxes that only touch don't overlap, a point
 * on a circle's rim counts as inside, and push-out depends on the sign of motion.
 */
using Microsoft.Xna.Framework;
using Xunit;

namespace MiningGame.Tests
{
    public class CollisionTests
    {
        [Fact]
        public void BoxesOverlapOnlyPastTheirEdges()
        {
            Bounds tile = new Bounds(16, 16, 16, 16);

            Assert.True(Collision.AABBvsAABB(new Bounds(20, 4, 12, 13), tile));
            // Top 4 plus height 12 ends exactly at the tile's top, 16, so touching isn't overlap;
            // height 13 reaches 17.
            Assert.False(Collision.AABBvsAABB(new Bounds(20, 4, 12, 12), tile));
            Assert.False(Collision.AABBvsAABB(new Bounds(32, 16, 12, 12), tile));
        }

        [Fact]
        public void PushOutFollowsTheDirectionOfMotion()
        {
            Assert.Equal(3, Collision.DistanceCollision(1, 19, 16, 7, 32));
            Assert.Equal(3, Collision.DistanceCollision(-1, 41, 16, 29, 32));
            Assert.Equal(0, Collision.DistanceCollision(0, 19, 16, 7, 32));
        }

        [Fact]
        public void CircleEdgeCountsAsInside()
        {
            Circle circle = new Circle(new Vector2(10, 10), 50);

            Assert.True(Collision.PointvsCircle(new Vector2(60, 10), circle));
            Assert.False(Collision.PointvsCircle(new Vector2(60, 11), circle));
        }
    }
}
