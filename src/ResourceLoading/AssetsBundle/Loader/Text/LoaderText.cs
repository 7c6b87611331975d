/*
 * Fixes the bundle format to Text, so subclasses pass only a bundle name and the constant flag to
 * LoaderBundle.
 */
namespace NorsaVio.ResourceLoading.AssetsBundle.Loader.Text
{
    public class LoaderText : LoaderBundle
    {
        private const BundleFormat _bundleFormat = BundleFormat.Text;
        
        public LoaderText(string mainUri, string bundleName, bool constant = false) : base(mainUri, bundleName, _bundleFormat, constant)
        {
            
        }
    }
}
