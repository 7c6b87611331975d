/*
 * Loads herb prefabs from the non-constant GameObject bundle "Map/Interactive/Herbs" under the
 * given base URI.
 */
namespace NorsaVio.ResourceLoading.AssetsBundle.Loader.GameObject.Map
{
    public class LoaderHerbs : LoaderGameObject
    {
        private const string _bundleName = "Map/Interactive/Herbs";
        
        public LoaderHerbs(string mainUri) : base(mainUri, _bundleName, false)
        {
            
        }
    }
}
