/*
 * Holds the TileData records of one map chunk under a grid id. Tiles are appended with AddTile and
 * read back in insertion order, either all at once or through a scan for water.
 */
using System.Collections.Generic;
using UnityEngine;

namespace NorsaVio.Environment.Map
{
    public class Chunk
    {
        private readonly Vector2Int _id;
        public Vector2Int Id => _id;
        private readonly List<TileData> _tiles;

        public Chunk(Vector2Int id, int count)
        {
            _id = id;
            // count only presizes the list; more tiles can still be added past it.
            _tiles = new List<TileData>(count);
        }

        public void AddTile(TileData data)
        {
            _tiles.Add(data);
        }

        public IEnumerable<TileData> Tiles()
        {
            foreach (var tileData in _tiles)
            {
                yield return tileData;
            }
        }

        public bool ContainsWater()
        {
            foreach (var tileData in _tiles)
            {
                if (tileData.IsWater)
                {
                    return true;
                }
            }

            return false;
        }
    }
}
