using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Security;
using Microsoft.Win32;

namespace installerform
{
    /// <summary>
    /// フォーム共通の処理
    /// </summary>
    public static class Util
    {
        // インストール先フォルダのレジストリ値名(ManagerPort のセットアップが登録する)
        private const string REGISTRY_INSTALLDIR = "InstallDir";

        /// <summary>
        /// driverList.dll (インストーラ作成ツールが作る DriverList クラス)の値を取得する
        /// </summary>
        /// <param name="key">フィールド名</param>
        /// <param name="folder">driverList.dll のあるフォルダ</param>
        /// <returns>string, string[], long または long[]</returns>
        public static object DriverList(string key, string folder)
        {
            Assembly driverList = Assembly.LoadFrom(Path.Combine(folder, "driverList.dll"));
            return driverList.GetType("DriverList", true).GetField(key).GetValue(null);
        }

        /// <summary>
        /// ファイルが記録と異なるか(ないか、製品名、製品バージョン、サイズのいずれかが違う)
        /// </summary>
        public static bool IsDiff(string path, string productName, string productVersion, long size)
        {
            if (!File.Exists(path))
            {
                return true;
            }
            // バージョン情報のないファイルは空文字列で記録されている
            FileVersionInfo info = FileVersionInfo.GetVersionInfo(path);
            return (info.ProductName ?? string.Empty) != productName
                || (info.ProductVersion ?? string.Empty) != productVersion
                || new FileInfo(path).Length != size;
        }

        public static bool Is32bitOS()
        {
            return !Environment.Is64BitOperatingSystem;
        }

        /// <summary>
        /// インストーラを起動して終了を待つ
        /// </summary>
        public static void StartProcess(string path)
        {
            using (Process p = Process.Start(path))
            {
                p.WaitForExit();
            }
        }

        public static int StartProcessReturnExitCode(string path, string user, string password, string domain, string authExe)
        {
            return StartProcessReturnExitCodeWithArguments(path, user, password, domain, authExe, string.Empty);
        }

        /// <summary>
        /// auth.exe を指定ユーザーで起動し、インストーラを管理者として実行させる
        /// </summary>
        /// <returns>auth.exe の終了コード</returns>
        public static int StartProcessReturnExitCodeWithArguments(string path, string user, string password, string domain, string authExe, string arguments)
        {
            ProcessStartInfo startInfo = new ProcessStartInfo(authExe, "\"" + path + "\" \"" + arguments + "\"");
            startInfo.UseShellExecute = false;
            if (!string.IsNullOrEmpty(user))
            {
                SecureString securePassword = new SecureString();
                foreach (char c in password)
                {
                    securePassword.AppendChar(c);
                }
                startInfo.UserName = user;
                startInfo.Password = securePassword;
                startInfo.Domain = domain;
            }
            using (Process p = Process.Start(startInfo))
            {
                p.WaitForExit();
                return p.ExitCode;
            }
        }

        /// <summary>
        /// ManagerPort のインストール先フォルダ(末尾は区切り文字)
        /// </summary>
        public static string GetRegInstallDir()
        {
            using (RegistryKey key = Registry.LocalMachine.OpenSubKey(GenericSupport.REGISTRYKEY, false))
            {
                string dir = (string)key.GetValue(REGISTRY_INSTALLDIR);
                if (!dir.EndsWith(Path.DirectorySeparatorChar.ToString()))
                {
                    dir += Path.DirectorySeparatorChar;
                }
                return dir;
            }
        }
    }
}
