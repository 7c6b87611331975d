/*
 * Builds a Tile for a byte type id: it takes the prefab from the tiles asset bundle, instantiates
 * it through the Zenject container so its injections run, and stamps the id on it.
 */
using UnityEngine;
using Zenject;
using NorsaVio.ResourceLoading.AssetsBundle.Loader;

namespace NorsaVio.Environment.Map
{
    public class TileFactory : IFactory<byte, Tile>
    {
        [Inject] private LoaderAssetsBundle _loader;

        private DiContainer _container;
        private GameObject[] _tiles;

        public TileFactory(DiContainer container)
        {
            _container = container;
        }

        public Tile Create(byte typeId)
        {
            var prefab = _loader.GetObject<GameObject>(BundleType.Tiles, typeId);
            var tile = _container.InstantiatePrefab(prefab).GetComponent<Tile>();
            if (tile == null)
            {
                throw new System.Exception("Unacceptable tile prefab.");
            }

            // The pool keys its stacks by TypeId, so the id must be set before the tile goes back
            // to a pool.
            tile.TypeId = typeId;

            return tile;
        }
    }
}
