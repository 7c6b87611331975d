/*
 * Downloads one asset bundle, keeps its assets in memory and serves them by index or by name. The
 * constructor derives the bundle's URI, its manifest name and the Resources text file that lists
 * its asset names. CheckDownloadSize and TryDownloadAssetBundle both take the manifest and look up
 * this bundle's hash, which decides between cache and network. The name list fixes the order of
 * the loaded array, so an asset's index is its position in that file.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;

namespace NorsaVio.ResourceLoading.AssetsBundle.Loader
{
    public class LoaderBundle
    {
        private readonly BundleFormat _format;
        private readonly string _fullUri;
        private readonly string _fullBundleName;
        /// <summary>
        /// Asset names read from Resources at construction; their order gives each asset's index in
        /// _bundles.
        /// </summary>
        private readonly string[] _bundlesName;
        /// <summary>
        /// Prefix of the cache entry name; together with the manifest hash it identifies the cached
        /// version.
        /// </summary>
        private const string _pathCache = "AssetsBundle/";
        private const string _pathResources = "ResourcesLoading/";
        private const string _constant = "Constant/";
        /// <summary>
        /// Stays zero when the bundle is already cached or the size request fails, so it then adds
        /// nothing to the caller's total.
        /// </summary>
        private ulong _downloadBundleSize;
        public ulong DownloadBundleSize => _downloadBundleSize;
        /// <summary>
        /// Null until TryDownloadAssetBundle succeeds, then filled in the same order as
        /// _bundlesName.
        /// </summary>
        private UnityEngine.Object[] _bundles;

        protected LoaderBundle(string mainUri, string bundleName, BundleFormat bundleFormat, bool constant = false)
        {
            _format = bundleFormat;
            // For GameObject and "Map/Tiles" without constant, the URI is base plus
            // "gameobject/map/tiles", the manifest name is "gameobject/map/tiles" and the names
            // file is "ResourcesLoading/GameObject/Map/Tiles". With constant, "constant/" is
            // inserted after the format folder, and only the Resources path keeps its original
            // case.
            var extensionPath = _format.ToString() + "/";
            if (constant)
            {
                _fullUri = mainUri + extensionPath.ToLower() + _constant.ToLower() + bundleName.ToLower();
                _fullBundleName = extensionPath.ToLower() + _constant.ToLower() + bundleName.ToLower();
                _bundlesName = ReadFileWithNames(_pathResources + extensionPath + _constant + bundleName);
            }
            else
            {
                _fullUri = mainUri + extensionPath.ToLower() + bundleName.ToLower();
                _fullBundleName = extensionPath.ToLower() + bundleName.ToLower();
                _bundlesName = ReadFileWithNames(_pathResources + extensionPath + bundleName);
            }
        }
        /// <summary>
        /// Leaves the size unchanged if this hash is already cached; otherwise a HEAD request reads
        /// Content-Length as the number of bytes to download.
        /// </summary>
        public IEnumerator CheckDownloadSize(AssetBundleManifest manifest)
        {
            var cachedPath = _pathCache + _fullBundleName;
            var cachedHash = manifest.GetAssetBundleHash(_fullBundleName);
            var checkCached = Caching.IsVersionCached(new CachedAssetBundle(cachedPath, cachedHash));
            if (checkCached)
            {
                yield break;
                
            }
            using (UnityWebRequest webRequest = UnityWebRequest.Head(_fullUri))
            {
                yield return webRequest.SendWebRequest();
 
                if (webRequest.isHttpError || webRequest.isNetworkError)
                {
                    Debug.LogWarning("Error loading " + _fullUri);
                    Debug.Log(webRequest.error);
                    yield break;

                }

                _downloadBundleSize = Convert.ToUInt64(webRequest.GetResponseHeader("Content-Length"));
            }
        }
        
        /// <summary>
        /// Fetches the bundle, or loads it from the Unity cache when this hash is stored under
        /// cachedPath, then loads each listed asset by name with the type its format requires. On a
        /// request error it reports the status and stops, leaving _bundles as it was and skipping
        /// the cache cleanup.
        /// </summary>
        public IEnumerator TryDownloadAssetBundle(AssetBundleManifest manifest)
        {
            var cachedPath = _pathCache + _fullBundleName;
            var cachedHash = manifest.GetAssetBundleHash(_fullBundleName);
            var cachedBundle = new CachedAssetBundle(cachedPath, cachedHash);
            DisplayProcessType(cachedBundle);
            
            using (UnityWebRequest www = UnityWebRequestAssetBundle.GetAssetBundle(_fullUri, cachedBundle))
            {
                yield return www.SendWebRequest();
                
                LoggingManager.AddLog("Size packet "+_fullBundleName+" - "+www.downloadedBytes);
                
                if(www.isHttpError || www.isNetworkError)
                {
                    ProgressLoadingAssets.UpdateStatus("Error loading " + _fullBundleName);
                    Debug.Log(www.error);
                    yield break;
                }
                
                var bundle = DownloadHandlerAssetBundle.GetContent(www);

                // One slot per listed name; a name with no matching asset leaves its slot null, as
                // does any format without a case below.
                _bundles = new UnityEngine.Object[_bundlesName.Length];
                
                for (var i = 0; i < _bundlesName.Length; i++)
                {
                    switch (_format)
                    {
                        case BundleFormat.GameObject:
                            var prefab = bundle.LoadAsset<UnityEngine.GameObject>(_bundlesName[i]);
                            yield return prefab;
                            _bundles[i] = prefab;
                            break;
                        
                        case BundleFormat.Text:
                            var text = bundle.LoadAsset<TextAsset>(_bundlesName[i]);
                            yield return text;
                            _bundles[i] = text;
                            break;
                        
                        case BundleFormat.Texture:
                            var texture = bundle.LoadAsset<Texture2D>(_bundlesName[i]);
                            yield return texture;
                            _bundles[i] = texture;
                            break;
                    }
                }
                Debug.Log(_fullBundleName+" count "+_bundles.Length);
            }
            // Reached only after a successful load, so older cached versions are removed only once
            // the current one is in place.
            TryClearOtherCachedVersions(cachedBundle);
        }

        /// <summary>
        /// Shows "Loading" when this version is already cached and "Download" when it must be
        /// fetched.
        /// </summary>
        public void DisplayProcessType(CachedAssetBundle cachedBundle)
        {
            var checkCached = Caching.IsVersionCached(cachedBundle);
            if (checkCached)
            {
                ProgressLoadingAssets.UpdateStatus("Loading: " + _fullBundleName);
            }
            else
            {
                ProgressLoadingAssets.UpdateStatus("Download: " + _fullBundleName);
            }
        }
        /// <summary>
        /// Requires a completed load; the result is null when the stored asset is not a T.
        /// </summary>
        public T GetObject<T>(byte index) where T : class => _bundles[index] as T;

        public byte GetObjectIndex(string name) => (byte)Array.IndexOf(_bundlesName, name);
        public T GetObject<T>(string name) where T : class
        {
            int index = Array.IndexOf(_bundlesName, name);
            return _bundles[index] as T;
        }
        /// <summary>
        /// Loads the name list from Resources and splits it on ':', so "Oak:Pine" puts Oak at 0 and
        /// Pine at 1; a missing file gives an empty list and therefore an empty asset array.
        /// </summary>
        protected string[] ReadFileWithNames(string path)
        {
            Debug.Log("File: "+path);
            var assetText = (TextAsset) Resources.Load(path, typeof(TextAsset));
            if (!assetText)
            {
                Debug.Log("File: "+path+" not found");
                return Array.Empty<string>();
            }

            var content = assetText.text;
            Debug.Log("File content: "+content);
            return content.Split(':');
        }
        /// <summary>
        /// Lists every cached hash under this bundle's cache name and clears each one that differs
        /// from the manifest's hash, keeping only the current version.
        /// </summary>
        protected void TryClearOtherCachedVersions(CachedAssetBundle cachedBundle)
        {
            var listHashes = new List<Hash128>();
            Caching.GetCachedVersions(cachedBundle.name, listHashes);
            
            foreach (var hash in listHashes)
            {
                if (cachedBundle.hash != hash)
                {
                    Caching.ClearCachedVersion(cachedBundle.name, hash);
                }
            }
        }
    }
}
