/*
 * Chest pool that reuses a parked chest of the requested type, or else creates one through
 * ChestFactory at the origin and parents it under a ChestsPool GameObject. Only the string
 * overload has this fallback; GetObject(byte) still returns null on an empty stack.
 */
using NorsaVio.Environment.Map.Object.Interactive.Chest;
using UnityEngine;
using Zenject;

namespace NorsaVio.Environment.Pools
{
    public class ChestsPool : EnvironmentObjectsPool<Chest>
    {
        [Inject] private readonly ChestFactory _factory;

        public ChestsPool() : base(new GameObject("ChestsPool"))
        {
        }

        public override Chest GetObject(string type)
        {
            var obj = base.GetObject(type);
            if (obj)
            {
                return obj;
            }

            obj = _factory.Create(type, Vector3.zero);
            obj.transform.parent = _parentObjects.transform;

            return obj;
        }
    }
}
