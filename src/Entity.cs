/*
 * Defines the tags entities carry and the base class whose box is its texture's size at its
 * position. Subclasses override Update, DrawUI and Interact, which do nothing here, and Draw,
 * which here draws the texture untinted at the position.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace MiningGame
{
    public enum EntityTag
    {
        Player,
        Static,
        Interactable
    }

    /// <summary>
    /// Anything placed in the cave: a textured box in world pixels that the scene updates and
    /// draws.
    /// </summary>
    public class Entity
    {
        protected Texture2D _texture;
        protected Vector2 _position;
        protected Vector2 _velocity;
        protected Vector2 _acceleration;

        public EntityTag Tag;

        /// <summary>
        /// Built anew on each read from the current position and texture size, so it follows every
        /// move without being stored; a null texture throws here.
        /// </summary>
        public Bounds Bounds
        {
            get { return new Bounds(_position, _texture.Width, _texture.Height); }
        }

        public Entity(Texture2D texture, Vector2 position)
        {
            _texture = texture;
            _position = position;
        }

        public Vector2 GetPosition()
        {
            return _position;
        }

        public Texture2D GetTexture()
        {
            return _texture;
        }

        public virtual void Update(GameTime gameTime, List<Entity> entities)
        {
        }

        public virtual void Draw(SpriteBatch spriteBatch)
        {
            spriteBatch.Draw(_texture, _position, Color.White);
        }

        public virtual void DrawUI(GameTime gameTime)
        {
        }

        public virtual void Interact(Player player)
        {
        }
    }
}
