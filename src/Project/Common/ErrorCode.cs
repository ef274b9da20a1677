/*
 * Defines result codes in which Success equals the server's success code, which makes NET_ERROR
 * that value plus one. An extension method logs a code with its message and opens an error popup.
 */
using UnityEngine;

namespace Project.Common
{
    /// <summary>
    /// 処理結果の種類。Success はサーバの成功コード（WebApiManager.ResponseCode.SUCCESSFUL）と同じ値
    /// </summary>
    public enum ErrorCode
    {
        Success = (int)WebApiManager.ResponseCode.SUCCESSFUL,
        NET_ERROR,
    }

    public static class ErrorCodeExtension
    {
        /// <summary>
        /// エラーをログに残し、エラーポップアップで通知する（閉じると解放）
        /// </summary>
        public static void Throw(this ErrorCode code, string message)
        {
            Debug.LogError(code + ": " + message);
            PopupManager.ShowErrorPopup(message, PopupManager.ReleasePopup);
        }
    }
}
