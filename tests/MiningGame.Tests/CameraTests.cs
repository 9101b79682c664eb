/*
 * Runs a camera on a 600 by 300 viewport until it settles on a target. It then checks that the
 * target's centre lands at the screen centre, that a screen point round-trips through
 * VecToRelative, and that a wider screen re-centres.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Xunit;

namespace MiningGame.Tests
{
    [Collection("Game")]
    public class CameraTests
    {
        [Fact]
        public void FollowedTargetEndsCentredAndMouseMapsBackToTheWorld()
        {
            Camera camera = new Camera(new Viewport(0, 0, 600, 300));
            Entity target = new Entity(Scene.Assets["PlayerTexture"], new Vector2(1000, 500));
            camera.SetTarget(target);
            for (int i = 0; i < 200; i++)
                camera.UpdateCamera();

            // The offset is half of the 12 by 24 player texture, the same centre UpdateCamera aims
            // at.
            Vector2 centre = target.GetPosition() + new Vector2(6, 12);
            Vector2 screenCentre = Vector2.Transform(centre, camera.Transform);
            Assert.Equal(300, screenCentre.X, 1);
            Assert.Equal(150, screenCentre.Y, 1);
            Vector2 world = camera.VecToRelative(new Vector2(45, 270));
            Assert.Equal(new Vector2(45, 270), Vector2.Transform(world, camera.Transform));
            Assert.True(Collision.AABBvsAABB(new Bounds(world, 1, 1), camera.VisibleArea));

            camera.ProcessScreenResize(new Rectangle(0, 0, 1200, 300));
            for (int i = 0; i < 200; i++)
                camera.UpdateCamera();
            Assert.Equal(600, Vector2.Transform(centre, camera.Transform).X, 1);
        }
    }
}
