/*
 * Drives the installer-creation form the way a user would and checks the install folder it
 * produces. Workspace lays out a fresh temporary folder: InstForm with its assemblies, a Setup.exe
 * copy under both LK-114_ManagerPort\32bit and 64bit, and numbered driverN.exe copies. Open shows
 * the form pointed at that folder, and Create fills every field, adds drivers through the file
 * dialog that DialogAnswerer answers, clicks create and returns the one LK-114_InstallTool_*
 * folder. The tests compare the answerer's Messages with the exact texts, read the generated
 * settings files, and read driverList.dll through DriverList in a separate AppDomain that is
 * unloaded afterwards.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using installercreate;
using Xunit;

namespace LK114.Tests
{
    /// <summary>
    /// 001 インストーラ作成ツールを利用者と同じ手順で操作する(ダイアログは DialogAnswerer が答える)
    /// </summary>
    internal static class InstallTool
    {
        /// <summary>
        /// The test output folder that supplies every copied file, including the Setup.exe used for
        /// both the ManagerPort setup and each driver.
        /// </summary>
        public static string Bin { get { return AppDomain.CurrentDomain.BaseDirectory; } }

        /// <summary>作成ツールの作業フォルダ: InstForm (InstForm.exe と LK-114_ManagerPort\32bit,64bit\Setup.exe) と drivers\driverN.exe</summary>
        public static string Workspace(int drivers)
        {
            // Each call gets its own GUID-named folder, so tests never find the output of another
            // test's workspace.
            string work = Path.Combine(Path.GetTempPath(), "lk114-" + Guid.NewGuid().ToString("N"));
            // Both bitness folders receive Setup.exe; the refusal test deletes only the 64bit copy
            // to get the missing-Setup message.
            foreach (string bits in new[] { "32bit", "64bit" })
            {
                string dir = Path.Combine(work, "InstForm", "LK-114_ManagerPort", bits);
                Directory.CreateDirectory(dir);
                File.Copy(Path.Combine(Bin, "Setup.exe"), Path.Combine(dir, "Setup.exe"));
            }
            foreach (string file in new[] { "InstForm.exe", "InstForm.exe.config", "LK114_Utility.dll", "System.Resources.Extensions.dll",
                "System.Memory.dll", "System.Buffers.dll", "System.Numerics.Vectors.dll", "System.Runtime.CompilerServices.Unsafe.dll" })
            {
                File.Copy(Path.Combine(Bin, file), Path.Combine(work, "InstForm", file));
            }
            Directory.CreateDirectory(Path.Combine(work, "drivers"));
            // Drivers are numbered from 1, so Workspace(2) makes driver1.exe and driver2.exe, and
            // Workspace(0) leaves the drivers folder empty.
            for (int i = 1; i <= drivers; i++)
            {
                File.Copy(Path.Combine(Bin, "Setup.exe"), Driver(work, i));
            }
            return work;
        }

        /// <summary>
        /// Used both to create the files and to add them in the form, so both sides agree on names;
        /// for example, i = 2 gives &lt;work&gt;\drivers\driver2.exe.
        /// </summary>
        public static string Driver(string work, int i)
        {
            return Path.Combine(work, "drivers", "driver" + i + ".exe");
        }

        /// <summary>作業フォルダをカレントとして作成ツールの画面を開く</summary>
        public static InstallerCreateForm Open(string work)
        {
            InstallerCreateForm form = new InstallerCreateForm();
            // The private instance field thisDirectory is set by reflection before Show, so the
            // form works against the workspace. If the field is renamed, GetField returns null and
            // this line throws.
            typeof(InstallerCreateForm).GetField("thisDirectory", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).SetValue(form, work);
            form.Show();
            return form;
        }

        public static T Get<T>(InstallerCreateForm form, string name)
        {
            // Controls are looked up by their designer field names, so a renamed control breaks
            // the lookup instead of the assertion.
            return UI.Field<T>(form, name);
        }

        public static void Add(InstallerCreateForm form, DialogAnswerer answerer, string file)
        {
            // The dialog and the path must be set before PerformClick, because the click is what
            // opens the dialog that the answerer fills in.
            answerer.FileDialog = Get<OpenFileDialog>(form, "openFileDialog1");
            answerer.FileName = file;
            Get<Button>(form, "buttonDriverAdd").PerformClick();
        }

        /// <summary>1台目 127.0.0.1:port でインストールフォルダを作る(password があればユーザー installer で)</summary>
        public static string Create(string work, bool auto, string keyword, int drivers, int port = 9100, string password = null, bool driverSetting = true)
        {
            // Every input is set before any driver is added. Afterwards the grid must hold one row
            // per Add, and the only message allowed is the success text, so any validation message
            // fails the assertion.
            UI.Run(() =>
            {
                using (DialogAnswerer answerer = new DialogAnswerer())
                using (InstallerCreateForm form = Open(work))
                {
                    // A null password turns the user-info box off, but the user ID is still filled
                    // with installer.
                    Get<CheckBox>(form, "checkUserInfo").Checked = password != null;
                    Get<TextBox>(form, "textUserId").Text = "installer";
                    Get<TextBox>(form, "textPassword").Text = password ?? string.Empty;
                    Get<RadioButton>(form, auto ? "radioAuto" : "radioManual").Checked = true;
                    // A null keyword unticks the keyword box and clears its text, so the saved
                    // setting carries no keyword.
                    Get<CheckBox>(form, "checkPrinterKeyword").Checked = keyword != null;
                    Get<TextBox>(form, "textPrinterKeyword").Text = keyword ?? string.Empty;
                    Get<TextBox>(form, "textPrimaryIP").Text = "127.0.0.1";
                    Get<TextBox>(form, "textPrimaryPortNo").Text = port.ToString();
                    // Choosing radioError is what later appears as
                    // <NotifySetting>Error</NotifySetting> in UserSetting.xml.
                    Get<RadioButton>(form, "radioError").Checked = true;
                    for (int i = 1; i <= drivers; i++)
                    {
                        Add(form, answerer, Driver(work, i));
                    }
                    Assert.Equal(drivers, Get<DataGridView>(form, "dataGridDriverList").Rows.Count);
                    Get<CheckBox>(form, "checkDriverSetting").Checked = driverSetting;
                    Get<Button>(form, "buttonCreateInstaller").PerformClick();
                    Assert.Equal(new[] { "The install folder was created." }, answerer.Messages);
                }
            });
            // Single throws if there is no LK-114_InstallTool_* folder or more than one, so each
            // workspace can take only one Create.
            return Directory.GetDirectories(work, "LK-114_InstallTool_*").Single();
        }

        /// <summary>driverList.dll の値。このプロセスには読み込まず、別のドメインで読む</summary>
        public static string[] DriverList(string instForm, string key)
        {
            // The new domain reuses this domain's setup information, so it resolves assemblies
            // from the same base folder. Unloading it in finally keeps driverList.dll out of the
            // test domain, even when the read throws.
            AppDomain domain = AppDomain.CreateDomain("driverList", null, AppDomain.CurrentDomain.SetupInformation);
            try
            {
                // The inputs go in through SetData because DoCallBack takes only a parameterless
                // delegate, and the result comes back the same way under "value".
                domain.SetData("dll", Path.Combine(instForm, "driverList.dll"));
                domain.SetData("key", key);
                domain.DoCallBack(ReadDriverList);
                return (string[])domain.GetData("value");
            }
            finally
            {
                AppDomain.Unload(domain);
            }
        }

        /// <summary>
        /// Runs inside the other domain. It loads the dll by path, finds the type DriverList and
        /// its public static field named by key, and stores that field's value.
        /// </summary>
        static void ReadDriverList()
        {
            AppDomain d = AppDomain.CurrentDomain;
            d.SetData("value", System.Reflection.Assembly.LoadFrom((string)d.GetData("dll")).GetType("DriverList").GetField((string)d.GetData("key")).GetValue(null));
        }
    }

    public class InstallerCreateTests
    {
        /// <summary>
        /// First checks the grid row made by a single Add, then creates with auto mode and the
        /// keyword "Office A", and checks the files, the settings and driverList.dll.
        /// </summary>
        [Fact]
        public void Create_LaysOutTheInstallFolder_WithTheAddedDriver()
        {
            string work = InstallTool.Workspace(1);
            string driver = InstallTool.Driver(work, 1);
            UI.Run(() =>
            {
                using (DialogAnswerer answerer = new DialogAnswerer())
                using (InstallerCreateForm form = InstallTool.Open(work))
                {
                    InstallTool.Add(form, answerer, driver);
                    DataGridView grid = InstallTool.Get<DataGridView>(form, "dataGridDriverList");
                    Assert.Equal(1, grid.Rows.Count);
                    // The indexer is [column, row]: column 1 holds the file name, column 3 its
                    // byte length and column 6 its ProductVersion.
                    Assert.Equal("driver1.exe", grid[1, 0].Value);
                    Assert.Equal(new FileInfo(driver).Length, grid[3, 0].Value);
                    Assert.Equal(FileVersionInfo.GetVersionInfo(driver).ProductVersion, grid[6, 0].Value);
                }
            });

            // The earlier form closed without creating anything, so this Create on the same
            // workspace still finds exactly one output folder.
            string dir = InstallTool.Create(work, true, "Office A", 1);
            foreach (string file in new[] { "invoke.exe", "invoke.exe.manifest", @"InstForm/auth.exe", @"InstForm/driverList.dll",
                @"InstForm/InstFormSetting.xml", @"InstForm/driver/driver1/driver1.exe" })
            {
                Assert.True(File.Exists(Path.Combine(dir, file)), file);
            }
            Assert.Contains("requireAdministrator", File.ReadAllText(Path.Combine(dir, "invoke.exe.manifest")));
            foreach (string bits in new[] { "32bit", "64bit" })
            {
                string setting = File.ReadAllText(Path.Combine(dir, "InstForm", "LK-114_ManagerPort", bits, "DeviceInfo", "UserSetting.xml"));
                Assert.Contains("<ConnectionMFP1>127.0.0.1</ConnectionMFP1>", setting);
                Assert.Contains("<PortNumber1>9100</PortNumber1>", setting);
                Assert.Contains("<NotifySetting>Error</NotifySetting>", setting);
            }
            LK114_Utility.InstFormSetting instForm = LK114_Utility.LK114Utility.LoadInstFormSetting(Path.Combine(dir, "InstForm"));
            Assert.Equal(LK114_Utility.InstFormSetting.eUserInstallOperation.Auto, instForm.UserInstallOperation);
            Assert.Equal("Office A", instForm.PrinterKeyword);
            // Paths in the list start with a backslash and are relative to InstForm.
            Assert.Equal(new[] { @"\driver\driver1\driver1.exe" }, InstallTool.DriverList(Path.Combine(dir, "InstForm"), "DriverFilePath"));

            // ドライバの欄を外して作れば、追加してあってもドライバは置かれず、一覧にも載らない
            string without = InstallTool.Create(InstallTool.Workspace(1), true, null, 1, driverSetting: false);
            // A separate workspace is needed because Create allows only one output folder per
            // workspace.
            Assert.False(Directory.Exists(Path.Combine(without, "InstForm", "driver")));
            Assert.Empty(InstallTool.DriverList(Path.Combine(without, "InstForm"), "DriverFilePath"));

            // auth.exe を単独で起動すると直接起動のメッセージ
            ProcessStartInfo psi = new ProcessStartInfo("mono", "auth.exe");
            // auth.exe is started with no arguments from its own folder, and its standard output
            // is captured.
            psi.WorkingDirectory = Path.Combine(dir, "InstForm");
            psi.UseShellExecute = false;
            psi.RedirectStandardOutput = true;
            using (Process p = Process.Start(psi))
            {
                Assert.Contains("This program cannot be started directly. Start invoke.exe.", p.StandardOutput.ReadToEnd());
                p.WaitForExit();
                // Only the low byte is compared, because a Unix exit status keeps just 8 bits:
                // -10000 & 0xFF is 0xF0, or 240.
                Assert.Equal(-10000 & 0xFF, p.ExitCode & 0xFF);
            }
        }

        /// <summary>
        /// Each click adds one message, and Messages.Last() checks the newest one. The six clicks
        /// give six messages, and a refused click must not create a folder.
        /// </summary>
        [Fact]
        public void Create_RefusesMissingOrWrongInput()
        {
            string work = InstallTool.Workspace(1);
            string driver = InstallTool.Driver(work, 1);
            UI.Run(() =>
            {
                using (DialogAnswerer answerer = new DialogAnswerer())
                using (InstallerCreateForm form = InstallTool.Open(work))
                {
                    Button create = InstallTool.Get<Button>(form, "buttonCreateInstaller");
                    create.PerformClick();
                    // With nothing filled in, the three missing fields are reported together in
                    // one message, joined by newlines.
                    Assert.Equal("Enter the user ID." + Environment.NewLine + "Enter the password." + Environment.NewLine
                        + "Enter the IP address or name of the primary MFP.", answerer.Messages.Last());

                    InstallTool.Get<TextBox>(form, "textUserId").Text = "user";
                    InstallTool.Get<TextBox>(form, "textPassword").Text = "pass";
                    InstallTool.Get<TextBox>(form, "textPrimaryIP").Text = "127.0.0.1";
                    // 65536 is one above the allowed range of 1 to 65535.
                    InstallTool.Get<TextBox>(form, "textPrimaryPortNo").Text = "65536";
                    create.PerformClick();
                    Assert.Equal("Enter a port number from 1 to 65535 for the primary MFP.", answerer.Messages.Last());

                    InstallTool.Get<TextBox>(form, "textPrimaryPortNo").Text = "9100";
                    // The secondary MFP gets the same IP and port as the primary, so the two are
                    // not different.
                    InstallTool.Get<TextBox>(form, "textSecondaryIP").Text = "127.0.0.1";
                    InstallTool.Get<TextBox>(form, "textSecondaryPortNo").Text = "9100";
                    create.PerformClick();
                    Assert.Equal("The primary and the secondary MFP must differ.", answerer.Messages.Last());

                    InstallTool.Get<TextBox>(form, "textSecondaryPortNo").Text = "9101";
                    // The same file is added twice, which gives two rows with the same installer.
                    InstallTool.Add(form, answerer, driver);
                    InstallTool.Add(form, answerer, driver);
                    create.PerformClick();
                    Assert.Equal("The same driver installer is in the list twice.", answerer.Messages.Last());

                    // Removing row 1 drops the duplicate and leaves one valid row.
                    InstallTool.Get<DataGridView>(form, "dataGridDriverList").Rows.RemoveAt(1);
                    // The row keeps its path but the file is gone; it is moved back before the
                    // next step.
                    File.Move(driver, driver + ".moved");
                    create.PerformClick();
                    Assert.Equal("The driver installer was not found.", answerer.Messages.Last());

                    File.Move(driver + ".moved", driver);
                    // Deleting only the 64bit copy is enough to refuse, and the message names both
                    // folders.
                    File.Delete(Path.Combine(work, "InstForm", "LK-114_ManagerPort", "64bit", "Setup.exe"));
                    create.PerformClick();
                    Assert.Equal("Setup.exe of LK-114_ManagerPort was not found in InstForm\\LK-114_ManagerPort\\32bit and 64bit.", answerer.Messages.Last());
                    Assert.Equal(6, answerer.Messages.Count);
                }
            });
            // No refused attempt left an LK-114_InstallTool_* folder behind.
            Assert.Empty(Directory.GetDirectories(work, "LK-114_InstallTool_*"));
        }
    }
}
