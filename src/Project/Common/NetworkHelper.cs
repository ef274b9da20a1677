/*
 * Sends a JSON POST with UnityWebRequest as a coroutine and wraps the finished request in one
 * Response object that serves as both IResult and IError. The caller runs PostRequest as a
 * coroutine. When the request finishes, at most one of onResult or option.errorHandler runs, and a
 * null delegate is simply skipped. The request is disposed when the using block ends, so Response
 * copies every value it needs before that.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using UnityEngine.Networking;

namespace Project.Common
{
    /// <summary>
    /// UnityWebRequest による通信
    /// </summary>
    public static class NetworkHelper
    {
        /// <summary>
        /// body を JSON として POST する。成功（2xx）なら onResult、接続エラーやHTTPエラーなら option.errorHandler を呼ぶ
        /// </summary>
        public static IEnumerator PostRequest(string url, string body, Action<IResult> onResult, NetworkOption option = null)
        {
            using (var request = new UnityWebRequest(url, "POST"))
            {
                // A null body is sent as an empty payload, because GetBytes would throw on null.
                request.uploadHandler = new UploadHandlerRaw(Encoding.UTF8.GetBytes(body ?? ""));
                request.downloadHandler = new DownloadHandlerBuffer();
                request.SetRequestHeader("Content-Type", "application/json");
                if (option != null && option.headers != null)
                {
                    foreach (var header in option.headers)
                    {
                        request.SetRequestHeader(header.Key, header.Value);
                    }
                }

                yield return request.SendWebRequest();

                var response = new Response(request);
                // Any other result, such as ConnectionError or ProtocolError for an HTTP error
                // status, goes to errorHandler with the same Response.
                if (request.result == UnityWebRequest.Result.Success)
                {
                    onResult?.Invoke(response);
                }
                else
                {
                    option?.errorHandler?.Invoke(response);
                }
            }
        }

        /// <summary>
        /// 受け取った内容（成功・失敗どちらも）
        /// </summary>
        private class Response : IResult, IError
        {
            private readonly long statusCode;
            private readonly string body;
            private readonly string error;
            private readonly Dictionary<string, string> headers;

            public Response(UnityWebRequest request)
            {
                statusCode = request.responseCode;
                body = request.downloadHandler.text;
                error = request.error;
                headers = request.GetResponseHeaders() ?? new Dictionary<string, string>();
            }

            public string GetBody() { return body; }
            public Dictionary<string, string> GetHeader() { return headers; }
            public long GetStatusCode() { return statusCode; }
            /// <summary>
            /// When the server sent no body, such as a connection failure with status 0, this falls
            /// back to the request's error text.
            /// </summary>
            public string GetErrorBody() { return string.IsNullOrEmpty(body) ? error : body; }
        }
    }
}
