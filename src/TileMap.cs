/*
 * Loads a Tiled TMX map from XML: the tile size, CSV data for a "blocks" and a "foreground" layer,
 * collision and interactable positions, and the spawn and finish points. Block ids sit in flat
 * row-major arrays, beside a Tile per cell holding its source rectangle in a shared TileSet
 * texture. A lighting array of levels 0 to 5 is raised around positions by RecalculateLightAtPos
 * and read back as brightness from 0 to 1. The draw methods render a cell range, GetCollidedBounds
 * turns solid cells under a box into Bounds, and GetLayer and LoadLayer copy layers to and from 2D
 * arrays.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using System.Globalization;
using System.Threading;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace MiningGame
{
    //"class" for the tiles
    public class Tile
    {
        public TileSet Set;
        /// <summary>
        /// Source rectangle in the tileset texture, in pixels.
        /// </summary>
        public Rectangle Slice;
    }

    //class that loads the tileset from a tmx file
    public class TileSet
    {
        public Texture2D Texture;
        /// <summary>
        /// Width and Height count tiles across and down the texture, not pixels.
        /// </summary>
        public int Width;
        public int Height;

        public int TileWidth;
        public int TileHeight;

        /// <summary>
        /// Margin is the border around the whole texture. Spacing is the gap between neighboring
        /// tiles.
        /// </summary>
        public int Margin;
        public int Spacing;

        /// <summary>
        /// Reads tile size, margin and spacing from the file's map/tileset node. texturePath is a
        /// key into Scene.Assets.
        /// </summary>
        public TileSet(string tmxPath, string texturePath)
        {
            XmlDocument xmlDoc = new XmlDocument();
            xmlDoc.Load(tmxPath);

            XmlNode tilesetNode = xmlDoc.SelectSingleNode("map/tileset");

            CultureInfo ci = new CultureInfo("en-US");
            // Setting en-US makes Convert parse numbers with a period decimal separator. The
            // setting stays on this thread afterward.
            Thread.CurrentThread.CurrentCulture = ci;

            TileWidth = Convert.ToInt32(tilesetNode.SelectSingleNode("@tilewidth").Value);
            TileHeight = Convert.ToInt32(tilesetNode.SelectSingleNode("@tileheight").Value);

            Margin = Convert.ToInt32(tilesetNode.SelectSingleNode("@margin").Value);
            Spacing = Convert.ToInt32(tilesetNode.SelectSingleNode("@spacing").Value);

            Texture = Scene.Assets[texturePath];
            // A 100 px texture with margin 1, spacing 2 and 16 px tiles gives (100 - 2 + 2) / 18 =
            // 5 whole tiles.
            Width = (Texture.Width - 2 * Margin + Spacing) / (TileWidth + Spacing);
            Height = (Texture.Height - 2 * Margin + Spacing) / (TileHeight + Spacing);
        }

        /// <summary>
        /// Same tile-count arithmetic as above, from values passed in rather than read from a file.
        /// </summary>
        public TileSet(Texture2D texture, int tileWidth, int tileHeight, int marginTexels, int spacingPixels)
        {
            Texture = texture;
            Width = (texture.Width - 2 * marginTexels + spacingPixels) / (tileWidth + spacingPixels);
            Height = (texture.Height - 2 * marginTexels + spacingPixels) / (tileHeight + spacingPixels);

            TileWidth = tileWidth;
            TileHeight = tileHeight;

            Margin = marginTexels;
            Spacing = spacingPixels;
        }
    }

    //"Class" to keep track of the nodes in the map's objects data
    public struct LayerData
    {
        /// <summary>
        /// Each entry holds (x, y, width) of a collision object. Height is not read.
        /// </summary>
        public Vector3[] StaticObjects;
        public Vector2[] Interactables;
        public Vector2 Spawn, Finish;
    }

    

    public class TileMap
    {
        /// <summary>
        /// tiles holds a Tile per cell, or null where the block id is 0 or less.
        /// </summary>
        Tile[] tiles, breakableTiles;
        
        /// <summary>
        /// Raw ids indexed x + y * width. 0 is empty, and id n uses tileset index n - 1.
        /// </summary>
        int[] blocks;
        int[] foreground;
        /// <summary>
        /// Light levels from 0 to 5 per cell. The array starts at all zero, which is fully dark.
        /// </summary>
        int[] lighting;
        
        public Vector2 Spawn, Exit;
        private Random rnd;

        int width;
        int height;

        /// <summary>
        /// Defaults, overwritten by the constructor from the map attributes.
        /// </summary>
        int tileWidth = 16;
        int tileHeight = 16;

        /// <summary>
        /// These stay null when the map has no matching object group.
        /// </summary>
        public Vector3[] StaticObjects;
        public Vector2[] Interactables;

        TileSet tileset;

        /// <summary>
        /// map is the TMX map node. The culture is set before any Convert call so numbers parse
        /// consistently.
        /// </summary>
        public TileMap(XmlNode map, string assetsDir)
        {
            CultureInfo ci = new CultureInfo("en-US");
            Thread.CurrentThread.CurrentCulture = ci;


            width = Convert.ToInt32(map.SelectSingleNode("@width").Value);
            height = Convert.ToInt32(map.SelectSingleNode("@height").Value);

            tileWidth = Convert.ToInt32(map.SelectSingleNode("@tilewidth").Value);
            tileHeight = Convert.ToInt32(map.SelectSingleNode("@tileheight").Value);

            tiles = new Tile[width * height];
            blocks = new int[width * height];
            foreground = new int[width * height];
            lighting = new int[width * height];

            // "../" in both paths is replaced with assetsDir. The image path also drops "images/"
            // to form the asset key.
            tileset = new TileSet(map.SelectSingleNode("tileset/@source").Value.Replace(@"../", assetsDir), map.SelectSingleNode("tileset/image/@source").Value.Replace(@"../", assetsDir).Replace(@"images/", ""));

            foreach (XmlNode layer in map.SelectNodes("layer"))
            {
                string[] data = layer.SelectSingleNode("data").InnerText.Split(',');

                
                

                // Every layer runs this loop. Layers not named "blocks" or "foreground" are read
                // but stored nowhere.
                for (int i = 0; i < data.Length; i++)
                {
                    if(layer.SelectSingleNode("@name").Value == "blocks")
                    {
                        blocks[i] = Convert.ToInt32(data[i]);
                        if (blocks[i] - 1 >= 0)
                        {
                            tiles[i] = new Tile();
                            tiles[i].Set = tileset;
                            // With a tileset 8 tiles wide, id 10 is index 9: column 1, row 1. With
                            // no spacing or margin its slice starts at (16, 16).
                            tiles[i].Slice = new Rectangle(((Convert.ToInt32(data[i]) - 1) % tileset.Width) * (tileWidth + tileset.Spacing) + tileset.Margin, (int)System.Math.Floor((Convert.ToInt32(data[i]) - 1) / (float)tileset.Width) * (tileHeight + tileset.Spacing) + tileset.Margin, tileWidth, tileHeight);
                        }
                        else
                        {
                            tiles[i] = null;
                        }
                    }

                    if(layer.SelectSingleNode("@name").Value == "foreground")
                    {
                        foreground[i] = Convert.ToInt32(data[i]);
                    }
                }
            }

            XmlNode objectGroup = map.SelectSingleNode("objectgroup[@name='collision']");
            if(objectGroup != null)
            {
                int numNodes = objectGroup.SelectNodes("object").Count;
                Vector3[] objects = new Vector3[numNodes];

                for (int j = 0; j < numNodes; j++)
                {
                    // Takes the objects in layer order; their ids are unique across the whole map.
                    XmlNode object_node = objectGroup.SelectNodes("object")[j];
                    // The object nodes are selected again on each iteration. Only x, y and width
                    // are kept.
                    objects[j] = new Vector3(Convert.ToSingle(object_node.SelectSingleNode("@x").Value), Convert.ToSingle(object_node.SelectSingleNode("@y").Value), Convert.ToSingle(object_node.SelectSingleNode("@width").Value));
                }

                StaticObjects = objects;
            }

            XmlNode objectGroup2 = map.SelectSingleNode("objectgroup[@name='interactables']");
            if (objectGroup2 != null)
            {
                int numNodes = objectGroup2.SelectNodes("object").Count;
                Vector2[] objects = new Vector2[numNodes];

                for (int j = 0; j < numNodes; j++)
                {
                    XmlNode object_node = objectGroup2.SelectNodes("object")[j];
                    objects[j] = new Vector2(Convert.ToSingle(object_node.SelectSingleNode("@x").Value), Convert.ToSingle(object_node.SelectSingleNode("@y").Value));
                }

                Interactables = objects;
            }

            // Finds the first object typed Spawn or Finish in any object group. Both must exist,
            // since their nodes are used without a null check.
            XmlNode player = map.SelectSingleNode("objectgroup/object[@type='Spawn']");
            XmlNode exit = map.SelectSingleNode("objectgroup/object[@type='Finish']");

            Spawn = new Vector2(Convert.ToSingle(player.SelectSingleNode("@x").Value), Convert.ToSingle(player.SelectSingleNode("@y").Value));
            Exit = new Vector2(Convert.ToSingle(exit.SelectSingleNode("@x").Value), Convert.ToSingle(exit.SelectSingleNode("@y").Value));
        }

        

        public float GetHardness(int id)
        {
            return 0f;
        }

        public int GetBlock(int x, int y)
        {
            // Only the flat index is range-checked. Indexes off the array read as 0, which means
            // empty.
            if (x + y * width >= blocks.Length || x + y * width < 0)
                return 0;
            return blocks[x + y * width];
        }

        public float GetLuminosity(int x, int y)
        {
            if (x + y * width >= lighting.Length || x + y * width < 0)
                return 0;
            // Converts the level to brightness: level 3 gives 0.6, and off-array cells give 0,
            // which is black.
            return (float)lighting[x + y * width] / 5;
        }

        /// <summary>
        /// The returned struct shares this map's arrays rather than copying them.
        /// </summary>
        public LayerData GetObjectData()
        {
            return new LayerData()
            {
                StaticObjects = StaticObjects,
                Interactables = Interactables,
                Spawn = Spawn,
                Finish = Exit,
            };
        }

        /// <summary>
        /// There is no bounds check, so x and y must lie inside the map. The Tile is rebuilt so
        /// Draw uses the new slice, and ids of 0 or less clear the cell.
        /// </summary>
        internal void SetBlock(int x, int y, int id)
        {
            blocks[x + y * width] = id;

            if (id - 1 >= 0)
            {
                tiles[x + y * width] = new Tile();
                tiles[x + y * width].Set = tileset;
                tiles[x + y * width].Slice = new Rectangle((id - 1) % tileset.Width * (tileWidth + tileset.Spacing) + tileset.Margin, (int)System.Math.Floor((id - 1) / (float)tileset.Width) * (tileHeight + tileset.Spacing) + tileset.Margin, tileWidth, tileHeight);
            }
            else
            {
                tiles[x + y * width] = null;
            }
        }

        internal void RecalculateLightAtPos(Vector2 position)
        {
            // Pixels are divided by a fixed 16 and the cell is clamped into the map. (37, 50)
            // becomes tile (2, 3), which is set to full light before spreading.
            Vector2 tile = Vector2.Floor(position / 16f);
            lighting[(int)System.Math.Max(System.Math.Min(tile.X, width - 1), 0) + (int)System.Math.Max(System.Math.Min(tile.Y, height - 1), 0) * width] = 5;

            LightSpread((int)System.Math.Max(System.Math.Min(tile.X, width - 1), 0), (int)System.Math.Max(System.Math.Min(tile.Y, height - 1), 0));
        }

        private void LightSpread(int x, int y)
        {
            int radius = 6;

            for(int i = y - radius; i < y + radius; i++)
            {
                for (int j = x - radius; j < x + radius; j++)
                {
                    // Each cell keeps the larger of its level and 5 minus its Manhattan distance,
                    // so light never drops. At distance 2 it reaches 3, and from 5 on it is
                    // unchanged. Coordinates past an edge are clamped onto the edge cell.
                    lighting[System.Math.Max(System.Math.Min(j, width - 1), 0) + System.Math.Max(System.Math.Min(i, height - 1), 0) * width] = System.Math.Max(lighting[System.Math.Max(System.Math.Min(j, width - 1), 0) + System.Math.Max(System.Math.Min(i, height - 1), 0) * width], 5 - (System.Math.Abs(i - y) + System.Math.Abs(j - x)));
                }
            }
        }

        public int[,] GetLayer(int index)
        {
            // 0 selects blocks and 1 selects foreground. Any other index returns null.
            switch (index)
            {
                case 0:
                    int[,] layer = new int[width, height];

                    for (int i = 0; i < width; i++)
                        for (int j = 0; j < height; j++)
                        {
                            // The copy is indexed [x, y], so its first dimension is width.
                            layer[i, j] = blocks[i + j * width];
                        }

                    return layer;
                case 1:
                    int[,] layer2 = new int[width, height];

                    for (int i = 0; i < width; i++)
                        for (int j = 0; j < height; j++)
                        {
                            layer2[i, j] = foreground[i + j * width];
                        }

                    return layer2;
                default:
                    return null;
            }
        }

        /// <summary>
        /// Copies back into the blocks or foreground arrays; blocks go through SetBlock, so each
        /// cell's tile is rebuilt for its new id.
        /// </summary>
        public void LoadLayer(int[,] data, int index)
        {
            switch (index)
            {
                case 0:
                    for (int i = 0; i < width; i++)
                    {
                        for (int j = 0; j < height; j++)
                        {
                            // data must be at least width by height, indexed [x, y].
                            SetBlock(i, j, data[i, j]);
                        }
                    }

                    break;
                case 1:
                    for (int i = 0; i < width; i++)
                    {
                        for (int j = 0; j < height; j++)
                        {
                            // Foreground ids are copied directly. They have no Tile objects, and
                            // DrawForeground computes their slices on the fly.
                            foreground[i + j * width] = data[i, j];
                        }
                    }
                    break;
                default:
                    break;
            }
        }

        public List<Tile> Draw(SpriteBatch batch, int xstart, int ystart, int xend, int yend)
        {
            List<Tile> drawnTiles = new List<Tile>();
            Vector2 pos;
            // Cell ranges are in tile units, with the end exclusive.
            for (int a = xstart; a < xend; a++)
            {
                pos.X = a * tileWidth;
                for (int y = ystart; y < yend; y++)
                {
                    // Empty and off-array cells are skipped through GetBlock's 0.
                    var t = GetBlock(a, y);

                    if (t <= 0)
                        continue;

                    pos.Y = y * tileHeight;

                    // Each tile is placed at its cell times the tile size in pixels and tinted by
                    // its cell's light level.
                    batch.Draw(tileset.Texture, pos, //Calculation for the position of the tile
                        tiles[a + y * width].Slice,
                        Color.White * GetLuminosity(a, y), 0f, Vector2.Zero, Vector2.One, SpriteEffects.None, 0);

                    drawnTiles.Add(tiles[a + y * width]);
                }
            }
            return drawnTiles;
        }

        public List<Tile> DrawForeground(SpriteBatch batch, int xstart, int ystart, int xend, int yend)
        {
            List<Tile> drawnTiles = new List<Tile>();
            Vector2 pos;
            for (int a = xstart; a < xend; a++)
            {
                pos.X = a * tileWidth;
                for (int y = ystart; y < yend; y++)
                {
                    // foreground is indexed directly, so the range must lie inside the map. These
                    // tiles are drawn at full brightness.
                    var t = foreground[a + y * width];

                    if (t <= 0)
                        continue;

                    pos.Y = y * tileHeight;

                    // The same id-to-slice arithmetic as the Tile slices in the constructor and
                    // SetBlock.
                    batch.Draw(tileset.Texture, pos, //Calculation for the position of the tile
                        new Rectangle((t - 1) % tileset.Width * (tileWidth + tileset.Spacing) + tileset.Margin, (int)System.Math.Floor((t - 1) / (float)tileset.Width) * (tileHeight + tileset.Spacing) + tileset.Margin, tileWidth, tileHeight),
                        Color.White, 0f, Vector2.Zero, Vector2.One, SpriteEffects.None, 0);
                }
            }
            return drawnTiles;
        }

        //list bounds not tiles
        public List<Bounds> GetCollidedBounds(Bounds entityBounds)
        {
            List<Bounds> collidedBounds = new List<Bounds>();
            // Scans every cell the box reaches, inclusive. Left 10 and right 26 with 16 px tiles
            // cover columns 0 and 1.
            for (int a = (int)System.Math.Floor(entityBounds.Left / tileWidth); a <= (int)System.Math.Floor(entityBounds.Right / tileWidth); a++)
                for (int y = (int)System.Math.Floor(entityBounds.Top / tileHeight); y <= (int)System.Math.Floor(entityBounds.Bottom / tileHeight); y++)
                {
                    var t = GetBlock(a, y);

                    if (t <= 0)
                        continue;

                    Bounds b = new Bounds(a * tileWidth, y * tileHeight, tileWidth, tileHeight);

                    // A box whose right edge is exactly 32 scans column 2 but does not collide
                    // with it, since touching edges do not overlap.
                    if(Collision.AABBvsAABB(entityBounds, b))
                    {
                        collidedBounds.Add(b);
                    }
                }
            return collidedBounds;
        }
    }
}
