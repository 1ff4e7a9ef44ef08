// Stand-in for the AssetBundles loader (AssetBundleManager and its load operations). No bundle is read
// from disk: the host puts objects into a named bundle with AssetBundleManager.AddAsset(bundleName,
// assetName, obj), and loads are answered from those (null for an unknown bundle or asset name).
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using Object = UnityEngine.Object;

namespace AssetBundles {
    public abstract class AssetBundleLoadOperation : IEnumerator {
        public object Current { get { return null; } }
        public bool MoveNext() { return !IsDone(); }
        public void Reset() { }
        public abstract bool IsDone();
    }

    // The bundles are all in memory, so the manifest is there at once.
    public class AssetBundleLoadManifestOperation : AssetBundleLoadOperation {
        public override bool IsDone() { return true; }
    }

    public class AssetBundleLoadAssetOperation : AssetBundleLoadOperation {
        protected Object asset;

        public AssetBundleLoadAssetOperation(Object asset) { this.asset = asset; }

        public override bool IsDone() { return true; }

        public T GetAsset<T>() where T : Object { return asset as T; }
    }

    public static class AssetBundleManager {
        static Dictionary<string, Dictionary<string, Object>> bundles = new Dictionary<string, Dictionary<string, Object>>();

        public static string BaseDownloadingURL { get; private set; }

        // Host side: puts an object into a bundle under an asset name (replacing one of that name).
        public static void AddAsset(string assetBundleName, string assetName, Object asset) {
            if (!bundles.ContainsKey(assetBundleName)) {
                bundles[assetBundleName] = new Dictionary<string, Object>();
            }
            bundles[assetBundleName][assetName] = asset;
        }

        public static void SetSourceAssetBundleURL(string absolutePath) { BaseDownloadingURL = absolutePath; }

        public static string GetStreamingAssetsPath() { return Path.Combine(AppContext.BaseDirectory, "StreamingAssets"); }

        public static AssetBundleLoadManifestOperation Initialize() { return new AssetBundleLoadManifestOperation(); }

        public static AssetBundleLoadAssetOperation LoadAssetAsync(string assetBundleName, string assetName, Type type) {
            Dictionary<string, Object> bundle;
            Object asset;
            if (bundles.TryGetValue(assetBundleName, out bundle) && bundle.TryGetValue(assetName, out asset) && type.IsInstanceOfType(asset)) {
                return new AssetBundleLoadAssetOperation(asset);
            }
            return new AssetBundleLoadAssetOperation(null);
        }
    }
}
