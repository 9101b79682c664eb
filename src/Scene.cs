/*
 * Builds a 30 by 30 map and a free camera, runs the generator calls on the map, recalculates light
 * and starts paused. LoadContent fills the static Assets, Sounds and Font, which other classes
 * read by string key, so it must run before Draw. Update regenerates the map and adds entities
 * while R is held, and it unpauses the scene. Entities update only while unpaused, and the camera
 * updates every frame. Draw makes a camera-transformed world pass, then a screen-space UI pass.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace MiningGame
{
    public class Scene
    {
        /// <summary>
        /// Static and reassigned by every new Scene, so it always refers to the most recently
        /// constructed one.
        /// </summary>
        public static GameManager GameManager;
        private Map m_Map;
        private List<Entity> m_Entities;
        private Camera m_Camera;
        public static Dictionary<string, Texture2D> Assets;
        public static Dictionary<string, SoundEffect> Sounds;
        public static SpriteFont Font;
        /// <summary>
        /// Starts true, and in this class only the R key sets it false.
        /// </summary>
        public bool Paused { get; set; }
        public Map GetMap()
        {
            return m_Map;
        }
        public Camera GetCamera()
        {
            return m_Camera;
        }

        public Scene(GraphicsDevice graphicsDevice)
        {
            GameManager = new GameManager(this);
            Paused = true;
            int mapSize = 30;
            m_Map = new Map(mapSize, mapSize);
            m_Camera = new Camera(graphicsDevice.Viewport);
            m_Camera.isFree = true;
            m_Entities = new List<Entity>();

            Generator.GenerateCaves(m_Map);
            Generator.GenerateGold(m_Map);

            m_Map.RecalculateLight();
        }

        public void LoadContent(ContentManager content, SpriteBatch spriteBatch)
        {
            // A fresh dictionary is built on each call, and Add throws on a repeated key, so each
            // key below must stay distinct.
            Assets = new Dictionary<string, Texture2D>();
            Assets.Add("Tilemap", content.Load<Texture2D>("Tilemaps/Cave_Tileset"));
            Assets.Add("PlayerTexture", content.Load<Texture2D>("Tilemaps/Player"));
            Assets.Add("BreakingTileset", content.Load<Texture2D>("Tilemaps/Breaking_Tileset"));
            Assets.Add("Selector", content.Load<Texture2D>("Selection"));
            Assets.Add("PlayerHandTexture", content.Load<Texture2D>("Tilemaps/PlayerHand"));
            Assets.Add("Pickaxe", content.Load<Texture2D>("Tilemaps/Pickaxe"));
            Assets.Add("GoldPickaxe", content.Load<Texture2D>("Tilemaps/GoldPickaxe"));
            Assets.Add("EButton", content.Load<Texture2D>("Tilemaps/EButton"));
            Assets.Add("VendingPills", content.Load<Texture2D>("Tilemaps/VendingPills"));
            Assets.Add("VendingPick", content.Load<Texture2D>("Tilemaps/VendingPick"));
            Assets.Add("Arrow", content.Load<Texture2D>("Tilemaps/Arrow"));
            Assets.Add("Compass", content.Load<Texture2D>("Tilemaps/Compass"));
            Assets.Add("Gold", content.Load<Texture2D>("Tilemaps/Gold"));
            Assets.Add("Exit", content.Load<Texture2D>("Tilemaps/Cave_Exit"));
            Assets.Add("Block", content.Load<Texture2D>("Tilemaps/blockTexture"));
            Assets.Add("Time", content.Load<Texture2D>("Tilemaps/timeTexture"));
            Assets.Add("Pixel", content.Load<Texture2D>("Tilemaps/pixel"));
            Assets.Add("Death", content.Load<Texture2D>("Tilemaps/DeathScreen"));
            Assets.Add("Win", content.Load<Texture2D>("Tilemaps/WinScreen"));
            Assets.Add("Title", content.Load<Texture2D>("Tilemaps/Title"));
            
            Sounds = new Dictionary<string, SoundEffect>();
            Sounds.Add("Break", content.Load<SoundEffect>("Sounds/BreakSound"));
            Sounds.Add("Broke", content.Load<SoundEffect>("Sounds/BrokeSound"));
            Sounds.Add("Death", content.Load<SoundEffect>("Sounds/DeathSound"));
            Sounds.Add("Win", content.Load<SoundEffect>("Sounds/WinSound"));
            Sounds.Add("Pickaxe", content.Load<SoundEffect>("Sounds/PickaxeUPSound"));
            Sounds.Add("Pill", content.Load<SoundEffect>("Sounds/PillSound"));
            Sounds.Add("Place", content.Load<SoundEffect>("Sounds/PlaceSound"));
            Sounds.Add("Gold", content.Load<SoundEffect>("Sounds/GoldSound"));
            Font = content.Load<SpriteFont>("Font");
            
            // The map gets its texture only here, after Assets is filled, so the map cannot be
            // drawn before LoadContent.
            m_Map.SetTexture(Assets["Tilemap"]);
        }

        public void Update(GameTime gameTime)
        {
            // IsKeyDown is checked every frame, not on a press edge, so the map is regenerated and
            // entities are added again on each Update while R is held.
            if (Keyboard.GetState().IsKeyDown(Keys.R))
            {
                Generator.GenerateCaves(m_Map);
                Generator.GenerateGold(m_Map);
                // Holding LeftShift passes 60 instead of 120 to AddEntities.
                float entityChance = Keyboard.GetState().IsKeyDown(Keys.LeftShift) ? 60 : 120;
                Generator.AddEntities(m_Map, m_Entities, entityChance);
                m_Map.RecalculateLight();
                Paused = false;
            }

            if (!Paused)
            {
                // Count is read on every pass, so the loop follows any change entities make to the
                // list they are handed.
                for (int i = 0; i < m_Entities.Count; i++)
                {
                    m_Entities[i].Update(gameTime, m_Entities);
                }
            }

            // Runs even while paused, so the camera keeps updating on the title screen.
            m_Camera.UpdateCamera();
        }

        public void Draw(SpriteBatch spriteBatch, GameTime gameTime)
        {
            // The camera transform puts the map and entities in world coordinates, and PointClamp
            // samples nearest-neighbour so scaled textures keep hard edges.
            spriteBatch.Begin(samplerState: SamplerState.PointClamp, transformMatrix: m_Camera.Transform);
            m_Map.Draw(spriteBatch, m_Camera);
            for (int i = 0; i < m_Entities.Count; i++)
            {
                m_Entities[i].Draw(spriteBatch);
            }
            spriteBatch.End();

            // With no transform, everything in this second batch is in screen pixels.
            spriteBatch.Begin(samplerState: SamplerState.PointClamp);
            // UI draws through the batch and font stored here, so this must come before any UI
            // call in this batch.
            UI.SetupUI(spriteBatch, Font);
            if (Paused)
            {
                Vector2 screenSize = new Vector2(GameManager.GetCamera().Bounds.Width, GameManager.GetCamera().Bounds.Height);
                // The origin is half the texture size and the position is half the screen, so the
                // title is centred at four times its size. For example, an 800 by 600 view places
                // it at (400, 300).
                UI.Draw(Assets["Title"], screenSize / 2, new Vector2(4), new Vector2(Assets["Title"].Width / 2, Assets["Title"].Height / 2), 0, Color.White);
            }
            for (int i = 0; i < m_Entities.Count; i++)
            {
                // Entities draw their UI even while paused.
                m_Entities[i].DrawUI(gameTime);
            }
            spriteBatch.End();
        }

        public void ProcessScreenResize(Rectangle bounds)
        {
            m_Camera.ProcessScreenResize(bounds); 
        }
    }
}
