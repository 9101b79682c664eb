/*
 * Hosts the game loop: LoadContent builds the scene around one shared SpriteBatch, then each
 * Update and Draw frame is handed to it, Draw after clearing to black.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace MiningGame
{
    public class Game1 : Game
    {
        private GraphicsDeviceManager m_Graphics;
        private SpriteBatch m_SpriteBatch;
        private Scene m_Scene;

        public Game1()
        {
            m_Graphics = new GraphicsDeviceManager(this);
            Content.RootDirectory = "Content";
            IsMouseVisible = true;
            Window.AllowUserResizing = true;
            // The handler reads m_Scene only when the window resizes, so that must come after
            // LoadContent has set it; an earlier resize would throw on null.
            Window.ClientSizeChanged += (sender, args) => m_Scene.ProcessScreenResize(new Rectangle(0, 0, Window.ClientBounds.Width, Window.ClientBounds.Height));
        }

        protected override void LoadContent()
        {
            m_SpriteBatch = new SpriteBatch(GraphicsDevice);
            m_Scene = new Scene(GraphicsDevice);
            m_Scene.LoadContent(Content, m_SpriteBatch);
        }

        protected override void Update(GameTime gameTime)
        {
            m_Scene.Update(gameTime);
            base.Update(gameTime);
        }

        protected override void Draw(GameTime gameTime)
        {
            GraphicsDevice.Clear(Color.Black);
            m_Scene.Draw(m_SpriteBatch, gameTime);
            base.Draw(gameTime);
        }
    }
}
