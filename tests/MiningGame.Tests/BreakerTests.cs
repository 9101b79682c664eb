/*
 * Checks Breaker on a one-chunk map holding Dirt, Stone, StoneGold and Bedrock side by side on row
 * 2. The tests dig them frame by frame as the player would and place blocks into empty and outside
 * cells, while the fields gather the blocks and gold that Update hands out.
 */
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

        // As Player does in each 0.1 s frame while the left button is held: Break, then Update.
        // At strength 0.5, Dirt takes 5 frames and Stone 10.
        private void Dig(int x, int y, int frames)
        {
            for (int i = 0; i < frames; i++)
            {
                // The point x * 16 + 5, y * 16 + 9 lies inside tile (x, y), not on its edge.
                m_Breaker.Break(new Vector2(x * 16 + 5, y * 16 + 9), 0.5f, GameFixture.Frame(0.1));
                m_Breaker.Update(GameFixture.Frame(0.1), ref m_Blocks, ref m_Gold);
            }
        }

        [Fact]
        public void DiggingLongEnoughEmptiesTheTileAndCountsIt()
        {
            // Six frames give damage 0.3, past Dirt's 0.25; eleven give StoneGold 0.55, past its
            // 0.5, and it counts as gold, not a block.
            Dig(2, 2, 6);
            Dig(4, 2, 11);

            Assert.Equal((uint)Map.BlockType.None, m_Map.Get(2, 2));
            Assert.Equal((uint)Map.BlockType.None, m_Map.Get(4, 2));
            Assert.Equal(1, m_Blocks);
            Assert.Equal(1, m_Gold);
        }

        [Fact]
        public void StoneIsHarderThanDirtAndBedrockNeverBreaks()
        {
            // Six frames give Stone only 0.3 of its 0.5, and Bedrock's hardness of 0 makes Break
            // zero its damage every frame.
            Dig(3, 2, 6);
            Dig(5, 2, 300);

            Assert.Equal((uint)Map.BlockType.Stone, m_Map.Get(3, 2));
            Assert.Equal((uint)Map.BlockType.Bedrock, m_Map.Get(5, 2));
            Assert.Equal(0, m_Blocks);
        }

        [Fact]
        public void LettingGoOrMovingToAnotherTileStartsOver()
        {
            Dig(2, 2, 4);
            // An Update with no Break before it drops the damage, so the next four frames again
            // reach only 0.2.
            m_Breaker.Update(GameFixture.Frame(0.1), ref m_Blocks, ref m_Gold);
            Dig(2, 2, 4);
            // A Break on another tile restarts the damage, so the last four frames on (2, 2) start
            // from zero too.
            Dig(3, 2, 1);
            Dig(2, 2, 4);

            Assert.Equal((uint)Map.BlockType.Dirt, m_Map.Get(2, 2));
        }

        [Fact]
        public void PlacingFillsOnlyAnEmptyCellInsideTheMap()
        {
            m_Blocks = 2;
            m_Breaker.Place(new Vector2(7 * 16 + 3, 2 * 16 + 3), Map.BlockType.Block, ref m_Blocks);
            m_Breaker.Place(new Vector2(2 * 16 + 3, 2 * 16 + 3), Map.BlockType.Block, ref m_Blocks);
            // The empty cell (7, 2) takes a block, while the Dirt cell and the point left of the
            // map both read as filled and are refused, so the count drops once, from 2 to 1.
            m_Breaker.Place(new Vector2(-5, 2 * 16 + 3), Map.BlockType.Block, ref m_Blocks);

            Assert.Equal((uint)Map.BlockType.Block, m_Map.Get(7, 2));
            Assert.Equal((uint)Map.BlockType.Dirt, m_Map.Get(2, 2));
            Assert.Equal(1, m_Blocks);
        }
    }
}
