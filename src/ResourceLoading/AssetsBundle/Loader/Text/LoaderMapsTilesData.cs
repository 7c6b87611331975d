/*
 * Loads tile data text assets from the Text bundle "MapsTilesData", which sits in the constant
 * subfolder of the base URI.
 */
namespace NorsaVio.ResourceLoading.AssetsBundle.Loader.Text
{
    public class LoaderMapsTilesData : LoaderText
    {
        private const string _bundleName = "MapsTilesData";
        
        public LoaderMapsTilesData(string mainUri) : base(mainUri, _bundleName, true)
        {
            
        }
    }
}
