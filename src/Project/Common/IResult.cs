using System.Collections.Generic;

namespace Project.Common
{
    /// <summary>
    /// 通信成功時の結果（NetworkHelper が返す）
    /// </summary>
    public interface IResult
    {
        /// <summary>レスポンスボディ</summary>
        string GetBody();
        /// <summary>レスポンスヘッダー</summary>
        Dictionary<string, string> GetHeader();
    }
}
