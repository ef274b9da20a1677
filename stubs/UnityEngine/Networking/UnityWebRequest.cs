// Stand-in for UnityEngine.Networking.UnityWebRequest: real HTTP over HttpClient (file:// read from disk); named hosts go through the player's host map; completes on the frame loop.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;
using StubHost;

namespace UnityEngine.Networking
{
    public class UnityWebRequest : IDisposable
    {
        /// <summary>
        /// Unity's Result also has DataProcessingError; this stub never reports a download handler
        /// failure as a result.
        /// </summary>
        public enum Result { InProgress, Success, ConnectionError, ProtocolError }

        static readonly HttpClient client = new HttpClient { Timeout = Timeout.InfiniteTimeSpan };
        readonly List<KeyValuePair<string, string>> headers = new List<KeyValuePair<string, string>>();
        CancellationTokenSource cancel;
        UnityWebRequestAsyncOperation operation;
        volatile float progress;   // written by the transfer task
        volatile bool aborted;

        public string url { get; set; }
        /// <summary>
        /// In Unity, method is a public property that callers can set; here it is an internal
        /// field, so outside code can set it only through a constructor.
        /// </summary>
        internal string method = "GET";   // set by the BestHTTP stand-in
        /// <summary>Seconds; 0 waits for ever.</summary>
        public int timeout { get; set; }
        public UploadHandler uploadHandler { get; set; }
        public DownloadHandler downloadHandler { get; set; }
        public bool isDone { get; private set; }
        public Result result { get; private set; } = Result.InProgress;
        public string error { get; private set; }
        public long responseCode { get; private set; }
        public float downloadProgress => isDone ? 1f : progress;
        public ulong downloadedBytes { get; private set; }
        Dictionary<string, string> responseHeaders;

        public UnityWebRequest() { }
        public UnityWebRequest(string url) { this.url = url; }
        public UnityWebRequest(string url, string method) { this.url = url; this.method = method; }

        public static UnityWebRequest Get(string uri) => new UnityWebRequest(uri, "GET") { downloadHandler = new DownloadHandlerBuffer() };
        public static UnityWebRequest Delete(string uri) => new UnityWebRequest(uri, "DELETE");
        public static UnityWebRequest Put(string uri, byte[] bodyData) =>
            new UnityWebRequest(uri, "PUT") { uploadHandler = new UploadHandlerRaw(bodyData), downloadHandler = new DownloadHandlerBuffer() };
        public static UnityWebRequest Put(string uri, string bodyData) => Put(uri, System.Text.Encoding.UTF8.GetBytes(bodyData));
        public static UnityWebRequest Post(string uri, WWWForm formData)
        {
            var req = new UnityWebRequest(uri, "POST") { downloadHandler = new DownloadHandlerBuffer() };
            byte[] data = formData.data;
            if (data.Length > 0) req.uploadHandler = new UploadHandlerRaw(data) { contentType = formData.headers["Content-Type"] };
            return req;
        }

        /// <summary>
        /// Unity rejects a null or empty header name; this stub stores any pair, and a repeated
        /// name is stored again and sent as one more value.
        /// </summary>
        public void SetRequestHeader(string name, string value) => headers.Add(new KeyValuePair<string, string>(name, value));

        public UnityWebRequestAsyncOperation SendWebRequest()
        {
            if (operation != null) throw new InvalidOperationException("UnityWebRequest has already been sent; its fields cannot be altered");
            operation = new UnityWebRequestAsyncOperation(this);
            cancel = new CancellationTokenSource();
            if (timeout > 0) cancel.CancelAfter(TimeSpan.FromSeconds(timeout));
            var token = cancel.Token;
            // The frame loop waits for the transfer at the end of this frame; the result lands at the start of the next.
            Engine.Track(Task.Run(() => Transfer(token)).ContinueWith(t => Engine.Post(() => Finish(t.Result))));
            return operation;
        }

        public void Abort()
        {
            if (operation == null || isDone) return;
            aborted = true;
            cancel.Cancel();
        }

        /// <summary>
        /// Unity's Dispose also disposes the upload and download handlers by default; this stub
        /// only aborts a transfer that is still running.
        /// </summary>
        public void Dispose()
        {
            if (operation != null && !isDone) Abort();
        }

        /// <summary>The response's headers, or null before a response came.</summary>
        public Dictionary<string, string> GetResponseHeaders() => responseHeaders;

        sealed class Outcome { public long code; public string error; public string reason; public byte[] body; public Dictionary<string, string> headers; }

        async Task<Outcome> Transfer(CancellationToken token)
        {
            var o = new Outcome();
            try
            {
                var uri = new Uri(url);
                if (uri.IsFile)
                {
                    if (!File.Exists(uri.LocalPath)) { o.error = "Cannot connect to destination host"; return o; }
                    o.body = await File.ReadAllBytesAsync(uri.LocalPath, token);
                    return o;
                }
                using var msg = new HttpRequestMessage(new HttpMethod(method), Settings.MapUri(uri));
                if (uploadHandler?.data != null)
                {
                    msg.Content = new ByteArrayContent(uploadHandler.data);
                    msg.Content.Headers.TryAddWithoutValidation("Content-Type", uploadHandler.contentType ?? "application/octet-stream");
                }
                foreach (var h in headers)
                {
                    if (!msg.Headers.TryAddWithoutValidation(h.Key, h.Value))
                    {
                        // A content header (Content-Type...) goes on the body.
                        msg.Content ??= new ByteArrayContent(Array.Empty<byte>());
                        msg.Content.Headers.Remove(h.Key);
                        msg.Content.Headers.TryAddWithoutValidation(h.Key, h.Value);
                    }
                }
                using var resp = await client.SendAsync(msg, HttpCompletionOption.ResponseHeadersRead, token);
                o.code = (int)resp.StatusCode;
                o.reason = resp.ReasonPhrase;
                o.headers = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
                foreach (var h in resp.Headers.Concat(resp.Content.Headers)) o.headers[h.Key] = string.Join(", ", h.Value);
                long total = resp.Content.Headers.ContentLength ?? -1;
                using var stream = await resp.Content.ReadAsStreamAsync(token);
                var buffer = new MemoryStream();
                var chunk = new byte[81920];
                int n;
                while ((n = await stream.ReadAsync(chunk, 0, chunk.Length, token)) > 0)
                {
                    buffer.Write(chunk, 0, n);
                    if (total > 0) progress = Math.Min(1f, (float)buffer.Length / total);
                }
                o.body = buffer.ToArray();
            }
            catch (OperationCanceledException) { o.code = 0; o.error = aborted ? "Request aborted" : "Request timeout"; }
            catch (HttpRequestException e) when (e.InnerException is SocketException se)
            {
                o.error = se.SocketErrorCode == SocketError.HostNotFound || se.SocketErrorCode == SocketError.NoData || se.SocketErrorCode == SocketError.TryAgain
                    ? "Cannot resolve destination host" : "Cannot connect to destination host";
            }
            catch (HttpRequestException e) when (e.InnerException is System.Security.Authentication.AuthenticationException) { o.error = "Unable to complete SSL connection"; }
            catch (HttpRequestException) { o.error = "Cannot connect to destination host"; }
            catch (UriFormatException) { o.error = "Cannot resolve destination host"; }
            catch (IOException) { o.error = o.code != 0 ? "Received no data in response" : "Cannot connect to destination host"; }
            catch (Exception) { o.error = "Unknown Error"; }
            return o;
        }

        void Finish(Outcome o)
        {
            responseCode = o.code;
            responseHeaders = o.headers;
            downloadedBytes = (ulong)(o.body?.Length ?? 0);
            if (o.error != null) { result = Result.ConnectionError; error = o.error; }
            else if (o.code >= 400) { result = Result.ProtocolError; error = $"HTTP/1.1 {o.code} {o.reason}"; }
            else result = Result.Success;
            if (o.body != null && o.error == null) downloadHandler?.Receive(o.body);
            isDone = true;
            operation.Complete();
        }
    }

    public class UnityWebRequestAsyncOperation : AsyncOperation
    {
        internal UnityWebRequestAsyncOperation(UnityWebRequest request) { webRequest = request; }
        /// <summary>
        /// In Unity, webRequest is public; here it is internal.
        /// </summary>
        internal UnityWebRequest webRequest { get; }
    }
}
