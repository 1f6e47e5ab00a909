using System;

namespace weltarel.Michigan.Jlc.Pipe
{
    /// <summary>
    /// スレッドでのログ記録用イベントのパラメータ
    /// </summary>
    public class ThreadLogEventArgs : EventArgs
    {
        /// <summary>
        /// 処理結果状態を表すログ種別本体。
        /// </summary>
        public LogType LogType = LogType.Unknown;
        /// <summary>
        /// エラーコード。
        /// </summary>
        public int ErrCode;
        /// <summary>
        /// ログメッセージ
        /// </summary>
        public string Message = string.Empty;
        /// <summary>
        /// Exception情報。
        /// </summary>
        public Exception Exception;

        /// <summary>
        /// パラメータをクリアする。
        /// </summary>
        public ThreadLogEventArgs()
        {
            // The field initialisers already set these values; repeating them keeps this
            // constructor the one place that defines a cleared record.
            this.LogType = LogType.Unknown;
            this.ErrCode = ErrorCode.Success;
            this.Message = string.Empty;
            this.Exception = null;
        }
        /// <summary>
        /// ログ情報のパラメータを初期化する。
        /// </summary>
        /// <param name="logType">エラー種別</param>
        /// <param name="nCode">エラーコード</param>
        /// <param name="ex">例外</param>
        public ThreadLogEventArgs(LogType logType, int nCode, Exception ex)
        {
            this.LogType = logType;
            this.ErrCode = nCode;
            // A null exception leaves Message empty instead of null, so readers of Message need no
            // null check on this path.
            this.Message = (ex == null) ? string.Empty : ex.Message;
            this.Exception = ex;
        }
        /// <summary>
        /// ログ情報のパラメータを初期化する。
        /// </summary>
        /// <param name="logType">エラー種別</param>
        /// <param name="nCode">エラーコード</param>
        /// <param name="sMessage">ログメッセージ</param>
        public ThreadLogEventArgs(LogType logType, int nCode, string sMessage)
        {
            this.LogType = logType;
            this.ErrCode = nCode;
            // sMessage is stored as given, so a null argument leaves Message null even though the
            // default is an empty string.
            this.Message = sMessage;
            this.Exception = null;
        }
        /// <summary>
        /// ログ情報のパラメータを初期化する。
        /// </summary>
        /// <param name="logType">エラー種別</param>
        /// <param name="nCode">エラーコード</param>
        /// <param name="sMessage">ログメッセージ</param>
        /// <param name="ex">例外</param>
        public ThreadLogEventArgs(LogType logType, int nCode, string sMessage, Exception ex)
        {
            this.LogType = logType;
            this.ErrCode = nCode;
            this.Message = sMessage;
            this.Exception = ex;
        }
        /// <summary>
        /// 致命的エラー情報を設定したログ情報のパラメータを取得する。
        /// </summary>
        /// <param name="nCode">エラーコード</param>
        /// <param name="sMessage">ログメッセージ</param>
        /// <param name="ex">例外</param>
        public static ThreadLogEventArgs Fatal(int nCode, string sMessage, Exception ex)
        {
            // Fatal, Error and Warn keep the caller's message and exception as given; neither is
            // checked for null here.
            return new ThreadLogEventArgs(LogType.Fatal, nCode, sMessage, ex);
        }
        /// <summary>
        /// 致命的エラー情報を設定したログ情報のパラメータを取得する。
        /// </summary>
        /// <param name="nCode">エラーコード</param>
        /// <param name="ex">例外</param>
        public static ThreadLogEventArgs Fatal(int nCode, Exception ex)
        {
            // Unlike the message overload, the text is taken from ex.Message, and a null exception
            // gives an empty message rather than a throw.
            return new ThreadLogEventArgs(LogType.Fatal, nCode, ex);
        }
        /// <summary>
        /// エラー情報を設定したログ情報のパラメータを取得する。
        /// </summary>
        /// <param name="nCode">エラーコード</param>
        /// <param name="sMessage">ログメッセージ</param>
        /// <param name="ex">例外</param>
        public static ThreadLogEventArgs Error(int nCode, string sMessage, Exception ex)
        {
            return new ThreadLogEventArgs(LogType.Error, nCode, sMessage, ex);
        }
        /// <summary>
        /// エラー情報を設定したログ情報のパラメータを取得する。
        /// </summary>
        /// <param name="nCode">エラーコード</param>
        /// <param name="ex">例外</param>
        public static ThreadLogEventArgs Error(int nCode, Exception ex)
        {
            return new ThreadLogEventArgs(LogType.Error, nCode, ex);
        }
        /// <summary>
        /// Waring情報を設定したログ情報のパラメータを取得する。
        /// </summary>
        /// <param name="nCode">エラーコード</param>
        /// <param name="sMessage">ログメッセージ</param>
        /// <param name="ex">例外</param>
        public static ThreadLogEventArgs Warn(int nCode, string sMessage, Exception ex)
        {
            return new ThreadLogEventArgs(LogType.Warn, nCode, sMessage, ex);
        }
        /// <summary>
        /// Warning情報を設定したログ情報のパラメータを取得する。
        /// </summary>
        /// <param name="nCode">エラーコード</param>
        /// <param name="ex">例外</param>
        public static ThreadLogEventArgs Warn(int nCode, Exception ex)
        {
            return new ThreadLogEventArgs(LogType.Warn, nCode, ex);
        }
        /// <summary>
        /// Info情報を設定したログ情報のパラメータを取得する。
        /// </summary>
        /// <param name="sMessage">ログメッセージ</param>
        public static ThreadLogEventArgs Info(string sMessage)
        {
            // Info and Debug always carry error code 0 and no exception.
            return new ThreadLogEventArgs(LogType.Info, ErrorCode.Success, sMessage);
        }
        /// <summary>
        /// Debug情報を設定したログ情報のパラメータを取得する。
        /// </summary>
        /// <param name="sMessage">ログメッセージ</param>
        public static ThreadLogEventArgs Debug(string sMessage)
        {
            return new ThreadLogEventArgs(LogType.Debug, ErrorCode.Success, sMessage);
        }
    }
}
