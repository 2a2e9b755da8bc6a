// Part of the engine stand-in: WWW downloads of file:// and http(s):// URLs (fetched at once, done from the next frame, as in the engine) and the bundle cache.
using System;
using System.IO;
using System.Net.Http;

namespace UnityEngine
{
    public class WWW : IDisposable
    {
        static HttpClient _http;
        byte[] _bytes;
        AssetBundle _bundle;
        bool _bundleRead;

        public string url { get; private set; }
        /// <summary>Null when the download worked, else what went wrong.</summary>
        public string error { get; private set; }
        readonly int _madeInFrame = Time.frameCount;
        public bool isDone { get { return Time.frameCount > _madeInFrame; } }
        public float progress { get { return isDone ? 1 : 0; } }
        public byte[] bytes { get { return _bytes ?? new byte[0]; } }
        public string text { get { return System.Text.Encoding.UTF8.GetString(bytes); } }

        /// <summary>The downloaded bundle (read on first use), null if the data is not one.</summary>
        public AssetBundle assetBundle
        {
            get
            {
                if (!_bundleRead && _bytes != null)
                {
                    _bundleRead = true;
                    _bundle = AssetBundle.FromBytes(_bytes, url);
                    if (_bundle == null) Debug.LogError("The AssetBundle '" + url + "' can't be loaded: not a valid AssetBundle.");
                }
                return _bundle;
            }
        }

        WWW() { }

        public WWW(string url)
        {
            this.url = url;
            error = Fetch(url, out _bytes);
        }

        public void Dispose() { _bytes = null; }

        public static WWW LoadFromCacheOrDownload(string url, int version)
        {
            return Cached(url, "v" + version);
        }

        public static WWW LoadFromCacheOrDownload(string url, Hash128 hash)
        {
            return Cached(url, hash.ToString());
        }

        /// <summary>Loads the bundle from the cache; on a miss downloads it and keeps a copy keyed by URL and version.</summary>
        static WWW Cached(string url, string version)
        {
            var www = new WWW { url = url, _bundleRead = true };
            string file = Caching.PathFor(url, version);
            bool hit = File.Exists(file);
            string err = hit ? null : Fetch(url, out www._bytes);
            if (hit) www._bytes = File.ReadAllBytes(file);
            if (err == null)
            {
                www._bundle = AssetBundle.FromBytes(www._bytes, url);
                if (www._bundle == null)
                    err = "The AssetBundle '" + url + "' can't be loaded: not a valid AssetBundle.";
                else if (!hit)
                {
                    Directory.CreateDirectory(Path.GetDirectoryName(file));
                    File.WriteAllBytes(file + ".tmp", www._bytes);
                    File.Move(file + ".tmp", file, true);
                }
            }
            www.error = err;
            return www;
        }

        /// <summary>Reads the URL's data; returns the error text, or null.</summary>
        static string Fetch(string url, out byte[] data)
        {
            data = null;
            try
            {
                if (url.StartsWith("http://", StringComparison.OrdinalIgnoreCase) || url.StartsWith("https://", StringComparison.OrdinalIgnoreCase))
                {
                    if (_http == null) _http = new HttpClient { Timeout = TimeSpan.FromSeconds(10) };
                    using (HttpResponseMessage r = _http.GetAsync(url).GetAwaiter().GetResult())
                    {
                        if (!r.IsSuccessStatusCode) return (int)r.StatusCode + " " + r.ReasonPhrase;
                        data = r.Content.ReadAsByteArrayAsync().GetAwaiter().GetResult();
                    }
                    return null;
                }
                string path = url.StartsWith("file://", StringComparison.OrdinalIgnoreCase) ? Uri.UnescapeDataString(url.Substring(7)) : url;
                if (path.Length > 2 && path[0] == '/' && path[2] == ':') path = path.Substring(1); // file:///C:/...
                if (!File.Exists(path)) return "Couldn't open file " + path;
                data = File.ReadAllBytes(path);
                return null;
            }
            catch (Exception e)
            {
                return e.Message;
            }
        }

        /// <summary>Form-style escaping: spaces become '+'.</summary>
        public static string EscapeURL(string s)
        {
            return Uri.EscapeDataString(s).Replace("%20", "+");
        }
    }
}
