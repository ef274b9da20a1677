using System;
using System.Collections.Generic;

namespace Project.Common
{
    /// <summary>
    /// NetworkHelper のリクエストオプション
    /// </summary>
    public class NetworkOption
    {
        /// <summary>追加するリクエストヘッダー</summary>
        public Dictionary<string, string> headers;
        /// <summary>通信・HTTPエラー時に呼ばれる</summary>
        public Action<IError> errorHandler;
    }
}
