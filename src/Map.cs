/*
 * Stores a tile world as a grid of fixed-size chunks and answers reads, writes, collision and
 * lighting queries against it. Callers work in tile coordinates or pixel positions, which are
 * divided by TILESIZE to reach tiles, and tiles are split into a chunk index plus a position
 * inside that chunk. A parallel array of LightChunks holds per-tile brightness. RecalculateLight
 * fills it for the whole map, and RecalculateLightAtPos refreshes the chunks around a changed
 * position. Draw culls chunks against the camera and hands each visible one its light data and the
 * texture stored by SetTexture.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System.Collections.Generic;

namespace MiningGame {
    public class Map {
        /// <summary>
        /// Values are stored in chunks as uint, and None (0) is treated as empty by collision and
        /// lighting.
        /// </summary>
        public enum BlockType {
            None,
            Dirt,
            Stone,
            DirtGold,
            StoneGold,
            Bedrock,
            Block
        };

        public const int CHUNKSIZE = 16;
        public const int TILESIZE = 16;
        /// <summary>
        /// Width and Height count chunks, not tiles, so the map is Width * CHUNKSIZE tiles wide.
        /// </summary>
        public int Width;
        public int Height;

        /// <summary>
        /// Chunks are stored row-major, with chunk (cx, cy) at index cx + Width * cy, and m_Light
        /// uses the same index for the same chunk.
        /// </summary>
        private Chunk[] m_Chunks;
        private LightChunk[] m_Light;
        private Texture2D m_Texture;

        public Map(int width, int height) {
            Width = width;
            Height = height;
            // Both arrays get one entry per chunk, so every chunk and light chunk exists before
            // any Get or Set.
            m_Chunks = new Chunk[Width * Height];
            m_Light = new LightChunk[Width * Height];
            for (int i = 0; i < Width * Height; i++) {
                m_Chunks[i] = new Chunk();
                m_Light[i] = new LightChunk();
            }
        }

        //x/y here are absolute, so chunk offset is NOT taken into account
        public void Set(int x, int y, uint val) {
            // The tile is split into a chunk and a tile inside it. For example, x = 37 gives
            // chunkX 2 and cX 5.
            int chunkX = (int) System.MathF.Floor(x / (float)CHUNKSIZE);
            int chunkY = (int) System.MathF.Floor(y / (float)CHUNKSIZE);
            int cX = x % CHUNKSIZE;
            int cY = y % CHUNKSIZE;

            m_Chunks[chunkX + Width * chunkY].Set(cX, cY, val);
        }

        //x/y here are absolute, so chunk offset is NOT taken into account
        public uint Get(int x, int y) {
            int chunkX = (int) System.MathF.Floor(x / (float)CHUNKSIZE);
            int chunkY = (int) System.MathF.Floor(y / (float)CHUNKSIZE);
            int cX = x % CHUNKSIZE;
            int cY = y % CHUNKSIZE;

            return m_Chunks[chunkX + Width * chunkY].Get(cX, cY);
        }

        //Get value at absolute pos, but dont crash if x/y is out of bounds
        public uint GetSafe(int x, int y) {
            // Off-map tiles read as Bedrock, so lighting and other checks treat the map edge as
            // solid.
            if (x < 0 || x >= Width * CHUNKSIZE || y < 0 || y >= Height * CHUNKSIZE) return (uint)BlockType.Bedrock;
            
            return Get(x, y);
        }
        
        //This function gets a value from an absolute position, assuming the coords are NEVER out of bounds
        public uint GetAtPos(Vector2 position) {
            // Pixels become tiles by dividing by TILESIZE and truncating. For example, (40, 20)
            // becomes tile (2, 1).
            int x = (int)(position.X / TILESIZE);
            int y = (int)(position.Y / TILESIZE);

            return Get(x, y);
        }

        //This function gets a value from an absolute position, but if coords are out of bounds it won't crash
        public uint GetAtPosSafe(Vector2 position) {
            // The bounds are in pixels: tiles * CHUNKSIZE * TILESIZE.
            if (position.X < 0 || position.X >= Width * CHUNKSIZE * TILESIZE || position.Y < 0 || position.Y >= Height * CHUNKSIZE * TILESIZE) return (uint)BlockType.Bedrock;

            return GetAtPos(position);
        }

        public void SetAtPosSafe(Vector2 position, uint val) {
            // Off-map writes are silently ignored.
            if (position.X < 0 || position.X >= Width * CHUNKSIZE * TILESIZE || position.Y < 0 || position.Y >= Height * CHUNKSIZE * TILESIZE) return;

            SetAtPos(position, val);
        }

        public void SetAtPos(Vector2 position, uint val) {
            int x = (int) (position.X / TILESIZE);
            int y = (int) (position.Y / TILESIZE);

            Set(x, y, val);
        }

        /// <summary>
        /// Returns tile coordinates for a pixel position.
        /// </summary>
        public Vector2 GetRelPos(Vector2 position) {
            int x = (int) (position.X / TILESIZE);
            int y = (int) (position.Y / TILESIZE);

            return new Vector2(x, y);
        }

        public Chunk GetChunk(int x, int y) {
            // Takes tile coordinates and returns null when they lie outside the map.
            if (x < 0 || x >= CHUNKSIZE * Width || y < 0 || y >= CHUNKSIZE * Height) return null;

            int chunkX = (int) System.MathF.Floor(x / (float)CHUNKSIZE);
            int chunkY = (int) System.MathF.Floor(y / (float)CHUNKSIZE);
            return m_Chunks[chunkX + Width * chunkY];
        }
        
        public Chunk GetChunkNormalCoords(int x, int y) {
            // Takes chunk coordinates directly rather than tile coordinates.
            if (x < 0 || x >= Width || y < 0 || y >= Height) return null;
            return m_Chunks[x + Width * y];
        }

        public List<Vector2> GetChunksCollision(Bounds bounds) {
            List<Vector2> chunks = new List<Vector2>();
            Vector2 origin = new Vector2(bounds.Left, bounds.Top);
            // Converts the box's top-left pixel to tiles, then to a fractional chunk coordinate
            // that is truncated below.
            Vector2 unroundedTopLeftChunk = GetRelPos(origin) / new Vector2(CHUNKSIZE);

            // Checks the 3x3 block of chunks around the box's top-left chunk and returns each
            // in-map chunk's origin in tile coordinates.
            for (int y = -1; y <= 1; y++) {
                for (int x = -1; x <= 1; x++) {
                    //round down
                    Vector2 chunkOrigin = new Vector2((int) unroundedTopLeftChunk.X + y, (int) unroundedTopLeftChunk.Y + x) * CHUNKSIZE;
                    if (chunkOrigin.X < 0 || chunkOrigin.X >= Width * CHUNKSIZE || chunkOrigin.Y < 0 || chunkOrigin.Y >= Height * CHUNKSIZE) continue;

                    chunks.Add(chunkOrigin);
                }
            }
            return chunks;
        }

        public List<Bounds> GetCollidedBounds(Bounds bounds) {
            List<Bounds> collidedBounds = new List<Bounds>();

            List<Vector2> chunks = GetChunksCollision(bounds);
            foreach(Vector2 chunk in chunks) {
                for (int iY = 0; iY < CHUNKSIZE; iY++) {
                    for (int iX = 0; iX < CHUNKSIZE; iX++) {
                        // Empty tiles never collide.
                        if (Get((int) (chunk.X + iX), (int) (chunk.Y + iY)) == 0) continue;

                        // Builds the tile's box in pixels so it can be tested against the caller's
                        // pixel-space bounds.
                        Bounds testedBounds = new Bounds((chunk.X + iX) * TILESIZE, (chunk.Y + iY) * TILESIZE, TILESIZE, TILESIZE);
                        if (Collision.AABBvsAABB(bounds, testedBounds)) {
                            collidedBounds.Add(testedBounds);
                        }
                    }
                }
            }
            return collidedBounds;

        }

        public float GetLuminosity(int x, int y) {
            // Starts at -1 so the centre tile itself is not counted. The 5x5 window then holds 24
            // neighbours.
            float neighbours = -1;
            for (int iX = -2; iX <= 2; iX++) {
                for (int iY = -2; iY <= 2; iY++) {
                    uint value = GetSafe(x + iX, y + iY);
                    if (value != (uint)BlockType.None) {
                        neighbours++;
                    }
                }
            }
            // A tile with no solid neighbours gets 1, and one fully surrounded gets 0. Edge tiles
            // are darker because GetSafe reports off-map cells as Bedrock.
            return 1 - (neighbours) / (24f);
        }

        public void RecalculateLight() {
            //This function shouldn't be used at runtime
            for (int y = 0; y < Height * CHUNKSIZE; y++) {
                for (int x = 0; x < Width * CHUNKSIZE; x++) {
                    uint value = GetSafe(x, y);
                    // Empty tiles keep whatever light value they already had.
                    if (value == (uint)BlockType.None) continue;

                    int chunkX = x / CHUNKSIZE;
                    int chunkY = y / CHUNKSIZE;
                    int chunkTileX = x % CHUNKSIZE;
                    int chunkTileY = y % CHUNKSIZE;

                    // Each stored value costs 25 GetSafe reads, which adds up over the whole map.
                    m_Light[chunkX + Width * chunkY].Set(chunkTileX, chunkTileY, GetLuminosity(x, y));
                }
            }
        }

        /// <summary>
        /// Here x and y are chunk coordinates, and only that chunk's light tiles are rewritten.
        /// </summary>
        public void RecalculateChunkLight(int x, int y) {
            for (int iY = 0; iY < CHUNKSIZE; iY++) {
                for (int iX = 0; iX < CHUNKSIZE; iX++) {
                    uint value = GetSafe(x * CHUNKSIZE + iX, y * CHUNKSIZE + iY);
                    if (value == (uint)BlockType.None) continue;

                    m_Light[x + Width * y].Set(iX, iY, GetLuminosity(iX + x * CHUNKSIZE, iY + y * CHUNKSIZE));
                }
            }
        }

        public void RecalculateLightAtPos(Vector2 position) {
            // Pixel position to tile to fractional chunk. For example, (300, 40) gives tile (18,
            // 2) and chunk (1, 0) after truncation.
            Vector2 chunkPos = Vector2.Floor(position / TILESIZE) / CHUNKSIZE;

            // The neighbouring chunks are refreshed too, because the 5x5 luminosity window of
            // their border tiles reaches into this chunk.
            for (int y = -1; y <= 1; y++) {
                for (int x = -1; x <= 1; x++) {
                    int chunkX = (int) chunkPos.X + y;
                    int chunkY = (int) chunkPos.Y + x;
                    if (chunkX < 0 || chunkX >= Width || chunkY < 0 || chunkY >= Height) continue;

                    RecalculateChunkLight(chunkX, chunkY);
                }
            }
        }

        public void Draw(SpriteBatch spriteBatch, Camera camera) {
            for (int i=0;i< Width * Height; i++) {
                // The chunk's pixel origin is taken from its row-major index.
                int x = (i % Width) * CHUNKSIZE * TILESIZE;
                int y = (i / Width) * CHUNKSIZE * TILESIZE;

                Bounds chunkBounds = new Bounds(x, y, CHUNKSIZE * TILESIZE, CHUNKSIZE * TILESIZE);
                // Chunks outside the camera's visible area are skipped.
                if (!Collision.AABBvsAABB(chunkBounds, camera.VisibleArea)) continue;

                // The texture passed is whatever SetTexture last stored.
                m_Chunks[i].Draw(m_Texture, spriteBatch, x, y, m_Light[i]);
            }
        }

        public void SetTexture(Texture2D texture) {
            m_Texture = texture;
        }
    }
}
