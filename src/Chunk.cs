using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace MiningGame
{
    /// <summary>
    /// CHUNKSIZE x CHUNKSIZE tiles, each a BlockType value; x and y are local to the chunk.
    /// </summary>
    public class Chunk
    {
        private uint[] m_Tiles = new uint[Map.CHUNKSIZE * Map.CHUNKSIZE];

        public void Set(int x, int y, uint val)
        {
            m_Tiles[x + Map.CHUNKSIZE * y] = val;
        }

        public uint Get(int x, int y)
        {
            return m_Tiles[x + Map.CHUNKSIZE * y];
        }

        /// <summary>
        /// x and y are the chunk's pixel origin; tile type n is cell n - 1 of the tileset row.
        /// </summary>
        public void Draw(Texture2D tilemap, SpriteBatch spriteBatch, int x, int y, LightChunk light)
        {
            for (int iY = 0; iY < Map.CHUNKSIZE; iY++)
            {
                for (int iX = 0; iX < Map.CHUNKSIZE; iX++)
                {
                    uint value = Get(iX, iY);
                    if (value == (uint)Map.BlockType.None)
                        continue;

                    Rectangle source = new Rectangle(((int)value - 1) * Map.TILESIZE, 0, Map.TILESIZE, Map.TILESIZE);
                    spriteBatch.Draw(tilemap, new Vector2(x + iX * Map.TILESIZE, y + iY * Map.TILESIZE), source, Color.White * light.Get(iX, iY));
                }
            }
        }
    }

    /// <summary>
    /// The light level, 0 to 1, of each tile of the chunk with the same index.
    /// </summary>
    public class LightChunk
    {
        private float[] m_Light = new float[Map.CHUNKSIZE * Map.CHUNKSIZE];

        public void Set(int x, int y, float val)
        {
            m_Light[x + Map.CHUNKSIZE * y] = val;
        }

        public float Get(int x, int y)
        {
            return m_Light[x + Map.CHUNKSIZE * y];
        }
    }
}
