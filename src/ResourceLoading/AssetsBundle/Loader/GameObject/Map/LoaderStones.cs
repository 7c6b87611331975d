/*
 * Loads stone prefabs from the non-constant GameObject bundle "Map/Interactive/Stones" under the
 * given base URI.
 */
namespace NorsaVio.ResourceLoading.AssetsBundle.Loader.GameObject.Map
{
    public class LoaderStones : LoaderGameObject
    {
        private const string _bundleName = "Map/Interactive/Stones";
        
        public LoaderStones(string mainUri) : base(mainUri, _bundleName, false)
        {
            
        }
    }
}
