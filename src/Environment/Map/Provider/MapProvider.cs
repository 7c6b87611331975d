/*
 * ChangeMap parses a region's tile text into _tiles and groups those tiles into 4x4 chunks.
 * UpdateArea then places pooled tiles for chunks that come into range and returns the tiles of
 * chunks that leave it. _tiles and _chunks describe the whole current map, while _placed holds
 * only what is in the scene. Nothing is placed until ChangeMap has filled _chunks.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using NorsaVio.Base;
using NorsaVio.Environment.Pools;
using NorsaVio.ResourceLoading.AssetsBundle.Loader;
using UnityEngine;
using Zenject;

namespace NorsaVio.Environment.Map.Provider
{
    /// <summary>
    /// Holds the current region's tiles, read from its MapConfig, and keeps pooled tiles placed on
    /// the chunks around the player.
    /// </summary>
    public class MapProvider
    {
        /// <summary>
        /// Tiles are 80 units with centres on multiples of 80; a chunk is 4x4 tiles.
        /// </summary>
        public class MapTransformation
        {
            private const float TileSize = 80f;
            private const int ChunkSize = 4;

            /// <summary>
            /// Rounds to the nearest tile centre: x 119 gives 1.49, which is tile 1, and x 121
            /// gives 1.51, which is tile 2.
            /// </summary>
            public Vector2Int WorldToTilePos(Vector3 pos) =>
                new Vector2Int(Mathf.RoundToInt(pos.x / TileSize), Mathf.RoundToInt(pos.z / TileSize));

            public Vector2Int WorldToChunkPos(Vector3 pos) => TileToChunkPos(WorldToTilePos(pos));

            /// <summary>
            /// Float division followed by floor sends negative tiles to the chunk below, so tile -1
            /// is in chunk -1, not chunk 0.
            /// </summary>
            public Vector2Int TileToChunkPos(Vector2Int tile) =>
                new Vector2Int(Mathf.FloorToInt(tile.x / (float)ChunkSize), Mathf.FloorToInt(tile.y / (float)ChunkSize));

            /// <summary>
            /// The middle of the chunk's four tile centres, 1.5 tiles in: chunk 1 is at 5.5 * 80 =
            /// 440.
            /// </summary>
            public Vector3 ChunkToWorldPos(Vector2Int chunk) =>
                new Vector3((chunk.x * ChunkSize + 1.5f) * TileSize, 0f, (chunk.y * ChunkSize + 1.5f) * TileSize);

            public Vector3 TileToWorldPos(Vector2Int tile) => new Vector3(tile.x * TileSize, 0f, tile.y * TileSize);
        }

        private const int TilesInChunk = 16;

        [Inject] private readonly LoaderAssetsBundle _loader;
        [Inject] private readonly EnvironmentObjectsPools _pools;
        [Inject] private readonly AppController.AppSettings _settings;

        /// <summary>
        /// Parsed configs by map id. It is never cleared, so each map's JSON is parsed once.
        /// </summary>
        private readonly Dictionary<int, MapConfig> _configs = new Dictionary<int, MapConfig>();
        private readonly Dictionary<Vector2Int, TileData> _tiles = new Dictionary<Vector2Int, TileData>();
        private readonly Dictionary<Vector2Int, Chunk> _chunks = new Dictionary<Vector2Int, Chunk>();
        /// <summary>
        /// Placed chunks with the pooled tiles taken for them; a key here means the chunk is in the
        /// scene.
        /// </summary>
        private readonly Dictionary<Vector2Int, List<Tile>> _placed = new Dictionary<Vector2Int, List<Tile>>();

        public MapTransformation Transformation { get; } = new MapTransformation();

        public string GetMapName(int id) => GetConfig(id).Name;

        /// <summary>
        /// Each map line is "type direction x0 z0 x1 z1": tile type id, yaw in degrees and a
        /// rectangle in tile coordinates; later lines overwrite earlier ones.
        /// </summary>
        public void ChangeMap(int id)
        {
            // Keys are copied because RemoveChunk edits _placed. The old map's tiles go back to
            // the pool before its data is cleared.
            foreach (var chunk in _placed.Keys.ToList())
            {
                RemoveChunk(chunk);
            }

            _tiles.Clear();
            _chunks.Clear();

            foreach (var line in GetConfig(id).Map.Split('\n', StringSplitOptions.RemoveEmptyEntries))
            {
                // The line "3 90 0 0 2 1" gives type 3, yaw 90 and tiles x 0..2 by z 0..1, six in
                // all. Bounds are inclusive, and a line with fewer than six numbers throws.
                var v = line.Split(' ', StringSplitOptions.RemoveEmptyEntries).Select(short.Parse).ToArray();
                for (var x = v[2]; x <= v[4]; x++)
                {
                    for (var z = v[3]; z <= v[5]; z++)
                    {
                        var point = new Vector2Int(x, z);
                        _tiles[point] = new TileData((byte)v[0], point, v[1]);
                    }
                }
            }

            // Grouping happens after all lines are read, so each point lands in a chunk once even
            // where rectangles overlap.
            foreach (var data in _tiles.Values)
            {
                var chunkId = Transformation.TileToChunkPos(data.Point);
                if (!_chunks.TryGetValue(chunkId, out var chunk))
                {
                    chunk = new Chunk(chunkId, TilesInChunk);
                    _chunks.Add(chunkId, chunk);
                }

                chunk.AddTile(data);
            }
        }

        /// <summary>
        /// Places the chunks within ExtentRange of the centre's chunk, the ones the map requests
        /// cover, and gives the tiles of all others back to the pool.
        /// </summary>
        public void UpdateArea(Vector2Int centerTile)
        {
            // range counts chunks: ExtentRange 1 keeps the 3x3 chunks around the centre one.
            var center = Transformation.TileToChunkPos(centerTile);
            var range = _settings.ExtentRange;

            // Departing chunks are returned first, so their tiles are back in the pool before new
            // ones are taken.
            foreach (var chunk in _placed.Keys.ToList())
            {
                if (Mathf.Abs(chunk.x - center.x) > range || Mathf.Abs(chunk.y - center.y) > range)
                {
                    RemoveChunk(chunk);
                }
            }

            for (var x = center.x - range; x <= center.x + range; x++)
            {
                for (var y = center.y - range; y <= center.y + range; y++)
                {
                    var id = new Vector2Int(x, y);
                    // Chunks already placed keep their tiles. Ids outside the map have no chunk
                    // and place nothing.
                    if (!_placed.ContainsKey(id) && _chunks.TryGetValue(id, out var chunk))
                    {
                        // ToList places every tile now; a lazy Select would place them only when
                        // enumerated.
                        _placed.Add(id, chunk.Tiles().Select(PlaceTile).ToList());
                    }
                }
            }
        }

        /// <summary>
        /// Returns false for points outside the map. Otherwise the tile type is read from the Tiles
        /// bundle prefab at the same type id that PlaceTile takes from the pool.
        /// </summary>
        public bool IsRoad(Vector2Int point) =>
            _tiles.TryGetValue(point, out var data) &&
            _loader.GetObject<GameObject>(BundleType.Tiles, data.Type).GetComponent<Tile>().TileType == TileType.Road;

        private Tile PlaceTile(TileData data)
        {
            var tile = _pools.GetObject<Tile>(data.Type);
            tile.transform.position = Transformation.TileToWorldPos(data.Point);
            tile.transform.rotation = Quaternion.Euler(0f, data.Direction, 0f);
            return tile;
        }

        private void RemoveChunk(Vector2Int id)
        {
            foreach (var tile in _placed[id])
            {
                _pools.ReturnObject(tile);
            }

            _placed.Remove(id);
        }

        /// <summary>
        /// Map texts are the MapsTilesData assets in region order.
        /// </summary>
        private MapConfig GetConfig(int id)
        {
            // The asset index is the id cast to byte.
            if (!_configs.TryGetValue(id, out var config))
            {
                config = JsonUtility.FromJson<MapConfig>(_loader.GetObject<TextAsset>(BundleType.MapsTilesData, (byte)id).text);
                _configs.Add(id, config);
            }

            return config;
        }
    }
}
