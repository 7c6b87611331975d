using NorsaVio.Environment.Pools;
using UnityEngine;

namespace NorsaVio.Environment.Map.Object.Interactive
{
    /// <summary>
    /// A map item the server knows by its id. Active marks an item found by a scan.
    /// </summary>
    public class ObjectInteractive : PoolingObject
    {
        public bool Active { get; set; }

        public static int GetId(float x, float z) => Mathf.RoundToInt(x) * 10000 + Mathf.RoundToInt(z);
    }
}
