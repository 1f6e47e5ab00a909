/*
 * Runs an unattended install in three stages on a background worker, using the credentials from
 * the command line: the manager port installer, each listed driver installer, then a port setting
 * command. Stage ends are reported as 400, 800 and 1000 on the bar's 0–1000 scale, and
 * ProgressChanged advances m_CurrentProcess on the UI thread. A second worker ticks every 100 ms
 * so the bar creeps toward the current stage's end in the meantime. Closing during the first two
 * stages asks for confirmation and, on Yes, requests cancellation, which is checked between
 * installers. RunWorkerCompleted reports the outcome and closes the form.
 */
using System;
using System.ComponentModel;
using System.Threading;
using System.Windows.Forms;
using installerform.Properties;

namespace installerform
{
    public partial class ProgressForm : Form
    {
        // Progress constant
        private const int PROGRESS_MANAGERPORT_INSTALLE_END = 400;
        /// <summary>
        /// ProgressChanged matches reports against these exact values to move to the next stage.
        /// </summary>
        private const int PROGRESS_DPU_INSTALLE_END = 800;
        private const int PROGRESS_MANAGERPORT_SETTING_END = 1000;

        // Termination code
        private const int CODE_SUCCESS = 0;
        /// <summary>
        /// DoWork_CheckCode throws on any code other than 0 or 1, and reports an exit code of 1 the
        /// same way as success.
        /// </summary>
        private const int CODE_UNKNOWN_ERROR = -1;
        private const int CODE_CANCELED = 1;

        // execution Information
        private ExecInfo m_execInfo;

        /// <summary>
        /// Set only in bgworkerProcess_ProgressChanged. It selects the abort prompt, the error
        /// message and how far the ticker may move the bar.
        /// </summary>
        private enum eProcessType
        {
            ManagerPortInstall = 0,
            DPUIntall = 1,
            ManagerPortSetting = 2,
            Finish = 3
        }

        private eProcessType m_CurrentProcess;
        /// <summary>
        /// Created on the first intercepted close and reused afterwards.
        /// </summary>
        private AbortForm m_abortForm;

        public ProgressForm(string[] args,string sPrinterKeyword)
        {
            InitializeComponent();

            // Exactly four arguments are required: target folder, user name, password and domain.
            // Anything else shows a message and ends the whole process with exit code 0.
            if (args != null
                && args.Length == 4)
            {
                m_execInfo = new ExecInfo();
                m_execInfo.TargetDir = args[0];
                m_execInfo.UserName = args[1];
                m_execInfo.Password = args[2];
                m_execInfo.Domain = args[3];
                m_execInfo.PrinterKeyword = sPrinterKeyword;

            }
            else
            {
                MessageBox.Show(Resources.Err_Message_DirectExecute, "LK-114_InstallTool"
                    , MessageBoxButtons.OK, MessageBoxIcon.Exclamation, MessageBoxDefaultButton.Button1);
                Environment.Exit(0);
            }
            // The process also exits if the manager port installer is missing or mismatched.
            // Otherwise Init starts both workers from the constructor, before the form is shown.
            string sManagerPortInstaler = CheckManagerPortFiles(m_execInfo.TargetDir);
            if(!string.IsNullOrEmpty(sManagerPortInstaler))
            {
                m_execInfo.ManagerPortInstaller = sManagerPortInstaler;
            }else{ 
                MessageBox.Show(Resources.Err_Installer_Not_Found, "LK-114_InstallTool"
                    , MessageBoxButtons.OK, MessageBoxIcon.Exclamation, MessageBoxDefaultButton.Button1);
                Environment.Exit(0);
            }
            Init();

        }

        private string CheckManagerPortFiles(string sTargetDir)
{
    string sManagerPortInstaler = string.Empty;
    try{
        string sFilePathKey = string.Empty;
        string sProductNameKey = string.Empty;
        string sProductVersionKey = string.Empty;
        string sFileByteSizeKey = string.Empty;
        if(Util.Is32bitOS()){
            sFilePathKey = "LK32FilePath";
            sProductNameKey = "LK32ProductName";
            sProductVersionKey = "LK32ProductVersion";
            sFileByteSizeKey = "LK32FileByteSize";
        }else{
            sFilePathKey = "LK64FilePath";
            sProductNameKey = "LK64ProductName";
            sProductVersionKey = "LK64ProductVersion";
            sFileByteSizeKey = "LK64FileByteSize";
        }

        // Here DriverList returns single values, cast to string and long. The path is returned
        // only when IsDiff reports a match. Any exception, such as a missing key, yields an empty
        // string, which the constructor treats as not found.
        if(!Util.IsDiff(sTargetDir + (string)Util.DriverList(sFilePathKey,sTargetDir),
                        (string)Util.DriverList(sProductNameKey,sTargetDir),
                        (string)Util.DriverList(sProductVersionKey,sTargetDir),
                        (long)Util.DriverList(sFileByteSizeKey,sTargetDir))){
            sManagerPortInstaler = sTargetDir + (string)Util.DriverList(sFilePathKey,sTargetDir);
        }
    }catch(Exception){
            sManagerPortInstaler = string.Empty;
    }
    return sManagerPortInstaler;
}

        private void  Init()
        {
            this.Text = GenericSupport.APPLICATION_TITLE;
            bgworkerProcess.RunWorkerAsync(m_execInfo);
            bgworkerUpdateProgress.RunWorkerAsync();
        }

        private void buttonAbort_Click(object sender, EventArgs e)
        {
            // Goes through ProgressForm_FormClosing, which may keep the form open.
            this.Close();
        }

        private void ProgressForm_FormClosing(object sender, FormClosingEventArgs e)
        {
            // A busy worker in its first two stages gets the prompt, and that close is always
            // cancelled. Any stop then comes through m_abortForm_Closed, and the final close comes
            // from RunWorkerCompleted. In the setting stage, or once the worker is done, the form
            // closes normally.
            if(bgworkerProcess.IsBusy)
            {
                if (m_CurrentProcess == eProcessType.ManagerPortInstall ||
                        m_CurrentProcess == eProcessType.DPUIntall)
                {
                    if (m_abortForm == null)
                    {
                        m_abortForm = new AbortForm();
                        m_abortForm.Closed += m_abortForm_Closed;
                    }

                    string sMess = GetAbortMessage();

                    m_abortForm.ShowDialog(sMess);
                    e.Cancel = true;
                }
            }
        }

        private void CloseAbortForm()
        {
            // Called when a stage ends or the work completes, so a prompt about a stage that is
            // already over is dismissed.
            if (m_abortForm != null &&
                m_abortForm.IsOpened())
            {
                m_abortForm.Close();
            }
        }

        private void m_abortForm_Closed(object sender, EventArgs e)
        {
            // On Yes both workers are asked to stop. The install halts only at the next check,
            // after the current installer process returns.
            if (m_abortForm.DialogResult == DialogResult.Yes)
            {
                buttonAbort.Enabled = false;
                bgworkerProcess.CancelAsync();
                bgworkerUpdateProgress.CancelAsync();
            }
        }

        private string GetAbortMessage()
        {
            string sMess = string.Empty;
            switch (m_CurrentProcess)
            {
                case eProcessType.ManagerPortInstall:
                    sMess = Resources.Message_Abort_Confirm_ManagerPort_Install;
                    break;
                case eProcessType.DPUIntall:
                    sMess = Resources.Message_Abort_Confirm_DPU_Install;
                    break;
            }
            return sMess;
        }

        private void UpdateProgressBar(int nParcent)
        {
            // Setting ProgressBar.Value outside Minimum..Maximum throws, so such values are
            // ignored.
            if (nParcent >= this.progressBarProcess.Minimum &&
                nParcent <= this.progressBarProcess.Maximum)
            {
                this.progressBarProcess.Value = nParcent;
            }
        }
        

        private void bgworkerProcess_DoWork(object sender, DoWorkEventArgs e)
        {
            int nCode = CODE_UNKNOWN_ERROR;
            ExecInfo execInfo = (ExecInfo)e.Argument;

            //##manager port install
            nCode = DoWork_ManagerPortInstall(execInfo);
            // A failure throws here and ends the worker with e.Error. An exit code of 1 passes,
            // and the work goes on unless a cancel was requested.
            DoWork_CheckCode(nCode,PROGRESS_MANAGERPORT_INSTALLE_END);

            if (bgworkerProcess.CancellationPending)
            {
                e.Cancel = true;
                return;
            }

            //##dpu install
            nCode = DoWork_DPUInstall(execInfo);
            // 800 is reported even when cancelled, which advances the stage before the worker
            // stops as Cancelled.
            DoWork_CheckCode(nCode, PROGRESS_DPU_INSTALLE_END);
            if (nCode == CODE_CANCELED)
            {
                e.Cancel = true;
                return;
            }

            //##manager port setting
            nCode = DoWork_ManagerPortSetting(execInfo);
            // The setting stage has no cancellation check.
            DoWork_CheckCode(nCode, PROGRESS_MANAGERPORT_SETTING_END);

            e.Result = true;
            e.Cancel = false;
        }

        private void DoWork_CheckCode(int nCode,int nProgress)
        {
            switch (nCode)
            {
                case CODE_SUCCESS:
                case CODE_CANCELED:
                    bgworkerProcess.ReportProgress(nProgress);
                    break;
                default:
                    // The exit code becomes the exception message, which RunWorkerCompleted puts
                    // into the error text; exit code 5 appears as "5".
                    throw new Exception(nCode.ToString());
            }
        }

        private int DoWork_ManagerPortInstall(ExecInfo execInfo)
        {
            int nCode = CODE_UNKNOWN_ERROR;
            try
            {
                nCode = Util.StartProcessReturnExitCodeWithArguments(
                                        execInfo.ManagerPortInstaller,
                                        execInfo.UserName,
                                        execInfo.Password,
                                        execInfo.Domain,
                                        m_execInfo.TargetDir + "\\auth.exe",
                                        "/s /v/qn");
            }
            catch (Exception)
            {
                nCode = CODE_UNKNOWN_ERROR;
            }
            return nCode;
        }

        private int DoWork_DPUInstall(ExecInfo execInfo)
        {
            int nCode = CODE_SUCCESS;
            int nCurrentProgress = PROGRESS_MANAGERPORT_INSTALLE_END;
            int nEndProgress = PROGRESS_MANAGERPORT_INSTALLE_END;
            int nProgressValue = 0;
            try
            {
                string[] sPaths = (string[])Util.DriverList("DriverFilePath",execInfo.TargetDir);
                if (sPaths.Length > 0)
                {
                    // The 400 units between the stage ends are split with integer division. With 3
                    // drivers each adds 133, giving reports of 533, 666 and 799; the caller then
                    // reports 800. With 1, 2 or 4 drivers the last report already reaches 800. An
                    // empty list returns success.
                    nProgressValue = nEndProgress / sPaths.Length;
                }
                foreach (string sPath in sPaths)
                {
                    nCode = Util.StartProcessReturnExitCode(
                                                execInfo.TargetDir + sPath,
                                                execInfo.UserName,
                                                execInfo.Password,
                                                execInfo.Domain,
                                                m_execInfo.TargetDir + "\\auth.exe");

                    nCurrentProgress += nProgressValue;
                    // A failing installer throws here, and the catch below turns that into -1, so
                    // the error text shows -1 rather than the installer's exit code.
                    DoWork_CheckCode(nCode,nCurrentProgress);

                    if (bgworkerProcess.CancellationPending)
                    {
                        nCode = CODE_CANCELED;
                        break;
                    }
                }
            }
            catch (Exception)
            {
                nCode = CODE_UNKNOWN_ERROR;
            }
            return nCode;
        }

        private int DoWork_ManagerPortSetting(ExecInfo execInfo)
        {
            int nCode = CODE_SUCCESS;
            try
            {
                string sExePath = Util.GetRegInstallDir() + "umpMonSetCL.exe";
                string sCmd = string.Empty;
                if (!string.IsNullOrEmpty(execInfo.PrinterKeyword))
                {
                    // Quotes are stripped from the keyword, which is then wrapped in escaped
                    // quotes; keyword Printer "A" gives portchange \"Printer A\".
                    sCmd = "portchange " + "\\\"" + execInfo.PrinterKeyword.Replace("\"", string.Empty) + "\\\"";
                    nCode = Util.StartProcessReturnExitCodeWithArguments(sExePath, execInfo.UserName, execInfo.Password, execInfo.Domain
                    , m_execInfo.TargetDir + "\\auth.exe", sCmd);
                    // The tool's exit code is discarded, so only an exception fails this stage.
                    // With an empty keyword the tool is not run.
                    nCode = CODE_SUCCESS;
                }
            }
            catch (Exception)
            {
                nCode = CODE_UNKNOWN_ERROR;
            }
            return nCode;
        }

        /// <summary>
        /// Only exact stage-end values switch the stage; values in between just move the bar. At
        /// 800 the abort button is disabled, since the setting stage is not intercepted.
        /// </summary>
        private void bgworkerProcess_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            switch (e.ProgressPercentage)
            {
                case PROGRESS_MANAGERPORT_INSTALLE_END:
                    CloseAbortForm();
                    m_CurrentProcess = eProcessType.DPUIntall;
                    break;
                case PROGRESS_DPU_INSTALLE_END:
                    CloseAbortForm();
                    buttonAbort.Enabled = false;
                    m_CurrentProcess = eProcessType.ManagerPortSetting;
                    break;
                case PROGRESS_MANAGERPORT_SETTING_END:
                    m_CurrentProcess = eProcessType.Finish;
                    break;
            }

            UpdateProgressBar(e.ProgressPercentage);
        }

        private void bgworkerProcess_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // The worker is no longer busy here, so the Close below passes FormClosing without a
            // prompt.
            bgworkerUpdateProgress.CancelAsync();
            CloseAbortForm();

            // Errors show the current stage's message with the exception text as its format
            // argument. A cancel shows nothing, and a success shows the finish message.
            if (e.Error != null)
            {
                string sMess = string.Empty;

                switch (m_CurrentProcess)
                {
                    case eProcessType.ManagerPortInstall:
                        sMess = Resources.Err_Message_ManagerPort_Installing;
                        break;
                    case eProcessType.DPUIntall:
                        sMess = Resources.Err_Message_Driver_Installing;
                        break;
                    case eProcessType.ManagerPortSetting:
                        sMess = Resources.Err_Message_ManagerPort_Setting;
                        break;
                    default:
                        sMess = Resources.Err_Message_Unknown;
                        break;
                }
                MessageBox.Show(string.Format(sMess, e.Error.Message), "LK-114_InstallTool"
                    , MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            else if (!e.Cancelled)
            {
                MessageBox.Show(Resources.Message_Auto_Install_Finish, "LK-114_InstallTool"
                    , MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
            }
            Close();
        }

        private void bgworkerUpdateProgress_DoWork(object sender, DoWorkEventArgs e)
        {
            while (!bgworkerUpdateProgress.CancellationPending)
            {
                bgworkerUpdateProgress.ReportProgress(1);
                Thread.Sleep(100);
            }
        }

        private void bgworkerUpdateProgress_ProgressChanged(object sender,ProgressChangedEventArgs e)
        {
            // The bar steps by 1 only while below the current stage's end. During the first stage
            // it therefore rises at most 10 units a second and then waits at 400.
            if(this.progressBarProcess.Value < CurrentMaxProgressValue())
                this.progressBarProcess.PerformStep();
        }

        private int CurrentMaxProgressValue()
        {
            int nValue = 0;
            switch (m_CurrentProcess)
            {
                case eProcessType.ManagerPortInstall:
                    nValue = PROGRESS_MANAGERPORT_INSTALLE_END;
                    break;
                case eProcessType.DPUIntall:
                    nValue = PROGRESS_DPU_INSTALLE_END;
                    break;
                case eProcessType.ManagerPortSetting:
                    nValue = PROGRESS_MANAGERPORT_SETTING_END;
                    break;
                default:
                    // Finish lands here, and 400 is below the 1000 already shown, so the ticker
                    // stops moving the bar.
                    nValue = PROGRESS_MANAGERPORT_INSTALLE_END;
                    break;
            }
            return nValue;
        }

        /// <summary>
        /// Passed to the process worker as its argument. The DoWork methods also read TargetDir
        /// through m_execInfo, which refers to the same object.
        /// </summary>
        private class ExecInfo
        {
            // Installation folder
            public string TargetDir = string.Empty;

            // User name when installing driver
            public string UserName = string.Empty;

            // Password of the user name specified when installing driver
            public string Password = string.Empty;

            // Domain name
            public string Domain = string.Empty;

            // Printer keyword
            public string PrinterKeyword = string.Empty;

            public string ManagerPortInstaller = string.Empty;

        }

    }
}
