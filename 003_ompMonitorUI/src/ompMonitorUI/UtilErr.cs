namespace xUtility
{
    /// <summary>
    /// 最後に発生したエラーコードの管理
    /// </summary>
    public static class UtilErr
    {
        private static uint m_unLastError = 0;

        /// <summary>
        /// エラーコードの設定
        /// </summary>
        /// <param name="unErrCode">エラーコード(0:エラーなし)</param>
        public static void SetLastError(uint unErrCode)
        {
            m_unLastError = unErrCode;
        }

        /// <summary>
        /// 最後に設定されたエラーコードの取得
        /// </summary>
        /// <returns>エラーコード</returns>
        public static uint GetLastError()
        {
            return m_unLastError;
        }
    }
}
