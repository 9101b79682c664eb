/*
 * Static drawing helpers that write to a batch and font stored by SetupUI. SetupUI must run first,
 * and calls must fall between Begin and End on that batch. Draw uses the whole texture as the
 * source rectangle.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace MiningGame
{
    public class UI
    {
        public static SpriteBatch spriteBatch;
        public static SpriteFont spriteFont;
        public static string message;

        public static void DrawText(string text, Vector2 pos, float scale, Color color)
        {
            spriteBatch.DrawString(spriteFont, text, pos, color, 0, Vector2.Zero, scale, SpriteEffects.None, 0);
        }
        public static void Draw(Texture2D texture, Vector2 pos, Vector2 scale, Vector2 origin, float rotation, Color color)
        {
            spriteBatch.Draw(texture, pos, texture.Bounds, color, rotation, origin, scale, SpriteEffects.None, 0);

        }
        public static void SetupUI(SpriteBatch spriteBatch, SpriteFont font)
        {
            UI.spriteBatch = spriteBatch;
            UI.spriteFont = font;
        }
    }
}
