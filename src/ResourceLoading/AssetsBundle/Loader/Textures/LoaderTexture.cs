/*
 * Fixes the bundle format to Texture, so subclasses pass only a bundle name and the constant flag
 * to LoaderBundle.
 */
namespace NorsaVio.ResourceLoading.AssetsBundle.Loader.Textures
{
    public class LoaderTexture : LoaderBundle
    {
        private const BundleFormat _bundleFormat = BundleFormat.Texture;
        
        public LoaderTexture(string mainUri, string bundleName, bool constant = false) : base(mainUri, bundleName, _bundleFormat, constant)
        {
            
        }
    }
}
