using Microsoft.Xna.Framework;
using Xunit;

namespace MiningGame.Tests
{
    [Collection("Game")]
    public class BreakerTests
    {
        private Map m_Map = new Map(1, 1);
        private Breaker m_Breaker;
        private int m_Blocks, m_Gold;

        public BreakerTests()
        {
            m_Breaker = new Breaker(m_Map, Scene.Assets["BreakingTileset"]);
            m_Map.Set(2, 2, (uint)Map.BlockType.Dirt);
            m_Map.Set(3, 2, (uint)Map.BlockType.Stone);
            m_Map.Set(4, 2, (uint)Map.BlockType.StoneGold);
            m_Map.Set(5, 2, (uint)Map.BlockType.Bedrock);
        }

        // As Player does each frame while the left button is held: Break, then Update.
        private void Dig(int x, int y, float seconds)
        {
            for (int i = 0; i < seconds * 10; i++)
            {
                m_Breaker.Break(new Vector2(x * 16 + 5, y * 16 + 9), 0.5f, GameFixture.Frame(0.1));
                m_Breaker.Update(GameFixture.Frame(0.1), ref m_Blocks, ref m_Gold);
            }
        }

        [Fact]
        public void DiggingLongEnoughEmptiesTheTileAndCountsIt()
        {
            Dig(2, 2, 1.1f);
            Dig(4, 2, 2.1f);

            Assert.Equal((uint)Map.BlockType.None, m_Map.Get(2, 2));
            Assert.Equal((uint)Map.BlockType.None, m_Map.Get(4, 2));
            Assert.Equal(1, m_Blocks);
            Assert.Equal(1, m_Gold);
        }

        [Fact]
        public void StoneIsHarderThanDirtAndBedrockNeverBreaks()
        {
            Dig(3, 2, 1.1f);
            Dig(5, 2, 30);

            Assert.Equal((uint)Map.BlockType.Stone, m_Map.Get(3, 2));
            Assert.Equal((uint)Map.BlockType.Bedrock, m_Map.Get(5, 2));
            Assert.Equal(0, m_Blocks);
        }

        [Fact]
        public void LettingGoOrMovingToAnotherTileStartsOver()
        {
            Dig(2, 2, 0.7f);
            m_Breaker.Update(GameFixture.Frame(0.1), ref m_Blocks, ref m_Gold);
            Dig(2, 2, 0.7f);
            Dig(3, 2, 0.1f);
            Dig(2, 2, 0.7f);

            Assert.Equal((uint)Map.BlockType.Dirt, m_Map.Get(2, 2));
        }

        [Fact]
        public void PlacingFillsOnlyAnEmptyCellInsideTheMap()
        {
            m_Blocks = 2;
            m_Breaker.Place(new Vector2(7 * 16 + 3, 2 * 16 + 3), (int)Map.BlockType.Block, ref m_Blocks);
            m_Breaker.Place(new Vector2(2 * 16 + 3, 2 * 16 + 3), (int)Map.BlockType.Block, ref m_Blocks);
            m_Breaker.Place(new Vector2(-5, 2 * 16 + 3), (int)Map.BlockType.Block, ref m_Blocks);

            Assert.Equal((uint)Map.BlockType.Block, m_Map.Get(7, 2));
            Assert.Equal((uint)Map.BlockType.Dirt, m_Map.Get(2, 2));
            Assert.Equal(1, m_Blocks);
        }
    }
}
