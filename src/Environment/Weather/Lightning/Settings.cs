/*
 * Injected lightning tuning: zone height and distance, Frequency in strikes per second, and the
 * strike prefab.
 */
using UnityEngine;

namespace NorsaVio.Environment.Weather.Lightning
{
    [System.Serializable]
    public class Settings
    {
        public float SpawnHeight;

        public float DistanceFromPlayer;

        [Space]
        public float Frequency;

        public GameObject LightningPrefab;
    }
}
