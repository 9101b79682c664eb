using System;
using Microsoft.Xna.Framework;
using Xunit;

namespace MiningGame.Tests
{
    /// <summary>
    /// Starts the game once, as Program does, and runs one frame, so the scene, its content and
    /// Scene.GameManager are there for every test. Needs an X display.
    /// </summary>
    public class GameFixture : IDisposable
    {
        public Game1 Game = new Game1();
        // Whether the camera was still free, on the title, after the first frame; later tests
        // press R's path and give it a player to follow.
        public bool CameraFreeOnStart;

        public GameFixture()
        {
            Game.RunOneFrame();
            CameraFreeOnStart = Scene.GameManager.GetCamera().isFree;
        }

        public void Dispose()
        {
            Game.Dispose();
        }

        public static GameTime Frame(double seconds)
        {
            return new GameTime(TimeSpan.Zero, TimeSpan.FromSeconds(seconds));
        }
    }

    [CollectionDefinition("Game")]
    public class GameCollection : ICollectionFixture<GameFixture>
    {
    }
}
