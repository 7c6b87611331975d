/*
 * Loads castle building prefabs from the non-constant GameObject bundle "Castle/Buildings" under
 * the given base URI.
 */
namespace NorsaVio.ResourceLoading.AssetsBundle.Loader.GameObject.Castle
{
    public class LoaderBuildings : LoaderGameObject
    {
        private const string _bundleName = "Castle/Buildings";
        
        public LoaderBuildings(string mainUri) : base(mainUri, _bundleName, false)
        {
            
        }
    }
}
