// Stand-in for the engine's assets and downloads (TextAsset, AudioClip, AssetBundle,
// AssetBundleCreateRequest, WWW). A bundle here is a zip whose entries are its assets, each loaded
// as a TextAsset under its file name without extension. WWW does a real GET for http:// and reads
// the file for file:// or a plain path.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine
{
    public class TextAsset : Object
    {
        byte[] data;

        public TextAsset(string text) : this(string.Empty, Encoding.UTF8.GetBytes(text))
        {
        }

        internal TextAsset(string name, byte[] data)
        {
            this.name = name;
            this.data = data;
        }

        public string text
        {
            get { return Encoding.UTF8.GetString(data); }
        }

        public byte[] bytes
        {
            get { return data; }
        }
    }

    public class AudioClip : Object
    {
    }

    public class AssetBundle : Object
    {
        List<TextAsset> assets = new List<TextAsset>();

        /// <summary>
        /// The bundle held in these bytes, or null when they are no bundle.
        /// </summary>
        internal static AssetBundle FromBytes(byte[] bytes)
        {
            AssetBundle bundle = new AssetBundle();
            try
            {
                using (ZipArchive zip = new ZipArchive(new MemoryStream(bytes), ZipArchiveMode.Read))
                {
                    foreach (ZipArchiveEntry entry in zip.Entries)
                    {
                        MemoryStream content = new MemoryStream();
                        using (Stream stream = entry.Open())
                        {
                            stream.CopyTo(content);
                        }
                        bundle.assets.Add(new TextAsset(Path.GetFileNameWithoutExtension(entry.FullName), content.ToArray()));
                    }
                }
            }
            catch (InvalidDataException)
            {
                return null;
            }
            return bundle;
        }

        static public AssetBundleCreateRequest CreateFromMemory(byte[] binary)
        {
            AssetBundleCreateRequest request = new AssetBundleCreateRequest();
            // The request is finished as soon as it is returned, since AsyncOperation starts with
            // isDone true in this stub, unlike Unity, where the bundle is loaded over later
            // frames.
            request.assetBundle = FromBytes(binary);
            return request;
        }

        public Object Load(string name)
        {
            return Load(name, typeof(Object));
        }

        public Object Load(string name, Type type)
        {
            foreach (TextAsset asset in assets)
            {
                if (asset.name == name && type.IsInstanceOfType(asset))
                {
                    return asset;
                }
            }
            return null;
        }

        public Object[] LoadAll(Type type)
        {
            return assets.FindAll(asset => type.IsInstanceOfType(asset)).ToArray();
        }

        /// <summary>
        /// Frees the bundle's assets: nothing can be loaded from it afterwards.
        /// </summary>
        public void Unload(bool unloadAllLoadedObjects)
        {
            // The argument is ignored, and assets already loaded stay usable whichever value is
            // passed, unlike Unity, where true also destroys the loaded objects.
            assets.Clear();
        }
    }

    public class AssetBundleCreateRequest : AsyncOperation
    {
        public AssetBundle assetBundle;
    }

    public class WWW
    {
        static HttpClient client = new HttpClient(new HttpClientHandler { UseProxy = false });

        volatile bool done;
        byte[] data = new byte[0];
        long received;
        long length;
        string errorText;
        AssetBundle bundle;
        bool bundleRead;

        public WWW(string url)
        {
            if (url.StartsWith("http://") || url.StartsWith("https://"))
            {
                Task.Run(() => Get(url));
                return;
            }
            string path = url.StartsWith("file://") ? url.Substring("file://".Length) : url;
            // A local file is read whole in the constructor, so isDone is already true when it
            // returns, unlike Unity, where WWW loads asynchronously.
            if (File.Exists(path))
            {
                data = File.ReadAllBytes(path);
            }
            else
            {
                errorText = "Couldn't open file " + path;
            }
            done = true;
        }

        async Task Get(string url)
        {
            try
            {
                using (HttpResponseMessage response = await client.GetAsync(url, HttpCompletionOption.ResponseHeadersRead))
                {
                    if (!response.IsSuccessStatusCode)
                    {
                        errorText = (int)response.StatusCode + " " + response.ReasonPhrase;
                    }
                    else
                    {
                        length = response.Content.Headers.ContentLength ?? 0;
                        MemoryStream content = new MemoryStream();
                        using (Stream stream = await response.Content.ReadAsStreamAsync())
                        {
                            byte[] buffer = new byte[8192];
                            int count;
                            while ((count = await stream.ReadAsync(buffer, 0, buffer.Length)) > 0)
                            {
                                content.Write(buffer, 0, count);
                                received += count;
                            }
                        }
                        data = content.ToArray();
                    }
                }
            }
            catch (Exception e)
            {
                errorText = e.Message;
            }
            done = true;
        }

        public bool isDone
        {
            get { return done; }
        }

        /// <summary>
        /// Null on success, else what went wrong.
        /// </summary>
        public string error
        {
            get { return errorText; }
        }

        public byte[] bytes
        {
            get { return data; }
        }

        public string text
        {
            get { return Encoding.UTF8.GetString(data); }
        }

        public int size
        {
            get { return data.Length; }
        }

        public float progress
        {
            get { return done ? 1f : (length > 0 ? (float)received / length : 0f); }
        }

        public AssetBundle assetBundle
        {
            get
            {
                if (!bundleRead)
                {
                    bundleRead = true;
                    bundle = AssetBundle.FromBytes(data);
                }
                return bundle;
            }
        }

        /// <summary>
        /// Lets go of the downloaded bytes; a bundle already read from them stays.
        /// </summary>
        public void Dispose()
        {
            // A download that is still running is not stopped and sets these bytes again when it
            // ends, unlike Unity, where Dispose aborts the request.
            data = new byte[0];
        }
    }
}
