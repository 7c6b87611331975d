/*
 * Scan answer with a tm value and items, which Items() returns as (x, z) pairs.
 */
using System.Linq;

namespace NorsaVio.Network.Responses
{
    public class ScanResponse : APIResponse
    {
        public float tm;
        public MapResponse.Item[] items;

        public (float x, float z)[] Items() => items.Select(i => (i.x, i.z)).ToArray();
    }
}
