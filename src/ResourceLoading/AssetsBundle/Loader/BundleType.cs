/*
 * Kinds of asset bundle the loader handles, from map decorations and tile data to castle parts.
 */
namespace NorsaVio.ResourceLoading.AssetsBundle.Loader
{
    public enum BundleType
    {
        Bushes,
        Stones,
        Grass,
        Tiles,
        Trees,
        Herbs,
        Mushrooms,
        Chests,
        MapNavigation,
        MapsTilesData,
        CastleEffects,
        CastleNature,
        CastleProducts,
        CastleBuildings,
        Castle
    }
}
