/*
 * Checks how Map splits tile coordinates across 16-tile chunks, how it reads pixel positions and
 * cells outside the map, and which solid tiles a box collides with.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Xunit;

namespace MiningGame.Tests
{
    public class MapTests
    {
        [Fact]
        public void TilesAreAddressedThroughTheirChunk()
        {
            Map map = new Map(3, 2);
            map.Set(19, 20, (uint)Map.BlockType.Stone);

            // Tile (19, 20) is chunk (1, 1) at local (3, 4), since 19 = 16 + 3 and 20 = 16 + 4;
            // the swapped local cell stays empty.
            Assert.Equal((uint)Map.BlockType.Stone, map.GetChunkNormalCoords(1, 1).Get(3, 4));
            Assert.Equal((uint)Map.BlockType.None, map.GetChunkNormalCoords(1, 1).Get(4, 3));
            Assert.Same(map.GetChunk(19, 20), map.GetChunkNormalCoords(1, 1));
            Assert.Equal((uint)Map.BlockType.Stone, map.GetAtPos(new Vector2(19 * 16 + 15, 20 * 16)));
            Assert.Equal((uint)Map.BlockType.Bedrock, map.GetSafe(-1, 0));
            // Pixel y 512 is tile row 32, one past the two chunks' 32 rows, so the safe read gives
            // Bedrock.
            Assert.Equal((uint)Map.BlockType.Bedrock, map.GetAtPosSafe(new Vector2(0, 2 * 256)));
            Assert.Null(map.GetChunk(48, 0));
        }

        [Fact]
        public void CollidedBoundsAreTheSolidTilesOverlappingTheBox()
        {
            Map map = new Map(2, 2);
            map.Set(15, 15, (uint)Map.BlockType.Dirt);
            map.Set(16, 16, (uint)Map.BlockType.Stone);
            map.Set(17, 15, (uint)Map.BlockType.Dirt);

            // Crosses the corner of four chunks; the tile at (17, 15) is only touched at its edge.
            List<Bounds> collided = map.GetCollidedBounds(new Bounds(15 * 16 + 8, 15 * 16 + 8, 24, 16));

            // The box spans pixels 248 to 272 across and 248 to 264 down, so it catches (15, 15)
            // and (16, 16).
            Assert.Equal(2, collided.Count);
            Assert.Contains(collided, b => b.Left == 15 * 16 && b.Top == 15 * 16);
            Assert.Contains(collided, b => b.Left == 16 * 16 && b.Top == 16 * 16);
        }
    }
}
