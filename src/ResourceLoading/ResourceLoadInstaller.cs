/*
 * Creates the asset bundle loader from its prefab through the container, so its fields get
 * injected, and binds that single instance for every consumer.
 */
using NorsaVio.ResourceLoading.AssetsBundle.Loader;
using UnityEngine;
using Zenject;

namespace NorsaVio.ResourceLoading
{
    public class ResourceLoadInstaller : MonoInstaller
    {
        [SerializeField] private LoaderAssetsBundle _prefabAssetsBundle;
        
        public override void InstallBindings()
        {
            var assetsBundle = Container.InstantiatePrefabForComponent<LoaderAssetsBundle>(_prefabAssetsBundle);
            Container.Bind<LoaderAssetsBundle>().FromInstance(assetsBundle).AsSingle();
        }
    }
}
