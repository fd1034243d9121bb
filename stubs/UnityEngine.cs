// Stand-in for the Unity engine: plain objects; it draws nothing.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        public string name;

        // As the engine does, a new object's private Awake runs as soon as it is made.
        internal static T Wake<T>(T obj) where T : Object
        {
            obj.GetType().GetMethod("Awake", BindingFlags.Instance | BindingFlags.NonPublic)?.Invoke(obj, BindingFlags.DoNotWrapExceptions, null, null, null);
            return obj;
        }
    }

    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject, new()
        {
            return Wake(new T());
        }
    }

    public class GameObject : Object
    {
        private readonly List<Component> components = new List<Component>();

        public GameObject(string name)
        {
            this.name = name;
            transform = AddComponent<Transform>();
        }

        public Transform transform { get; }

        public T AddComponent<T>() where T : Component, new()
        {
            T component = new T { gameObject = this };
            components.Add(component);
            return Wake(component);
        }

        public T GetComponent<T>() where T : Component
        {
            return components.OfType<T>().FirstOrDefault();
        }

        // No hierarchy is modelled: the object's own components, in the order added.
        public T[] GetComponentsInChildren<T>(bool includeInactive) where T : Component
        {
            return components.OfType<T>().ToArray();
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
    }

    public class Transform : Component
    {
    }

    public class MonoBehaviour : Component
    {
    }

    public class Renderer : Component
    {
    }

    public class Material : Object
    {
        public Shader shader;
    }

    public class Shader : Object
    {
        /// <summary>
        /// Any name gives a new shader carrying that name in this stub, a fresh object on each
        /// call, whereas Unity returns null for a shader it cannot find.
        /// </summary>
        public static Shader Find(string name)
        {
            return new Shader { name = name };
        }
    }

    public class Sprite : Object
    {
    }

    public class Mesh : Object
    {
    }

    public class AssetBundle : Object
    {
        private readonly Dictionary<string, Object> assets = new Dictionary<string, Object>(StringComparer.OrdinalIgnoreCase);

        // The placeholder bundle lists its asset paths, one a line.
        public static AssetBundle LoadFromStream(Stream stream)
        {
            AssetBundle bundle = new AssetBundle();
            foreach (string path in new StreamReader(stream).ReadToEnd().Split('\n', StringSplitOptions.RemoveEmptyEntries))
            {
                bundle.assets[path.Trim()] = null;
            }
            return bundle;
        }

        // Either slash finds a path; an asset is made once, on its first load.
        public T LoadAsset<T>(string name) where T : Object, new()
        {
            string path = name.Replace('\\', '/');
            if (assets.TryGetValue(path, out Object asset) && asset == null)
            {
                asset = assets[path] = new T { name = Path.GetFileNameWithoutExtension(path) };
            }
            return asset as T;
        }
    }
}

namespace UnityEngine.Rendering
{
    public enum ShadowCastingMode
    {
        Off,
        On
    }
}
