using UnityEngine;
using Zenject;

namespace NorsaVio.Environment.Map.Provider
{
    /// <summary>
    /// Follows the map's road: the next point is the centre of the neighbouring road tile that
    /// lies most ahead, never behind, so the walk stops where the road ends.
    /// </summary>
    public class RoadNavigationProvider : IMapNavigationProvider
    {
        private static readonly Vector2Int[] Neighbours =
        {
            new Vector2Int(1, 0), new Vector2Int(-1, 0), new Vector2Int(0, 1), new Vector2Int(0, -1)
        };

        [Inject] private readonly MapProvider _mapProvider;

        public bool GetNextPoint(Vector3 pos, Vector3 forward, out Vector3 point)
        {
            var tile = _mapProvider.Transformation.WorldToTilePos(pos);
            var bestAhead = -1f;
            point = pos;

            foreach (var offset in Neighbours)
            {
                var next = new Vector2Int(tile.x + offset.x, tile.y + offset.y);
                var ahead = offset.x * forward.x + offset.y * forward.z;
                if (ahead >= 0f && ahead > bestAhead && _mapProvider.IsRoad(next))
                {
                    bestAhead = ahead;
                    point = _mapProvider.Transformation.TileToWorldPos(next);
                }
            }

            return bestAhead >= 0f;
        }
    }
}
