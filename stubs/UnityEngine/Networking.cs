// Stand-in for UnityEngine.Networking: UnityWebRequest and its download handlers. This machine is
// offline: a request to a host completes at once with an error; a local file (a file:// URL or a
// path) is read.
using System;
using System.IO;

namespace UnityEngine.Networking
{
    public class DownloadHandler
    {
        internal byte[] bytes;

        public byte[] data
        {
            get { return bytes; }
        }

        public string text
        {
            get { return bytes == null ? "" : System.Text.Encoding.UTF8.GetString(bytes); }
        }
    }

    public class DownloadHandlerTexture : DownloadHandler
    {
        internal Texture2D texture;

        /// <summary>
        /// The request's texture: blank, named after the file, as images are not decoded. A failed
        /// request has none.
        /// </summary>
        public static Texture2D GetContent(UnityWebRequest www)
        {
            if (www.error != null)
            {
                throw new InvalidOperationException("Cannot get content from an unsuccessful UnityWebRequest: " + www.error);
            }
            DownloadHandlerTexture handler = www.downloadHandler as DownloadHandlerTexture;
            return handler == null ? null : handler.texture;
        }
    }

    public class UnityWebRequestAsyncOperation : AsyncOperation
    {
    }

    public class UnityWebRequest
    {
        private readonly string _url;
        private bool _sent;

        public UnityWebRequest(string url)
        {
            _url = url;
        }

        public DownloadHandler downloadHandler { get; set; }
        public string error { get; private set; }
        public ulong downloadedBytes { get; private set; }

        public bool isDone
        {
            get { return _sent; }
        }

        public static UnityWebRequest Get(string uri)
        {
            return new UnityWebRequest(uri) { downloadHandler = new DownloadHandler() };
        }

        /// <summary>
        /// Completes the request now: a local file is read into the download handler; anything
        /// else fails as a request to a host does offline.
        /// </summary>
        public UnityWebRequestAsyncOperation SendWebRequest()
        {
            _sent = true;
            string path = LocalPath(_url);
            if (path == null)
            {
                error = "Cannot resolve destination host";
            }
            else if (!File.Exists(path))
            {
                error = "Cannot connect to destination host";
            }
            else
            {
                byte[] bytes = File.ReadAllBytes(path);
                downloadedBytes = (ulong)bytes.Length;
                if (downloadHandler != null)
                {
                    downloadHandler.bytes = bytes;
                    DownloadHandlerTexture textureHandler = downloadHandler as DownloadHandlerTexture;
                    if (textureHandler != null)
                    {
                        textureHandler.texture = new Texture2D { name = Path.GetFileNameWithoutExtension(path) };
                    }
                }
            }
            return new UnityWebRequestAsyncOperation();
        }

        private static string LocalPath(string url)
        {
            Uri uri;
            if (Uri.TryCreate(url, UriKind.Absolute, out uri) && uri.IsFile)
            {
                return uri.LocalPath;
            }
            return Path.IsPathRooted(url) ? url : null;
        }
    }

    public static class UnityWebRequestTexture
    {
        public static UnityWebRequest GetTexture(string uri)
        {
            return new UnityWebRequest(uri) { downloadHandler = new DownloadHandlerTexture() };
        }
    }
}
