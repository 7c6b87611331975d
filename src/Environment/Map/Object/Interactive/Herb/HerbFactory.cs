/*
 * Creates herbs from the Herbs bundle, picking the prefab by the type code.
 */
using NorsaVio.ResourceLoading.AssetsBundle.Loader;

namespace NorsaVio.Environment.Map.Object.Interactive.Herb
{
    public class HerbFactory : ItemFactory<Herb>
    {
        public HerbFactory() : base(BundleType.Herbs)
        {
        }
    }
}
