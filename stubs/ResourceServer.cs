// Stand-in for the resource server and its client (ResTransfer, VLResFactory). A folder plays the
// server: for each resource ID it holds "<id>.detail.json", the detail the server answers, and
// "<id>.asset", the file it serves. A bundle is a text file naming its prefab.
using System;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;
using UnityEngine;

namespace ResTransfer
{
    public static class ResServer
    {
        /// <summary>The folder that plays the server; read by both clients.</summary>
        public static string Folder { get; set; }
    }

    public class CategoryItem
    {
        public string taxoncode { get; set; }
    }

    public class ResourceInfoData
    {
        public Dictionary<string, List<CategoryItem>> categoryInfo { get; set; }
    }

    public class ResTransferCompontent
    {
        public static ResTransferCompontent Instance { get; } = new ResTransferCompontent();

        public void GetResDetail(string id, Action<ResourceInfoData> callback)
        {
            string path = Path.Combine(ResServer.Folder, id + ".detail.json");
            callback(File.Exists(path) ? JsonConvert.DeserializeObject<ResourceInfoData>(File.ReadAllText(path)) : null);
        }
    }
}

namespace VLResFactory
{
    public delegate double DownloadProgress();

    public enum LoaderResType
    {
        TextCommon,
        Bundle
    }

    public class DownloadData
    {
        public string LocalPath { get; set; }
        public string Error { get; set; }
    }

    public class ResLoaderData
    {
        private readonly object res;

        public ResLoaderData(object res)
        {
            this.res = res;
        }

        public object Get()
        {
            return res;
        }
    }

    public class ResFactory
    {
        private const int ChunkSize = 32;
        private static readonly string CacheFolder = Path.Combine(Path.GetTempPath(), "ResFactoryCache");
        private readonly Dictionary<string, GameObject> bundles = new Dictionary<string, GameObject>();

        public static ResFactory Instance { get; } = new ResFactory();

        public void GetAssetFile(string id, Action<DownloadData> onFinish, Action<DownloadProgress> onProgress = null, bool flag = false, string tag = null)
        {
            string served = Path.Combine(ResTransfer.ResServer.Folder, id + ".asset");
            if (id == null || !File.Exists(served))
            {
                onFinish(new DownloadData { Error = "The server has no file for " + id });
                return;
            }
            Directory.CreateDirectory(CacheFolder);
            string local = CachePath(id);
            using (FileStream from = File.OpenRead(served), to = File.Create(local))
            {
                byte[] chunk = new byte[ChunkSize];
                int read;
                while ((read = from.Read(chunk, 0, chunk.Length)) > 0)
                {
                    to.Write(chunk, 0, read);
                    double done = (double)from.Position / from.Length;
                    onProgress?.Invoke(() => done);
                }
            }
            Debug.Log("Downloaded " + id);
            onFinish(new DownloadData { LocalPath = local });
        }

        /// <summary>The text for TextCommon, the bundle's prefab for Bundle; null for a missing or empty file.</summary>
        public void LoadResByPath(LoaderResType type, string path, Action<ResLoaderData> callback)
        {
            string text = File.Exists(path) ? File.ReadAllText(path) : "";
            object res = null;
            if (type == LoaderResType.TextCommon)
            {
                res = text.Length > 0 ? text : null;
            }
            else if (text.Trim().Length > 0)
            {
                // A bundle is loaded once: its prefab is the same object on every load.
                if (!bundles.TryGetValue(path, out GameObject prefab))
                {
                    bundles[path] = prefab = new GameObject(text.Trim());
                }
                res = prefab;
            }
            callback(new ResLoaderData(res));
        }

        public void LoadRes(LoaderResType type, string id, Action<ResLoaderData> callback)
        {
            LoadResByPath(type, id == null ? "" : CachePath(id), callback);
        }

        private static string CachePath(string id)
        {
            return Path.Combine(CacheFolder, id);
        }
    }
}
