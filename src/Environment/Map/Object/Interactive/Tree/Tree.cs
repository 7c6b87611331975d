/*
 * Scales the tree against the scale it had at Awake, so repeated SetLevel calls don't compound.
 * ResetState restores that scale before the base reset.
 */
using UnityEngine;

namespace NorsaVio.Environment.Map.Object.Interactive.Tree
{
    /// <summary>
    /// Shrinks as it is chopped, one step per mining level.
    /// </summary>
    public class Tree : ObjectInteractive
    {
        private const float LevelStep = 0.1f;
        private const float MinScale = 0.3f;

        private Vector3 _scale;

        private void Awake()
        {
            _scale = transform.localScale;
        }

        public void SetLevel(int level)
        {
            // Level 3 gives 0.7 of the base scale; from level 7 on it stays at 0.3.
            transform.localScale = _scale * Mathf.Max(MinScale, 1f - level * LevelStep);
        }

        public override void ResetState()
        {
            transform.localScale = _scale;
            base.ResetState();
        }
    }
}
