using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace MiningGame
{
    /// <summary>
    /// Follows its target in world pixels and scales the world by Zoom, so 16 px tiles show as
    /// 48 px. A free camera stays where it is.
    /// </summary>
    public class Camera
    {
        public const float Zoom = 3f;

        public bool isFree;
        public Matrix Transform;
        public Bounds VisibleArea;
        public Rectangle Bounds;

        private Entity m_Target;
        // World pixel shown at the top-left corner of the screen.
        private Vector2 m_Position;

        public Camera(Viewport viewport)
        {
            ProcessScreenResize(viewport.Bounds);
        }

        public void SetTarget(Entity target)
        {
            m_Target = target;
            isFree = false;
        }

        public void UpdateCamera()
        {
            if (!isFree && m_Target != null)
            {
                Vector2 targetCentre = m_Target.GetPosition() + new Vector2(m_Target.GetTexture().Width / 2f, m_Target.GetTexture().Height / 2f);
                Vector2 halfScreen = new Vector2(Bounds.Width, Bounds.Height) / (2 * Zoom);
                m_Position = Math.Lerp(m_Position, targetCentre - halfScreen, 0.1f);
            }

            Transform = Matrix.CreateTranslation(-m_Position.X, -m_Position.Y, 0) * Matrix.CreateScale(Zoom);
            VisibleArea = new Bounds(m_Position, Bounds.Width / Zoom, Bounds.Height / Zoom);
        }

        /// <summary>
        /// Screen pixel to world pixel, the inverse of Transform.
        /// </summary>
        public Vector2 VecToRelative(Vector2 screenPosition)
        {
            return Vector2.Transform(screenPosition, Matrix.Invert(Transform));
        }

        public void ProcessScreenResize(Rectangle bounds)
        {
            Bounds = bounds;
            UpdateCamera();
        }
    }
}
