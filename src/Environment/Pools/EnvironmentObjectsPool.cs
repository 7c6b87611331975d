/*
 * Generic pool that keeps one stack of inactive objects per byte type id. GetObject pops an object
 * and reactivates it, and ReturnObject resets an object and pushes it back.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Zenject;

namespace NorsaVio.Environment.Pools
{
    public class EnvironmentObjectsPool<T> : ObjectsPool where T : PoolingObject
    {
        private readonly Dictionary<byte, Stack<T>> _objects;

        public EnvironmentObjectsPool(GameObject parent) : base(parent)
        {
            _objects = new Dictionary<byte, Stack<T>>();
        }

        public virtual T GetObject(string type)
        {
            // Drops the first character and parses the rest as a byte, so "x12" gives 12; a
            // non-numeric rest or a value above 255 throws.
            var typeId = Convert.ToByte(type.Substring(1));
            return GetObject(typeId);
        }

        public virtual T GetObject(byte typeId)
        {
            if (!_objects.ContainsKey(typeId))
            {
                _objects.Add(typeId, new Stack<T>());
            }

            if (_objects[typeId].Count > 0)
            {
                var obj = _objects[typeId].Pop();
                obj.gameObject.SetActive(true);
                return obj;
            }

            return null;
        }

        public void ReturnObject(T poolingObject)
        {
            poolingObject.ResetState();
            // The stack for this TypeId exists only after GetObject was asked for that id;
            // otherwise the indexer throws KeyNotFoundException.
            _objects[poolingObject.TypeId].Push(poolingObject);
        }
    }
}
