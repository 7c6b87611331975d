/*
 * Loads chest prefabs from the non-constant GameObject bundle "Map/Interactive/Chests" under the
 * given base URI.
 */
namespace NorsaVio.ResourceLoading.AssetsBundle.Loader.GameObject.Map
{
    public class LoaderChests : LoaderGameObject
    {
        private const string _bundleName = "Map/Interactive/Chests";
        
        public LoaderChests(string mainUri) : base(mainUri, _bundleName, false)
        {
            
        }
    }
}
