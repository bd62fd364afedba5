/*
 * Coroutine helpers that request assets from AssetBundleManager, wait for the returned operation,
 * then hand the result to a callback supplied by the caller. Initialize points the manager at a
 * per-platform bundle directory and loads the manifest. The load methods depend on the manager
 * being set up but do not set it up themselves. Each load method nests the operation through
 * StartCoroutine, so it must itself be started as a coroutine on this component.
 */
using UnityEngine;
using System.Collections;
namespace AssetBundles
{
    public class AssetBundleLoader : MonoBehaviour
    {
        IEnumerator Start()
        {
            yield break;
        }
        // Initialize the downloading url and AssetBundleManifest object.
        private IEnumerator Initialize()
        {           
            DontDestroyOnLoad(gameObject);

            // Don't destroy this gameObject as we depend on it to run the loading script.

            AssetBundleManager.SetSourceAssetBundleDirectory("/" + Utility.GetPlatformName() + "/");

            // Initialize AssetBundleManifest which loads the AssetBundleManifest object.
            var request = AssetBundleManager.Initialize();
            // The manager may return no request, and then there is nothing to wait for.
            if (request != null)
                yield return StartCoroutine(request);
        }
        
        // Load asset from the given assetBundle.
        public IEnumerator LoadSubAssetsAsync<T>(string assetBundleName, string assetName, System.Action<T> resultAsset, int index = 0) where T : UnityEngine.Object
        {

            AssetBundleLoadAssetWithSubAssetsOperation request = null;

            // Load asset from assetBundle.
            request = AssetBundleManager.LoadAssetWithSubAssetsAsync(assetBundleName, assetName, typeof(T));
            // When the manager returns no operation, the coroutine ends without invoking
            // resultAsset at all, so callers cannot count on receiving a null callback.
            if (request == null)
                yield break;

            yield return StartCoroutine(request);

            // Get all subAssets from the asset
            T[] assets = request.GetAllAssets<T>();

            if (assets != null)
            {
                if (resultAsset != null)
                {
                    // Only the element at index is passed back, and index must be below
                    // assets.Length or the lookup throws; for example, index 2 with two sub-assets
                    // fails.
                    resultAsset(assets[index]);
                }
            }
            else
            {
                if (resultAsset != null)
                {
                    resultAsset(null);
                }
            }

            Debug.Log(assetName + (assets == null ? " was not" : " was") + " loaded successfully in ");

        }

        public IEnumerator LoadAssetAsync<T>(string assetBundleName, string assetName, System.Action<T> resultAsset) where T : UnityEngine.Object
        {

            AssetBundleLoadAssetOperation request = null;

            // Load asset from assetBundle.
            request = AssetBundleManager.LoadAssetAsync(assetBundleName, assetName, typeof(T));
            if (request == null)
                yield break;

            yield return StartCoroutine(request);

            // Get the asset.
            T asset = request.GetAsset<T>();

            // Both branches invoke the callback, so a missing asset arrives as null rather than
            // being skipped.
            if (asset != null)
            {
                if (resultAsset != null)
                {
                    resultAsset(asset);
                }
            }
            else
            {
                if (resultAsset != null)
                {
                    resultAsset(null);
                }
            }
            Debug.Log(assetName + (asset == null ? " was not" : " was"  ) + " loaded successfully ");
        }

        public IEnumerator LoadAllAssetAsync<T>(string assetBundleName, System.Action<T[]> resultAsset) where T : UnityEngine.Object
        {

            AssetBundleLoadAllAssetOperation request = null;


            // Load asset from assetBundle.
            request = AssetBundleManager.LoadAllAssetAsync(assetBundleName, typeof(T));
            // As in the other loaders, a null operation ends the coroutine with no callback.
            if (request == null)
                yield break;

            yield return StartCoroutine(request);

            // Get the asset.
            T[] asset = request.GetAllAssets<T>();

            if (asset != null)
            {
                if (resultAsset != null)
                {
                    resultAsset(asset);
                }
            }
            else
            {
                if (resultAsset != null)
                {
                    resultAsset(null);
                }
            }

            // The log names the bundle rather than an asset, because every asset of type T in it
            // is requested.
            Debug.Log(assetBundleName + (asset == null ? " was not" : " was") + " loaded successfully ");

        }
    }
}
