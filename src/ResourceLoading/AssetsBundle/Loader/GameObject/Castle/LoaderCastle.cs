/*
 * Loads castle prefabs from the non-constant GameObject bundle "Castle/Castle" under the given
 * base URI.
 */
namespace NorsaVio.ResourceLoading.AssetsBundle.Loader.GameObject.Castle
{
    public class LoaderCastle : LoaderGameObject
    {
        private const string _bundleName = "Castle/Castle";
        
        public LoaderCastle(string mainUri) : base(mainUri, _bundleName, false)
        {
            
        }
    }
}
