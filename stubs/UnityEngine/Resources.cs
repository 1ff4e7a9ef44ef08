// Stand-in for the Unity engine: assets (sprites, text assets) loaded from a Resources folder of files.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace UnityEngine
{
    public class Sprite : Object { }

    public class TextAsset : Object
    {
        readonly byte[] data;

        public TextAsset(string text) { data = Encoding.UTF8.GetBytes(text); }
        internal TextAsset(byte[] bytes) { data = bytes; }

        public byte[] bytes { get { return data; } }
        public string text { get { return new StreamReader(new MemoryStream(data), Encoding.UTF8, true).ReadToEnd(); } }
    }

    public static class Resources
    {
        internal static readonly Dictionary<string, Object> registered = new Dictionary<string, Object>();
        // Loaded assets by file; held until unloaded, then found again only while still referenced.
        static readonly Dictionary<string, WeakReference<Object>> loaded = new Dictionary<string, WeakReference<Object>>();
        static readonly HashSet<Object> held = new HashSet<Object>();

        internal static void ResetForHost()
        {
            registered.Clear();
            loaded.Clear();
            held.Clear();
        }

        public static T Load<T>(string path) where T : Object { return (T)Load(path, typeof(T)); }

        static Object Load(string path, Type type)
        {
            if (registered.TryGetValue(path, out Object reg) && type.IsInstanceOfType(reg)) return reg;
            string full = Path.Combine(Host.ResourcesFolder, path);
            string dir = Path.GetDirectoryName(full);
            if (!Directory.Exists(dir)) return null;
            foreach (string file in Directory.GetFiles(dir, Path.GetFileName(full) + ".*"))
            {
                if (Path.GetFileNameWithoutExtension(file) != Path.GetFileName(full)) continue;
                Object asset = FromFile(file, type);
                if (asset != null) return asset;
            }
            return null;
        }

        public static T[] LoadAll<T>(string path) where T : Object
        {
            List<T> all = new List<T>();
            foreach (KeyValuePair<string, Object> pair in registered)
            {
                if ((pair.Key == path || pair.Key.StartsWith(path + "/")) && pair.Value is T t) all.Add(t);
            }
            string full = Path.Combine(Host.ResourcesFolder, path);
            List<string> files = new List<string>();
            if (Directory.Exists(full)) files.AddRange(Directory.GetFiles(full));
            string dir = Path.GetDirectoryName(full);
            if (Directory.Exists(dir)) files.AddRange(Directory.GetFiles(dir, Path.GetFileName(full) + ".*"));
            files.Sort(StringComparer.Ordinal);
            foreach (string file in files)
            {
                if (FromFile(file, typeof(T)) is T t) all.Add(t);
            }
            return all.ToArray();
        }

        // A .png file makes a Sprite; other files (.xml, .txt, .bytes...) make a TextAsset.
        static Object FromFile(string file, Type type)
        {
            bool image = Path.GetExtension(file).Equals(".png", StringComparison.OrdinalIgnoreCase);
            if (Path.GetExtension(file) == ".meta" || !type.IsAssignableFrom(image ? typeof(Sprite) : typeof(TextAsset))) return null;
            if (loaded.TryGetValue(file, out WeakReference<Object> weak) && weak.TryGetTarget(out Object known) && known)
            {
                held.Add(known);
                return known;
            }
            Object asset = image ? new Sprite() : new TextAsset(File.ReadAllBytes(file));
            asset.name = Path.GetFileNameWithoutExtension(file);
            loaded[file] = new WeakReference<Object>(asset);
            held.Add(asset);
            return asset;
        }

        public static void UnloadAsset(Object assetToUnload) { held.Remove(assetToUnload); }

        // Drops the loaded assets that nothing references any more.
        public static void UnloadUnusedAssets()
        {
            // The work is done at once and nothing is returned, unlike Unity, where this call
            // returns an AsyncOperation that finishes later.
            held.Clear();
            GC.Collect();
            List<string> gone = new List<string>();
            foreach (KeyValuePair<string, WeakReference<Object>> pair in loaded)
            {
                if (!pair.Value.TryGetTarget(out Object o)) gone.Add(pair.Key);
            }
            foreach (string key in gone) loaded.Remove(key);
        }
    }
}
