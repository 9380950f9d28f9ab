// Stand-in for the Unity engine's AssetBundle, AssetBundleRequest and WWW. A bundle is a folder named
// after it (under StreamingAssets/, or the persistent data path for downloaded ones); its assets are the
// files in it. LoadAssetAsync gives a TextAsset for a text file and a blank placeholder for art, by the
// type asked for or else by the file's extension (an .svg is an SVGImporter.SVGAsset). A missing bundle or asset comes back as Unity's would:
// an error on the WWW, a null asset.
using System;
using System.IO;

namespace UnityEngine
{
    public sealed class AssetBundle : Object
    {
        private readonly string m_folder;

        internal AssetBundle(string folder)
        {
            m_folder = folder;
            name = Path.GetFileName(folder);
        }

        public AssetBundleRequest LoadAssetAsync(string name)
        {
            return LoadAssetAsync(name, null);
        }

        public AssetBundleRequest LoadAssetAsync(string name, Type type)
        {
            AssetBundleRequest request = new AssetBundleRequest();
            request.asset = LoadAsset(name, type);
            request.isDone = true;
            return request;
        }

        private Object LoadAsset(string assetName, Type type)
        {
            Object registered = StandInEngine.FindBundleAsset(name, Path.GetFileNameWithoutExtension(assetName));
            if (registered != null)
            {
                return registered;
            }
            string path = FindFile(assetName);
            if (path == null)
            {
                return null;
            }
            string extension = Path.GetExtension(path).ToLowerInvariant();
            if (type == null)
            {
                type = TypeForExtension(extension);
            }
            Object asset = PlaceholderFactory.Create(type, path);
            if (asset != null)
            {
                asset.name = Path.GetFileNameWithoutExtension(assetName);
            }
            return asset;
        }

        private string FindFile(string assetName)
        {
            string exact = Path.Combine(m_folder, assetName);
            if (File.Exists(exact))
            {
                return exact;
            }
            foreach (string file in Directory.GetFiles(m_folder))
            {
                if (string.Equals(Path.GetFileNameWithoutExtension(file), assetName, StringComparison.OrdinalIgnoreCase))
                {
                    return file;
                }
            }
            return null;
        }

        private static Type TypeForExtension(string extension)
        {
            switch (extension)
            {
                case ".png":
                case ".jpg":
                    return typeof(Texture);
                case ".wav":
                case ".ogg":
                case ".mp3":
                    return typeof(AudioClip);
                case ".prefab":
                    return typeof(GameObject);
                case ".svg":
                    return typeof(SVGImporter.SVGAsset);
                default:
                    return typeof(TextAsset);
            }
        }

        public void Unload(bool unloadAllLoadedObjects)
        {
        }
    }

    public sealed class AssetBundleRequest : AsyncOperation
    {
        public Object asset { get; internal set; }
    }

    /// <summary>Makes the asset for a file in a bundle: the text of a text file, a blank placeholder for art.</summary>
    internal static class PlaceholderFactory
    {
        internal static Object Create(Type type, string path)
        {
            if (type == typeof(TextAsset))
            {
                return new TextAsset(File.ReadAllText(path));
            }
            if (type == typeof(Sprite))
            {
                return new Sprite();
            }
            if (type == typeof(Texture))
            {
                return new Texture();
            }
            if (type == typeof(AudioClip))
            {
                return WavHeader.ReadClip(path);
            }
            if (type == typeof(SVGImporter.SVGAsset))
            {
                return new SVGImporter.SVGAsset();
            }
            if (type == typeof(GameObject))
            {
                return StandInEngine.Prefab(Path.GetFileNameWithoutExtension(path));
            }
            return null;
        }
    }

    /// <summary>A placeholder clip is silent: a WAV header gives its length; anything else is empty.</summary>
    internal static class WavHeader
    {
        internal static AudioClip ReadClip(string path)
        {
            int channels = 1;
            int frequency = 44100;
            int bytesPerSample = 2;
            int dataBytes = 0;
            byte[] head = File.ReadAllBytes(path);
            if (head.Length >= 44 && head[0] == 'R' && head[1] == 'I' && head[2] == 'F' && head[3] == 'F')
            {
                for (int i = 12; i + 8 <= Math.Min(head.Length, 128); )
                {
                    string chunk = System.Text.Encoding.ASCII.GetString(head, i, 4);
                    int size = BitConverter.ToInt32(head, i + 4);
                    if (chunk == "fmt ")
                    {
                        channels = BitConverter.ToInt16(head, i + 10);
                        frequency = BitConverter.ToInt32(head, i + 12);
                        bytesPerSample = BitConverter.ToInt16(head, i + 22) / 8;
                    }
                    else if (chunk == "data")
                    {
                        dataBytes = size;
                        break;
                    }
                    i += 8 + size;
                }
            }
            int samples = dataBytes / Math.Max(1, channels * bytesPerSample);
            return AudioClip.Create(Path.GetFileNameWithoutExtension(path), samples, channels, frequency, false);
        }
    }

    /// <summary>Loads a file or a bundle folder; done at once. A missing one sets error.</summary>
    public sealed class WWW : CustomYieldInstruction, IDisposable
    {
        private readonly string m_path;

        public WWW(string url)
        {
            m_path = url.StartsWith("file://") ? url.Substring("file://".Length) : url;
            if (!File.Exists(m_path) && !Directory.Exists(m_path))
            {
                error = "Couldn't open file " + m_path;
            }
        }

        public override bool keepWaiting
        {
            get { return false; }
        }

        public string error { get; private set; }

        public bool isDone
        {
            get { return true; }
        }

        public string text
        {
            get { return File.Exists(m_path) ? File.ReadAllText(m_path) : ""; }
        }

        public AssetBundle assetBundle
        {
            get { return Directory.Exists(m_path) ? new AssetBundle(m_path) : null; }
        }

        public void Dispose()
        {
        }
    }
}
