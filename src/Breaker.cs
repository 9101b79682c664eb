using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace MiningGame
{
    /// <summary>
    /// Digs the tile under the mouse while the button is held, hands out the blocks and gold dug,
    /// and places blocks.
    /// </summary>
    public class Breaker
    {
        private const float BreakSoundInterval = 0.25f;

        private Map m_Map;
        private Texture2D m_BreakingTileset;
        private Timer m_SoundTimer = new Timer(BreakSoundInterval);

        private Vector2 m_Tile;
        private float m_Damage, m_Hardness;
        private bool m_Hit;
        private int m_Blocks, m_Gold;

        public Breaker(Map map, Texture2D breakingTileset)
        {
            m_Map = map;
            m_BreakingTileset = breakingTileset;
        }

        /// <summary>
        /// Seconds of digging at strength 1; 0 for tiles that never break.
        /// </summary>
        private static float GetHardness(uint type)
        {
            switch ((Map.BlockType)type)
            {
                case Map.BlockType.Dirt:
                case Map.BlockType.DirtGold:
                case Map.BlockType.Block:
                    return 0.25f;
                case Map.BlockType.Stone:
                case Map.BlockType.StoneGold:
                    return 0.5f;
                default:
                    return 0f;
            }
        }

        /// <summary>
        /// Damages the tile at a world pixel by strength times the elapsed seconds; another tile
        /// starts over.
        /// </summary>
        public void Break(Vector2 position, float strength, GameTime gameTime)
        {
            m_Hit = true;
            Vector2 tile = m_Map.GetRelPos(position);
            uint type = m_Map.GetAtPosSafe(position);
            if (tile != m_Tile)
            {
                m_Tile = tile;
                m_Damage = 0;
            }

            m_Hardness = GetHardness(type);
            if (m_Hardness <= 0)
            {
                m_Damage = 0;
                return;
            }

            m_Damage += strength * (float)gameTime.ElapsedGameTime.TotalSeconds;
            if (!m_SoundTimer.Update(gameTime))
            {
                Scene.Sounds["Break"].CreateInstance().Play();
                m_SoundTimer.Reset();
            }

            if (m_Damage >= m_Hardness)
            {
                m_Map.SetAtPos(position, (uint)Map.BlockType.None);
                m_Map.RecalculateLightAtPos(position);
                Scene.Sounds["Broke"].CreateInstance().Play();
                if (type == (uint)Map.BlockType.DirtGold || type == (uint)Map.BlockType.StoneGold)
                    m_Gold++;
                else
                    m_Blocks++;
                m_Damage = 0;
            }
        }

        /// <summary>
        /// Hands out what was dug since the last call, and drops the damage when Break was not
        /// called in between.
        /// </summary>
        public void Update(GameTime gameTime, ref int blocks, ref int gold)
        {
            if (m_Gold > 0)
                Scene.Sounds["Gold"].CreateInstance().Play();
            blocks += m_Blocks;
            gold += m_Gold;
            m_Blocks = 0;
            m_Gold = 0;

            if (!m_Hit)
                m_Damage = 0;
            m_Hit = false;
        }

        /// <summary>
        /// Fills the empty cell at a world pixel inside the map with type, for one block.
        /// </summary>
        public void Place(Vector2 position, Map.BlockType type, ref int blocks)
        {
            if (m_Map.GetAtPosSafe(position) != (uint)Map.BlockType.None)
                return;

            m_Map.SetAtPos(position, (uint)type);
            blocks--;
            Scene.Sounds["Place"].CreateInstance().Play();
        }

        public void Draw(SpriteBatch spriteBatch)
        {
            if (m_Damage <= 0)
                return;

            int stages = m_BreakingTileset.Width / Map.TILESIZE;
            int stage = System.Math.Min((int)(m_Damage / m_Hardness * stages), stages - 1);
            Rectangle source = new Rectangle(stage * Map.TILESIZE, 0, Map.TILESIZE, Map.TILESIZE);
            spriteBatch.Draw(m_BreakingTileset, m_Tile * Map.TILESIZE, source, Color.White);
        }
    }
}
