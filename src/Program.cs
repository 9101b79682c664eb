/*
 * Creates Game1, runs its loop, and disposes it on exit.
 */
using System;

namespace MiningGame
{
    public static class Program
    {

        [STAThread]
        static void Main()
        {
            using (var game = new Game1())
                game.Run();
        }
    }
}
