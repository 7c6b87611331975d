/*
 * Stone pool that reuses a parked stone of the requested type, or else builds one through
 * StoneFactory at the origin and parents it under a StonesPool GameObject, which groups all stones
 * it creates.
 */
using NorsaVio.Environment.Map.Object.Interactive.Stone;
using UnityEngine;
using Zenject;

namespace NorsaVio.Environment.Pools
{
    public class StonesPool : EnvironmentObjectsPool<Stone>
    {
        [Inject] private readonly StoneFactory _factory;

        public StonesPool() : base(new GameObject("StonesPool"))
        {
        }

        public override Stone GetObject(string type)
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
