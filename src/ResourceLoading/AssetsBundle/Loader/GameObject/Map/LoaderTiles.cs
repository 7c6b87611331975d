/*
 * Loads map tile prefabs from the non-constant GameObject bundle "Map/Tiles" under the given base
 * URI.
 */
namespace NorsaVio.ResourceLoading.AssetsBundle.Loader.GameObject.Map
{
    public class LoaderTiles : LoaderGameObject
    {
        private const string _bundleName = "Map/Tiles";
        
        public LoaderTiles(string mainUri) : base(mainUri, _bundleName, false)
        {
            
        }
    }
}
