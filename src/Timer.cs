/*
 * Counts down a fixed length in seconds of game time, and Reset restores the full length.
 */
using Microsoft.Xna.Framework;

namespace MiningGame
{
    public class Timer
    {
        public double TimeLeft;
        private double m_Length;
        public Timer(double length)
        {
            TimeLeft = length;
            m_Length = length;
        }
        public void Reset()
        {
            TimeLeft = m_Length;
        }
        /// <summary>
        /// Returns true while time remains. With a length of 2.0, frames totalling 2.0 seconds
        /// bring TimeLeft to 0 and the result to false. TimeLeft can go negative until Reset.
        /// </summary>
        public bool Update(GameTime gameTime)
        {
            TimeLeft -= gameTime.ElapsedGameTime.TotalSeconds;
            if (TimeLeft <= 0)
                return false;
            return true;
        }
    }
}
