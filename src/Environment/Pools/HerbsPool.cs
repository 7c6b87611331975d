/*
 * Herb pool that reuses a parked herb of the requested type, or else builds one through
 * HerbFactory at the origin and parents it under a HerbsPool GameObject, which groups all herbs it
 * creates.
 */
using NorsaVio.Environment.Map.Object.Interactive.Herb;
using UnityEngine;
using Zenject;

namespace NorsaVio.Environment.Pools
{
    public class HerbsPool : EnvironmentObjectsPool<Herb>
    {
        [Inject] private readonly HerbFactory _factory;

        public HerbsPool() : base(new GameObject("HerbsPool"))
        {
        }

        public override Herb GetObject(string type)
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
