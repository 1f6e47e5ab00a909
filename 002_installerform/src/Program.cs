using System;
using System.Windows.Forms;
using LK114_Utility;
using installerform.Properties;

namespace installerform
{
    static class Program
    {
        /// <summary>
        /// invoke.exe から起動される: インストール先フォルダ(InstForm)、ユーザー名、パスワード(空。本体は標準入力)、ドメイン
        /// </summary>
        [STAThread]
        static void Main(string[] args)
        {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);

            if (args.Length == 4)
            {
                // パスワードはコマンドラインに載せず、invoke.exe が標準入力で渡す
                args[2] = Console.In.ReadLine() ?? string.Empty;
                // インストーラ作成ツールが保存した設定(本体と同じフォルダ)
                InstFormSetting setting = LK114Utility.LoadInstFormSetting(Application.StartupPath);
                if (setting.UserInstallOperation == InstFormSetting.eUserInstallOperation.Auto)
                {
                    Application.Run(new ProgressForm(args, setting.PrinterKeyword));
                }
                else
                {
                    DriverForm driverForm = new DriverForm(args[0]);
                    // ドライバが 1 つのときは作成時にインストールを済ませて閉じている
                    if (!driverForm.IsDisposed)
                    {
                        Application.Run(driverForm);
                    }
                }
            }
            else
            {
                MessageBox.Show(Resources.Err_Message_DirectExecute, "LK-114_InstallTool"
                    , MessageBoxButtons.OK, MessageBoxIcon.Exclamation, MessageBoxDefaultButton.Button1);
            }
        }
    }
}
