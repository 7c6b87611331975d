/*
 * Immutable per-tile record of a byte type id, a grid point and a direction, stored by value in
 * chunk lists.
 */
using UnityEngine;

namespace NorsaVio.Environment.Map
{
    public readonly struct TileData
    {
        private readonly byte _typeId;
        private readonly Vector2Int _point;
        private readonly short _direction;

        public byte Type => _typeId;
        public Vector2Int Point => _point;
        public short Direction => _direction;
        /// <summary>
        /// Type ids 10 through 16 count as water.
        /// </summary>
        public bool IsWater => _typeId > 9 && _typeId < 17;

        public TileData(byte type, Vector2Int point, short direction)
        {
            _typeId = type;
            _point = point;
            _direction = direction;
        }
    }
}
