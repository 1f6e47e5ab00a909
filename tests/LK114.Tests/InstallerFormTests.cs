/*
 * Runs the InstForm side against install folders that InstallTool.Create makes: ProgressForm for
 * automatic installs, DriverForm for manual selection, invoke.exe as its own mono process, and the
 * entry point called with no arguments. The installers that ran are read back from
 * LK114_installer.log in the temp folder and filtered by the test's workspace path, so lines
 * written by other tests are ignored. The DialogAnswerer variable is declared outside UI.Run so
 * that its Messages and AbortAsked can still be checked after the form has ended.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using installerform;
using Xunit;

namespace LK114.Tests
{
    /// <summary>
    /// 002 InstForm: 001 で作ったインストールフォルダに対して、invoke.exe と同じ引数でフォームを動かす。
    /// インストーラは stubs/installer の代役で、実行の記録は LK114_installer.log に残る。
    /// driverList.dll は一度読むとこのプロセスに残るので、フォームを動かすテストはどれも同じドライバ 2 つで作る
    /// </summary>
    public class InstallerFormTests
    {
        /// <summary>work の下で実行されたインストーラ(記録の行: 日時 パス 引数)</summary>
        static string[] Runs(string work)
        {
            // Keeps only the log lines that contain work and cuts each one just after work. For
            // example, "... <work>/root/InstForm/driver/driver1/driver1.exe " becomes
            // "/root/InstForm/driver/driver1/driver1.exe ".
            string log = Path.Combine(Path.GetTempPath(), "LK114_installer.log");
            return File.ReadAllLines(log).Where(l => l.Contains(work)).Select(l => l.Substring(l.IndexOf(work) + work.Length)).ToArray();
        }

        /// <summary>
        /// Four arguments are passed, as invoke.exe passes them: the folder, an empty user name, an
        /// empty password, and the current domain.
        /// </summary>
        static string[] Args(string instForm)
        {
            // invoke.exe: InstForm フォルダ、ユーザー名、パスワード、ドメイン
            return new[] { instForm, string.Empty, string.Empty, Environment.UserDomainName };
        }

        [Fact]
        public void Auto_InstallsManagerPortDriversAndPortSetting_ThenShowsTheFinish()
        {
            string work = InstallTool.Workspace(2);
            // The keyword holds quotes, but the expected umpMonSetCL argument below is [Office A],
            // without them.
            string instForm = Path.Combine(InstallTool.Create(work, true, "Office \"A\"", 2), "InstForm");
            DialogAnswerer answerer = null;
            UI.Run(() =>
            {
                using (answerer = new DialogAnswerer())
                {
                    // Application.Run blocks until the form closes, so the assertions see the
                    // whole install.
                    Application.Run(new ProgressForm(Args(instForm), LK114_Utility.LK114Utility.LoadInstFormSetting(instForm).PrinterKeyword));
                }
            });
            Assert.Equal(new[] { "The installation is complete." }, answerer.Messages);
            string bits = Environment.Is64BitOperatingSystem ? "64bit" : "32bit";
            // root is the name of the LK-114_InstallTool_* folder, the part of each log line
            // between work and InstForm.
            string root = Path.GetFileName(Path.GetDirectoryName(instForm));
            // The expected order is the ManagerPort Setup.exe for this OS bitness with /s and
            // /v/qn, then each driver in list order with no arguments, then umpMonSetCL with
            // portchange and the keyword.
            Assert.Equal(new[]
            {
                "/" + root + "/InstForm/LK-114_ManagerPort/" + bits + "/Setup.exe [/s] [/v/qn]",
                "/" + root + "/InstForm/driver/driver1/driver1.exe ",
                "/" + root + "/InstForm/driver/driver2/driver2.exe ",
                "/" + root + "/InstForm/LK-114_ManagerPort/" + bits + "/umpMonSetCL.exe [portchange] [Office A]",
            }, Runs(work));
        }

        [Fact]
        public void Auto_ClosingDuringTheInstallAsks_AndYesStopsAfterTheRunningInstaller()
        {
            string work = InstallTool.Workspace(2);
            string instForm = Path.Combine(InstallTool.Create(work, true, null, 2), "InstForm");
            DialogAnswerer answerer = null;
            UI.Run(() =>
            {
                using (answerer = new DialogAnswerer())
                {
                    // インストーラが動いている間に閉じる
                    Environment.SetEnvironmentVariable("LK114_INSTALLER_SECONDS", "2");
                    ProgressForm form = new ProgressForm(Args(instForm), string.Empty);
                    // The form is closed as soon as it is shown, while the first installer is
                    // still running for the 2 seconds set above.
                    form.Shown += (s, e) => form.Close();
                    Application.Run(form);
                }
            });
            // The variable is cleared so that later tests' installers do not wait.
            Environment.SetEnvironmentVariable("LK114_INSTALLER_SECONDS", null);
            // The close asks once and shows no other message, and only the ManagerPort setup that
            // was already running appears in the log.
            Assert.Equal(1, answerer.AbortAsked);
            Assert.Empty(answerer.Messages);
            Assert.Equal(1, Runs(work).Length);
            Assert.Contains("/LK-114_ManagerPort/", Runs(work)[0]);
        }

        [Fact]
        public void Manual_InstallsTheTickedDriversAfterTheConfirmation_AndRefusesWhenNoneIsTicked()
        {
            string work = InstallTool.Workspace(2);
            string instForm = Path.Combine(InstallTool.Create(work, false, null, 2), "InstForm");
            DialogAnswerer answerer = null;
            UI.Run(() =>
            {
                using (answerer = new DialogAnswerer())
                using (DriverForm form = new DriverForm(instForm))
                {
                    form.Show();
                    DataGridView grid = UI.Field<DataGridView>(form, "dataGridDriverList");
                    // Column 1 lists the driver files in the order they were added.
                    Assert.Equal(new object[] { "driver1.exe", "driver2.exe" }, grid.Rows.Cast<DataGridViewRow>().Select(r => r.Cells[1].Value));
                    Button install = UI.Field<Button>(form, "buttonDriverInstall");
                    // The first click has nothing ticked, and the second click has driver2 ticked
                    // in column 0 of row 1.
                    install.PerformClick();
                    grid[0, 1].Value = true;
                    install.PerformClick();
                }
            });
            // Each click asks for confirmation first; the empty selection is refused only after
            // that question.
            Assert.Equal(new[] { "Install the selected drivers?", "Select the drivers to install.", "Install the selected drivers?" }, answerer.Messages);
            // Only the ticked driver2 ran.
            Assert.Equal(new[] { "/InstForm/driver/driver2/driver2.exe " }, Runs(work).Select(r => r.Substring(r.IndexOf("/InstForm/"))));
        }

        [Fact]
        public void Manual_AChangedInstallerIsRefused()
        {
            string work = InstallTool.Workspace(2);
            string instForm = Path.Combine(InstallTool.Create(work, false, null, 2), "InstForm");
            // 記録と違うインストーラ(サイズ)は見つからないものとして止める
            File.AppendAllText(Path.Combine(instForm, "driver", "driver1", "driver1.exe"), "x");
            DialogAnswerer answerer = null;
            UI.Run(() =>
            {
                using (answerer = new DialogAnswerer())
                using (DriverForm form = new DriverForm(instForm))
                {
                    form.Show();
                    // Ticks driver1, whose file is now one byte longer than the size that was
                    // recorded.
                    UI.Field<DataGridView>(form, "dataGridDriverList")[0, 0].Value = true;
                    UI.Field<Button>(form, "buttonDriverInstall").PerformClick();
                }
            });
            // The size mismatch is reported as a missing installer, and nothing runs.
            Assert.Equal(new[] { "Install the selected drivers?", "The installer was not found, or it is not the one that this install folder was made with." }, answerer.Messages);
            Assert.Empty(Runs(work));
        }

        [Fact]
        public void Invoke_StartsInstForm_WhichInstallsASingleDriverAtOnce()
        {
            // driverList.dll は同じ名前のアセンブリなので、違う一覧はこのプロセスでは読まず invoke.exe から動かす
            // 配布されたインストールフォルダ: 作成ツールの InstForm はそばにない
            string work = InstallTool.Workspace(1);
            // The folder is moved into a fresh temp folder as "copied", so filtering Runs by the
            // parent folder matches only this run and yields "/copied/...".
            string dir = Path.Combine(Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "lk114-" + Guid.NewGuid().ToString("N"))).FullName, "copied");
            // インストールするユーザーのパスワードに " があっても InstForm は起動する
            Directory.Move(InstallTool.Create(work, false, null, 1, password: "pa\"ss"), dir);
            System.Diagnostics.ProcessStartInfo psi = new System.Diagnostics.ProcessStartInfo("mono", "invoke.exe");
            psi.WorkingDirectory = dir;
            psi.UseShellExecute = false;
            // README の起動: MONO_IOMAP と LD_LIBRARY_PATH はテストから受け継ぐ
            psi.EnvironmentVariables["MONO_PATH"] = Path.Combine(dir, "InstForm");
            using (System.Diagnostics.Process p = System.Diagnostics.Process.Start(psi))
            {
                // The test waits up to 60 seconds for invoke.exe to end.
                Assert.True(p.WaitForExit(60000), "invoke.exe did not end");
            }
            // The single driver ran from the moved copy, with no arguments.
            Assert.Equal(new[] { "/copied/InstForm/driver/driver1/driver1.exe " }, Runs(Path.GetDirectoryName(dir)));
        }

        [Fact]
        public void StartedWithoutItsArguments_ShowsTheDirectExecuteMessage()
        {
            // 設定ファイル(InstFormSetting.xml)のないフォルダから引数なしで起動された
            DialogAnswerer answerer = null;
            UI.Run(() =>
            {
                using (answerer = new DialogAnswerer())
                {
                    // Calls the InstForm assembly's entry point in this process with an empty
                    // argument array.
                    typeof(ProgressForm).Assembly.EntryPoint.Invoke(null, new object[] { new string[0] });
                }
            });
            Assert.Equal(new[] { "This program cannot be started directly. Start invoke.exe." }, answerer.Messages);
        }
    }
}
