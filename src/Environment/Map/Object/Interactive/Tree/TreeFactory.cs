/*
 * Creates trees from the Trees bundle, picking the prefab by the type code.
 */
using NorsaVio.ResourceLoading.AssetsBundle.Loader;

namespace NorsaVio.Environment.Map.Object.Interactive.Tree
{
    public class TreeFactory : ItemFactory<Tree>
    {
        public TreeFactory() : base(BundleType.Trees)
        {
        }
    }
}
