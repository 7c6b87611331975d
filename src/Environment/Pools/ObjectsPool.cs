/*
 * Non-generic base that lets pools with different element types share one dictionary and keep a
 * parent GameObject.
 */
using UnityEngine;

namespace NorsaVio.Environment.Pools
{
    public class ObjectsPool
    {
        protected readonly GameObject _parentObjects;

        protected ObjectsPool(GameObject parent)
        {
            _parentObjects = parent;
        }
    }
}
