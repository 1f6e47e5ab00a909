using System;
using System.Globalization;
using System.IO;
using System.Threading;
using System.Windows.Forms;

namespace ompMonitorUI
{
    /// <summary>
    /// 印刷ジョブごとにポートモニタから起動される
    /// </summary>
    internal static class Program
    {
        /// <summary>
        /// メイン
        /// </summary>
        /// <param name="args">パイプ名、Mutex名(Ready用)、Mutex名(Cancel用)、ジョブ番号</param>
        [STAThread]
        static void Main(string[] args)
        {
            // ポートの設定(UserSetting.xml)は実行フォルダの DeviceInfo にある
            StdUtil.SetUserDataPath(Path.Combine(StdUtil.GetExecuteFolder(), "DeviceInfo"));
            SetLoaclCulture();

            PortControl portControl = new PortControl();
            if (portControl.CreatePipe(args[0], args[1], args[2], uint.Parse(args[3])))
            {
                // 送信が終わるまでメッセージループを回す
                while (portControl.Sendring)
                {
                    Application.DoEvents();
                    Thread.Sleep(10);
                }
            }
            portControl.ClosePipe();
        }

        /// <summary>
        /// スレッドの表示言語をレジストリの言語に合わせる
        /// </summary>
        public static void SetLoaclCulture()
        {
            string sLanguage = StdUtil.GetRegistryValueLanguage();
            if (sLanguage != String.Empty)
            {
                Thread.CurrentThread.CurrentUICulture = new CultureInfo(sLanguage);
            }
        }
    }
}
