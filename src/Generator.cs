using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace MiningGame
{
    /// <summary>
    /// Builds a new cave on an existing map: the rock and caves, the gold in the rock and the
    /// entities standing on the cave floors.
    /// </summary>
    public static class Generator
    {
        private const double FillChance = 0.45, GoldChance = 0.03;
        private const int SmoothingPasses = 5;
        private const float StartTime = 300;
        private static readonly Vector3 PillStats = new Vector3(0, 60, 3), PickStats = new Vector3(0.15f, 0, 5);
        private static Random s_Random = new Random();

        /// <summary>
        /// Random fill smoothed by cellular-automaton passes: a cell turns solid with more than
        /// four solid neighbours and open with fewer than four. The outer ring is Bedrock, the
        /// top third of the rock Dirt and the rest Stone.
        /// </summary>
        public static void GenerateCaves(Map map)
        {
            int width = map.Width * Map.CHUNKSIZE;
            int height = map.Height * Map.CHUNKSIZE;
            bool[,] solid = new bool[width, height];
            for (int y = 0; y < height; y++)
            {
                for (int x = 0; x < width; x++)
                {
                    solid[x, y] = IsEdge(x, y, width, height) || s_Random.NextDouble() < FillChance;
                }
            }

            for (int pass = 0; pass < SmoothingPasses; pass++)
            {
                bool[,] next = new bool[width, height];
                for (int y = 0; y < height; y++)
                {
                    for (int x = 0; x < width; x++)
                    {
                        int neighbours = 0;
                        for (int iY = -1; iY <= 1; iY++)
                        {
                            for (int iX = -1; iX <= 1; iX++)
                            {
                                int nX = x + iX, nY = y + iY;
                                if ((iX != 0 || iY != 0) && (nX < 0 || nX >= width || nY < 0 || nY >= height || solid[nX, nY]))
                                    neighbours++;
                            }
                        }
                        next[x, y] = IsEdge(x, y, width, height) || neighbours > 4 || (neighbours == 4 && solid[x, y]);
                    }
                }
                solid = next;
            }

            for (int y = 0; y < height; y++)
            {
                for (int x = 0; x < width; x++)
                {
                    Map.BlockType type = Map.BlockType.None;
                    if (IsEdge(x, y, width, height))
                        type = Map.BlockType.Bedrock;
                    else if (solid[x, y])
                        type = (y < height / 3) ? Map.BlockType.Dirt : Map.BlockType.Stone;
                    map.Set(x, y, (uint)type);
                }
            }
        }

        public static void GenerateGold(Map map)
        {
            for (int y = 0; y < map.Height * Map.CHUNKSIZE; y++)
            {
                for (int x = 0; x < map.Width * Map.CHUNKSIZE; x++)
                {
                    if (s_Random.NextDouble() >= GoldChance)
                        continue;

                    uint value = map.Get(x, y);
                    if (value == (uint)Map.BlockType.Dirt)
                        map.Set(x, y, (uint)Map.BlockType.DirtGold);
                    else if (value == (uint)Map.BlockType.Stone)
                        map.Set(x, y, (uint)Map.BlockType.StoneGold);
                }
            }
        }

        /// <summary>
        /// Replaces the entities with a player, an exit at least a quarter of the map's width
        /// away, and on each other floor spot a vending machine with a chance of 1 in
        /// entityChance.
        /// </summary>
        public static void AddEntities(Map map, List<Entity> entities, float entityChance)
        {
            entities.Clear();

            // Floor spots, in random order: empty tiles with a solid tile right under them.
            List<Point> floors = new List<Point>();
            for (int y = 0; y < map.Height * Map.CHUNKSIZE - 1; y++)
            {
                for (int x = 0; x < map.Width * Map.CHUNKSIZE; x++)
                {
                    if (map.Get(x, y) == (uint)Map.BlockType.None && map.Get(x, y + 1) != (uint)Map.BlockType.None)
                        floors.Add(new Point(x, y));
                }
            }
            for (int i = floors.Count - 1; i > 0; i--)
            {
                int j = s_Random.Next(i + 1);
                (floors[i], floors[j]) = (floors[j], floors[i]);
            }

            Texture2D playerTexture = Scene.Assets["PlayerTexture"], exitTexture = Scene.Assets["Exit"];
            Vector2 playerPos = Vector2.Zero, exitPos = Vector2.Zero;
            floors.Exists(floor => TryPlace(map, entities, floor, playerTexture, out playerPos));
            float exitDistance = map.Width * Map.CHUNKSIZE * Map.TILESIZE / 4f;
            floors.Exists(floor => TryPlace(map, entities, floor, exitTexture, out exitPos) && Vector2.Distance(exitPos, playerPos) >= exitDistance);

            entities.Add(new Vending(exitTexture, exitPos, Vector3.Zero, true));
            entities.Add(new Player(playerTexture, playerPos, exitPos, StartTime));

            foreach (Point floor in floors)
            {
                if (s_Random.NextDouble() * entityChance >= 1)
                    continue;

                bool pills = s_Random.Next(2) == 0;
                Texture2D texture = pills ? Scene.Assets["VendingPills"] : Scene.Assets["VendingPick"];
                if (TryPlace(map, entities, floor, texture, out Vector2 position))
                    entities.Add(new Vending(texture, position, pills ? PillStats : PickStats, false));
            }
        }

        private static bool IsEdge(int x, int y, int width, int height)
        {
            return x == 0 || y == 0 || x == width - 1 || y == height - 1;
        }

        /// <summary>
        /// The position that stands the texture on the floor tile, if its box is clear of the
        /// rock and of every entity.
        /// </summary>
        private static bool TryPlace(Map map, List<Entity> entities, Point floor, Texture2D texture, out Vector2 position)
        {
            position = new Vector2(floor.X * Map.TILESIZE, (floor.Y + 1) * Map.TILESIZE - texture.Height);
            Bounds bounds = new Bounds(position, texture.Width, texture.Height);
            if (position.Y < 0 || map.GetCollidedBounds(bounds).Count > 0)
                return false;

            foreach (Entity entity in entities)
            {
                if (Collision.AABBvsAABB(bounds, entity.Bounds))
                    return false;
            }
            return true;
        }
    }
}
