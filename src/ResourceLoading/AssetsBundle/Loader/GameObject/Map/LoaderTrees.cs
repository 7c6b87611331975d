/*
 * Loads tree prefabs from the non-constant GameObject bundle "Map/Interactive/Trees" under the
 * given base URI.
 */
namespace NorsaVio.ResourceLoading.AssetsBundle.Loader.GameObject.Map
{
    public class LoaderTrees : LoaderGameObject
    {
        private const string _bundleName = "Map/Interactive/Trees";
        
        public LoaderTrees(string mainUri) : base(mainUri, _bundleName, false)
        {
            
        }
    }
}
