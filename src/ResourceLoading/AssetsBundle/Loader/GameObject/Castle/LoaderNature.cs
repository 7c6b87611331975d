/*
 * Loads castle nature prefabs from the non-constant GameObject bundle "Castle/Nature" under the
 * given base URI.
 */
namespace NorsaVio.ResourceLoading.AssetsBundle.Loader.GameObject.Castle
{
    public class LoaderNature : LoaderGameObject
    {
        private const string _bundleName = "Castle/Nature";
        
        public LoaderNature(string mainUri) : base(mainUri, _bundleName, false)
        {
            
        }
    }
}
