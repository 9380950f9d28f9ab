// Stand-in for the Unity engine's Resources, TextAsset and ScriptableObject. Resources.Load finds the
// prefabs and assets the host registered under a path, else a text file shipped under Resources/ beside
// the build (any extension), as a TextAsset.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
    public class TextAsset : Object
    {
        private readonly string m_text;

        public TextAsset(string text)
        {
            m_text = text;
        }

        public string text
        {
            get { return m_text; }
        }
    }

    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject
        {
            T instance = (T)Activator.CreateInstance(typeof(T), true);
            instance.name = "";
            StandInEngine.SendMessage(instance, "Awake");
            StandInEngine.SendMessage(instance, "OnEnable");
            return instance;
        }
    }

    public static class Resources
    {
        private static readonly Dictionary<string, Object> s_registered = new Dictionary<string, Object>();

        /// <summary>Not Unity API: what the project's Resources folder holds beside text files (prefabs).</summary>
        public static void Register(string path, Object asset)
        {
            s_registered[path] = asset;
        }

        internal static void Clear()
        {
            s_registered.Clear();
        }

        public static Object Load(string path)
        {
            Object asset;
            if (s_registered.TryGetValue(path, out asset))
            {
                return asset;
            }
            // A path from the device's storage is not in the project's Resources, so it finds nothing.
            string folder = Path.IsPathRooted(path) ? null : Path.Combine(AppContext.BaseDirectory, "Resources", Path.GetDirectoryName(path) ?? "");
            if (folder != null && Directory.Exists(folder))
            {
                foreach (string file in Directory.GetFiles(folder, Path.GetFileName(path) + ".*"))
                {
                    if (Path.GetFileNameWithoutExtension(file) == Path.GetFileName(path))
                    {
                        TextAsset text = new TextAsset(File.ReadAllText(file));
                        text.name = Path.GetFileName(path);
                        return text;
                    }
                }
            }
            return null;
        }

        public static T Load<T>(string path) where T : Object
        {
            return Load(path) as T;
        }

        public static ResourceRequest LoadAsync(string path)
        {
            ResourceRequest request = new ResourceRequest();
            request.asset = Load(path);
            request.isDone = true;
            return request;
        }

        public static AsyncOperation UnloadUnusedAssets()
        {
            AsyncOperation operation = new AsyncOperation();
            operation.isDone = true;
            return operation;
        }
    }
}

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        /// <summary>Loads at the end of the frame: every object not kept by DontDestroyOnLoad goes, then the scene is built.</summary>
        public static void LoadScene(int sceneBuildIndex)
        {
            StandInEngine.LoadScene(sceneBuildIndex);
        }
    }
}
