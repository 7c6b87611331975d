using System;
using NorsaVio.ResourceLoading.AssetsBundle.Loader;
using UnityEngine;
using Zenject;

namespace NorsaVio.Environment.Map.Object.Interactive
{
    /// <summary>
    /// Creates items from the prefab whose index is the number in the type code ("w2" is the third
    /// asset of the bundle), instantiating through the container so that injection runs on them.
    /// </summary>
    public class ItemFactory<T> where T : ObjectInteractive
    {
        [Inject] private readonly LoaderAssetsBundle _loader;
        [Inject] private readonly DiContainer _container;

        private readonly BundleType _bundleType;

        protected ItemFactory(BundleType bundleType)
        {
            _bundleType = bundleType;
        }

        public T Create(string type, Vector3 pos)
        {
            var typeId = Convert.ToByte(type.Substring(1));
            var prefab = _loader.GetObject<GameObject>(_bundleType, typeId);
            var item = _container.InstantiatePrefab(prefab).GetComponent<T>();
            item.TypeId = typeId;
            item.Init(pos);

            return item;
        }
    }
}
