using UnityEngine;

namespace NorsaVio.Environment.Map.Object.Interactive.Stone
{
    public class Stone : ObjectInteractive
    {
        private const float StopMargin = 0.5f;

        /// <summary>
        /// The miner stops at the stone's side instead of walking into it.
        /// </summary>
        public float GetStoppingDist()
        {
            var size = GetComponent<BoxCollider>().size;
            return Mathf.Max(size.x * transform.localScale.x, size.z * transform.localScale.z) * 0.5f + StopMargin;
        }
    }
}
