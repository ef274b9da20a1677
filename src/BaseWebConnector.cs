/*
 * Puts HTTP calls behind one abstract Request type. A caller builds a GET, POST, PUT or DELETE,
 * yields on Send as a coroutine until isDone, reads text, bytes, responseCode and error, and then
 * disposes it. DefaultRequest adapts UnityWebRequest. CustomRequest adapts CustomWebConnector,
 * which drives a BestHTTP request and copies its status code and body into its own fields once it
 * ends. The public static factories on the outer class build DefaultRequest instances. Headers
 * only take effect if they are set before Send starts.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using BestHTTP;

using UnityEngine;
using UnityEngine.Networking;

public class BaseWebConnector
{
    /// <summary>
    /// Common surface that both adapters implement; the result members describe the response only
    /// after Send has finished and isDone is true.
    /// </summary>
    public abstract class Request : IDisposable
    {
        public abstract string url { get; set; }
        public abstract bool isDone { get; }
        public abstract bool isError { get; }
        public abstract string text { get; }
        public abstract byte[] bytes { get; }

        public abstract string error { get; }
        public abstract long responseCode { get; }

        public abstract void Dispose();
        public abstract IEnumerator Send();

        public abstract void SetRequestHeader(string key, string value);
    }

    /// <summary>
    /// Adapter over UnityWebRequest; each factory wraps a fresh request and every member forwards
    /// to it.
    /// </summary>
    private class DefaultRequest : Request
    {
        private UnityWebRequest m_Request = null;

        public static Request Get(string uri)
        {
            return new DefaultRequest { m_Request = UnityWebRequest.Get(uri) };
        }

        public static Request Post(string uri, byte[] postData)
        {
            // The raw bytes go up unchanged, and a buffer download handler is attached so text and
            // bytes can be read after the call.
            var req = new UnityWebRequest(uri, "POST");
            req.uploadHandler = new UploadHandlerRaw(postData);
            req.downloadHandler = new DownloadHandlerBuffer();
            return new DefaultRequest { m_Request = req };
        }

        public static Request Post(string uri, WWWForm form)
        {
            return new DefaultRequest { m_Request = UnityWebRequest.Post(uri, form) };
        }

        public static Request Put(string uri, byte[] bodyData)
        {
            // A null or empty body falls back to sending the literal text body, so a PUT built
            // here always carries a payload.
            if (bodyData != null && bodyData.Length > 0)
            {
                return new DefaultRequest { m_Request = UnityWebRequest.Put(uri, bodyData) };
            }

            return new DefaultRequest { m_Request = UnityWebRequest.Put(uri, "body") };
        }

        public static Request Delete(string uri)
        {
            var req = UnityWebRequest.Delete(uri);
            // UnityWebRequest.Delete sets no download handler, so one is added here; without it,
            // text and bytes would read from a null handler.
            req.downloadHandler = new DownloadHandlerBuffer();
            return new DefaultRequest { m_Request = req };
        }

        public override string url
        {
            get { return m_Request.url; }
            set { m_Request.url = value; }
        }

        public override bool isDone
        {
            get { return m_Request.isDone; }
        }

        public override bool isError
        {
            // Only a connection failure counts as an error here. An HTTP error status such as 404
            // or 500 leaves isError false, so callers must also check responseCode.
            get { return m_Request.result == UnityWebRequest.Result.ConnectionError; }
        }

        public override string text
        {
            // Reads from the download handler; every factory in this class ends up with one,
            // either from Unity's helpers or attached by hand.
            get { return m_Request.downloadHandler.text; }
        }

        public override byte[] bytes
        {
            get { return m_Request.downloadHandler.data; }
        }

        public override string error
        {
            get { return m_Request.error; }
        }

        public override long responseCode
        {
            get
            {
                return m_Request.responseCode;
            }
        }

        /// <summary>
        /// Releases the underlying UnityWebRequest; read text and bytes before this, since they
        /// come from its download handler.
        /// </summary>
        public override void Dispose()
        {
            if (m_Request != null)
            {
                m_Request.Dispose();
            }
        }

        /// <summary>
        /// Starts the request and yields once per frame until Unity marks it done, so it must run
        /// as a coroutine before results are read.
        /// </summary>
        public override IEnumerator Send()
        {
            var req = m_Request.SendWebRequest();
            while (!req.isDone)
            {
                yield return null;
            }
        }

        public override void SetRequestHeader(string key, string value)
        {
            m_Request.SetRequestHeader(key, value);
        }
    }

    /// <summary>
    /// Adapter over CustomWebConnector; its members map onto that class's own names (uri,
    /// responseText, responseData, httpStatusCode, SetHeader).
    /// </summary>
    private class CustomRequest : Request
    {
        private CustomWebConnector m_Request = null;

        public static Request Get(string uri)
        {
            return new CustomRequest { m_Request = CustomWebConnector.Get(uri) };
        }

        public static Request Post(string uri, byte[] postData)
        {
            return new CustomRequest { m_Request = CustomWebConnector.Post(uri, postData) };
        }

        public static Request Post(string uri, WWWForm form)
        {
            // The form's encoded body and its headers, including its content type, are copied
            // over, since CustomWebConnector takes only raw bytes.
            var req = CustomWebConnector.Post(uri, form.data);
            req.SetHeaders(form.headers);
            return new CustomRequest { m_Request = req };
        }

        public static Request Put(string uri, byte[] bodyData)
        {
            return new CustomRequest { m_Request = CustomWebConnector.Put(uri, bodyData) };
        }

        public static Request Delete(string uri)
        {
            return new CustomRequest { m_Request = CustomWebConnector.Delete(uri) };
        }

        public override string url
        {
            get { return m_Request.uri; }
            set { m_Request.uri = value; }
        }

        public override bool isDone
        {
            get { return m_Request.isDone; }
        }

        public override bool isError
        {
            get { return m_Request.isError; }
        }

        public override string text
        {
            get { return m_Request.responseText; }
        }

        public override byte[] bytes
        {
            get { return m_Request.responseData; }
        }

        public override string error
        {
            get { return m_Request.error; }
        }

        public override long responseCode
        {
            get { return m_Request.httpStatusCode; }
        }

        public override void Dispose()
        {
            m_Request.Dispose();
        }

        public override IEnumerator Send()
        {
            // Yields the inner coroutine, so the caller resumes only after CustomWebConnector.Send
            // has finished.
            yield return m_Request.Send();
        }

        public override void SetRequestHeader(string key, string value)
        {
            m_Request.SetHeader(key, value);
        }
    }

    /// <summary>
    /// BestHttpを使用したWebAPI通信用Class
    /// </summary>
    public class CustomWebConnector : IDisposable
    {
        /// <summary>
        /// Order matters: isDone treats every value at or past Finished as done, so Error also
        /// counts as done; any new state must be placed with that comparison in mind.
        /// </summary>
        private enum ConnectStatus
        {
            None,
            Connect,
            Finished,
            Error,
        }

        /// <summary>
        /// The HTTP verb as text; Send maps it onto BestHTTP's method type.
        /// </summary>
        private string m_Method = default;
        // リクエストURL
        private string m_Uri = default;
        // POSTデータ
        private byte[] m_PostData = default;
        // POSTデータContentType
        private string m_ContentType = default;
        // 接続ステータス
        private ConnectStatus m_ConnectStatus = default;
        // HttpResponseCode
        private int m_HttpStatusCode = default;
        // 応答データ
        private byte[] m_ResponseData = default;
        // 応答文字列
        private string m_ResponseText = default;

        /// <summary>
        /// The in-flight BestHTTP request; it is cleared once a response has been copied, so
        /// Dispose only acts on a request that is still running or got no response.
        /// </summary>
        private HTTPRequest m_Request = default;

        /// <summary>
        /// Headers kept in insertion order with unique keys; they are copied onto the BestHTTP
        /// request when Send starts.
        /// </summary>
        private List<KeyValuePair<string, string>> m_Header = new List<KeyValuePair<string, string>>();


        public string uri
        {
            get { return m_Uri; }
            set { m_Uri = value; }
        }

        public byte[] responseData
        {
            get
            {
                return m_ResponseData;
            }
        }

        public string responseText
        {
            get
            {
                // Decoded from the body as UTF-8 on first read and cached; with no body the
                // property returns an empty string rather than null.
                if (m_ResponseText == null && m_ResponseData != null)
                {
                    m_ResponseText = Encoding.UTF8.GetString(m_ResponseData);
                }
                return m_ResponseText ?? "";
            }
        }

        public string error
        {
            get
            {
                // Outside the Error state this is null; in it, the error text is the response
                // body, which may be empty.
                if (!isError)
                {
                    return null;
                }
                return responseText;
            }
        }

        /// <summary>
        /// 通信完了フラグ
        /// </summary>
        public bool isDone
        {
            get { return m_ConnectStatus >= ConnectStatus.Finished; }
        }

        /// <summary>
        /// エラーフラグ
        /// </summary>
        public bool isError
        {
            get { return m_ConnectStatus == ConnectStatus.Error; }
        }

        public int httpStatusCode
        {
            get { return m_HttpStatusCode; }
        }

        private CustomWebConnector(string method, string uri)
        {
            m_Method = method;
            m_Uri = uri;
        }

        private CustomWebConnector(string method, string uri, byte[] postData)
        {
            m_Method = method;
            m_Uri = uri;
            m_PostData = postData;
        }

        /// <summary>
        /// GetのHTTPリクエストインスタンス生成
        /// </summary>
        /// <param name="uri"> 接続先URL </param>
        /// <returns> HttpRequestインスタンス </returns>
        public static CustomWebConnector Get(string uri)
        {
            return new CustomWebConnector("GET", uri);
        }

        /// <summary>
        /// PostのHttpリクエストインスタンス生成
        /// </summary>
        /// <param name="uri"> 接続先URL </param>
        /// <param name="postData"> POSTデータ </param>
        /// <returns> HttpRequestインスタンス </returns>
        public static CustomWebConnector Post(string uri, byte[] postData)
        {
            return new CustomWebConnector("POST", uri, postData);
        }

        /// <summary>
        /// PutのHttpリクエストインスタンス生成
        /// </summary>
        public static CustomWebConnector Put(string uri, byte[] postData)
        {
            return new CustomWebConnector("PUT", uri, postData);
        }

        public static CustomWebConnector Delete(string uri)
        {
            return new CustomWebConnector("DELETE", uri);
        }

        /// <summary>
        /// Postデータのフォーマットを指定
        /// </summary>
        /// <param name="contentType"> フォーマットの指定 </param>
        /// <returns> インスタンスの参照 </returns>
        public CustomWebConnector SetContentType(string contentType)
        {
            m_ContentType = contentType;
            return this;
        }

        /// <summary>
        /// ヘッダー情報を設定する
        /// </summary>
        public CustomWebConnector SetHeader(string key, string value)
        {
            // The key match is exact and case-sensitive; an existing entry is replaced in place
            // and keeps its position, otherwise the pair is appended.
            int i = m_Header.FindIndex(o => o.Key == key);
            if (i != -1)
            {
                m_Header[i] = new KeyValuePair<string, string>(key, value);
            }
            else
            {
                m_Header.Add(new KeyValuePair<string, string>(key, value));
            }

            return this;
        }

        public CustomWebConnector SetHeaders(IDictionary<string, string> keyValues)
        {
            foreach (var kv in keyValues)
            {
                SetHeader(kv.Key, kv.Value);
            }
            return this;
        }

        /// <summary>
        /// Returns defaultValue when no header with exactly this key has been set.
        /// </summary>
        public string GetHeader(string key, string defaultValue = null)
        {
            int i = m_Header.FindIndex(o => o.Key == key);
            if (i != -1)
            {
                return m_Header[i].Value;
            }

            return defaultValue;
        }

        public IEnumerator Send()
        {
            // Only the first call performs the request. A call made while it runs waits in the
            // loop below, and a call after it has ended returns at once without resending.
            if (m_ConnectStatus == ConnectStatus.None)
            {
                m_ConnectStatus = ConnectStatus.Connect;

                // The request is also kept in m_Request so Dispose can release it while it is
                // still in flight.
                var req = m_Request = new HTTPRequest(new Uri(m_Uri));

                req.DisableCache = true;

                switch (m_Method)
                {
                    case "GET":
                        req.MethodType = HTTPMethods.Get;
                        break;
                    case "POST":
                        req.MethodType = HTTPMethods.Post;
                        break;
                    case "PUT":
                        req.MethodType = HTTPMethods.Put;
                        break;
                    case "DELETE":
                        req.MethodType = HTTPMethods.Delete;
                        break;
                }

                foreach (var h in m_Header)
                {
                    req.SetHeader(h.Key, h.Value);
                }

                // RawData is null for GET and DELETE, so those are sent without a body.
                req.RawData = m_PostData;

                // Yielding the BestHTTP request suspends this coroutine until the request ends.
                yield return req.Send();

                var res = req.Response;
                // Response is null when no reply arrived, for example on a connection failure;
                // then the status code stays 0 and the body stays null.
                if (res != null)
                {
                    m_HttpStatusCode = res.StatusCode;
                    m_ResponseData = res.Data;
                    m_Request = null;
                }

                // Only BestHTTP's Finished state maps to Finished, and every other end state
                // becomes Error. A finished reply with an HTTP error code still counts as
                // Finished, so isError stays false for it.
                m_ConnectStatus = req.State == HTTPRequestStates.Finished ? ConnectStatus.Finished : ConnectStatus.Error;
                req.Dispose();
            }

            while (m_ConnectStatus == ConnectStatus.Connect)
            {
                yield return null;
            }
        }

        public void Dispose()
        {
            if (m_Request != null)
            {
                m_Request.Dispose();
                m_Request = null;
            }
        }
    }

    /// <summary>
    /// Each public factory builds a UnityWebRequest-backed DefaultRequest; the caller owns the
    /// result and must dispose it.
    /// </summary>
    public static Request Get(string uri)
    {
        return DefaultRequest.Get(uri);
    }

    public static Request Post(string uri, WWWForm form)
    {
        return DefaultRequest.Post(uri, form);
    }

    public static Request Post(string uri, byte[] postData)
    {
        return DefaultRequest.Post(uri, postData);
    }

    public static Request Put(string uri, byte[] postData)
    {
        return DefaultRequest.Put(uri, postData);
    }

    public static Request Delete(string uri)
    {
        return DefaultRequest.Delete(uri);
    }
}
