namespace Project.Common
{
    /// <summary>
    /// デバッグ用のメモリ使用量
    /// </summary>
    public static class DebugMemory
    {
        /// <summary>
        /// 使用中のヒープ（MB）
        /// </summary>
        public static float GetMemory()
        {
            return System.GC.GetTotalMemory(false) / 1024f / 1024f;
        }
    }
}
