/*
 * Mushroom pool that reuses a parked mushroom of the requested type, or else builds one through
 * MushroomFactory at the origin and parents it under a MushroomsPool GameObject, which groups all
 * mushrooms it creates.
 */
using NorsaVio.Environment.Map.Object.Interactive.Mushroom;
using UnityEngine;
using Zenject;

namespace NorsaVio.Environment.Pools
{
    public class MushroomsPool : EnvironmentObjectsPool<Mushroom>
    {
        [Inject] private readonly MushroomFactory _factory;

        public MushroomsPool() : base(new GameObject("MushroomsPool"))
        {
        }

        public override Mushroom GetObject(string type)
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
