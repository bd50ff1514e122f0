// Stand-in for UnityEngine.Networking (Unity 5.x UnityWebRequest): real HTTP with HttpClient on a worker, data handed to the
// download handler on the main thread during frames, written from the game's callers.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine.Networking
{
    public class UnityWebRequest : IDisposable
    {
        public const string kHttpVerbPOST = "POST";

        private static readonly HttpClient _client = new HttpClient();

        private readonly string _url;
        private readonly string _method;
        private readonly List<KeyValuePair<string, string>> _headers = new List<KeyValuePair<string, string>>();
        private readonly ConcurrentQueue<byte[]> _chunks = new ConcurrentQueue<byte[]>();
        private readonly CancellationTokenSource _cancel = new CancellationTokenSource();
        private volatile Dictionary<string, string> _responseHeaders;
        private volatile string _workerError;
        private volatile bool _workerDone;
        private AsyncOperation _operation;
        private Task _fetch;
        private const int FrameWaitMilliseconds = 250;
        private long _downloadedBytes;
        private bool _isError;

        public UnityWebRequest(string url) : this(url, "GET")
        {
        }

        public UnityWebRequest(string url, string method)
        {
            _url = url;
            _method = method;
        }

        public UploadHandler uploadHandler { get; set; }
        public DownloadHandler downloadHandler { get; set; }
        public bool isError { get { return _isError; } }
        public long downloadedBytes { get { return _downloadedBytes; } }

        /// <summary>
        /// Setting the same header twice keeps both entries here, and Send adds both values to the
        /// request; Unity's SetRequestHeader sets the header to the new value.
        /// </summary>
        public void SetRequestHeader(string name, string value) { _headers.Add(new KeyValuePair<string, string>(name, value)); }

        public string GetResponseHeader(string name)
        {
            Dictionary<string, string> headers = _responseHeaders;
            string value;
            return headers != null && headers.TryGetValue(name, out value) ? value : null;
        }

        // Starts the request and returns at once; the returned operation is done when the handler has had all the data.
        public AsyncOperation Send()
        {
            HttpRequestMessage message = new HttpRequestMessage(new HttpMethod(_method), _url);
            UploadHandlerRaw upload = uploadHandler as UploadHandlerRaw;
            if (upload != null)
            {
                message.Content = new ByteArrayContent(upload._data);
                if (!string.IsNullOrEmpty(upload.contentType))
                {
                    message.Content.Headers.TryAddWithoutValidation("Content-Type", upload.contentType);
                }
            }
            foreach (KeyValuePair<string, string> header in _headers)
            {
                if (!message.Headers.TryAddWithoutValidation(header.Key, header.Value) && message.Content != null)
                {
                    message.Content.Headers.Remove(header.Key);
                    message.Content.Headers.TryAddWithoutValidation(header.Key, header.Value);
                }
            }
            _operation = new AsyncOperation();
            Host.OnFrame += Pump;
            CancellationToken token = _cancel.Token;
            _fetch = Task.Run(() => Fetch(message, token));
            return _operation;
        }

        private async Task Fetch(HttpRequestMessage message, CancellationToken token)
        {
            try
            {
                using (HttpResponseMessage response = await _client.SendAsync(message, HttpCompletionOption.ResponseHeadersRead, token))
                {
                    Dictionary<string, string> headers = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
                    foreach (KeyValuePair<string, IEnumerable<string>> h in response.Headers)
                    {
                        headers[h.Key] = string.Join(", ", h.Value);
                    }
                    foreach (KeyValuePair<string, IEnumerable<string>> h in response.Content.Headers)
                    {
                        headers[h.Key] = string.Join(", ", h.Value);
                    }
                    _responseHeaders = headers;
                    using (Stream stream = await response.Content.ReadAsStreamAsync(token))
                    {
                        byte[] buffer = new byte[16384];
                        int read;
                        while ((read = await stream.ReadAsync(buffer, 0, buffer.Length, token)) > 0)
                        {
                            byte[] chunk = new byte[read];
                            Buffer.BlockCopy(buffer, 0, chunk, 0, read);
                            _chunks.Enqueue(chunk);
                        }
                    }
                }
            }
            catch (Exception e)
            {
                _workerError = e.Message;
            }
            _workerDone = true;
        }

        // Main thread, once per frame: hand the received chunks to the handler, then complete.
        // Game time runs faster than real time here, so a frame waits a little for the answer.
        private void Pump()
        {
            _fetch.Wait(FrameWaitMilliseconds);
            bool workerDone = _workerDone;
            byte[] chunk;
            while (_chunks.TryDequeue(out chunk))
            {
                _downloadedBytes += chunk.Length;
                if (downloadHandler != null && !downloadHandler.Receive(chunk))
                {
                    Finish("the download handler refused the data");
                    return;
                }
            }
            if (!workerDone)
            {
                return;
            }
            try
            {
                if (_workerError == null && downloadHandler != null)
                {
                    downloadHandler.Complete();
                }
            }
            finally
            {
                Finish(_workerError);
            }
        }

        private void Finish(string error)
        {
            Host.OnFrame -= Pump;
            _cancel.Cancel();
            if (error != null)
            {
                _isError = true;
                Host.Notice("UnityWebRequest: " + _method + " " + _url + " failed: " + error);
            }
            _operation.Complete();
        }

        public void Dispose()
        {
            Host.OnFrame -= Pump;
            _cancel.Cancel();
        }
    }

    public abstract class UploadHandler
    {
        public string contentType { get; set; }
    }

    public sealed class UploadHandlerRaw : UploadHandler
    {
        internal readonly byte[] _data;

        public UploadHandlerRaw(byte[] data)
        {
            _data = data;
        }
    }

    public abstract class DownloadHandler : IDisposable
    {
        public byte[] data { get { return GetData(); } }

        protected virtual byte[] GetData() { return null; }
        protected virtual bool ReceiveData(byte[] data, int dataLength) { return true; }
        protected virtual void CompleteContent() { }

        internal virtual bool Receive(byte[] chunk) { return ReceiveData(chunk, chunk.Length); }
        internal void Complete() { CompleteContent(); }

        /// <summary>
        /// Does nothing in this stub; Unity's Dispose releases the handler's native resources.
        /// </summary>
        public void Dispose() { }
    }

    public sealed class DownloadHandlerBuffer : DownloadHandler
    {
        private readonly MemoryStream _stream = new MemoryStream();

        protected override byte[] GetData() { return _stream.ToArray(); }

        protected override bool ReceiveData(byte[] data, int dataLength)
        {
            _stream.Write(data, 0, dataLength);
            return true;
        }
    }

    public class DownloadHandlerScript : DownloadHandler
    {
        private readonly byte[] _preallocatedBuffer;

        public DownloadHandlerScript(byte[] preallocatedBuffer)
        {
            _preallocatedBuffer = preallocatedBuffer;
        }

        // With a preallocated buffer the data comes through it, at most its length at a time.
        internal override bool Receive(byte[] chunk)
        {
            if (_preallocatedBuffer == null || _preallocatedBuffer.Length == 0)
            {
                return ReceiveData(chunk, chunk.Length);
            }
            for (int offset = 0; offset < chunk.Length; offset += _preallocatedBuffer.Length)
            {
                int length = Math.Min(_preallocatedBuffer.Length, chunk.Length - offset);
                Buffer.BlockCopy(chunk, offset, _preallocatedBuffer, 0, length);
                if (!ReceiveData(_preallocatedBuffer, length))
                {
                    return false;
                }
            }
            return true;
        }
    }
}
