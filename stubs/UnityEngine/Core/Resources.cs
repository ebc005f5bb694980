// Stand-in for Unity's engine: Resources (files under Engine.ResourcesRoot, registered prefabs) and TextAsset.
using System;
using System.IO;
using System.Text;
using UnityEngine.StandIn;

namespace UnityEngine
{
    public class TextAsset : Object
    {
        readonly byte[] m_Bytes;

        public TextAsset() : this("") { }

        public TextAsset(string text) { m_Bytes = Encoding.UTF8.GetBytes(text ?? ""); }

        internal TextAsset(byte[] bytes) { m_Bytes = bytes; }

        public string text => Encoding.UTF8.GetString(m_Bytes);
        public byte[] bytes => m_Bytes;

        public override string ToString() => text;
    }

    public static class Resources
    {
        public static Object Load(string path) => Load(path, typeof(Object));

        public static T Load<T>(string path) where T : Object => Load(path, typeof(T)) as T;

        /// A text file at the path (any extension) is a TextAsset; a GameObject path is a registered prefab;
        /// other asset types (Sprite, Texture2D, AudioClip...) get a blank placeholder. Whatever the source
        /// lacks (placeholders included) is reported through Engine.ResourceMissing.
        public static Object Load(string path, Type systemTypeInstance)
        {
            Type type = systemTypeInstance ?? typeof(Object);
            if (type == typeof(Object) || type == typeof(GameObject))
            {
                GameObject prefab = Engine.FindPrefab(path);
                if (prefab != null) return prefab;
            }
            if (type == typeof(Object) || type == typeof(TextAsset))
            {
                string file = FindFile(path);
                if (file != null)
                {
                    TextAsset asset = new TextAsset(File.ReadAllBytes(file));
                    asset.name = Path.GetFileNameWithoutExtension(file);
                    return asset;
                }
            }
            Engine.RaiseResourceMissing(path);
            if (typeof(Component).IsAssignableFrom(type) || type == typeof(GameObject) || type == typeof(Object)
                || type == typeof(TextAsset) || type.IsAbstract || type.GetConstructor(Type.EmptyTypes) == null)
                return null;
            Object placeholder = (Object)Activator.CreateInstance(type);
            placeholder.name = Path.GetFileName(path);
            return placeholder;
        }

        static string FindFile(string path)
        {
            string root = Engine.ResourcesRoot;
            if (root == null || string.IsNullOrEmpty(path)) return null;
            string full = Path.Combine(root, path.Replace('/', Path.DirectorySeparatorChar));
            string dir = Path.GetDirectoryName(full);
            if (!Directory.Exists(dir)) return null;
            foreach (string f in Directory.GetFiles(dir, Path.GetFileName(full) + ".*"))
                if (!f.EndsWith(".meta", StringComparison.OrdinalIgnoreCase)
                    && Path.GetFileNameWithoutExtension(f) == Path.GetFileName(full)) return f;
            return null;
        }

        public static AsyncOperation UnloadUnusedAssets()
        {
            // The operation is finished before it is returned and nothing is unloaded, unlike
            // Unity, which frees assets no longer referenced.
            AsyncOperation op = new AsyncOperation();
            op.Finish();
            return op;
        }
    }
}
