/*
 * Single MonoBehaviour front for the six injected environment pools. Awake maps each pooled
 * component type to its pool, and the generic methods look up the pool by the type argument and
 * forward the call to it. Because GetObject is virtual, the call reaches the concrete pool's
 * override, which may create a new object when its stack is empty. The Tree alias picks the
 * project's Tree over UnityEngine's.
 */
using NorsaVio.Environment.Map;
using NorsaVio.Environment.Map.Object.Interactive.Chest;
using NorsaVio.Environment.Map.Object.Interactive.Herb;
using NorsaVio.Environment.Map.Object.Interactive.Mushroom;
using NorsaVio.Environment.Map.Object.Interactive.Stone;
using NorsaVio.Environment.Map.Object.Interactive.Tree;
using System;
using System.Collections.Generic;
using UnityEngine;

using Tree = NorsaVio.Environment.Map.Object.Interactive.Tree.Tree;

namespace NorsaVio.Environment.Pools
{
    public class EnvironmentObjectsPools : MonoBehaviour
    {
        [Zenject.Inject] private readonly TilesPool _tilesPool;
        [Zenject.Inject] private readonly TreesPool _treesPool;
        [Zenject.Inject] private readonly StonesPool _stonesPool;
        [Zenject.Inject] private readonly MushroomsPool _mushroomsPool;
        [Zenject.Inject] private readonly HerbsPool _herbsPool;
        [Zenject.Inject] private readonly ChestsPool _chestsPool;

        private Dictionary<Type, ObjectsPool> _pools;

        private void Awake()
        {
            _pools = new Dictionary<Type, ObjectsPool>();
            _pools.Add(typeof(Tree), _treesPool);
            _pools.Add(typeof(Tile), _tilesPool);
            _pools.Add(typeof(Stone), _stonesPool);
            _pools.Add(typeof(Mushroom), _mushroomsPool);
            _pools.Add(typeof(Herb), _herbsPool);
            _pools.Add(typeof(Chest), _chestsPool);
        }

        public T GetObject<T>(string type) where T : PoolingObject
        {
            // T must be exactly one of the registered types; for any other T the pool is null and
            // the next line throws.
            var pool = GetPool(typeof(T)) as EnvironmentObjectsPool<T>;
            return pool.GetObject(type);
        }

        public T GetObject<T>(byte typeId) where T : PoolingObject
        {
            var pool = GetPool(typeof(T)) as EnvironmentObjectsPool<T>;
            return pool.GetObject(typeId);
        }

        private ObjectsPool GetPool(Type type)
        {
            if (!_pools.ContainsKey(type)) return null;
            return _pools[type];
        }

        public void ReturnObject<T>(T poolingObject) where T : PoolingObject
        {
            // typeof(T) is the static type argument. An object passed as PoolingObject instead of
            // its concrete type matches no key, so it is not pooled and nothing is reported.
            var type = typeof(T);
            if (!_pools.ContainsKey(type)) return;

            var pool = _pools[type] as EnvironmentObjectsPool<T>;
            pool.ReturnObject(poolingObject);
        }
    }
}
