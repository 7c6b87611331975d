/*
 * Map answer items, each with x, z and a type t; Items() turns them into (x, z, type) tuples in
 * order.
 */
using System.Linq;

namespace NorsaVio.Network.Responses
{
    public class MapResponse : APIResponse
    {
        public class Item
        {
            public float x, z;
            public string t;
        }

        public Item[] items;

        public (float x, float z, string type)[] Items() => items.Select(i => (i.x, i.z, i.t)).ToArray();
    }
}
