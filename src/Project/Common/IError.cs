namespace Project.Common
{
    /// <summary>
    /// 通信失敗時の内容（NetworkHelper が返す）
    /// </summary>
    public interface IError
    {
        /// <summary>HTTPステータスコード（接続できなかった場合は 0）</summary>
        long GetStatusCode();
        /// <summary>エラー時のレスポンスボディ（ない場合はエラー文）</summary>
        string GetErrorBody();
    }
}
