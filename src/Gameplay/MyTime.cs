/*
 * Holds Time.deltaTime as of the last UpdateDeltaTime call; LocalPlayerController.Tick reads it
 * for running time.
 */
using UnityEngine;

namespace NorsaVio.Gameplay
{
    public static class MyTime
    {
        public static float DeltaTime { get; private set; }

        public static void UpdateDeltaTime()
        {
            DeltaTime = Time.deltaTime;
        }
    }
}
