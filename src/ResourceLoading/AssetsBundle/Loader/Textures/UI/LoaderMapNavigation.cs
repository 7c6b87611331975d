/*
 * Loads map navigation UI textures from the Texture bundle "UI/MapNavigation", which sits in the
 * constant subfolder.
 */
namespace NorsaVio.ResourceLoading.AssetsBundle.Loader.Textures.UI
{
    public class LoaderMapNavigation : LoaderTexture
    {
        private const string _bundleName = "UI/MapNavigation";
        
        public LoaderMapNavigation(string mainUri) : base(mainUri, _bundleName, true)
        {
            
        }
    }
}
