/*
 * Loads castle effect prefabs from the non-constant GameObject bundle "Castle/Effects" under the
 * given base URI.
 */
namespace NorsaVio.ResourceLoading.AssetsBundle.Loader.GameObject.Castle
{
    public class LoaderEffects : LoaderGameObject
    {
        private const string _bundleName = "Castle/Effects";
        
        public LoaderEffects(string mainUri) : base(mainUri, _bundleName, false)
        {
            
        }
    }
}
