/*
 * Starts the game by giving GameScene.Build to Player.Run.
 */
using UnityEngine;

namespace NorsaVio.Start
{
    public static class Program
    {
        public static void Main()
        {
            Player.Run(GameScene.Build);
        }
    }
}
