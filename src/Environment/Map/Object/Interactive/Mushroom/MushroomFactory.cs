/*
 * Creates mushrooms from the Mushrooms bundle, picking the prefab by the number in the type code.
 */
using NorsaVio.ResourceLoading.AssetsBundle.Loader;

namespace NorsaVio.Environment.Map.Object.Interactive.Mushroom
{
    public class MushroomFactory : ItemFactory<Mushroom>
    {
        public MushroomFactory() : base(BundleType.Mushrooms)
        {
        }
    }
}
