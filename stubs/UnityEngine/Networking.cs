// Stand-in for UnityEngine.Networking: UnityWebRequest and its download handlers. A request runs
// in the background over HTTP (System.Net.Http), or reads a local file (a file:// URL or a path),
// and is done on a later frame, as in Unity; an HTTP error status is the request's error.
using System;
using System.IO;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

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
        private static readonly HttpClient Client = new HttpClient();

        private readonly string _url;
        private Task<byte[]> _body;
        private int _sentFrame;
        private bool _done;
        private string _error;
        private long _downloadedBytes;

        public UnityWebRequest(string url)
        {
            _url = url;
        }

        public DownloadHandler downloadHandler { get; set; }

        public string error
        {
            get { return isDone ? _error : null; }
        }

        public ulong downloadedBytes
        {
            get { return (ulong)Interlocked.Read(ref _downloadedBytes); }
        }

        /// <summary>
        /// Done on a frame after the one that sent it, once the body has arrived; the download
        /// handler then holds it.
        /// </summary>
        public bool isDone
        {
            get
            {
                if (!_done && _body != null && _body.IsCompleted && Time.frameCount > _sentFrame)
                {
                    _done = true;
                    if (_error == null && downloadHandler != null)
                    {
                        downloadHandler.bytes = _body.Result;
                        DownloadHandlerTexture textureHandler = downloadHandler as DownloadHandlerTexture;
                        if (textureHandler != null)
                        {
                            textureHandler.texture = new Texture2D { name = Path.GetFileNameWithoutExtension(_url) };
                        }
                    }
                }
                return _done;
            }
        }

        public static UnityWebRequest Get(string uri)
        {
            return new UnityWebRequest(uri) { downloadHandler = new DownloadHandler() };
        }

        public UnityWebRequestAsyncOperation SendWebRequest()
        {
            _sentFrame = Time.frameCount;
            _body = Task.Run(Download);
            UnityWebRequestAsyncOperation operation = new UnityWebRequestAsyncOperation();
            operation.done = () => isDone;
            return operation;
        }

        /// <summary>
        /// The body, counted into downloadedBytes as it arrives; null with the error set when the
        /// request fails.
        /// </summary>
        private async Task<byte[]> Download()
        {
            try
            {
                string path = LocalPath(_url);
                Stream body;
                if (path != null)
                {
                    body = File.OpenRead(path);
                }
                else
                {
                    HttpResponseMessage response = await Client.GetAsync(_url, HttpCompletionOption.ResponseHeadersRead);
                    if (!response.IsSuccessStatusCode)
                    {
                        _error = "HTTP/1.1 " + (int)response.StatusCode + " " + response.ReasonPhrase;
                        return null;
                    }
                    body = await response.Content.ReadAsStreamAsync();
                }
                using (body)
                {
                    MemoryStream data = new MemoryStream();
                    byte[] buffer = new byte[16384];
                    int read;
                    while ((read = await body.ReadAsync(buffer, 0, buffer.Length)) > 0)
                    {
                        data.Write(buffer, 0, read);
                        Interlocked.Add(ref _downloadedBytes, read);
                    }
                    return data.ToArray();
                }
            }
            catch (HttpRequestException e)
            {
                _error = e.HttpRequestError == HttpRequestError.NameResolutionError ? "Cannot resolve destination host" : "Cannot connect to destination host";
            }
            catch (IOException)
            {
                _error = "Cannot connect to destination host";
            }
            catch (Exception)
            {
                // A URL that names no host.
                _error = "Cannot resolve destination host";
            }
            return null;
        }

        /// <summary>
        /// Done at once with an error; the body still in flight is dropped.
        /// </summary>
        public void Abort()
        {
            if (!_done)
            {
                _error = "Request aborted";
                _done = true;
            }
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
