using UnityEngine;
using System.Collections;

namespace AssetBundles
{
    /// <summary>
    /// On start this loads the manifest, then the sprite sub-assets of assetName, and shows the
    /// first one on spriteRenderer.
    /// </summary>
    public class LoadAB : MonoBehaviour
    {

        // Name of the AssetBundle that should be loaded.
        public string assetBundleName;
        // Name of the asset in the AssetBundle that the sprite component uses.
        public string assetName;

        public Sprite[] abSprites;

        public Sprite singleSprite;

        public SpriteRenderer spriteRenderer;

        IEnumerator Start ()
        {
            // The manifest must be loaded before any bundle request is made.
            yield return StartCoroutine(Initialize());
            yield return StartCoroutine(InstantiateSubAssetsAsync(assetBundleName,assetName));
           
        }

        // Initialize the downloading url and AssetBundleManifest object.
        protected IEnumerator Initialize()
        {
            // Don't destroy this gameObject as we depend on it to run the loading script.
            DontDestroyOnLoad(gameObject);

            // Bundles are read from the project data folder, not from a platform-named directory.
            AssetBundleManager.SetSourceAssetBundleURL(Application.dataPath + "/");

            // Initialize AssetBundleManifest which loads the AssetBundleManifest object.
            var request = AssetBundleManager.Initialize();
            if (request != null)
                yield return StartCoroutine(request);
        }

        protected IEnumerator InstantiateSubAssetsAsync ( string assetBundleName, string assetName)
        {
            // Real time is unaffected by timeScale, so the elapsed time covers the frames spent
            // waiting.
            float startTime = Time.realtimeSinceStartup;

            AssetBundleLoadAssetWithSubAssetsOperation request = null;

            request = AssetBundleManager.LoadAssetWithSubAssetsAsync(assetBundleName, assetName, typeof(Sprite));
            if (request == null)
                yield break;

            yield return StartCoroutine(request);

            // Get all subAssets from the asset
            Sprite[] sprites = request.GetAllAssets<Sprite>();

            if ( sprites != null )
            {
                abSprites = sprites;

                Debug.Log("sprites not null, lenght=" + sprites.Length);

                // spriteRenderer must be assigned, and the sprite array must not be empty, or this
                // throws.
                spriteRenderer.sprite = abSprites[0];
            }
            else
            {
                Debug.Log("sprite null");
            }

            // Calculate and display the elapsed time.

            float elapsedTime = Time.realtimeSinceStartup - startTime;

            Debug.Log(assetName + (sprites == null ? " was not" : " was") + " loaded successfully in " + elapsedTime + " seconds");
        }

        /// <summary>
        /// Start does not call this. It turns a Texture asset into a sprite that covers the whole
        /// image.
        /// </summary>
        protected IEnumerator InstantiateGameObjectAsync(string assetBundleName, string assetName)
        {
            // This is simply to get the elapsed time for this phase of AssetLoading.
            float startTime = Time.realtimeSinceStartup;

            // Load asset from assetBundle.
            AssetBundleLoadAssetOperation request = AssetBundleManager.LoadAssetAsync(assetBundleName, assetName, typeof(Texture));
            if (request == null)
                yield break;
            yield return StartCoroutine(request);

            // Get the asset.
            Texture prefab = request.GetAsset<Texture>();

            if (prefab != null)
            {
                Debug.Log("------>Not Null");
                Debug.Log("------>Texture size=" + prefab.width + "," + prefab.height);

                // Only a Texture2D can back a sprite. Other texture kinds cast to null. The pivot
                // is normalized, so Vector2.down puts it on the left edge, one full height below
                // the bottom.
                Sprite s = Sprite.Create(prefab as Texture2D, new Rect(0,0,prefab.width,prefab.height), Vector2.down);

                if (s != null)
                {
                    singleSprite = s;

                    spriteRenderer.sprite = singleSprite;
                }
                else
                {
                    Debug.Log("------>sprite null");
                }
            }
            else
            {
                Debug.Log("------>Null");
            }

            // Calculate and display the elapsed time.
            
            float elapsedTime = Time.realtimeSinceStartup - startTime;

            Debug.Log(assetName + (prefab == null ? " was not" : " was") + " loaded successfully in " + elapsedTime + " seconds");
        }
    }
}
