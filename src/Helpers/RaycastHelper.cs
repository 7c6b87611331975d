using NorsaVio.Environment.Map;
using UnityEngine;

namespace NorsaVio.Helpers
{
    /// <summary>
    /// Casts rays straight down onto the map. A tile is a collider carrying Tile; an obstacle is a
    /// collider placed under a tile.
    /// </summary>
    public static class RaycastHelper
    {
        private const float RayHeight = 1000f;

        public static void SnapToGround(ref Vector3 pos)
        {
            if (FindTile(pos, false, out var hit))
            {
                pos.y = hit.point.y;
            }
        }

        public static Tile GetTopTile(Vector3 pos) => FindTile(pos, false, out _);

        public static Tile GetTileOrObstacle(Vector3 pos) => FindTile(pos, true, out _);

        private static Tile FindTile(Vector3 pos, bool withObstacles, out RaycastHit hit)
        {
            var ray = new Ray(new Vector3(pos.x, RayHeight, pos.z), Vector3.down);
            foreach (var rayHit in Physics.RaycastAll(ray, RayHeight * 2f))
            {
                var tile = withObstacles ? rayHit.transform.GetComponentInParent<Tile>() : rayHit.transform.GetComponent<Tile>();
                if (tile)
                {
                    hit = rayHit;
                    return tile;
                }
            }

            hit = default;
            return null;
        }
    }
}
