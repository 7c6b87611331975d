/*
 * Fixes the bundle format to GameObject, so each subclass only supplies its bundle name and
 * whether it sits in the constant folder.
 */
namespace NorsaVio.ResourceLoading.AssetsBundle.Loader.GameObject
{
    public class LoaderGameObject : LoaderBundle
    {
        private const BundleFormat _bundleFormat = BundleFormat.GameObject;
        
        public LoaderGameObject(string mainUri, string bundleName, bool constant = false) : base(mainUri, bundleName, _bundleFormat, constant)
        {
            
        }
    }
}
