using System;
using System.IO;
using System.Text;

namespace Draviria.UMP.OMP.Util
{
    /// <summary>
    /// 日付ごとのログファイルへの書き込み
    /// </summary>
    public static class LogManage
    {
        /// <summary>
        /// true: 本ライブラリ専用のファイル名(ompServiceCtrl_yyyyMMdd.log)、false: プロセス名のファイル名
        /// </summary>
        public static bool IsOwn = false;

        /// <summary>
        /// ログファイルの保存日数(これより古いファイルは削除する)
        /// </summary>
        public static int DeleteLogFileDay = 10;

        private static object m_locker = new object();

        /// ------------------------------------------------------------------------------
        /// <summary>
        ///     Informationログを1行追記する</summary>
        /// <param name="nCode">
        ///     コード</param>
        /// <param name="sMessage">
        ///     出力文言</param>
        /// ------------------------------------------------------------------------------
        public static void WriteInfoLog(int nCode, string sMessage)
        {
            try
            {
                lock (m_locker)
                {
                    string sFolder = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Log");
                    Directory.CreateDirectory(sFolder);
                    string sPrefix = IsOwn ? "ompServiceCtrl" : AppDomain.CurrentDomain.FriendlyName;
                    DateTime tNow = DateTime.Now;
                    string sPath = Path.Combine(sFolder, string.Format("{0}_{1:yyyyMMdd}.log", sPrefix, tNow));

                    // その日の最初の書き込みで、保存日数を過ぎたファイルを削除
                    if (!File.Exists(sPath))
                    {
                        foreach (string sFile in Directory.GetFiles(sFolder, sPrefix + "_*.log"))
                        {
                            if (File.GetLastWriteTime(sFile) < tNow.AddDays(-DeleteLogFileDay))
                            {
                                File.Delete(sFile);
                            }
                        }
                    }

                    string sLine = string.Format("{0:yyyy/MM/dd HH:mm:ss.fff},Info,{1},{2}\r\n", tNow, nCode, sMessage);
                    File.AppendAllText(sPath, sLine, Encoding.UTF8);
                }
            }
            catch (Exception)
            {
                // ログの失敗で処理を止めない
            }
        }
    }
}
