/*
 * Loads grass prefabs from the non-constant GameObject bundle "Map/Decoration/Grass" under the
 * given base URI.
 */
namespace NorsaVio.ResourceLoading.AssetsBundle.Loader.GameObject.Map
{
    public class LoaderGrass : LoaderGameObject
    {
        private const string _bundleName = "Map/Decoration/Grass";
        
        public LoaderGrass(string mainUri) : base(mainUri, _bundleName, false)
        {
            
        }
    }
}
