/*
 * Tile kinds; MapProvider.IsRoad checks a tile prefab's TileType against Road.
 */
namespace NorsaVio.Environment.Map
{
    public enum TileType
    {
        Ground,
        Road,
        Castle,
        Water
    }
}
