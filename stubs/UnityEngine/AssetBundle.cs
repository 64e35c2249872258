// Stand-in for UnityEngine.AssetBundle and AssetBundleRequest: a downloaded bundle whose art is not
// here, so each asset loaded from it is a blank one of the asked type.
using System;

namespace UnityEngine
{
	public class AssetBundle : Object
	{
		internal AssetBundle()
		{
		}

		public Object LoadAsset(string name, Type type)
		{
			Object asset = typeof(Component).IsAssignableFrom(type) || type == typeof(GameObject) ? Resources.Load(name, type) : Resources.Blank(type);
			asset.name = name;
			return asset;
		}

		public AssetBundleRequest LoadAssetAsync(string name, Type type)
		{
			AssetBundleRequest request = new AssetBundleRequest(LoadAsset(name, type));
			request.Finish();
			return request;
		}

		public void Unload(bool unloadAllLoadedObjects)
		{
			isDestroyed = true;
		}
	}

	public class AssetBundleRequest : AsyncOperation
	{
		readonly Object loaded;

		internal AssetBundleRequest(Object asset)
		{
			loaded = asset;
		}

		public Object asset
		{
			get { return loaded; }
		}
	}
}
