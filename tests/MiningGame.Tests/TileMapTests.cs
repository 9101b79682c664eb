/*
 * Checks that a TileMap built from the "map" node of a TMX file in the test output's Data folder
 * exposes its block layers, object positions and collision, and then tests editing, drawing and
 * lighting. All steps run in order on one map, so edits made earlier are still present for the
 * drawing and lighting checks. The shared fixture supplies the graphics device that drawing needs.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Xunit;

namespace MiningGame.Tests
{
    /// <summary>
    /// Joins the xUnit "Game" collection, so one GameFixture instance is shared by the tests in it.
    /// </summary>
    [Collection("Game")]
    public class TileMapTests
    {
        private GameFixture m_Fixture;

        public TileMapTests(GameFixture fixture)
        {
            m_Fixture = fixture;
        }

        [Fact]
        public void LoadsLayersObjectsAndCollisionFromATmxLevel()
        {
            // The trailing slash matters because the level path below is built by plain string
            // concatenation.
            string assetsDir = Path.Combine(AppContext.BaseDirectory, "Data") + "/";
            XmlDocument level = new XmlDocument();
            level.Load(assetsDir + "level.tmx");

            TileMap map = new TileMap(level.SelectSingleNode("map"), assetsDir);

            Assert.Equal(5, map.GetBlock(2, 2));
            Assert.Equal(0, map.GetBlock(2, 1));
            Assert.Equal(2, map.GetLayer(0)[1, 2]);
            Assert.Equal(6, map.GetLayer(1)[1, 0]);
            LayerData objects = map.GetObjectData();
            Assert.Equal(new Vector3(0, 32, 48), Assert.Single(objects.StaticObjects));
            Assert.Equal(new[] { new Vector2(4, 16), new Vector2(40, 16) }, objects.Interactables);
            Assert.Equal(new Vector2(4, 16), objects.Spawn);
            Assert.Equal(new Vector2(40, 16), objects.Finish);

            map.SetBlock(3, 0, 3);
            Assert.Equal(3, map.GetBlock(3, 0));
            Assert.Single(map.GetCollidedBounds(new Bounds(20, 30, 8, 8)));
            // The two query boxes differ only in y, 30 versus 10, and only the box at y 30 reports
            // a collided bound.
            Assert.Empty(map.GetCollidedBounds(new Bounds(20, 10, 8, 8)));

            // A loaded layer's new block is drawn from its slice, inside the tileset's margin.
            int[,] blocks = map.GetLayer(0);
            blocks[3, 1] = 4;
            map.LoadLayer(blocks, 0);
            SpriteBatch batch = new SpriteBatch(m_Fixture.Game.GraphicsDevice);
            // Draw is called between Begin and End, as SpriteBatch requires.
            batch.Begin();
            List<Tile> drawn = map.Draw(batch, 0, 0, 4, 3);
            batch.End();
            // Block 4 is expected at x = 3 * 16 + 1 = 49 and y = 1, which is three 16-pixel steps
            // plus a one-pixel margin.
            Assert.Contains(drawn, tile => tile.Slice == new Rectangle(3 * 16 + 1, 1, 16, 16));

            // With 16-pixel tiles, the point (20, 4) falls in cell (1, 0). The expected values
            // drop by 0.2 per cell step, so (3, 2), four steps away, gets 0.2.
            map.RecalculateLightAtPos(new Vector2(1 * 16 + 4, 4));
            Assert.Equal(1, map.GetLuminosity(1, 0));
            Assert.Equal(0.8f, map.GetLuminosity(2, 0));
            Assert.Equal(0.8f, map.GetLuminosity(1, 1));
            Assert.Equal(0.2f, map.GetLuminosity(3, 2), 0.001f);

            // Past the right edge of the last row, the light stays on the map's last cell.
            map.RecalculateLightAtPos(new Vector2(4 * 16 + 4, 2 * 16 + 4));
            Assert.Equal(1, map.GetLuminosity(3, 2));
        }
    }
}
