/*
 * Tile pool that overrides the byte overload, since tiles are requested by numeric type id. An
 * empty stack falls back to Tile.Factory, and the new tile is parented under a TilesPool
 * GameObject.
 */
using NorsaVio.Environment.Map;
using UnityEngine;
using Zenject;

namespace NorsaVio.Environment.Pools
{
    public class TilesPool : EnvironmentObjectsPool<Tile>
    {
        [Inject] private readonly Tile.Factory _factory;

        public TilesPool() : base(new GameObject("TilesPool"))
        {
        }

        public override Tile GetObject(byte typeId)
        {
            var obj = base.GetObject(typeId);
            if (obj)
            {
                return obj;
            }

            obj = _factory.Create(typeId);
            obj.transform.parent = _parentObjects.transform;

            return obj;
        }
    }
}
