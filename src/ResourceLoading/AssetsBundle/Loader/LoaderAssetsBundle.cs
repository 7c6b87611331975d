/*
 * Drives the startup download of all asset bundles. Awake registers one loader per BundleType, and
 * Start fetches the manifest bundle; then every loader reports how many bytes it would download.
 * If nothing needs downloading, the loaders load straight from cache. Otherwise a dialog either
 * reports a disk shortfall and quits, or asks the user to continue or quit. Loading runs the
 * loaders one after another and then signals ProgressLoadingAssets.Success, after which GetObject
 * and GetObjectIndex look assets up by bundle type and by index or name.
 */
using System.Collections;
using System.Collections.Generic;
using NorsaVio.UI.MessageDialog;
using NorsaVio.Helpers;
using NorsaVio.ResourceLoading.AssetsBundle.Loader.GameObject.Castle;
using NorsaVio.ResourceLoading.AssetsBundle.Loader.GameObject.Map;
using NorsaVio.ResourceLoading.AssetsBundle.Loader.Text;
using NorsaVio.ResourceLoading.AssetsBundle.Loader.Textures.UI;
using SimpleDiskUtils;
using UnityEngine;
using UnityEngine.Networking;
using Zenject;

namespace NorsaVio.ResourceLoading.AssetsBundle.Loader
{
    public class LoaderAssetsBundle : MonoBehaviour
    {
        private const string _mainUri = "https://cdn.example/download/1060/windows/";
        /// <summary>
        /// Name of the manifest bundle; it is appended to the base URI to form _fullUri, while each
        /// loader builds its own path from the base alone.
        /// </summary>
        private const string _uriBundle = "windows";
        private const string _fullUri = _mainUri + _uriBundle;
        
        /// <summary>
        /// Each BundleType maps to one loader; Dictionary.Add throws on a duplicate key, so a type
        /// can be registered only once.
        /// </summary>
        private Dictionary<BundleType, LoaderBundle> _loadersBundle = new Dictionary<BundleType, LoaderBundle>();

        /// <summary>
        /// Field-injected by Zenject and used to create the dialogs shown in DownloadConfirmation.
        /// </summary>
        [Inject] private readonly MessagePanel.Factory _messageFactory;
        
        /// <summary>
        /// Kept so StartDownloadBundles can close the confirmation dialog when Continue is pressed.
        /// </summary>
        private MessagePanel _message;

        /// <summary>
        /// Unity runs Awake before Start, so the map is complete before any coroutine iterates it.
        /// </summary>
        private void Awake()
        {
            //Map
            _loadersBundle.Add(BundleType.Bushes, new LoaderBushes(_mainUri));
            _loadersBundle.Add(BundleType.Stones, new LoaderStones(_mainUri));
            _loadersBundle.Add(BundleType.Grass, new LoaderGrass(_mainUri));
            _loadersBundle.Add(BundleType.Tiles, new LoaderTiles(_mainUri));
            _loadersBundle.Add(BundleType.Trees, new LoaderTrees(_mainUri));
            _loadersBundle.Add(BundleType.Herbs, new LoaderHerbs(_mainUri));
            _loadersBundle.Add(BundleType.Mushrooms, new LoaderMushrooms(_mainUri));
            _loadersBundle.Add(BundleType.Chests, new LoaderChests(_mainUri));
            _loadersBundle.Add(BundleType.MapNavigation, new LoaderMapNavigation(_mainUri));
            _loadersBundle.Add(BundleType.MapsTilesData, new LoaderMapsTilesData(_mainUri));
            //Castle
            _loadersBundle.Add(BundleType.CastleEffects, new LoaderEffects(_mainUri));
            _loadersBundle.Add(BundleType.CastleNature, new LoaderNature(_mainUri));
            _loadersBundle.Add(BundleType.CastleProducts, new LoaderProducts(_mainUri));
            _loadersBundle.Add(BundleType.CastleBuildings, new LoaderBuildings(_mainUri));
            _loadersBundle.Add(BundleType.Castle, new LoaderCastle(_mainUri));
        }
        private void Start()
        {
            Debug.Log("Full uri: " + _fullUri);
            Debug.Log("Start loading assetsbundle");
            // The coroutine is started by its name string, so renaming TryDownloadManifest breaks
            // this call without a compile error.
            StartCoroutine("TryDownloadManifest");
        }
        /// <summary>
        /// Returns the asset at index from the loader for type, cast with as, so it is null when
        /// the asset is not a T; an unregistered type throws from the dictionary indexer, and the
        /// call is only meaningful after that loader has finished loading.
        /// </summary>
        public T GetObject<T>(BundleType type, byte index) where T : class
        {
            var bundle = _loadersBundle[type];
            return bundle?.GetObject<T>(index);
        }

        /// <summary>
        /// Returns the position of name in the loader's name list, which is the index that
        /// GetObject(type, index) expects.
        /// </summary>
        public byte GetObjectIndex(BundleType type, string name)
        {
            Debug.Log("Get index object"+type.ToString()+": "+name);
            return _loadersBundle[type].GetObjectIndex(name);
        }
        public T GetObject<T>(BundleType type, string name) where T : class
        {
            Debug.Log("GetByName: "+name);
            var bundle = _loadersBundle[type];
            return bundle?.GetObject<T>(name);
        }
        /// <summary>
        /// Downloads the manifest bundle without caching, reads its AssetBundleManifest and hands
        /// it to DownloadConfirmation; on a request error or a missing manifest it logs and stops,
        /// so no bundle is loaded.
        /// </summary>
        private IEnumerator TryDownloadManifest()
        {
            Debug.Log("TryDownloadManifest assetsbundle");
            
            Debug.Log("Path assetsbundle "+_fullUri);
            using (UnityWebRequest www = UnityWebRequestAssetBundle.GetAssetBundle(_fullUri))
            {
                yield return www.SendWebRequest();
                
                if(www.isHttpError || www.isNetworkError)
                {
                    Debug.Log(www.error);
                    yield break;
                }

                var bundle = DownloadHandlerAssetBundle.GetContent(www);

                var manifest = bundle.LoadAsset<AssetBundleManifest>("AssetBundleManifest");
                yield return manifest;
                
                if (manifest == null)
                {
                    Debug.Log("Manifest not found assetsbundle");
                    yield break;
                }

                StartCoroutine(DownloadConfirmation(manifest));
            }
        }
        
        /// <summary>
        /// Asks each loader in turn for its download size, waiting on each one because
        /// CheckDownloadSize may send a HEAD request. Cached bundles add nothing to the total.
        /// </summary>
        private IEnumerator DownloadConfirmation(AssetBundleManifest manifest)
        {
            ulong downloadSize = 0;

            foreach (var loader in _loadersBundle)
            {
                var loaderBundle = loader.Value;
                yield return loaderBundle.CheckDownloadSize(manifest);
                downloadSize += loaderBundle.DownloadBundleSize;
            }
            // A total of zero means every bundle is cached, so loading starts without asking the
            // user.
            if (downloadSize == 0)
            {
                StartCoroutine(LoadingAssetsBundle(manifest));
            }
            else
            {
                // Free space on drive C is compared with the total after BytesToMbytes; when it is
                // short, the dialog shows the missing amount and offers only a button that quits.
                int availableSpace = DiskUtils.CheckAvailableSpace("C:/");
                ulong downloadMbytes = downloadSize.BytesToMbytes();
                
                if ((ulong)availableSpace < downloadMbytes)
                {
                    var downloadSpace = (downloadMbytes - (ulong)availableSpace);
                    _message = _messageFactory.Create(
                        $"На устройстве не хватает {downloadSpace}mb. Освободите пожалуйста место для скачивания.",
                        new[]
                        {
                            new MessageDialogButton.MessageButtonConfig("Хорошо", ()=> { Application.Quit(); })
                        });
                }
                else
                {
                    // The confirmation shows the size with two decimals, for example 1.5 formats
                    // as "1.50"; Continue closes the dialog and loads, and the other button quits.
                    float mbytesFloat = ConvertBytes.BytesToFloatMbytes(downloadSize);
                    var downloadFloat = string.Format("{0:f2}", mbytesFloat);
                    _message = _messageFactory.Create(
                        $"Свободно {availableSpace}mb. Требуется скачать {downloadFloat}mb файлов.",
                        new[]
                        {
                            new MessageDialogButton.MessageButtonConfig("Продолжить", ()=> { StartDownloadBundles(manifest); }),
                            new MessageDialogButton.MessageButtonConfig("Отмена", ()=> { Application.Quit(); })
                        });
                }
            }
        }

        

        /// <summary>
        /// Closes the confirmation dialog before loading so it does not stay over the progress
        /// display.
        /// </summary>
        private void StartDownloadBundles(AssetBundleManifest manifest)
        {
            _message.Close();
            StartCoroutine(LoadingAssetsBundle(manifest));
        }
        
        /// <summary>
        /// Awaits each loader's download in turn, then signals success; a loader whose request
        /// fails stops only its own coroutine, and the loop moves on to the next loader.
        /// </summary>
        private IEnumerator LoadingAssetsBundle(AssetBundleManifest manifest)
        {
            foreach (var loader in _loadersBundle)
            {
                yield return loader.Value.TryDownloadAssetBundle(manifest);
            }
            ProgressLoadingAssets.Success();
            Debug.Log("Loading success");
        }
    }
}
