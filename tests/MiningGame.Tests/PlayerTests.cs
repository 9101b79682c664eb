using System.Collections.Generic;
using System.Reflection;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Xunit;

namespace MiningGame.Tests
{
    [Collection("Game")]
    public class PlayerTests
    {
        private Player m_Player;
        private List<Entity> m_Entities = new List<Entity>();
        // The keys DesktopGL's keyboard reports, the list its window events fill.
        private List<Keys> m_Keys = (List<Keys>)typeof(Keyboard).GetField("_keys", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);

        // In the scene's map, an open room: a floor on row 30 from x 10 to 20 with a wall at x 9,
        // and past its ledge a lower floor on row 40 up to a wall at x 31. The player stands at x 12.
        public PlayerTests()
        {
            Map map = Scene.GameManager.GetMap();
            for (int y = 10; y < 60; y++)
                for (int x = 5; x < 40; x++)
                    map.Set(x, y, (uint)Map.BlockType.None);
            for (int x = 9; x <= 31; x++)
                map.Set(x, x <= 20 ? 30 : 40, (uint)Map.BlockType.Stone);
            for (int y = 27; y < 30; y++)
            {
                map.Set(9, y, (uint)Map.BlockType.Stone);
                map.Set(31, y + 10, (uint)Map.BlockType.Stone);
            }

            m_Player = new Player(Scene.Assets["PlayerTexture"], new Vector2(12 * 16, 30 * 16 - 24), Vector2.Zero, 300);
            m_Entities.Add(m_Player);
        }

        private void Hold(int frames, params Keys[] keys)
        {
            m_Keys.Clear();
            m_Keys.AddRange(keys);
            for (int i = 0; i < frames; i++)
                m_Player.Update(GameFixture.Frame(1 / 60.0), m_Entities);
            m_Keys.Clear();
        }

        [Fact]
        public void WalkingStopsFlushAgainstAWallOnEitherSide()
        {
            Hold(60, Keys.A);
            Assert.Equal(10 * 16, m_Player.GetPosition().X, 3);

            // Off the ledge, down to the lower floor and on to its wall.
            Hold(300, Keys.D);
            Assert.Equal(new Vector2(31 * 16 - 12, 40 * 16 - 24), m_Player.GetPosition());
        }

        [Fact]
        public void JumpingTakesOffOnlyFromTheGround()
        {
            float floor = m_Player.GetPosition().Y;
            Hold(1);
            Hold(1, Keys.Space);
            Hold(10);
            Assert.True(m_Player.GetPosition().Y < floor - 16);
            Hold(120);
            Assert.Equal(floor, m_Player.GetPosition().Y);

            // Walked off the ledge, Space in mid-air does not stop the fall.
            for (int i = 0; i < 200 && m_Player.GetPosition().Y < floor + 4; i++)
                Hold(1, Keys.D);
            float falling = m_Player.GetPosition().Y;
            Hold(1, Keys.Space);
            Assert.True(m_Player.GetPosition().Y > falling);
        }
    }
}
