// Part of the engine stand-in: the bundle cache, a folder under Application.persistentDataPath.
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace UnityEngine
{
    public static class Caching
    {
        public static bool IsVersionCached(string url, Hash128 hash)
        {
            return File.Exists(PathFor(url, hash.ToString()));
        }

        public static bool IsVersionCached(string url, int version)
        {
            return File.Exists(PathFor(url, "v" + version));
        }

        /// <summary>One folder per URL, one file per version.</summary>
        internal static string PathFor(string url, string version)
        {
            string key = System.Convert.ToHexString(SHA1.HashData(Encoding.UTF8.GetBytes(url)));
            return Path.Combine(Application.persistentDataPath, "AssetCache", key, version);
        }
    }
}
