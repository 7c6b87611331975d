/*
 * Creates chests from the Chests bundle, picking the prefab by the number in the type code.
 */
using NorsaVio.ResourceLoading.AssetsBundle.Loader;

namespace NorsaVio.Environment.Map.Object.Interactive.Chest
{
    public class ChestFactory : ItemFactory<Chest>
    {
        public ChestFactory() : base(BundleType.Chests)
        {
        }
    }
}
