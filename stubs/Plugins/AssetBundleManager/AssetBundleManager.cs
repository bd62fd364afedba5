// Stand-in for the engine's asset-bundle sample (namespace AssetBundles): no bundles exist; every
// operation finishes at once and gives blank placeholders named after the asset.
using System;
using System.Collections;
using UnityEngine;

namespace AssetBundles
{
	public abstract class AssetBundleLoadOperation : IEnumerator
	{
		public object Current { get { return null; } }

		public bool MoveNext()
		{
			return false;
		}

		public void Reset()
		{
		}
	}

	public class AssetBundleLoadManifestOperation : AssetBundleLoadOperation
	{
	}

	public class AssetBundleLoadAssetOperation : AssetBundleLoadOperation
	{
		readonly string m_AssetName;

		internal AssetBundleLoadAssetOperation(string assetName)
		{
			m_AssetName = assetName;
		}

		public virtual T GetAsset<T>() where T : UnityEngine.Object
		{
			return Resources.Load<T>(m_AssetName);
		}
	}

	public class AssetBundleLoadAssetWithSubAssetsOperation : AssetBundleLoadOperation
	{
		public virtual T[] GetAllAssets<T>() where T : UnityEngine.Object
		{
			return new T[0];
		}
	}

	public static class Utility
	{
		public static string GetPlatformName()
		{
			return Application.platform == RuntimePlatform.Android ? "Android" : Application.platform.ToString();
		}
	}

	public class AssetBundleManager : MonoBehaviour
	{
		static string s_BaseDownloadingURL = string.Empty;

		public static void SetSourceAssetBundleDirectory(string relativePath)
		{
			s_BaseDownloadingURL = relativePath;
		}

		public static void SetSourceAssetBundleURL(string absolutePath)
		{
			s_BaseDownloadingURL = absolutePath;
		}

		public static AssetBundleLoadManifestOperation Initialize()
		{
			Debug.Log("AssetBundleManager: bundles from " + s_BaseDownloadingURL);
			return new AssetBundleLoadManifestOperation();
		}

		public static AssetBundleLoadAssetOperation LoadAssetAsync(string assetBundleName, string assetName, Type type)
		{
			return new AssetBundleLoadAssetOperation(assetName);
		}

		public static AssetBundleLoadAssetWithSubAssetsOperation LoadAssetWithSubAssetsAsync(string assetBundleName, string assetName, Type type)
		{
			return new AssetBundleLoadAssetWithSubAssetsOperation();
		}

		// The result type, AssetBundleLoadAllAssetOperation, is the game's own class, which this
		// assembly cannot name; the game assigns the result to it. No operation: nothing to load.
		public static dynamic LoadAllAssetAsync(string assetBundleName, Type type)
		{
			return null;
		}
	}
}
