// Stand-in for BestHTTP's HTTPRequest, HTTPResponse, HTTPMethods, HTTPRequestStates and HTTPStatusCode: handed on to the UnityWebRequest stand-in (real HTTP through the player's host map).
using System;
using System.Collections;
using UnityEngine.Networking;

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
        readonly UnityWebRequest request;

        public HTTPRequest(Uri uri) { request = new UnityWebRequest(uri.OriginalString) { downloadHandler = new DownloadHandlerBuffer() }; }

        public HTTPMethods MethodType { get; set; } = HTTPMethods.Get;
        public byte[] RawData { get; set; }
        public bool DisableCache { get; set; } // nothing is cached here
        public HTTPRequestStates State { get; private set; } = HTTPRequestStates.Initial;
        public HTTPResponse Response { get; private set; }

        public void SetHeader(string name, string value) => request.SetRequestHeader(name, value);

        public HTTPRequest Send()
        {
            request.method = MethodType.ToString().ToUpperInvariant();
            if (RawData != null) request.uploadHandler = new UploadHandlerRaw(RawData);
            request.SendWebRequest();
            State = HTTPRequestStates.Processing;
            return this;
        }

        /// <summary>True while the request is under way; an answer with any status is Finished, no answer is Error.</summary>
        public bool MoveNext()
        {
            if (State != HTTPRequestStates.Processing) return false;
            if (!request.isDone) return true;
            if (request.result == UnityWebRequest.Result.ConnectionError) State = HTTPRequestStates.Error;
            else { Response = new HTTPResponse { StatusCode = (int)request.responseCode, Data = request.downloadHandler.data }; State = HTTPRequestStates.Finished; }
            return false;
        }

        public object Current => null;
        public void Reset() { }

        public void Dispose() => request.Dispose();
    }
}
