/*
 * Appends one timestamped, comma-separated line per call to a single log file. WriteLog builds the
 * line, and WriteLogTofile creates the file if needed, then appends the line while holding a
 * machine-wide named mutex, so threads and processes using the same name take turns. WriteLog
 * reports any exception as a false return instead of throwing. The file path is static, so
 * changing it affects every later call.
 */
using System;
using System.IO;
using System.Text;
using System.Threading;

namespace ompMonitorUI
{
    /// <summary>
    /// sp1作業時のログ出力管理
    /// </summary>
    public static class Sp1LogManage
    {
        /// <summary>保存先ファイルパス</summary>
        private static string m_sFilePath = @"C:\ompMonitorui.log";

        /// <summary>書き込みフラグ falseの場合は何もしない</summary>
        private static bool m_bWriteFlag = true;

        /// <summary>
        /// 保存先ファイルパス
        /// </summary>
        public static string FilePath
        {
            get
            {
                return m_sFilePath;
            }
            // The new path applies at once to every thread's later writes.
            set
            {
                m_sFilePath = value;
            }
        }

        /// <summary>
        /// ログ書込
        /// </summary>
        /// <param name="sProc">実行プロセス</param>
        /// <param name="sResult">結果</param>
        /// <param name="sInfo">内容(独自フォーマット任意)</param>
        /// <returns>成功/失敗</returns>
        public static Boolean WriteLog(string sProc, string sResult, string sInfo)
        {
            string sLogStr;
            string sCurTime;

            try
            {
                if (m_bWriteFlag == false)
                {
                    //Writeフラグが立っていない場合は何もしない
                    return true;
                }

                sLogStr = string.Empty;
                sCurTime = GetCurrentTime();

                // The time part holds its own comma, so each line has five comma-separated fields;
                // for example "Init,<date>,09:05:03:007,OK,started".
                sLogStr = sProc + "," + sCurTime + "," + sResult + "," + sInfo;

                //ファイルに書込む
                WriteLogTofile(sLogStr);
            }
            catch (Exception)
            {
                return false;
            }

            return true;
        }

        /// <summary>ログ書込排他MUTEX文字</summary>
        private static string m_sUIlog = "Global\\OPMMonUI_UIlog";
        /// <summary>書込中のスレッドごとのMUTEX（他スレッドのハンドルを上書きしない）</summary>
        [ThreadStatic]
        private static Mutex m_MutexLog = null;

        /// <summary>
        /// ファイルに書き込む
        /// </summary>
        /// <param name="sLogLine">書込む文字列</param>
        private static void WriteLogTofile(string sLogLine)
        {
            FileStream fsLogFile = null;

            try
            {
                byte[] bWriteStr = null;

                // The file is created outside the mutex so that the FileMode.Open below can find
                // it.
                if (File.Exists(m_sFilePath) == false)
                {
                    //作成
                    fsLogFile = File.Create(m_sFilePath);
                    fsLogFile.Close();
                    fsLogFile.Dispose();
                }

                // 排他制御
                bool bSameAppFlag = false;
                // A name starting with Global\ refers to one mutex shared across sessions on the
                // machine; it is created unowned, so ownership comes only from WaitOne.
                m_MutexLog = new Mutex(false, m_sUIlog, out bSameAppFlag);
                if (m_MutexLog == null)
                {
                    return;
                }
                // The wait lasts up to 1500 ms. On timeout the line is dropped and the method
                // returns normally, so WriteLog still reports success.
                if (m_MutexLog.WaitOne(1500, false) == false)
                {
                    // 書き込みできないのでスキップ
                    m_MutexLog.Close();
                    return;
                }

                //URIは渡せない
                fsLogFile = new FileStream(m_sFilePath, FileMode.Open, FileAccess.Write);

                //改行
                sLogLine = sLogLine + "\r\n";

                // Encoding.UTF8.GetBytes emits no byte-order mark, so appended lines add only
                // text.
                bWriteStr = Encoding.UTF8.GetBytes(sLogLine);

                //一番最後から書込む
                fsLogFile.Seek(0, SeekOrigin.End);

                //ファイルに記入
                fsLogFile.Write(bWriteStr, 0, bWriteStr.Length);

                //念の為整理
                fsLogFile.Close();
                fsLogFile.Dispose();

                // 開放
                m_MutexLog.ReleaseMutex();
                // The file is closed before the mutex is released, so the next writer never opens
                // a file that is still being written.
                m_MutexLog.Close();

            }
            catch (Exception e)
            {
                //失敗した場合

                //このスレッドでは後始末しかしない。
                if (fsLogFile != null)
                {
                    fsLogFile.Close();
                    fsLogFile.Dispose();
                }

                // 開放
                if (m_MutexLog != null)
                {
                    m_MutexLog.ReleaseMutex();
                    m_MutexLog.Close();
                }


                // WriteLog catches this exception and returns false.
                throw e;
            }
        }

        /// <summary>
        /// 現在時刻を文字列の形式で取得
        /// </summary>
        /// <returns></returns>
        private static string GetCurrentTime()
        {
            string sCurTimeStr;
            DateTime dtCurrent;

            try
            {
                sCurTimeStr = string.Empty;
                dtCurrent = DateTime.Now;

                // Each part is zero-padded; for example 9:05:03 and 7 ms gives "09:05:03:007",
                // with a colon rather than a dot before the milliseconds.
                sCurTimeStr = string.Format(
                    "{0:d4}/{1:d2}/{2:d2},{3:d2}:{4:d2}:{5:d2}:{6:d3}",
                    dtCurrent.Year,
                    dtCurrent.Month,
                    dtCurrent.Day,
                    dtCurrent.Hour,
                    dtCurrent.Minute,
                    dtCurrent.Second,
                    dtCurrent.Millisecond);
            }
            catch (Exception e)
            {
                throw e;
            }

            return sCurTimeStr;
        }

    }
}
