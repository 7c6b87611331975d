/*
 * Creates stones from the Stones bundle, picking the prefab by the number in the type code.
 */
using NorsaVio.ResourceLoading.AssetsBundle.Loader;

namespace NorsaVio.Environment.Map.Object.Interactive.Stone
{
    public class StoneFactory : ItemFactory<Stone>
    {
        public StoneFactory() : base(BundleType.Stones)
        {
        }
    }
}
