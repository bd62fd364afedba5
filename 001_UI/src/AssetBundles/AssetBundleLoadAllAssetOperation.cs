/*
 * Abstract load operation whose subclasses return assets as UnityEngine.Object subtypes, singly or
 * as an array.
 */
using UnityEngine;

namespace AssetBundles
{
	public abstract class AssetBundleLoadAllAssetOperation : AssetBundleLoadOperation
	{
		public abstract T[] GetAllAssets<T> () where T : UnityEngine.Object;
		public abstract T GetAsset<T> () where T : UnityEngine.Object; 
	}
}
