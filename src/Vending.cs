/*
 * An interactable entity. An exit finishes the game and plays the win sound; any other instance
 * plays a sound and adds its stats vector to the player.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace MiningGame
{
    public class Vending : Entity
    {
        private Vector3 Stats;
        private bool IsExit;

        public Vending(Texture2D texture, Vector2 pos, Vector3 stats, bool isExit) : base(texture, pos)
        {
            Tag = EntityTag.Interactable;
            Stats = stats;
            IsExit = isExit;
        }

        public override void Interact(Player player)
        {
            if (IsExit)
            {
                player.FinishGame();
                Scene.Sounds["Win"].Play();
                // Returning here means an exit never adds stats.
                return;
            }

            // For example, stats of (1, 0, 0) play the pickaxe sound and (0, 5, 0) play the pill
            // sound. The stats are added in both cases.
            if (Stats.X>0.1)
            {
                Scene.Sounds["Pickaxe"].Play();
            } else
            {
                Scene.Sounds["Pill"].Play();
            }

            player.AddStats(Stats);
        } 
    }

}
