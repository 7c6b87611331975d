using NorsaVio.ResourceLoading.AssetsBundle;
using NorsaVio.ResourceLoading.AssetsBundle.Loader;
using UnityEngine;
using CastleObject = NorsaVio.Environment.Map.Object.Decoration.Castle.Castle;

namespace NorsaVio.Environment.Map.Object.Decoration
{
    /// <summary>
    /// Builds the castle once the bundles have loaded: the castle prefab with the first asset of
    /// each castle part bundle under it. Castle stays null until then.
    /// </summary>
    public class CastlePreparation
    {
        private static readonly BundleType[] Parts =
        {
            BundleType.CastleBuildings, BundleType.CastleNature, BundleType.CastleEffects, BundleType.CastleProducts
        };

        private readonly LoaderAssetsBundle _loader;

        public CastleObject Castle { get; private set; }

        public CastlePreparation(LoaderAssetsBundle loader)
        {
            _loader = loader;
            ProgressLoadingAssets.OnSuccess += Build;
        }

        private void Build()
        {
            // The event is static and outlives the scene, so the castle is built only once.
            ProgressLoadingAssets.OnSuccess -= Build;

            Castle = UnityEngine.Object.Instantiate(_loader.GetObject<GameObject>(BundleType.Castle, 0)).GetComponent<CastleObject>();
            foreach (var part in Parts)
            {
                UnityEngine.Object.Instantiate(_loader.GetObject<GameObject>(part, 0), Castle.transform);
            }
        }
    }
}
