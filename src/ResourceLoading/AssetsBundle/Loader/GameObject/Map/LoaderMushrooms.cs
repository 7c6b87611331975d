/*
 * Loads mushroom prefabs from the non-constant GameObject bundle "Map/Interactive/Mushrooms" under
 * the given base URI.
 */
namespace NorsaVio.ResourceLoading.AssetsBundle.Loader.GameObject.Map
{
    public class LoaderMushrooms : LoaderGameObject
    {
        private const string _bundleName = "Map/Interactive/Mushrooms";
        
        public LoaderMushrooms(string mainUri) : base(mainUri, _bundleName, false)
        {
            
        }
    }
}
