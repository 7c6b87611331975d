/*
 * Loads bush prefabs from the non-constant GameObject bundle "Map/Decoration/Bushes" under the
 * given base URI.
 */
namespace NorsaVio.ResourceLoading.AssetsBundle.Loader.GameObject.Map
{
    public class LoaderBushes : LoaderGameObject
    {
        private const string _bundleName = "Map/Decoration/Bushes";
        
        public LoaderBushes(string mainUri) : base(mainUri, _bundleName, false)
        {
            
        }
    }
}
