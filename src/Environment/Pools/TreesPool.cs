/*
 * Tree pool that reuses a parked tree of the requested type, or else builds one through
 * TreeFactory at the origin and parents it under a TreesPool GameObject. The Tree alias selects
 * the project's Tree class instead of UnityEngine's.
 */
using NorsaVio.Environment.Map.Object.Interactive.Tree;
using UnityEngine;
using Zenject;

using Tree = NorsaVio.Environment.Map.Object.Interactive.Tree.Tree;

namespace NorsaVio.Environment.Pools
{
    public class TreesPool : EnvironmentObjectsPool<Tree>
    {
        [Inject] private readonly TreeFactory _factory;

        public TreesPool() : base(new GameObject("TreesPool"))
        {
        }

        public override Tree GetObject(string type)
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
