// Stand-in for BestHTTP's HTTPRequest, HTTPResponse, HTTPMethods, HTTPRequestStates and HTTPStatusCode: real HTTP over HttpClient, through the player's host map.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

namespace BestHTTP
{
    public enum HTTPMethods { Get, Post, Put, Delete }

    public enum HTTPRequestStates { Initial, Processing, Finished, Error }

    /// <summary>Only named by a using alias in src.</summary>
    public static class HTTPStatusCode { }

    public class HTTPResponse
    {
        public int StatusCode { get; internal set; }
        public byte[] Data { get; internal set; }
    }

    /// <summary>Send() starts the request; the request itself is the enumerator a coroutine waits on until it is done.</summary>
    public class HTTPRequest : IEnumerator, IDisposable
    {
        static readonly HttpClient Client = new HttpClient();

        readonly List<KeyValuePair<string, string>> headers = new List<KeyValuePair<string, string>>();
        readonly CancellationTokenSource cancel = new CancellationTokenSource();
        Task<HTTPResponse> task;

        readonly Uri uri;

        public HTTPRequest(Uri uri) { this.uri = uri; }

        public HTTPMethods MethodType { get; set; } = HTTPMethods.Get;
        public byte[] RawData { get; set; }
        public bool DisableCache { get; set; } // nothing is cached here
        public HTTPRequestStates State { get; private set; } = HTTPRequestStates.Initial;
        public HTTPResponse Response { get; private set; }

        public void SetHeader(string name, string value)
        {
            headers.RemoveAll(h => string.Equals(h.Key, name, StringComparison.OrdinalIgnoreCase));
            headers.Add(new KeyValuePair<string, string>(name, value));
        }

        public HTTPRequest Send()
        {
            var message = new HttpRequestMessage(new HttpMethod(MethodType.ToString().ToUpperInvariant()), StubHost.Settings.MapUri(uri));
            if (RawData != null) message.Content = new ByteArrayContent(RawData);
            foreach (var h in headers)
                if (!message.Headers.TryAddWithoutValidation(h.Key, h.Value)) message.Content?.Headers.TryAddWithoutValidation(h.Key, h.Value);
            State = HTTPRequestStates.Processing;
            task = Run(message, cancel.Token);
            StubHost.Engine.Track(task); // the frame loop waits for it, so the reply comes the next frame
            return this;
        }

        static async Task<HTTPResponse> Run(HttpRequestMessage message, CancellationToken token)
        {
            using (message)
            using (var reply = await Client.SendAsync(message, token).ConfigureAwait(false))
                return new HTTPResponse { StatusCode = (int)reply.StatusCode, Data = await reply.Content.ReadAsByteArrayAsync(token).ConfigureAwait(false) };
        }

        /// <summary>True while the request is under way; the outcome is taken on the caller's (main) thread.</summary>
        public bool MoveNext()
        {
            if (task == null || State != HTTPRequestStates.Processing) return false;
            if (!task.IsCompleted) return true;
            if (task.Status == TaskStatus.RanToCompletion) { Response = task.Result; State = HTTPRequestStates.Finished; }
            else State = HTTPRequestStates.Error;
            return false;
        }

        public object Current => null;
        public void Reset() { }

        public void Dispose()
        {
            cancel.Cancel();
            cancel.Dispose();
        }
    }
}
