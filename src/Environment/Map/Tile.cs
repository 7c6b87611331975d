/*
 * Pooled map tile whose TileType decides walkability (ground, road or castle) and whether spawning
 * is allowed (ground only); Factory builds tiles from a byte type id.
 */
using NorsaVio.Environment.Pools;
using Zenject;

namespace NorsaVio.Environment.Map
{
    public class Tile : PoolingObject
    {
        public TileType TileType;


        public bool Walkable => TileType == TileType.Ground || TileType == TileType.Road || TileType == TileType.Castle;
        public bool AllowSpawn => TileType == TileType.Ground;

        public class Factory : Zenject.Factory<byte, Tile>
        {
        }
    }
}
