/*
 * Runs Generator's steps on fresh maps and checks the cave they make: bedrock on exactly the outer
 * ring, enough open space, both gold kinds, no tile left from before, and entities standing clear
 * on solid floor. A second test compares machine counts at two chances.
 */
using System.Collections.Generic;
using System.Linq;
using Xunit;

namespace MiningGame.Tests
{
    [Collection("Game")]
    public class GeneratorTests
    {
        private static bool IsSolid(Map map, int x, int y)
        {
            return map.GetSafe(x, y) != (uint)Map.BlockType.None;
        }

        [Fact]
        public void NewCaveHasBedrockRingOpenSpaceGoldAndEntitiesOnFloors()
        {
            Map map = new Map(10, 10);
            // GenerateCaves writes every cell, so this Block must be gone afterwards.
            map.Set(80, 80, (uint)Map.BlockType.Block);
            List<Entity> entities = new List<Entity>();

            Generator.GenerateCaves(map);
            Generator.GenerateGold(map);
            Generator.AddEntities(map, entities, 120);

            int size = 10 * Map.CHUNKSIZE;
            var counts = new Dictionary<uint, int>();
            for (int y = 0; y < size; y++)
            {
                for (int x = 0; x < size; x++)
                {
                    uint value = map.Get(x, y);
                    bool edge = x == 0 || y == 0 || x == size - 1 || y == size - 1;
                    Assert.Equal(edge, value == (uint)Map.BlockType.Bedrock);
                    counts[value] = counts.GetValueOrDefault(value) + 1;
                }
            }
            // With 16-tile chunks the size is 160, so more than 5120 of the 25600 cells must be
            // open.
            Assert.True(counts[(uint)Map.BlockType.None] > size * size / 5);
            Assert.True(counts.ContainsKey((uint)Map.BlockType.DirtGold) && counts.ContainsKey((uint)Map.BlockType.StoneGold));
            Assert.False(counts.ContainsKey((uint)Map.BlockType.Block));

            Assert.Single(entities.OfType<Player>());
            Assert.Single(entities, e => e.GetTexture() == Scene.Assets["Exit"]);
            foreach (Entity entity in entities)
            {
                Bounds bounds = entity.Bounds;
                Assert.Empty(map.GetCollidedBounds(bounds));
                // Bottom is the floor row plus one times 16, so this reads the floor tile the
                // entity was stood on.
                Assert.True(IsSolid(map, (int)bounds.Left / 16, (int)bounds.Bottom / 16));
                Assert.DoesNotContain(entities, other => other != entity && Collision.AABBvsAABB(bounds, other.Bounds));
            }
        }

        [Fact]
        public void ShiftRGivesAboutTwiceTheMachinesAndReplacesTheLastCave()
        {
            Map map = Scene.GameManager.GetMap();
            List<Entity> entities = new List<Entity>();
            Generator.GenerateCaves(map);

            Generator.AddEntities(map, entities, 60);
            // Two entities are the player and the exit, and the rest are machines. Halving
            // entityChance from 120 to 60 doubles each spot's chance, hence the range of 1.4 to
            // 2.8 times, and the second call clears the first call's entities.
            int many = entities.Count - 2;
            Generator.AddEntities(map, entities, 120);
            int fewer = entities.Count - 2;

            Assert.Single(entities.OfType<Player>());
            Assert.InRange(many, fewer * 1.4, fewer * 2.8);
        }
    }
}
