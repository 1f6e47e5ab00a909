/*
 * Builds a distributable installer folder from a Windows Forms screen. The user enters optional
 * logon credentials, an automatic or manual mode, port server addresses and a list of driver
 * files. Pressing the create button validates that input and checks that both Setup.exe files
 * under InstForm exist and that the disk has room. It then compiles three helper assemblies from
 * generated C# source into the working directory. When all three compile cleanly, they are moved
 * into a new timestamped folder along with a copy of InstForm, settings XML files, an optional
 * manifest and the selected drivers in numbered subfolders. The grid's column indexes, its Select
 * flag and the driver numbering are shared by the validation, compilation and copying steps, which
 * keeps the driver list compiled into the library in step with the folders on disk.
 */
using System;
using System.IO;
using System.Security.Principal;
using System.Security.AccessControl;
using System.Windows.Forms;
using System.CodeDom.Compiler;
using Microsoft.CSharp;
using System.Text;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Threading;
using System.Resources;
using LK114_Utility;
using System.Drawing;
using System.Collections.Generic;

namespace installercreate
{
    public class InstallerCreateForm : Form
    {
        /// <summary>
        /// Indexes into dataGridDriverList.Columns. They must follow the order of the AddRange call
        /// in InitializeComponent, because every cell read and write in this form goes through
        /// these numbers rather than through column names.
        /// </summary>
        private const int COL_SELECT = 0;
        private const int COL_DISPLAYFILENAME = 1;
        private const int COL_FILEPATH = 2;
        private const int COL_FILEBYTESIZE = 3;
        private const int COL_FILENAME = 4;
        private const int COL_PRODUCTNAME = 5;
        private const int COL_PRODUCTVERSION = 6;

        /// <summary>
        /// Read once when the form is built. The compiled outputs, the InstForm source folder, the
        /// Setup.exe checks, the disk check and the new installer folder are all resolved against
        /// this value, so a later change of the process's current directory does not move any of
        /// them.
        /// </summary>
        string thisDirectory = System.IO.Directory.GetCurrentDirectory();

        /// <summary>
        /// Command id given to the inserted system-menu item. WndProc compares the low 16 bits of a
        /// WM_SYSCOMMAND WParam against it to recognise a click on that item.
        /// </summary>
        private const uint MENU_VIEW = 39321;

        /// <summary>
        /// Win32 menu flags used by OnCreateControl. MIIM_FTYPE makes InsertMenuItem read fType (a
        /// separator here), and MIIM_STRING with MIIM_ID makes it read dwTypeData and wID for the
        /// text item.
        /// </summary>
        private const uint MFT_SEPARATOR = 0x00000800;
        private const uint MIIM_FTYPE = 0x00000100;
        private const uint MIIM_STRING = 0x00000040;
        private const uint MIIM_ID = 0x00000002;

        #region Win32

        /// <summary>
        /// fByPosition is passed as true by this form, so uItem is a zero-based position in the
        /// menu rather than a command id.
        /// </summary>
        [DllImport("user32", CharSet = CharSet.Auto)]
        private static extern bool InsertMenuItem(IntPtr hMenu, uint uItem,
          bool fByPosition, ref MENUITEMINFO lpmii);

        /// <summary>
        /// With bRevert false this returns the handle of the window's own copy of the system menu,
        /// which can be changed without affecting other windows.
        /// </summary>
        [DllImport("user32", ExactSpelling = true)]
        private static extern IntPtr GetSystemMenu(IntPtr hWnd, bool bRevert);


        /// <summary>
        /// Field order and types follow the Win32 MENUITEMINFO layout, and cbSize must be set from
        /// Marshal.SizeOf before each call. CharSet.Auto marshals dwTypeData with the same
        /// character width as the Auto-selected InsertMenuItem.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Auto)]
        private struct MENUITEMINFO
        {
            public uint cbSize;
            public uint fMask;
            public uint fType;
            public uint fState;
            public uint wID;
            public IntPtr hSubMenu;
            public IntPtr hbmpChecked;
            public IntPtr hbmpUnchecked;
            public IntPtr dwItemData;
            public string dwTypeData;
            public uint cch;
            public IntPtr hbmpItem;
        }

        #endregion


        /// <summary>
        /// Sets the caption and the file dialog texts, then configures the grid. Columns 0 and 1
        /// (Select, display name) stay editable. Column 2 onward is read-only and tinted. Column 3
        /// onward is hidden but still holds the size, real file name and version data read by later
        /// steps.
        /// </summary>
        public InstallerCreateForm()
        {
            InitializeComponent();

            this.Text = "SYVOZA JALNEVO LK-114_InstallerCreateTool";

            this.openFileDialog1.Title = installercreate.Properties.Resources.Caption_Select_File;
            this.openFileDialog1.Filter = installercreate.Properties.Resources.Dialog_File_Select_Kind;


            // COL_SELECT through COL_PRODUCTVERSION span 0..6, so each column is visited once. For
            // example, COL_FILEPATH (2) ends up read-only but visible, and COL_FILEBYTESIZE (3)
            // ends up read-only and hidden.
            for (int i = COL_SELECT; i <= COL_PRODUCTVERSION; i++)
            {
                if (i > COL_DISPLAYFILENAME) //For ReadOnly. Not To Input
                {
                    this.dataGridDriverList.Columns[i].DefaultCellStyle.BackColor = Color.LightCyan;
                    this.dataGridDriverList.Columns[i].ReadOnly = true;
                }
                if (i > COL_FILEPATH) //For No Display. It must be hidden,but it is needed of processing.
                {
                    this.dataGridDriverList.Columns[i].Visible = false;
                }
                this.dataGridDriverList.Columns[i].AutoSizeMode = DataGridViewAutoSizeColumnMode.AllCells;
            }

            // With no new-row placeholder, Rows.Count counts only rows added by
            // buttonDriverAdd_Click. The loops that cast cell values therefore never meet the
            // placeholder's empty cells. Blocking user deletion keeps row indexes fixed while the
            // create steps run.
            this.dataGridDriverList.AllowUserToAddRows = false;
            this.dataGridDriverList.AllowUserToDeleteRows = false;
        }

        /// <summary>
        /// Runs the whole build. The checks run in order, and each returns early after showing its
        /// own message; the panel is disabled only after all pass. All three assemblies are
        /// compiled before any result is examined, so errors from every compile can be listed
        /// together. The installer folder is assembled only when none has errors. Any exception
        /// deletes the new folder and the three compiled files, and the finally block re-enables
        /// the panel on every path.
        /// </summary>
        private void buttonCreateInstaller_Click(object sender, EventArgs e)
        {
            // Declared outside the try so the catch block can delete the folder. It is still empty
            // if the exception comes before GetInstallerDir, and Directory.Exists returns false
            // for an empty string, so nothing is deleted then.
            string installPath = String.Empty;
            try
            {
                string userId = string.Empty;
                string password = string.Empty;
                string domain = string.Empty;
                // Credentials are taken only while the box is checked. Otherwise userId and
                // password stay empty, and CreateInvokeExe then emits no LogonUser call.
                if (this.checkUserInfo.Checked)
                {
                    userId = this.textUserId.Text;
                    password = this.textPassword.Text;
                    domain = this.textDomain.Text;
                }
                // The domain falls back to the current user's domain even when the credentials box
                // is off. That value is still compiled into invoke.exe and passed to InstForm.exe
                // as its fourth argument.
                if (String.IsNullOrEmpty(domain))
                {
                    domain = Environment.UserDomainName;
                }

                //入力チェック
                if (!InputCheck())
                {
                    return;
                }

                //入力チェック
                if (this.checkDriverSetting.Checked)
                {
                    if (!GridDataCheck())
                    {
                        return;
                    }
                }

                //ファイル存在チェック
                if (!FileCheck())
                {
                    return;
                }

                //ディスク容量チェック
                if (!DiskCheck())
                {
                    return;
                }

                // Disabled before compiling so the controls cannot change while the build reads
                // them. The finally block below re-enables the panel and restores the cursor.
                this.panelMain.Enabled = false;
                Cursor.Current = Cursors.WaitCursor;

                //invokeEXE作成
                CompilerResults invokeResults = CreateInvokeExe(userId, domain, password);
                //authEXE作成
                CompilerResults authResults = CreateAuthExe();

                // Only the path is computed here; the folder itself is created inside
                // MakeInstallerDir.
                installPath = GetInstallerDir();
                //driverListDLL作成
                CompilerResults driverListResults = CreateDriverListDll(installPath);


                // All three CompilerResults must be free of errors. Warnings alone do not block
                // the build.
                if (!invokeResults.Errors.HasErrors && !authResults.Errors.HasErrors && !driverListResults.Errors.HasErrors)
                {
                    //成功時
                    MakeInstallerDir(installPath);
                    MessageBox.Show(installercreate.Properties.Resources.Message_Installer_Complete, "LK-114_InstallerCreateTool"
                        , MessageBoxButtons.OK, MessageBoxIcon.Information, MessageBoxDefaultButton.Button1);
                }
                else
                {
                    //失敗時
                    StringBuilder message = new StringBuilder();
                    // The failure text is the resource message followed by one line per compiler
                    // error, each prefixed with the assembly it came from, plus its error number
                    // and text.
                    message.Append(installercreate.Properties.Resources.Message_Installer_Not_Complete);
                    foreach (CompilerError err in invokeResults.Errors)
                    {
                        message.Append("installCompileResult:" + err.ErrorNumber + ":" + err.ErrorText + "\r\n");
                    }
                    foreach (CompilerError err in authResults.Errors)
                    {
                        message.Append("authCompileResult:" + err.ErrorNumber + ":" + err.ErrorText + "\r\n");
                    }
                    foreach (CompilerError err in driverListResults.Errors)
                    {
                        message.Append("driverListCompileResult" + err.ErrorNumber + ":" + err.ErrorText + "\r\n");
                    }

                    MessageBox.Show(message.ToString(), "LK-114_InstallerCreateTool"
                        , MessageBoxButtons.OK, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button1);

                }

            }
            catch (Exception)
            {
                // Removes partial output from a failed run: the timestamped folder with everything
                // copied so far, and any compiled file still in thisDirectory because it had not
                // yet been moved.
                if (Directory.Exists(installPath))
                {
                    Directory.Delete(installPath, true);
                }
                if (File.Exists(thisDirectory + @"\invoke.exe"))
                {
                    File.Delete(thisDirectory + @"\invoke.exe");
                }
                if (File.Exists(thisDirectory + @"\auth.exe"))
                {
                    File.Delete(thisDirectory + @"\auth.exe");
                }
                if (File.Exists(thisDirectory + @"\driverList.dll"))
                {
                    File.Delete(thisDirectory + @"\driverList.dll");
                }

                //失敗時
                MessageBox.Show(installercreate.Properties.Resources.Message_Installer_Not_Complete, "LK-114_InstallerCreateTool"
                    , MessageBoxButtons.OK, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button1);
            }
            finally
            {
                Cursor.Current = Cursors.Default;
                this.panelMain.Enabled = true;
            }
        }

        /// <summary>
        /// Adds one row per chosen file. GetFileInfo runs before the row is added, so a file whose
        /// version info or length cannot be read throws, shows the exception message and adds no
        /// row.
        /// </summary>
        private void buttonDriverAdd_Click(object sender, EventArgs e)
        {
            try
            {
                this.openFileDialog1.FileName = string.Empty;
                if (this.openFileDialog1.ShowDialog() == DialogResult.OK)
                {
                    // fileName is the bare name, for example "a.inf" from a chosen path ending in
                    // "\a.inf". filePath is the absolute path that the later checks and copies
                    // use.
                    string fileName = Path.GetFileName(this.openFileDialog1.FileName);
                    string filePath = Path.GetFullPath(this.openFileDialog1.FileName);

                    DataGridViewRow row = new DataGridViewRow();
                    row.CreateCells(this.dataGridDriverList);

                    string productName = String.Empty;
                    string productVersion = String.Empty;
                    long fileByteSize = 0;
                    GetFileInfo(filePath, ref productName, ref productVersion, ref fileByteSize);

                    // Select is stored as the string "True". Other methods test Value.ToString()
                    // == "True", which matches both this string and a bool true written by the
                    // check box cell after the user toggles it.
                    row.Cells[COL_SELECT].Value = "True";
                    // The name is stored twice. DISPLAYFILENAME is editable and becomes the
                    // display name in driverList.dll, while the hidden FILENAME keeps the real
                    // name used for the copied file and its relative path.
                    row.Cells[COL_DISPLAYFILENAME].Value = fileName;
                    row.Cells[COL_FILEPATH].Value = filePath;
                    // Stored as a boxed long. DiskCheck and CreateDriverListDll unbox it with
                    // (Int64) and (long) casts, which need exactly this type in the cell.
                    row.Cells[COL_FILEBYTESIZE].Value = fileByteSize;
                    row.Cells[COL_FILENAME].Value = fileName;
                    row.Cells[COL_PRODUCTNAME].Value = productName;
                    row.Cells[COL_PRODUCTVERSION].Value = productVersion;

                    this.dataGridDriverList.Rows.Add(row);
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "LK-114_InstallerCreateTool"
                    , MessageBoxButtons.OK, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button1);
            }
        }

        /// <summary>
        /// Closes the form; nothing is saved or cleaned up here.
        /// </summary>
        private void buttonClose_Click(object sender, EventArgs e)
        {
            this.Close();
        }

        /// <summary>
        /// Enables the credential group to match the box. The create path reads the user ID,
        /// password and domain only while the box is checked.
        /// </summary>
        private void checkUserInfo_CheckedChanged(object sender, System.EventArgs e)
        {
            this.groupUserInfo.Enabled = this.checkUserInfo.Checked;
        }
        /// <summary>
        /// The keyword text and its range label follow this box, but radioAuto_CheckedChanged
        /// overrides them to disabled in manual mode.
        /// </summary>
        private void checkPrinterKeyword_CheckedChanged(object sender, System.EventArgs e)
        {
            this.textPrinterKeyword.Enabled = this.checkPrinterKeyword.Checked;
            this.labelRangePrinterKeyword.Enabled = this.checkPrinterKeyword.Checked;
        }
        /// <summary>
        /// Enables the server group to match the box. Validation, the InstForm settings and
        /// UserSetting.xml read the address and port fields only while the box is checked.
        /// </summary>
        private void checkServerSetting_CheckedChanged(object sender, System.EventArgs e)
        {
            this.groupServerSetting.Enabled = this.checkServerSetting.Checked;
        }
        /// <summary>
        /// Enables the driver group. DiskCheck still adds the sizes of selected rows even when this
        /// box is off.
        /// </summary>
        private void checkDriverSetting_CheckedChanged(object sender, System.EventArgs e)
        {
            this.groupDriverSetting.Enabled = this.checkDriverSetting.Checked;
        }
        /// <summary>
        /// The keyword applies only in automatic mode. Switching to manual disables the keyword
        /// text and label whatever the check box says, and switching back restores them from the
        /// check box state. Selecting either radio button fires this handler, because the other
        /// one's Checked changes at the same time.
        /// </summary>
        private void radioAuto_CheckedChanged(object sender, System.EventArgs e)
        {
            this.checkPrinterKeyword.Enabled = this.radioAuto.Checked;
            if (this.radioAuto.Checked)
            {
                textPrinterKeyword.Enabled = this.checkPrinterKeyword.Checked;
                labelRangePrinterKeyword.Enabled = this.checkPrinterKeyword.Checked;
            }
            else
            {
                textPrinterKeyword.Enabled = false;
                labelRangePrinterKeyword.Enabled = false;

            }
        }

        /// <summary>
        /// Builds the folder name from a fixed prefix plus a 14-digit local timestamp (year, month,
        /// day, hour, minute, second). Two builds started within the same second get the same path.
        /// </summary>
        private string GetInstallerDir()
        {
            return thisDirectory + "\\LK-114_InstallTool_" + DateTime.Now.ToString("yyyyMMddHHmmss");
        }

        private void MakeInstallerDir(string path)
        {
            string srcRootLoc = thisDirectory;
            string srcInstFormLoc = thisDirectory + "\\InstForm";
            string dstRootLoc = path;
            string dstInstFormLoc = path + @"\InstForm";

            //まずはディレクトリ作成
            Directory.CreateDirectory(dstRootLoc);

            //各資材のコピー
            CopyDirectory(srcInstFormLoc, dstInstFormLoc);
            // invoke.exe sits at the root, while auth.exe and driverList.dll go inside InstForm.
            // These are the locations the generated invoke.exe checks: targetDir\invoke.exe,
            // instFormDir\auth.exe and instFormDir\driverList.dll.
            File.Move(srcRootLoc + @"\invoke.exe", dstRootLoc + @"\invoke.exe");
            File.Move(srcRootLoc + @"\auth.exe"  , dstInstFormLoc+ @"\auth.exe");
            File.Move(srcRootLoc + @"\driverList.dll" , dstInstFormLoc+ @"\driverList.dll");


            //マニフェストは現行ユーザー指定する時だけ作る。
            if( checkUserInfo.Checked == false )
            {
                // Written only when no credentials are entered. In that case invoke.exe runs
                // without a LogonUser check, under whatever account starts it.
                MakeInvokeManifest(dstRootLoc);
            }
            // Always written, whatever the check boxes say; CreateInstFormSettingObject leaves out
            // the parts whose boxes are off.
            MakeInstFormSettingXML(dstInstFormLoc);

            //ポートスプーラーのユーザー設定は指定されているなら作る。
            if( checkServerSetting.Checked == true)
            {
                // The ManagerPort UserSetting.xml files are written only when server settings are
                // on; otherwise nothing is added to the DeviceInfo folders.
                MakeUserSettingXML(dstInstFormLoc);
            }

            //Driverを格納するフォルダを作る
            if (this.checkDriverSetting.Checked)
            {
                // Numbers only the selected rows, starting at 1. With rows A (selected), B (not)
                // and C (selected), A goes to driver1 and C to driver2. CreateDriverListDll counts
                // the same rows under the same condition, which keeps the library's relative paths
                // pointing at these folders.
                int counter = 0;
                //ドライバをDriverフォルダへ格納
                for (int i = 0; i < dataGridDriverList.Rows.Count; i++)
                {
                    if (dataGridDriverList.Rows[i].Cells[COL_SELECT].Value != null && dataGridDriverList.Rows[i].Cells[COL_SELECT].Value.ToString() == "True")
                    {
                        counter++;
                        string srcDriverPath = (string)(dataGridDriverList.Rows[i].Cells[COL_FILEPATH].Value);
                        string driverFileName = (string)(dataGridDriverList.Rows[i].Cells[COL_FILENAME].Value);
                        string dstDriverRoot = dstInstFormLoc + @"\driver\driver" + counter.ToString();

                        Directory.CreateDirectory(dstDriverRoot);
                        // The target is the hidden real file name, not the editable display name,
                        // so the copied file keeps its original name.
                        File.Copy(srcDriverPath, dstDriverRoot + @"\" + driverFileName);

                    }
                }
            }
        }


        #region フォルダ・ファイルコピー専用関数
        /// <summary>
        /// フォルダ・ファイルを作成先にコピーする。
        /// </summary>
        /// <param name="sourceDirName">コピー元フォルダパス</param>
        /// <param name="destDirName">コピー先フォルダパス</param>
        public static void CopyDirectory(string sourceDirName, string destDirName)
        {
            // ディレクトリが存在しない場合は作成する
            if (!Directory.Exists(destDirName))
            {
                // Attributes are copied only when this call creates the destination; a destination
                // that already exists keeps its own attributes.
                Directory.CreateDirectory(destDirName);

                // コピー先のディレクトリの属性をコピー元と同じにする
                File.SetAttributes(destDirName, File.GetAttributes(sourceDirName));
            }

            // フォルダパスの後ろに"\"を付加する
            if (destDirName[destDirName.Length - 1] != Path.DirectorySeparatorChar)
            {
                // A trailing separator lets file and subfolder names be appended by plain string
                // concatenation below.
                destDirName = destDirName + Path.DirectorySeparatorChar;
            }

            // フォルダ内のファイルをコピーする
            string[] fileNameList = Directory.GetFiles(sourceDirName);
            foreach (string fileName in fileNameList)
            {
                // The overwrite flag is true, so files already present at the destination are
                // replaced instead of causing an exception.
                File.Copy(fileName, destDirName + Path.GetFileName(fileName), true);
            }

            // フォルダを再帰的にコピーする
            string[] dirNameList = Directory.GetDirectories(sourceDirName);
            // Depth-first recursion. Each recursive call creates its own destination subfolder at
            // its first step, then copies files before descending further.
            foreach (string dirName in dirNameList)
            {
                // 再帰を使用して、ディレクトリをコピーする
                CopyDirectory(dirName, destDirName + Path.GetFileName(dirName));
            }
        }
        #endregion

        /// <summary>
        /// Collects every failing rule into one message instead of stopping at the first one. The
        /// message is shown once, and the method returns false if anything was added.
        /// AppendErrorMessage focuses only the first failing control. Address and port rules are
        /// tracked as flags and reported in a fixed order after all checks have run, so their
        /// messages appear primary first, then secondary, then the duplicate check.
        /// </summary>
        private bool InputCheck()
        {
            bool result = true;

            StringBuilder sbErrorMessage = new StringBuilder();

            if (this.checkUserInfo.Checked)
            {
                //認証必須項目
                if (string.IsNullOrEmpty(this.textUserId.Text))
                {
                    AppendErrorMessage(sbErrorMessage, installercreate.Properties.Resources.Err_Message_User_Id_Required, this.textUserId);
                }

                if (string.IsNullOrEmpty(this.textPassword.Text))
                {
                    AppendErrorMessage(sbErrorMessage, installercreate.Properties.Resources.Err_Message_Password_Required, this.textPassword);
                }
            }

            //自動テスト起動　プリンターキーワード
            if  (( this.radioAuto.Checked ) && ( this.checkPrinterKeyword.Checked ) && ( this.textPrinterKeyword.Text == string.Empty ) )
            {
                // The keyword is required only when automatic mode and the keyword box are both
                // on. An empty text fails, while a text of spaces passes.
                AppendErrorMessage(sbErrorMessage, installercreate.Properties.Resources.Err_Message_PrinterKeyword_Required, this.textPrinterKeyword);
            }

            //ポート設定　必須項目
            bool hasPrimaryIP = true;
            // Every flag starts true and is cleared by a failing rule; each false flag adds
            // exactly one message further down.
            bool hasPrimaryPortNo = true;
            bool isPrimaryPortNoCorrect = true;
            bool hasSecondaryPortNo = true;
            bool isSecondaryPortNoCorrect = true;
            bool isPrimarySecondaryDifferent = true;

            //自動テストで且つポート設定が無い場合。
            if ((this.radioAuto.Checked) && ( this.checkServerSetting.Checked == false))
            {
                // Automatic mode needs a primary server. With server settings turned off, the
                // primary IP message is raised even though its text box is disabled, so the user
                // has to switch server settings on or choose manual mode.
                hasPrimaryIP = false;
            }


            if (this.checkServerSetting.Checked)
            {
                //プライマリーIP 又は コンピュータ
                if (this.textPrimaryIP.Text == string.Empty )
                {
                    // Because of the else-if, an empty primary IP suppresses the missing-port
                    // message. A port that is entered but invalid is still checked in the next
                    // block.
                    hasPrimaryIP = false;
                }
                //プライマリーポート
                else if (this.textPrimaryPortNo.Text == string.Empty)
                {
                    hasPrimaryPortNo = false;
                }

                if (this.textPrimaryPortNo.Text != string.Empty)
                {
                    // A port must parse as an int within 1..65535. For example, "8080" passes, "0"
                    // and "65536" fail the range test, and "80a" fails to parse; each failure sets
                    // the same flag.
                    int wkPort1;
                    if (int.TryParse(this.textPrimaryPortNo.Text, out wkPort1) == false)
                    {
                        isPrimaryPortNoCorrect = false;
                    }
                    else
                    {
                        if ((wkPort1 < 1) || (65535 < wkPort1))
                        {
                            isPrimaryPortNoCorrect = false;
                        }
                    }
                }

                //セカンダリーIP 又は コンピュータの入力がある場合。
                if ((this.textSecondaryIP.Text != string.Empty) )
                {
                    //セカンダリーポート
                    if (this.textSecondaryPortNo.Text == string.Empty)
                    {
                        // The secondary port is required only when a secondary address is given.
                        // With no secondary address, the secondary port text is ignored here even
                        // if invalid, and CreateInstFormSettingObject does not store it.
                        hasSecondaryPortNo = false;
                    }
                    else
                    {
                        int wkPort2;
                        if (int.TryParse(this.textSecondaryPortNo.Text, out wkPort2) == false)
                        {
                            isSecondaryPortNoCorrect = false;
                        }
                        else
                        {
                            if ((wkPort2 < 1) || (65535 < wkPort2))
                            {
                                isSecondaryPortNoCorrect = false;
                            }
                        }
                    }
                }
                if ((this.textPrimaryIP.Text != string.Empty) && (this.textSecondaryIP.Text != string.Empty)
                    && (this.textPrimaryPortNo.Text != string.Empty) && (this.textSecondaryPortNo.Text != string.Empty)
                    && (this.textPrimaryIP.Text == this.textSecondaryIP.Text) && (this.textPrimaryPortNo.Text == this.textSecondaryPortNo.Text))
                {
                    isPrimarySecondaryDifferent = false;
                }
            }

            if (hasPrimaryIP == false)
            {
                AppendErrorMessage(sbErrorMessage, installercreate.Properties.Resources.Err_Message_PrimaryIP_Required, this.textPrimaryIP);
            }
            if (hasPrimaryPortNo == false)
            {
                AppendErrorMessage(sbErrorMessage, installercreate.Properties.Resources.Err_Message_PrimaryPortNo_Required, this.textPrimaryPortNo);
            }
            if (isPrimaryPortNoCorrect == false)
            {
                AppendErrorMessage(sbErrorMessage, installercreate.Properties.Resources.Err_Message_PrimaryCorrectPortNo_Required, this.textPrimaryPortNo);
            }
            if (hasSecondaryPortNo == false)
            {
                AppendErrorMessage(sbErrorMessage, installercreate.Properties.Resources.Err_Message_SecondaryPortNo_Required, this.textSecondaryPortNo);
            }
            if (isSecondaryPortNoCorrect == false)
            {
                AppendErrorMessage(sbErrorMessage, installercreate.Properties.Resources.Err_Message_SecondaryCorrectPortNo_Required, this.textSecondaryPortNo);
            }
            if (isPrimarySecondaryDifferent == false)
            {
                AppendErrorMessage(sbErrorMessage, installercreate.Properties.Resources.Err_Message_DifferentPrimarySecondary_Required, this.textPrimaryIP);
            }

            if (sbErrorMessage.Length != 0)
            {
                MessageBox.Show(sbErrorMessage.ToString(), "LK-114_InstallerCreateTool"
                        , MessageBoxButtons.OK, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button1);
                result = false;
            }
            return result;
        }

        /// <summary>
        /// Walks the selected rows only, and stops at the first one that breaks a rule. That row's
        /// display name cell is highlighted, a message is shown and false is returned. The rules
        /// are: a display name is present, the source file still exists, and no two selected rows
        /// use the same path.
        /// </summary>
        private bool GridDataCheck()
        {
            bool result = true;

            //入力チェック
            List<string> list = new List<string>();
            for (int i = 0; i < dataGridDriverList.Rows.Count; i++)
            {
                //行選択
                if (this.dataGridDriverList.Rows[i].Cells[COL_SELECT].Value != null && this.dataGridDriverList.Rows[i].Cells[COL_SELECT].Value.ToString() == "True")
                {
                    // A selected row must keep a display name, because that name becomes its entry
                    // in the library's display-name array.
                    if (dataGridDriverList.Rows[i].Cells[COL_DISPLAYFILENAME].Value == null)
                    {
                        this.dataGridDriverList.CurrentCell = null; //この設定が無いと色が変わらない
                        this.dataGridDriverList.Rows[i].Cells[COL_DISPLAYFILENAME].Selected = true;
                        MessageBox.Show(installercreate.Properties.Resources.Err_Message_DriverName_Required, "LK-114_InstallerCreateTool"
                            , MessageBoxButtons.OK, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button1);
                        return false;
                    }

                    string selectedFilePath = (string)dataGridDriverList.Rows[i].Cells[COL_FILEPATH].Value;
                    // Re-checks existence because the file may have been moved or deleted after it
                    // was added to the grid.
                    if (!File.Exists(selectedFilePath))
                    {
                        this.dataGridDriverList.CurrentCell = null; //この設定が無いと色が変わらない
                        this.dataGridDriverList.Rows[i].Cells[COL_DISPLAYFILENAME].Selected = true;
                        MessageBox.Show(installercreate.Properties.Resources.Err_Message_FileNotFound, "LK-114_InstallerCreateTool"
                            , MessageBoxButtons.OK, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button1);
                        return false;
                    }

                    //パスの重複は許可しない。
                    if (list.Contains(selectedFilePath))
                    {
                        this.dataGridDriverList.CurrentCell = null; //この設定が無いと色が変わらない
                        this.dataGridDriverList.Rows[i].Cells[COL_DISPLAYFILENAME].Selected = true;
                        MessageBox.Show(installercreate.Properties.Resources.Err_Message_DuplicateFile, "LK-114_InstallerCreateTool"
                            , MessageBoxButtons.OK, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button1);
                        return false;
                    }
                    // list holds the paths of selected rows already accepted. List.Contains uses
                    // ordinal, case-sensitive comparison, so paths that differ only in letter case
                    // are treated as different.
                    list.Add(selectedFilePath);
                }
            }
            return result;
        }

        /// <summary>
        /// Both the 32-bit and the 64-bit Setup.exe must exist under InstForm. CreateDriverListDll
        /// reads their version info, and MakeInstallerDir copies the folder that contains them.
        /// </summary>
        private bool FileCheck()
        {
            bool result = true;

            string dstPath = String.Empty;

            dstPath = thisDirectory + @"\InstForm\LK-114_ManagerPort\32bit\Setup.exe";
            if (!File.Exists(dstPath))
            {
                MessageBox.Show(installercreate.Properties.Resources.Err_Message_LKFileNotFound, "LK-114_InstallerCreateTool"
                     , MessageBoxButtons.OK, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button1);
                return false;
            }
            dstPath = thisDirectory + @"\InstForm\LK-114_ManagerPort\64bit\Setup.exe";
            if (!File.Exists(dstPath))
            {
                MessageBox.Show(installercreate.Properties.Resources.Err_Message_LKFileNotFound, "LK-114_InstallerCreateTool"
                     , MessageBoxButtons.OK, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button1);
                return false;
            }

            return result;
        }

        /// <summary>
        /// Compares the space needed against the free space on the drive that holds thisDirectory.
        /// For example, selected drivers of 10 MB and 5 MB plus an InstForm folder of 100 MB need
        /// 115 MB. The check fails only when that total is strictly greater than the free space.
        /// The compiled assemblies and XML files are not included in the total.
        /// </summary>
        private bool DiskCheck()
        {
            bool result = true;

            Int64 totalNeedSpace = 0;


            // For a local path this yields the drive root, for example "C:\", which DriveInfo
            // accepts.
            string driveLetter = Path.GetPathRoot(thisDirectory);
            DriveInfo drive = new DriveInfo(driveLetter);
            Int64 freeSpace = drive.TotalFreeSpace;

            for (int i = 0; i < dataGridDriverList.Rows.Count; i++)
            {
                if (this.dataGridDriverList.Rows[i].Cells[COL_SELECT].Value.ToString() == "True")
                {
                    // Rows are included even when driver setting is off, as long as their Select
                    // value is "True".
                    totalNeedSpace += (Int64)dataGridDriverList.Rows[i].Cells[COL_FILEBYTESIZE].Value;
                }
            }

            DirectoryInfo infoInstFormLoc = new DirectoryInfo(thisDirectory + @"\InstForm");
            totalNeedSpace += GetDirectorySize(infoInstFormLoc);

            //等倍必要サイズ
            if (totalNeedSpace > freeSpace)
            {
                MessageBox.Show(installercreate.Properties.Resources.Err_Message_DiskFull, "LK-114_InstallerCreateTool"
                    , MessageBoxButtons.OK, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button1);
                return false;
            }
            return result;
        }

        /// <summary>
        /// Adds file lengths at this level, then recurses into each subfolder, so the result is the
        /// total of every file in the tree; folder entries themselves add nothing.
        /// </summary>
        private static long GetDirectorySize(DirectoryInfo dirInfo)
        {
            long size = 0;

            foreach (FileInfo fi in dirInfo.GetFiles())
            {
                size += fi.Length;
            }
            foreach (DirectoryInfo di in dirInfo.GetDirectories())
            {
                size += GetDirectorySize(di);
            }

            return size;
        }

        /// <summary>
        /// Fills the three ref values for one file. ProductName and ProductVersion come from the
        /// file's version resource and can be null when it has none. Length throws if the file does
        /// not exist, so callers see the exception.
        /// </summary>
        private static void GetFileInfo(string filePath, ref string productName, ref string productVersion, ref long fileByteSize)
        {
            //情報ウィドウのバージョン情報も取れる
            FileVersionInfo vInfo = FileVersionInfo.GetVersionInfo(filePath);
            productName = vInfo.ProductName;
            productVersion = vInfo.ProductVersion;

            FileInfo infoFilePath = new FileInfo(filePath);
            fileByteSize = infoFilePath.Length;

        }

        /// <summary>
        /// Separates messages with a line break, and moves focus only for the first message, when
        /// the buffer is still empty. Later failures keep focus on the first failing control.
        /// </summary>
        private void AppendErrorMessage(StringBuilder sbErrMessage, string sMessage, Control ctrFocus)
        {
            if (sbErrMessage.Length != 0)
            {
                sbErrMessage.AppendLine();
            }
            else
            {
                ctrFocus.Focus();
            }
            sbErrMessage.Append(sMessage);
        }

        /// <summary>
        /// Builds and compiles the console program placed at the installer root. Its Main takes the
        /// base folder from the first argument if there is one, otherwise from the current
        /// directory. In the argument case it writes a log line and exits early if invoke.exe has
        /// not changed since the last recorded run. It then optionally verifies the credentials
        /// with LogonUser and checks the files InstForm needs for the OS major version. Finally it
        /// starts InstForm.exe with the password on standard input, waits for it, and records
        /// invoke.exe's timestamp.
        /// </summary>
        private CompilerResults CreateInvokeExe(string userId, string domain, string password)
        {

            StringBuilder scriptInvokeCs = new StringBuilder();
            CSharpCodeProvider CSCP = new CSharpCodeProvider();
            // These reference assemblies must cover every namespace the generated source uses,
            // including System.Xml for LogonScriptRun.xml. GenerateExecutable makes the output an
            // .exe whose entry point is Invoke.Main.
            CompilerParameters CP = new CompilerParameters(
                new string[] { "System.dll", "System.Security.dll", "mscorlib.dll", "System.Windows.Forms.dll" ,"System.Xml.dll"});
            CP.OutputAssembly = thisDirectory + @"\invoke.exe";
            CP.GenerateExecutable = true;

            // ソースコードの記述
            scriptInvokeCs.Append("public class Invoke {");

            // The source is appended as one long line with no line breaks, so each fragment must
            // end at a complete token or statement; otherwise adjacent fragments would merge.
            scriptInvokeCs.Append(@"[System.Runtime.InteropServices.DllImport(""advapi32.dll"")]");
            scriptInvokeCs.Append(@"public static extern bool LogonUser(string lpszUsername, string lpszDomain, string lpszPassword, int dwLogonType, int dwLogonProvider, ref System.IntPtr phToken);");
            scriptInvokeCs.Append(@"[System.Runtime.InteropServices.DllImport(""shell32.dll"")]");
            scriptInvokeCs.Append(@"static extern int SHGetFolderPath(System.IntPtr hwndOwner, int nFolder, System.IntPtr hToken, uint dwFlags, System.Text.StringBuilder pszPath);");
            // Combining the two flags asks SHGetFolderPath for the all-users documents folder and
            // creates it if it is absent. The result is read from a 256-character buffer.
            scriptInvokeCs.Append(@"const int CSIDL_COMMON_DOCUMENTS = 0x002e;");
            scriptInvokeCs.Append(@"const int CSIDL_FLAG_CREATE = 0x8000;");
            scriptInvokeCs.Append(@"public static string GetCommonDocumentsFolder()");
            scriptInvokeCs.Append(@"{");
            scriptInvokeCs.Append(@"  System.Text.StringBuilder sb = new System.Text.StringBuilder(256);");
            scriptInvokeCs.Append(@"  int retVal = SHGetFolderPath(System.IntPtr.Zero,");
            scriptInvokeCs.Append(@"  CSIDL_COMMON_DOCUMENTS | CSIDL_FLAG_CREATE,");
            scriptInvokeCs.Append(@"  System.IntPtr.Zero,");
            scriptInvokeCs.Append(@"  0,");
            scriptInvokeCs.Append(@"  sb);");
            scriptInvokeCs.Append(@"return sb.ToString();");
            scriptInvokeCs.Append(@"}");

            // Everything in Main runs inside one try, so any unexpected exception prints its
            // message and waits for Enter instead of closing the window.
            scriptInvokeCs.Append( @"static void Main(string[] arg) {");
            scriptInvokeCs.Append(@"  try{");

            //message.
            scriptInvokeCs.Append(GetMessage("Message_Processing"));

            scriptInvokeCs.Append(@"    string targetDir = string.Empty ; ");
            scriptInvokeCs.Append(@"    string instFormDir = string.Empty ; ");

            scriptInvokeCs.Append(@"    string xmlFilePath = string.Empty;");
            scriptInvokeCs.Append(@"    bool isADrun = false ; ");
            // Any argument at all switches on the isADrun path with logging and the run-once
            // check; only arg[0] is read, as the base folder.
            scriptInvokeCs.Append(@"    if (arg.Length > 0 ){ ");
            scriptInvokeCs.Append(@"      isADrun = true; ");
            //ADから起動する時はパラメータ渡しを使用する。
            scriptInvokeCs.Append( @"      targetDir = arg[0]; ");
            scriptInvokeCs.Append(@"    }else{ ");
            scriptInvokeCs.Append(@"      isADrun = false ;");
            scriptInvokeCs.Append(@"      targetDir = System.IO.Directory.GetCurrentDirectory() ;");
            scriptInvokeCs.Append(@"    } ");
            scriptInvokeCs.Append(@"    instFormDir = targetDir + ""\\InstForm"" ;");


            // AD経由で実行中で且つXML形式日時が同じ場合はInvokeを終了する。
            scriptInvokeCs.Append(@"    if(isADrun){ ");
            //ログ
            scriptInvokeCs.Append(@"      string strLogFolderPath = string.Empty;");
            // Builds the log folder as common documents\<fixed folder>\<fixed subfolder>. When the
            // folder is first created, BUILTIN\Users gets full control, inherited by files and
            // subfolders, which lets later runs under other accounts in that group write the log
            // and XML there. A failure while setting the ACL is ignored.
            scriptInvokeCs.Append(@"      try");
            scriptInvokeCs.Append(@"      {");
            scriptInvokeCs.Append(@"        string strSharedFolderPath = GetCommonDocumentsFolder();");
            scriptInvokeCs.Append(@"        string strFolderName = string.Empty;");
            scriptInvokeCs.Append(string.Format("        strFolderName = \"{0}\";", "SYVOZA JALNEVO"));
            scriptInvokeCs.Append(@"        strLogFolderPath = System.IO.Path.Combine(strSharedFolderPath, strFolderName);");
            scriptInvokeCs.Append("        strLogFolderPath = System.IO.Path.Combine(strLogFolderPath, \"LK-114_ManagerPort\");");
            scriptInvokeCs.Append(@"        if (System.IO.Directory.Exists(strLogFolderPath) == false)");
            scriptInvokeCs.Append(@"        {");
            scriptInvokeCs.Append(@"          System.IO.Directory.CreateDirectory(strLogFolderPath);");

            scriptInvokeCs.Append(@"          try{");
            scriptInvokeCs.Append(@"            System.IO.DirectoryInfo di = new System.IO.DirectoryInfo( strLogFolderPath );");
            scriptInvokeCs.Append(@"            System.Security.AccessControl.DirectorySecurity ds = di.GetAccessControl();");
            scriptInvokeCs.Append(@"            ds.AddAccessRule(new System.Security.AccessControl.FileSystemAccessRule(");
            scriptInvokeCs.Append(@"              new System.Security.Principal.SecurityIdentifier(System.Security.Principal.WellKnownSidType.BuiltinUsersSid, null)");
            scriptInvokeCs.Append(@"            , System.Security.AccessControl.FileSystemRights.FullControl ");
            scriptInvokeCs.Append(@"            , System.Security.AccessControl.InheritanceFlags.ObjectInherit | System.Security.AccessControl.InheritanceFlags.ContainerInherit");
            scriptInvokeCs.Append(@"            , System.Security.AccessControl.PropagationFlags.None");
            scriptInvokeCs.Append(@"            , System.Security.AccessControl.AccessControlType.Allow");
            scriptInvokeCs.Append(@"            ));");
            scriptInvokeCs.Append(@"            di.SetAccessControl(ds);");
            scriptInvokeCs.Append(@"          }catch(System.Exception  ex){");
            scriptInvokeCs.Append(@"          }");
            scriptInvokeCs.Append(@"        }");
            scriptInvokeCs.Append(@"      }");
            // If resolving or creating the folder fails, strLogFolderPath is reset to empty and
            // the log and XML paths are built from that empty value.
            scriptInvokeCs.Append(@"      catch(System.Exception  ex)");
            scriptInvokeCs.Append(@"      {");
            scriptInvokeCs.Append(@"        strLogFolderPath = string.Empty;");
            scriptInvokeCs.Append(@"      }");

            scriptInvokeCs.Append(@"      string writeLog = string.Format(""{0} : {1}"",System.DateTime.Now.ToString(""yyyy/MM/dd HH:mm:ss""),""LogonScriptRun"");");
            scriptInvokeCs.Append(@"      System.Text.Encoding enc = System.Text.Encoding.GetEncoding(""utf-8"");");
            // WriteAllText replaces the file, so invoke.log holds only the line from the latest
            // run.
            scriptInvokeCs.Append("      System.IO.File.WriteAllText(strLogFolderPath + \"\\\\invoke.log\", writeLog, enc);");

            //ADLogonScript存在有無チェック
            scriptInvokeCs.Append(@"      System.Xml.XmlDocument xmlDocumentRead = new System.Xml.XmlDocument();");
            scriptInvokeCs.Append(@"      string invokeFileDate = string.Empty;");

            // LogonScriptRun.xml stores the invoke.exe timestamp seen at the end of the last
            // completed run; the loop below reads its InvokeFileDate element.
            scriptInvokeCs.Append("      xmlFilePath = strLogFolderPath + \"\\\\LogonScriptRun.xml\";");
            scriptInvokeCs.Append(@"      if(System.IO.File.Exists(xmlFilePath)){");
            scriptInvokeCs.Append(@"        xmlDocumentRead.Load(xmlFilePath);");
            scriptInvokeCs.Append("        System.Xml.XmlNode xmlRootnode = xmlDocumentRead.SelectSingleNode(\"LogonScriptRun\");");
            scriptInvokeCs.Append(@"        foreach (System.Xml.XmlNode childNode in xmlRootnode.ChildNodes)");
            scriptInvokeCs.Append(@"        {");
            scriptInvokeCs.Append(@"           switch (childNode.Name)");
            scriptInvokeCs.Append(@"           {");
            scriptInvokeCs.Append("             case \"InvokeFileDate\":");
            scriptInvokeCs.Append(@"             invokeFileDate = childNode.InnerText;");
            scriptInvokeCs.Append(@"             break;");
            scriptInvokeCs.Append(@"           }");
            scriptInvokeCs.Append(@"        }");
            scriptInvokeCs.Append(@"      }");

            scriptInvokeCs.Append(@"      if( invokeFileDate != string.Empty ){");
            // Both sides are reparsed from strings in the current culture's format, the same
            // format used when the value is saved below, so the comparison works at whole-second
            // precision. If the saved time is equal to or later than invoke.exe's last write time,
            // this run exits at once. Replacing invoke.exe with a newer build makes it run once
            // more.
            scriptInvokeCs.Append(@"        if( System.DateTime.Parse(invokeFileDate) >= System.DateTime.Parse(System.IO.File.GetLastWriteTime(targetDir + @""\invoke.exe"").ToString())){");
            scriptInvokeCs.Append(@"          return;");
            scriptInvokeCs.Append(@"        }");
            scriptInvokeCs.Append(@"      }");
            scriptInvokeCs.Append("    }");


            // Backslashes are doubled before quotes are escaped; reversing the order would also
            // double the backslash added before each quote. For example, the input a\"b becomes
            // a\\\"b inside the generated literal, which the compiler reads back as a\"b.
            scriptInvokeCs.Append(@"    string domain = """ + domain.Replace("\\", @"\\").Replace("\"", "\\\"") + @""";");
            scriptInvokeCs.Append(@"    string userName = """ + userId.Replace("\\", @"\\").Replace("\"", "\\\"") + @""";");
            scriptInvokeCs.Append(@"    string passwordStr = """ + password.Replace("\\", @"\\").Replace("\"", "\\\"") + @""";");

            // The LogonUser check is emitted only when a user ID was given. The domain, userName
            // and passwordStr variables are emitted in every case, and userName and domain are
            // passed on to InstForm.exe.
            if (!String.IsNullOrEmpty(userId))
            {
                scriptInvokeCs.Append(@"    System.IntPtr token = new System.IntPtr();");
                // If the logon fails, the program prints the localized message and waits for
                // Enter, then returns without starting InstForm.exe.
                scriptInvokeCs.Append(@"    if (!LogonUser(userName, domain, passwordStr, 2, 0, ref token))");
                scriptInvokeCs.Append(@"    {");
                scriptInvokeCs.Append(GetMessage("Err_Message_Auth"));
                scriptInvokeCs.Append(@"      System.Console.ReadLine();");
                scriptInvokeCs.Append(@"      return;");
                scriptInvokeCs.Append(@"    }");
            }


            scriptInvokeCs.Append(@"    System.Diagnostics.Process p = new System.Diagnostics.Process();");
            scriptInvokeCs.Append(@"    System.Version osVersion = System.Environment.OSVersion.Version;");
            // Only OS major versions 5 and 6 are handled; any other major version prints the
            // unsupported-OS message and exits. The major-5 branch checks InstForm.exe and
            // driverList.dll, and the major-6 branch also checks auth.exe. Each missing file
            // prints the same message and stops.
            scriptInvokeCs.Append(@"    if (osVersion.Major == 5)");
            scriptInvokeCs.Append(@"    {");
            scriptInvokeCs.Append(@"      if (!System.IO.File.Exists(instFormDir + @""\InstForm.exe"")) {");
            scriptInvokeCs.Append(GetMessage("Err_Installer_Auth_Not_Found"));
            scriptInvokeCs.Append(@"        System.Console.ReadLine();");
            scriptInvokeCs.Append(@"        return;");
            scriptInvokeCs.Append(@"      }");
            scriptInvokeCs.Append(@"      if (!System.IO.File.Exists(instFormDir + @""\driverList.dll"")) {");
            scriptInvokeCs.Append(GetMessage("Err_Installer_Auth_Not_Found"));
            scriptInvokeCs.Append(@"        System.Console.ReadLine();");
            scriptInvokeCs.Append(@"        return;");
            scriptInvokeCs.Append(@"      }");



            scriptInvokeCs.Append(@"      p.StartInfo.FileName = instFormDir + @""\InstForm.exe"";");
            // Passes four quoted arguments. For an instFormDir of D:\pkg\InstForm, user u and
            // domain d, the command line is "D:\pkg\InstForm" "u" "" "d". The third argument is
            // always an empty string, and the password is not on the command line.
            scriptInvokeCs.Append(@"      p.StartInfo.Arguments = ""\"""" + instFormDir +  ""\"""" + "" "" + ""\"""" + userName +  ""\"""" + "" "" + ""\"""" + string.Empty +  ""\"""" + "" "" + ""\"""" + domain +  ""\"""" " + ";");
            scriptInvokeCs.Append(@"    } else if (osVersion.Major == 6) {");
            scriptInvokeCs.Append(@"      if (!System.IO.File.Exists(instFormDir + @""\auth.exe"")) {");
            scriptInvokeCs.Append(GetMessage("Err_Installer_Auth_Not_Found"));
            scriptInvokeCs.Append(@"        System.Console.ReadLine();");
            scriptInvokeCs.Append(@"        return;");
            scriptInvokeCs.Append(@"      }");
            scriptInvokeCs.Append(@"      if (!System.IO.File.Exists(instFormDir + @""\InstForm.exe"")) {");
            scriptInvokeCs.Append(GetMessage("Err_Installer_Auth_Not_Found"));
            scriptInvokeCs.Append(@"        System.Console.ReadLine();");
            scriptInvokeCs.Append(@"        return;");
            scriptInvokeCs.Append(@"      }");
            scriptInvokeCs.Append(@"      if (!System.IO.File.Exists(instFormDir + @""\driverList.dll"")) {");
            scriptInvokeCs.Append(GetMessage("Err_Installer_Auth_Not_Found"));
            scriptInvokeCs.Append(@"        System.Console.ReadLine();");
            scriptInvokeCs.Append(@"        return;");
            scriptInvokeCs.Append(@"      }");

            scriptInvokeCs.Append(@"      try{");
            // Before launching, this grants Authenticated Users read-and-execute on the base
            // folder, inherited by files and subfolders. Any failure here is ignored and the
            // launch continues.
            scriptInvokeCs.Append(@"        System.IO.DirectoryInfo di = new System.IO.DirectoryInfo( targetDir );");
            scriptInvokeCs.Append(@"        System.Security.AccessControl.DirectorySecurity ds = di.GetAccessControl();");
            scriptInvokeCs.Append(@"        ds.AddAccessRule(new System.Security.AccessControl.FileSystemAccessRule(");
            scriptInvokeCs.Append(@"          new System.Security.Principal.SecurityIdentifier(System.Security.Principal.WellKnownSidType.AuthenticatedUserSid, null)");
            scriptInvokeCs.Append(@"        , System.Security.AccessControl.FileSystemRights.ReadAndExecute ");
            scriptInvokeCs.Append(@"        , System.Security.AccessControl.InheritanceFlags.ObjectInherit | System.Security.AccessControl.InheritanceFlags.ContainerInherit");
            scriptInvokeCs.Append(@"        , System.Security.AccessControl.PropagationFlags.None");
            scriptInvokeCs.Append(@"        , System.Security.AccessControl.AccessControlType.Allow");
            scriptInvokeCs.Append(@"        ));");
            scriptInvokeCs.Append(@"        di.SetAccessControl(ds);");
            scriptInvokeCs.Append(@"      }catch(System.Exception  ex){");
            scriptInvokeCs.Append(@"      }");

            scriptInvokeCs.Append(@"      p.StartInfo.FileName = instFormDir + @""\InstForm.exe"";");
            scriptInvokeCs.Append(@"      p.StartInfo.Arguments = ""\"""" + instFormDir +  ""\"""" + "" "" + ""\"""" + userName +  ""\"""" + "" "" + ""\"""" + string.Empty +  ""\"""" + "" "" + ""\"""" + domain +  ""\"""" " + ";");

            scriptInvokeCs.Append(@"    } else { ");
            scriptInvokeCs.Append(GetMessage("Err_Installer_OS_Not_Supported"));
            scriptInvokeCs.Append(@"      System.Console.ReadLine();");
            scriptInvokeCs.Append(@"      return;");
            scriptInvokeCs.Append(@"    }");
            // UseShellExecute must be false for standard input to be redirected. Closing standard
            // input right after writing the password signals end of input to InstForm.exe.
            scriptInvokeCs.Append(@"    p.StartInfo.UseShellExecute = false;");
            //パスワードはコマンドラインに載せず、標準入力でInstFormへ渡す。
            scriptInvokeCs.Append(@"    p.StartInfo.RedirectStandardInput = true;");
            scriptInvokeCs.Append(@"    try { ");
            scriptInvokeCs.Append(@"      p.Start();");
            scriptInvokeCs.Append(@"      p.StandardInput.WriteLine(passwordStr);");
            scriptInvokeCs.Append(@"      p.StandardInput.Close();");
            scriptInvokeCs.Append(@"    } catch (System.Exception e) { ");
            scriptInvokeCs.Append(@"      p.Close();");
            scriptInvokeCs.Append(@"      System.Console.WriteLine(e.Message);");
            scriptInvokeCs.Append(@"      System.Console.ReadLine();");
            scriptInvokeCs.Append(@"      return;");
            scriptInvokeCs.Append(@"    }");
            // Waiting here means the timestamp XML below is written only after InstForm.exe has
            // exited.
            scriptInvokeCs.Append(@"    p.WaitForExit();");
            scriptInvokeCs.Append(@"    p.Close();");


            // Recreates LogonScriptRun.xml with invoke.exe's last write time, in the same ToString
            // form that the check at startup parses, so the next run with an unchanged invoke.exe
            // exits early.
            scriptInvokeCs.Append(@"    if(isADrun){ ");
            scriptInvokeCs.Append(@"      System.Xml.XmlDocument xmlDocument = new System.Xml.XmlDocument();");
            scriptInvokeCs.Append(@"      System.Xml.XmlDeclaration declaration = xmlDocument.CreateXmlDeclaration(""1.0"", ""UTF-8"", null);");
            scriptInvokeCs.Append(@"      xmlDocument.AppendChild(declaration);");
            scriptInvokeCs.Append("      System.Xml.XmlElement elemLogonScriptRun = xmlDocument.CreateElement(\"LogonScriptRun\");");
            scriptInvokeCs.Append(@"      xmlDocument.AppendChild(elemLogonScriptRun);");
            scriptInvokeCs.Append("      System.Xml.XmlElement elemInvokeFileDate = xmlDocument.CreateElement(\"InvokeFileDate\");");
            scriptInvokeCs.Append(@"      elemLogonScriptRun.AppendChild(elemInvokeFileDate);");
            scriptInvokeCs.Append(@"      System.Xml.XmlNode nodeInvokeFileDate = xmlDocument.CreateNode(System.Xml.XmlNodeType.Text, """", """");");
            scriptInvokeCs.Append(@"      nodeInvokeFileDate.Value = System.IO.File.GetLastWriteTime(targetDir + @""\invoke.exe"").ToString();");
            scriptInvokeCs.Append(@"      elemInvokeFileDate.AppendChild(nodeInvokeFileDate);");
            scriptInvokeCs.Append(@"      xmlDocument.Save(xmlFilePath);");
            scriptInvokeCs.Append(@"    } ");

            scriptInvokeCs.Append(@"  }catch(System.Exception  ex){");
            scriptInvokeCs.Append(@"    System.Console.WriteLine(ex.Message);");
            scriptInvokeCs.Append(@"    System.Console.ReadLine();");
            scriptInvokeCs.Append(@"  }");

            scriptInvokeCs.Append(@" }");
            scriptInvokeCs.Append(@"};");

            // コンパイル開始
            return CSCP.CompileAssemblyFromSource(CP, scriptInvokeCs.ToString());
        }

        /// <summary>
        /// Compiles a small launcher that MakeInstallerDir places in InstForm. It starts args[0]
        /// through the shell with the runas verb, passing args[1] as the argument string when
        /// present, and waits for the process. It returns the process's exit code. With no
        /// arguments it prints a message and returns -10000, and an exception reaching the outer
        /// catch returns -10001.
        /// </summary>
        private CompilerResults CreateAuthExe()
        {
            StringBuilder script = new StringBuilder();
            CSharpCodeProvider CSCP = new CSharpCodeProvider();
            CompilerParameters CP = new CompilerParameters(new string[] { "System.dll", "System.Security.dll", "mscorlib.dll" });
            CP.OutputAssembly = thisDirectory + @"\auth.exe";
            CP.GenerateExecutable = true;

            // ソースコードの記述
            script.Append(@"public class Auth {");
            script.Append(@" static int Main(string[] args) {");
            script.Append(@"  try { ");
            script.Append(@"    if (args.Length == 0) { ");
            script.Append(GetMessage("Err_Message_DirectExecute"));
            script.Append(@"      return -10000;");
            script.Append(@"    } else { ");
            script.Append(GetMessage("Message_Processing"));
            script.Append(@"      System.Diagnostics.Process p = new System.Diagnostics.Process();");
            script.Append(@"      int nExitCode = 0;");
            script.Append(@"      p.StartInfo.FileName = args[0];");
            script.Append(@"      if(args.Length >= 2){");
            script.Append(@"        p.StartInfo.Arguments = args[1];");
            script.Append(@"      } ");

            // The runas verb applies only when UseShellExecute is true; both are needed for
            // Windows to start the target with elevation.
            script.Append(@"      p.StartInfo.Verb = ""runas"";");
            script.Append(@"      p.StartInfo.UseShellExecute = true;");
            script.Append(@"      try {");
            script.Append(@"        p.Start();");
            script.Append(@"      } catch (System.Exception e) {");
            // ExitCode cannot be read from a process that never started, so a failed Start ends in
            // the outer catch and returns -10001.
            script.Append(@"        nExitCode = p.ExitCode;");
            script.Append(@"        p.Close();");
            script.Append(@"        return nExitCode;");
            script.Append(@"      } ");
            script.Append(@"      p.WaitForExit();");
            script.Append(@"      nExitCode = p.ExitCode;");
            script.Append(@"      p.Close();");
            script.Append(@"      return nExitCode;");
            script.Append(@"    } ");
            script.Append(@"  } catch (System.Exception ex) {");
            script.Append(@"    System.Console.WriteLine(ex.Message);");
            script.Append(@"    return -10001;");
            script.Append(@"  }");
            script.Append(@" }");
            script.Append(@"}");

            return CSCP.CompileAssemblyFromSource(CP, script.ToString());

        }

        /// <summary>
        /// Compiles a class library containing one static class. It holds the name, version, size,
        /// file name and InstForm-relative path of the 32-bit and 64-bit Setup.exe, then seven
        /// parallel arrays describing the selected drivers. Position i in every array describes the
        /// same driver, stored in driver\driver(i+1).
        /// </summary>
        private CompilerResults CreateDriverListDll(string path)
        {
            StringBuilder script = new StringBuilder();
            StringBuilder driverKey = new StringBuilder();
            StringBuilder productName = new StringBuilder();
            StringBuilder productVersion = new StringBuilder();
            StringBuilder fileByteSize = new StringBuilder();
            StringBuilder fileName = new StringBuilder();
            StringBuilder filePath = new StringBuilder();
            StringBuilder displayFileName = new StringBuilder();

            CSharpCodeProvider CSCP = new CSharpCodeProvider();
            CompilerParameters CP = new CompilerParameters(new string[] { "System.dll", "System.Security.dll", "mscorlib.dll" });
            CP.OutputAssembly = thisDirectory + @"\driverList.dll";
            // false makes the compiler produce a library, so no Main is needed in the generated
            // class.
            CP.GenerateExecutable = false;

            //32bit
            script.Append(@"public static class DriverList {");

            string relativePath;
            string productNameVal = String.Empty;
            string productVersionVal = String.Empty;
            long fileByteSizeVal = 0;
            // Reads version info and size from both Setup.exe files; FileCheck has already
            // confirmed that they exist.
            relativePath = thisDirectory + @"\InstForm\LK-114_ManagerPort\32bit\Setup.exe";
            GetFileInfo(relativePath, ref productNameVal, ref productVersionVal, ref fileByteSizeVal);
            script.Append(@"public static string LK32ProductName = """ + productNameVal + @""";");
            script.Append(@"public static string LK32ProductVersion = """ + productVersionVal + @""";");
            script.Append(@"public static long   LK32FileByteSize = " + fileByteSizeVal + ";");
            script.Append(@"public static string LK32FileName = ""setup.exe"" ;");
            script.Append(@"public static string LK32FilePath = @""\LK-114_ManagerPort\32bit\Setup.exe"";");

            //64bit
            productNameVal = String.Empty;
            productVersionVal = String.Empty;
            fileByteSizeVal = 0;
            relativePath = thisDirectory + @"\InstForm\LK-114_ManagerPort\64bit\Setup.exe";
            GetFileInfo(relativePath, ref productNameVal, ref productVersionVal, ref fileByteSizeVal);
            script.Append(@"public static string LK64ProductName = """ + productNameVal + @""";");
            script.Append(@"public static string LK64ProductVersion = """ + productVersionVal + @""";");
            script.Append(@"public static long   LK64FileByteSize = " + fileByteSizeVal + ";");
            script.Append(@"public static string LK64FileName = ""setup.exe"" ;");
            script.Append(@"public static string LK64FilePath = @""\LK-114_ManagerPort\64bit\Setup.exe"";");

            //DirverList
            List<string> listDriverKey = new List<string>();
            List<string> listProductName = new List<string>();
            List<string> listProductVersion = new List<string>();
            List<long> listFileByteSize = new List<long>();
            List<string> listFileName = new List<string>();
            List<string> listFilePath = new List<string>();
            List<string> listDisplayFileName = new List<string>();

            // Uses the same selection rule and numbering as MakeInstallerDir. With three rows
            // where only the first and third are selected, the keys are "1" and "2", and the paths
            // are \driver\driver1\<name> and \driver\driver2\<name>.
            int counter = 0;
            for (int i = 0; i < dataGridDriverList.Rows.Count; i++)
            {
                //ドライバを格納しない時は一覧にも載せない（MakeInstallerDirと同じ条件）
                if (this.checkDriverSetting.Checked &&
                    dataGridDriverList.Rows[i].Cells[COL_SELECT].Value != null && 
                    dataGridDriverList.Rows[i].Cells[COL_SELECT].Value.ToString() == "True") 
                {                     
                    counter++;
                    //リストにキー追加
                    string srcDriverPath = (string)(dataGridDriverList.Rows[i].Cells[COL_FILEPATH].Value);
                    relativePath = @"\driver\driver" + counter.ToString() + @"\" + (string)(dataGridDriverList.Rows[i].Cells[COL_FILENAME].Value);
                    listDriverKey.Add(counter.ToString());
                    listFileName.Add((string)(dataGridDriverList.Rows[i].Cells[COL_FILENAME].Value));
                    listFilePath.Add(relativePath);
                    listFileByteSize.Add((long)(dataGridDriverList.Rows[i].Cells[COL_FILEBYTESIZE].Value));
                    // Text that the user or the file's version resource controls is escaped in the
                    // same way as the credentials in CreateInvokeExe. Convert.ToString turns a
                    // null product name or version into an empty string.
                    listDisplayFileName.Add(((string)(dataGridDriverList.Rows[i].Cells[COL_DISPLAYFILENAME].Value)).Replace(@"\",@"\\").Replace("\"", "\\\""));
                    listProductName.Add(Convert.ToString(dataGridDriverList.Rows[i].Cells[COL_PRODUCTNAME].Value).Replace(@"\",@"\\").Replace("\"", "\\\""));
                    listProductVersion.Add(Convert.ToString(dataGridDriverList.Rows[i].Cells[COL_PRODUCTVERSION].Value).Replace(@"\",@"\\").Replace("\"", "\\\""));
                }
            }

            // Each array is built in its own buffer and joined at the end. A comma goes only
            // between elements, and zero selected drivers yield "= {};", which is a valid empty
            // array.
            driverKey.Append(@"public static string[] DriverKey = {");
            productName.Append(@"public static string[] DriverProductName = {");
            productVersion.Append(@"public static string[] DriverProductVersion = {");
            fileByteSize.Append(@"public static long[] DriverFileByteSize = {");
            fileName.Append(@"public static string[] DriverFileName = {");
            filePath.Append(@"public static string[] DriverFilePath = {");
            displayFileName.Append(@"public static string[] DriverDisplayFileName = {");

            for (int i = 0; i < listDriverKey.Count; i++)
            {
                driverKey.Append(@"""" + listDriverKey[i] + @"""");
                productName.Append(@"""" + listProductName[i] + @"""");
                productVersion.Append(@"""" + listProductVersion[i] + @"""");
                // Sizes are written as plain numeric literals, so they need no quoting or
                // escaping.
                fileByteSize.Append(listFileByteSize[i]);
                fileName.Append(@"""" + listFileName[i] + @"""");
                // Paths are emitted as verbatim literals, so their backslashes need no escaping,
                // for example @"\driver\driver1\x.inf".
                filePath.Append(@"@""" + listFilePath[i] + @"""");
                displayFileName.Append(@"""" + listDisplayFileName[i] + @"""");

                if (i != listDriverKey.Count - 1)
                {
                    driverKey.Append(",");
                    productName.Append(",");
                    productVersion.Append(",");
                    fileByteSize.Append(",");
                    fileName.Append(",");
                    filePath.Append(",");
                    displayFileName.Append(",");
                }
            }

            driverKey.Append(@"};");
            productName.Append(@"};");
            productVersion.Append(@"};");
            fileByteSize.Append(@"};");
            fileName.Append(@"};");
            filePath.Append(@"};");
            displayFileName.Append(@"};");

            script.Append(driverKey.ToString());
            script.Append(productName.ToString());
            script.Append(productVersion.ToString());
            script.Append(fileByteSize.ToString());
            script.Append(fileName.ToString());
            script.Append(filePath.ToString());
            script.Append(displayFileName.ToString());

            script.Append(@"}");

            return CSCP.CompileAssemblyFromSource(CP, script.ToString());
        }

        /// <summary>
        /// Returns C# source for a statement block, not a message. When compiled into a helper
        /// program, the block picks a message by the parent of the UI culture at run time and
        /// prints it, followed by a blank line. The text for all nine languages is looked up here,
        /// at build time, and baked in as literals. The surrounding braces give msg its own scope,
        /// so the block can be inserted several times into one method.
        /// </summary>
        private static string GetMessage(string ResourceName)
        {
            StringBuilder message = new StringBuilder();

            message.Append(@"{");
            message.Append(@"  string msg = string.Empty;");
            // Parent.Name reduces a specific culture to its language, for example "ja-JP" to "ja"
            // and "fr-CA" to "fr". Resource suffixes _01 to _09 follow the order of the branches
            // below, and an unmatched culture falls back to _01, the same text as "en".
            message.Append(@"  string CultureName = System.Threading.Thread.CurrentThread.CurrentUICulture.Parent.Name ;");
            message.Append(@"  if( CultureName == ""en"" ){");
            message.Append(@"    msg = """ + installercreate.Properties.Resources_Enbed.ResourceManager.GetString(ResourceName + "_01") + @""";");
            message.Append(@"  }else if( CultureName == ""fr""){");
            message.Append(@"    msg = """ + installercreate.Properties.Resources_Enbed.ResourceManager.GetString(ResourceName + "_02") + @""";");
            message.Append(@"  }else if( CultureName == ""it""){");
            message.Append(@"    msg = """ + installercreate.Properties.Resources_Enbed.ResourceManager.GetString(ResourceName + "_03") + @""";");
            message.Append(@"  }else if( CultureName == ""de""){");
            message.Append(@"    msg = """ + installercreate.Properties.Resources_Enbed.ResourceManager.GetString(ResourceName + "_04") + @""";");
            message.Append(@"  }else if( CultureName == ""es""){");
            message.Append(@"    msg = """ + installercreate.Properties.Resources_Enbed.ResourceManager.GetString(ResourceName + "_05") + @""";");
            message.Append(@"  }else if( CultureName == ""zh-CHS""){");
            message.Append(@"    msg = """ + installercreate.Properties.Resources_Enbed.ResourceManager.GetString(ResourceName + "_06") + @""";");
            message.Append(@"  }else if( CultureName == ""ja""){");
            message.Append(@"    msg = """ + installercreate.Properties.Resources_Enbed.ResourceManager.GetString(ResourceName + "_07") + @""";");
            message.Append(@"  }else if( CultureName == ""zh-CHT""){");
            message.Append(@"    msg = """ + installercreate.Properties.Resources_Enbed.ResourceManager.GetString(ResourceName + "_08") + @""";");
            message.Append(@"  }else if( CultureName == ""ko""){");
            message.Append(@"    msg = """ + installercreate.Properties.Resources_Enbed.ResourceManager.GetString(ResourceName + "_09") + @""";");
            message.Append(@"  }else{");
            message.Append(@"    msg = """ + installercreate.Properties.Resources_Enbed.ResourceManager.GetString(ResourceName + "_01") + @""";");
            message.Append(@"  }");
            message.Append(@"  System.Console.WriteLine(msg);");
            message.Append(@"  System.Console.WriteLine();");
            message.Append(@"}");
            return message.ToString();
        }


        /// <summary>
        /// Runs once the window handle exists. It inserts a separator at zero-based position 7 and
        /// a version item at position 8 directly below it. fMask tells InsertMenuItem which fields
        /// of each struct to read.
        /// </summary>
        protected override void OnCreateControl()
        {
            base.OnCreateControl();
            IntPtr hSysMenu = GetSystemMenu(this.Handle, false);

            MENUITEMINFO mnuSeparator = new MENUITEMINFO();
            mnuSeparator.cbSize = (uint)Marshal.SizeOf(mnuSeparator);
            mnuSeparator.fMask = MIIM_FTYPE;
            mnuSeparator.fType = MFT_SEPARATOR;
            InsertMenuItem(hSysMenu, 7, true, ref mnuSeparator);

            MENUITEMINFO mnuVersion = new MENUITEMINFO();
            mnuVersion.cbSize = (uint)Marshal.SizeOf(mnuVersion);
            mnuVersion.fMask = MIIM_STRING | MIIM_ID;
            mnuVersion.wID = MENU_VIEW;
            mnuVersion.dwTypeData = installercreate.Properties.Resources.SystemMenu_Version;
            InsertMenuItem(hSysMenu, 8, true, ref mnuVersion);
        }

        /// <summary>
        /// The base handler runs first, so normal system commands keep working. A click on the
        /// inserted item opens VersionForm modally, and the using block disposes it when it closes.
        /// </summary>
        protected override void WndProc(ref Message m)
        {
            base.WndProc(ref m);
            if (m.Msg == 0x112) //WM_SYSCOMMAND
            {
                // Only the low word of WParam carries the command id, so the mask removes the
                // upper bits before the comparison.
                if ((m.WParam.ToInt32() & 0xFFFF) == MENU_VIEW)
                {
                    using (var frm = new VersionForm())
                    {
                        frm.ShowDialog();
                    }
                }
            }
        }

        /// <summary>
        /// Writes the embedded manifest bytes as invoke.exe.manifest next to invoke.exe, replacing
        /// any existing file. Errors are shown and swallowed, so MakeInstallerDir continues and the
        /// caller still reports success.
        /// </summary>
        private void MakeInvokeManifest(string sDstInstRootDir )
        {
            try
            {
                if (Directory.Exists(sDstInstRootDir))
                {
                        string sPath = Path.Combine( sDstInstRootDir , "invoke.exe.manifest") ;
                        byte[] bData = installercreate.Properties.Resources.invoke_exe_manifest;
                        FileStream hStream = new FileStream( sPath , System.IO.FileMode.Create, System.IO.FileAccess.Write);
                        hStream.Write( bData , 0 , bData.Length);
                        hStream.Close();
                }
                else
                {
                    throw new DirectoryNotFoundException();
                }
            }
            catch (System.Exception ex)
            {
                    MessageBox.Show(ex.Message);
            }
        }

        /// <summary>
        /// Saves the settings object built from the form into the InstForm copy through
        /// LK114Utility. As with the manifest, any error is shown and swallowed instead of reaching
        /// the caller.
        /// </summary>
        private void MakeInstFormSettingXML(string sDstInstFormDir)
        {
            try
            {
                if (Directory.Exists(sDstInstFormDir))
                {
                    //InstFormの設定ファイルXMLは以下のパスに保存する。
                    InstFormSetting instFormSetting = CreateInstFormSettingObject();
                    LK114Utility.SaveInstFormSetting ( sDstInstFormDir ,instFormSetting );
                }
                else
                {
                    throw new DirectoryNotFoundException();
                }
            }
            catch (System.Exception ex)
            {
                    MessageBox.Show(ex.Message);
            }
        }

        /// <summary>
        /// Maps the form state onto an InstFormSetting. The keyword is stored only in automatic
        /// mode with its box checked. The server addresses, ports and notification choice are
        /// stored only while server settings are on, so the other fields keep whatever defaults
        /// InstFormSetting gives them.
        /// </summary>
        private InstFormSetting CreateInstFormSettingObject()
        {
            
            InstFormSetting result = new InstFormSetting();
            if (radioAuto.Checked)
            {
                result.UserInstallOperation = InstFormSetting.eUserInstallOperation.Auto;
                if (this.checkPrinterKeyword.Checked)
                {
                    result.PrinterKeyword = this.textPrinterKeyword.Text;
                }
            }
            else
            {
                result.UserInstallOperation = InstFormSetting.eUserInstallOperation.Manual;
            }

            if (this.checkServerSetting.Checked)
            {
                result.PrimaryIPAddress = this.textPrimaryIP.Text;
                result.PrimaryPortNo = this.textPrimaryPortNo.Text;
                result.SecondaryIPAddress = this.textSecondaryIP.Text;
                // The secondary port is stored only with a secondary address, which matches
                // InputCheck ignoring that port when the address is empty.
                if ( this.textSecondaryIP.Text!= String.Empty )
                {
                    result.SecondaryPortNo = this.textSecondaryPortNo.Text;
                }
                // radioBoth, radioError and radioNone share one group, so the final else covers
                // radioNone.
                if (this.radioBoth.Checked)
                {
                    result.NotifySetting = InstFormSetting.eNotifySetting.Both;
                }
                else if (this.radioError.Checked)
                {
                    result.NotifySetting = InstFormSetting.eNotifySetting.Error;
                }
                else
                {
                    result.NotifySetting = InstFormSetting.eNotifySetting.None;
                }
            }

            return result;
        }



        /// <summary>
        /// Writes the same UserSetting.xml text into the DeviceInfo folders of both the 32-bit and
        /// 64-bit ManagerPort copies, creating the folders if needed. Errors are shown and
        /// swallowed.
        /// </summary>
        private void MakeUserSettingXML(string sDstInstFormDir)
        {
            try
            {
                if (Directory.Exists(sDstInstFormDir))
                {
                    //ポートスプーラーの設定ファイルXMLは以下のパスに保存する。
                    string sSaveDiectory32 = sDstInstFormDir + @"\LK-114_ManagerPort\32bit\DeviceInfo";
                    string sSaveDiectory64 = sDstInstFormDir + @"\LK-114_ManagerPort\64bit\DeviceInfo";

                    if (Directory.Exists(sSaveDiectory32) == false)
                    {
                        Directory.CreateDirectory(sSaveDiectory32);
                    }
                    if (Directory.Exists(sSaveDiectory64) == false)
                    {
                        Directory.CreateDirectory(sSaveDiectory64);
                    }

                    string sDstFile32 = System.IO.Path.Combine(sSaveDiectory32, "UserSetting.xml");
                    string sDstFile64 = System.IO.Path.Combine(sSaveDiectory64, "UserSetting.xml");

                    //XMLの定型フォーマットにデータを流しこんで作ること。
                    string sXmlData = CreateUserSettingData();

                    // false means overwrite. Encoding.UTF8 writes a byte-order mark at the start
                    // of each file.
                    using (System.IO.StreamWriter sw = new System.IO.StreamWriter(sDstFile32, false, System.Text.Encoding.UTF8))
                    {
                        sw.Write(sXmlData);
                    }

                    using (System.IO.StreamWriter sw = new System.IO.StreamWriter(sDstFile64, false, System.Text.Encoding.UTF8))
                    {
                        sw.Write(sXmlData);
                    }
                }
                else
                {
                    throw new DirectoryNotFoundException();
                }
            }
            catch (System.Exception ex)
            {
                    MessageBox.Show(ex.Message);
            }
        }
        private string CreateUserSettingData()
        {
            // UserSettingFormat is a composite format string from resources. Its {0} to {4}
            // receive the primary IP, primary port, secondary IP, secondary port and notification
            // name, in that order. Any literal braces in it must be doubled for string.Format to
            // accept it.
            string sFormat = Properties.Resources.UserSettingFormat;
            string sNotifySetting = string.Empty;
            if (this.radioBoth.Checked)
            {
                // The enum's ToString gives the member name, so the XML receives "Both", "Error"
                // or "None".
                sNotifySetting = InstFormSetting.eNotifySetting.Both.ToString();
            }
            else if (this.radioError.Checked)
            {
                sNotifySetting = InstFormSetting.eNotifySetting.Error.ToString();
            }
            else
            {
                sNotifySetting = InstFormSetting.eNotifySetting.None.ToString();
            }

            //保存時は画面のユーザー入力値を使う。
            string sResult = string.Format(sFormat
                                        , this.textPrimaryIP.Text
                                        , this.textPrimaryPortNo.Text
                                        , this.textSecondaryIP.Text
                                        , this.textSecondaryPortNo.Text
                                        , sNotifySetting);

            return sResult;
            
        }

        /// <summary>
        /// Disposes the designer container along with the form; components stays null here, so the
        /// first branch is skipped.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.Label labelUserId;
        private System.Windows.Forms.Label labelDomain;
        private System.Windows.Forms.Label labelPassword;
        private System.Windows.Forms.TextBox textUserId;
        private System.Windows.Forms.TextBox textDomain;
        private System.Windows.Forms.TextBox textPassword;
        private System.Windows.Forms.Button buttonCreateInstaller;
        private System.Windows.Forms.OpenFileDialog openFileDialog1;
        private System.Windows.Forms.Button buttonClose;
        private System.Windows.Forms.Label labelDescription;
        private System.Windows.Forms.Button buttonDriverAdd;
        private System.Windows.Forms.Label labelDriver;
        /// <summary>
        /// Holds one row per chosen driver file; its cells are always addressed through the COL_
        /// constants.
        /// </summary>
        private System.Windows.Forms.DataGridView dataGridDriverList;
        private System.Windows.Forms.Panel panelMain;
        private System.Windows.Forms.DataGridViewCheckBoxColumn colSelect;
        private System.Windows.Forms.DataGridViewTextBoxColumn colDisplayFileName;
        private System.Windows.Forms.DataGridViewTextBoxColumn colFilePath;
        private System.Windows.Forms.DataGridViewTextBoxColumn colFileByteSize;
        private System.Windows.Forms.DataGridViewTextBoxColumn colFileName;
        private System.Windows.Forms.DataGridViewTextBoxColumn colProductName;
        private System.Windows.Forms.DataGridViewTextBoxColumn colProductVersion;
        private System.Windows.Forms.CheckBox checkUserInfo;
        private System.Windows.Forms.GroupBox groupUserInfo;
        private System.Windows.Forms.Label labelRangeUserID;
        private System.Windows.Forms.Label labelRangePassword;
        private System.Windows.Forms.Label labelRangeDomain;
        private System.Windows.Forms.GroupBox groupUserOperation;
        private System.Windows.Forms.RadioButton radioManual;
        private System.Windows.Forms.RadioButton radioAuto;
        private System.Windows.Forms.CheckBox checkPrinterKeyword;
        private System.Windows.Forms.Label labelRangePrinterKeyword;
        private System.Windows.Forms.TextBox textPrinterKeyword;
        private System.Windows.Forms.CheckBox checkServerSetting;
        private System.Windows.Forms.GroupBox groupServerSetting;
        private System.Windows.Forms.Label labelPrimaryPort;
        private System.Windows.Forms.Label labelPrimaryIP;
        private System.Windows.Forms.Label labelRangePrimaryPortNo;
        private System.Windows.Forms.TextBox textPrimaryPortNo;
        private System.Windows.Forms.Label labelRangePrimaryIP;
        private System.Windows.Forms.TextBox textPrimaryIP;
        private System.Windows.Forms.Label labelRangeSecondaryPortNo;
        private System.Windows.Forms.TextBox textSecondaryPortNo;
        private System.Windows.Forms.Label labelRangeSecondaryIP;
        private System.Windows.Forms.TextBox textSecondaryIP;
        private System.Windows.Forms.Label labelSecondaryPortNo;
        private System.Windows.Forms.Label labelSecondaryIP;
        private System.Windows.Forms.Label labelNotifySetting;
        private System.Windows.Forms.RadioButton radioNone;
        private System.Windows.Forms.RadioButton radioError;
        private System.Windows.Forms.RadioButton radioBoth;
        private System.Windows.Forms.GroupBox groupDriverSetting;
        private System.Windows.Forms.CheckBox checkDriverSetting;

        /// <summary>
        /// Designer-maintained layout. The column AddRange order fixes the indexes behind the COL_
        /// constants. The defaults set here are: user info, driver and server boxes checked, and
        /// automatic mode and Both notification selected. textPassword masks its input. Texts,
        /// positions and sizes come from the form's resources.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(InstallerCreateForm));
            this.labelUserId = new System.Windows.Forms.Label();
            this.labelDomain = new System.Windows.Forms.Label();
            this.labelPassword = new System.Windows.Forms.Label();
            this.textUserId = new System.Windows.Forms.TextBox();
            this.textDomain = new System.Windows.Forms.TextBox();
            this.textPassword = new System.Windows.Forms.TextBox();
            this.buttonCreateInstaller = new System.Windows.Forms.Button();
            this.openFileDialog1 = new System.Windows.Forms.OpenFileDialog();
            this.buttonClose = new System.Windows.Forms.Button();
            this.labelDescription = new System.Windows.Forms.Label();
            this.buttonDriverAdd = new System.Windows.Forms.Button();
            this.labelDriver = new System.Windows.Forms.Label();
            this.dataGridDriverList = new System.Windows.Forms.DataGridView();
            this.colSelect = new System.Windows.Forms.DataGridViewCheckBoxColumn();
            this.colDisplayFileName = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.colFilePath = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.colFileByteSize = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.colFileName = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.colProductName = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.colProductVersion = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.panelMain = new System.Windows.Forms.Panel();
            this.checkUserInfo = new System.Windows.Forms.CheckBox();
            this.checkDriverSetting = new System.Windows.Forms.CheckBox();
            this.checkServerSetting = new System.Windows.Forms.CheckBox();
            this.groupDriverSetting = new System.Windows.Forms.GroupBox();
            this.groupUserOperation = new System.Windows.Forms.GroupBox();
            this.labelRangePrinterKeyword = new System.Windows.Forms.Label();
            this.textPrinterKeyword = new System.Windows.Forms.TextBox();
            this.checkPrinterKeyword = new System.Windows.Forms.CheckBox();
            this.radioManual = new System.Windows.Forms.RadioButton();
            this.radioAuto = new System.Windows.Forms.RadioButton();
            this.groupUserInfo = new System.Windows.Forms.GroupBox();
            this.labelRangePassword = new System.Windows.Forms.Label();
            this.labelRangeDomain = new System.Windows.Forms.Label();
            this.labelRangeUserID = new System.Windows.Forms.Label();
            this.groupServerSetting = new System.Windows.Forms.GroupBox();
            this.radioNone = new System.Windows.Forms.RadioButton();
            this.radioError = new System.Windows.Forms.RadioButton();
            this.radioBoth = new System.Windows.Forms.RadioButton();
            this.labelNotifySetting = new System.Windows.Forms.Label();
            this.labelRangeSecondaryPortNo = new System.Windows.Forms.Label();
            this.textSecondaryPortNo = new System.Windows.Forms.TextBox();
            this.labelRangeSecondaryIP = new System.Windows.Forms.Label();
            this.textSecondaryIP = new System.Windows.Forms.TextBox();
            this.labelSecondaryPortNo = new System.Windows.Forms.Label();
            this.labelSecondaryIP = new System.Windows.Forms.Label();
            this.labelRangePrimaryPortNo = new System.Windows.Forms.Label();
            this.textPrimaryPortNo = new System.Windows.Forms.TextBox();
            this.labelRangePrimaryIP = new System.Windows.Forms.Label();
            this.textPrimaryIP = new System.Windows.Forms.TextBox();
            this.labelPrimaryPort = new System.Windows.Forms.Label();
            this.labelPrimaryIP = new System.Windows.Forms.Label();
            ((System.ComponentModel.ISupportInitialize)(this.dataGridDriverList)).BeginInit();
            this.panelMain.SuspendLayout();
            this.groupDriverSetting.SuspendLayout();
            this.groupUserOperation.SuspendLayout();
            this.groupUserInfo.SuspendLayout();
            this.groupServerSetting.SuspendLayout();
            this.SuspendLayout();
            // 
            // labelUserId
            // 
            resources.ApplyResources(this.labelUserId, "labelUserId");
            this.labelUserId.Name = "labelUserId";
            // 
            // labelDomain
            // 
            resources.ApplyResources(this.labelDomain, "labelDomain");
            this.labelDomain.Name = "labelDomain";
            // 
            // labelPassword
            // 
            resources.ApplyResources(this.labelPassword, "labelPassword");
            this.labelPassword.Name = "labelPassword";
            // 
            // textUserId
            // 
            resources.ApplyResources(this.textUserId, "textUserId");
            this.textUserId.Name = "textUserId";
            // 
            // textDomain
            // 
            resources.ApplyResources(this.textDomain, "textDomain");
            this.textDomain.Name = "textDomain";
            // 
            // textPassword
            // 
            resources.ApplyResources(this.textPassword, "textPassword");
            this.textPassword.Name = "textPassword";
            this.textPassword.UseSystemPasswordChar = true;
            // 
            // buttonCreateInstaller
            // 
            resources.ApplyResources(this.buttonCreateInstaller, "buttonCreateInstaller");
            this.buttonCreateInstaller.Name = "buttonCreateInstaller";
            this.buttonCreateInstaller.UseVisualStyleBackColor = true;
            this.buttonCreateInstaller.Click += new System.EventHandler(this.buttonCreateInstaller_Click);
            // 
            // buttonClose
            // 
            resources.ApplyResources(this.buttonClose, "buttonClose");
            this.buttonClose.Name = "buttonClose";
            this.buttonClose.UseVisualStyleBackColor = true;
            this.buttonClose.Click += new System.EventHandler(this.buttonClose_Click);
            // 
            // labelDescription
            // 
            resources.ApplyResources(this.labelDescription, "labelDescription");
            this.labelDescription.Name = "labelDescription";
            // 
            // buttonDriverAdd
            // 
            resources.ApplyResources(this.buttonDriverAdd, "buttonDriverAdd");
            this.buttonDriverAdd.Name = "buttonDriverAdd";
            this.buttonDriverAdd.UseVisualStyleBackColor = true;
            this.buttonDriverAdd.Click += new System.EventHandler(this.buttonDriverAdd_Click);
            // 
            // labelDriver
            // 
            resources.ApplyResources(this.labelDriver, "labelDriver");
            this.labelDriver.Name = "labelDriver";
            // 
            // dataGridDriverList
            // 
            this.dataGridDriverList.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.colSelect,
            this.colDisplayFileName,
            this.colFilePath,
            this.colFileByteSize,
            this.colFileName,
            this.colProductName,
            this.colProductVersion});
            resources.ApplyResources(this.dataGridDriverList, "dataGridDriverList");
            this.dataGridDriverList.Name = "dataGridDriverList";
            this.dataGridDriverList.RowHeadersVisible = false;
            this.dataGridDriverList.RowTemplate.Height = 21;
            // 
            // colSelect
            // 
            resources.ApplyResources(this.colSelect, "colSelect");
            this.colSelect.Name = "colSelect";
            // 
            // colDisplayFileName
            // 
            resources.ApplyResources(this.colDisplayFileName, "colDisplayFileName");
            this.colDisplayFileName.MaxInputLength = 256;
            this.colDisplayFileName.Name = "colDisplayFileName";
            // 
            // colFilePath
            // 
            resources.ApplyResources(this.colFilePath, "colFilePath");
            this.colFilePath.Name = "colFilePath";
            // 
            // colFileByteSize
            // 
            resources.ApplyResources(this.colFileByteSize, "colFileByteSize");
            this.colFileByteSize.Name = "colFileByteSize";
            // 
            // colFileName
            // 
            resources.ApplyResources(this.colFileName, "colFileName");
            this.colFileName.Name = "colFileName";
            // 
            // colProductName
            // 
            resources.ApplyResources(this.colProductName, "colProductName");
            this.colProductName.Name = "colProductName";
            // 
            // colProductVersion
            // 
            resources.ApplyResources(this.colProductVersion, "colProductVersion");
            this.colProductVersion.Name = "colProductVersion";
            // 
            // panelMain
            // 
            this.panelMain.Controls.Add(this.checkUserInfo);
            this.panelMain.Controls.Add(this.checkDriverSetting);
            this.panelMain.Controls.Add(this.checkServerSetting);
            this.panelMain.Controls.Add(this.groupDriverSetting);
            this.panelMain.Controls.Add(this.groupUserOperation);
            this.panelMain.Controls.Add(this.groupUserInfo);
            this.panelMain.Controls.Add(this.buttonCreateInstaller);
            this.panelMain.Controls.Add(this.buttonClose);
            this.panelMain.Controls.Add(this.labelDescription);
            this.panelMain.Controls.Add(this.groupServerSetting);
            resources.ApplyResources(this.panelMain, "panelMain");
            this.panelMain.Name = "panelMain";
            // 
            // checkUserInfo
            // 
            resources.ApplyResources(this.checkUserInfo, "checkUserInfo");
            this.checkUserInfo.Checked = true;
            this.checkUserInfo.CheckState = System.Windows.Forms.CheckState.Checked;
            this.checkUserInfo.Name = "checkUserInfo";
            this.checkUserInfo.UseVisualStyleBackColor = true;
            this.checkUserInfo.CheckedChanged += new System.EventHandler(this.checkUserInfo_CheckedChanged);
            // 
            // checkDriverSetting
            // 
            resources.ApplyResources(this.checkDriverSetting, "checkDriverSetting");
            this.checkDriverSetting.Checked = true;
            this.checkDriverSetting.CheckState = System.Windows.Forms.CheckState.Checked;
            this.checkDriverSetting.Name = "checkDriverSetting";
            this.checkDriverSetting.UseVisualStyleBackColor = true;
            this.checkDriverSetting.CheckedChanged += new System.EventHandler(this.checkDriverSetting_CheckedChanged);
            // 
            // checkServerSetting
            // 
            resources.ApplyResources(this.checkServerSetting, "checkServerSetting");
            this.checkServerSetting.Checked = true;
            this.checkServerSetting.CheckState = System.Windows.Forms.CheckState.Checked;
            this.checkServerSetting.Name = "checkServerSetting";
            this.checkServerSetting.UseVisualStyleBackColor = true;
            this.checkServerSetting.CheckedChanged += new System.EventHandler(this.checkServerSetting_CheckedChanged);
            // 
            // groupDriverSetting
            // 
            this.groupDriverSetting.Controls.Add(this.buttonDriverAdd);
            this.groupDriverSetting.Controls.Add(this.labelDriver);
            this.groupDriverSetting.Controls.Add(this.dataGridDriverList);
            resources.ApplyResources(this.groupDriverSetting, "groupDriverSetting");
            this.groupDriverSetting.Name = "groupDriverSetting";
            this.groupDriverSetting.TabStop = false;
            // 
            // groupUserOperation
            // 
            this.groupUserOperation.Controls.Add(this.labelRangePrinterKeyword);
            this.groupUserOperation.Controls.Add(this.textPrinterKeyword);
            this.groupUserOperation.Controls.Add(this.checkPrinterKeyword);
            this.groupUserOperation.Controls.Add(this.radioManual);
            this.groupUserOperation.Controls.Add(this.radioAuto);
            resources.ApplyResources(this.groupUserOperation, "groupUserOperation");
            this.groupUserOperation.Name = "groupUserOperation";
            this.groupUserOperation.TabStop = false;
            // 
            // labelRangePrinterKeyword
            // 
            resources.ApplyResources(this.labelRangePrinterKeyword, "labelRangePrinterKeyword");
            this.labelRangePrinterKeyword.Name = "labelRangePrinterKeyword";
            // 
            // textPrinterKeyword
            // 
            resources.ApplyResources(this.textPrinterKeyword, "textPrinterKeyword");
            this.textPrinterKeyword.Name = "textPrinterKeyword";
            // 
            // checkPrinterKeyword
            // 
            resources.ApplyResources(this.checkPrinterKeyword, "checkPrinterKeyword");
            this.checkPrinterKeyword.Name = "checkPrinterKeyword";
            this.checkPrinterKeyword.UseVisualStyleBackColor = true;
            this.checkPrinterKeyword.CheckedChanged += new System.EventHandler(this.checkPrinterKeyword_CheckedChanged);
            // 
            // radioManual
            // 
            resources.ApplyResources(this.radioManual, "radioManual");
            this.radioManual.Name = "radioManual";
            this.radioManual.UseVisualStyleBackColor = true;
            // 
            // radioAuto
            // 
            resources.ApplyResources(this.radioAuto, "radioAuto");
            this.radioAuto.Checked = true;
            this.radioAuto.Name = "radioAuto";
            this.radioAuto.TabStop = true;
            this.radioAuto.UseVisualStyleBackColor = true;
            this.radioAuto.CheckedChanged += new System.EventHandler(this.radioAuto_CheckedChanged);
            // 
            // groupUserInfo
            // 
            this.groupUserInfo.Controls.Add(this.labelRangePassword);
            this.groupUserInfo.Controls.Add(this.labelRangeDomain);
            this.groupUserInfo.Controls.Add(this.labelRangeUserID);
            this.groupUserInfo.Controls.Add(this.labelUserId);
            this.groupUserInfo.Controls.Add(this.labelDomain);
            this.groupUserInfo.Controls.Add(this.labelPassword);
            this.groupUserInfo.Controls.Add(this.textUserId);
            this.groupUserInfo.Controls.Add(this.textDomain);
            this.groupUserInfo.Controls.Add(this.textPassword);
            resources.ApplyResources(this.groupUserInfo, "groupUserInfo");
            this.groupUserInfo.Name = "groupUserInfo";
            this.groupUserInfo.TabStop = false;
            // 
            // labelRangePassword
            // 
            resources.ApplyResources(this.labelRangePassword, "labelRangePassword");
            this.labelRangePassword.Name = "labelRangePassword";
            // 
            // labelRangeDomain
            // 
            resources.ApplyResources(this.labelRangeDomain, "labelRangeDomain");
            this.labelRangeDomain.Name = "labelRangeDomain";
            // 
            // labelRangeUserID
            // 
            resources.ApplyResources(this.labelRangeUserID, "labelRangeUserID");
            this.labelRangeUserID.Name = "labelRangeUserID";
            // 
            // groupServerSetting
            // 
            this.groupServerSetting.Controls.Add(this.radioNone);
            this.groupServerSetting.Controls.Add(this.radioError);
            this.groupServerSetting.Controls.Add(this.radioBoth);
            this.groupServerSetting.Controls.Add(this.labelNotifySetting);
            this.groupServerSetting.Controls.Add(this.labelRangeSecondaryPortNo);
            this.groupServerSetting.Controls.Add(this.textSecondaryPortNo);
            this.groupServerSetting.Controls.Add(this.labelRangeSecondaryIP);
            this.groupServerSetting.Controls.Add(this.textSecondaryIP);
            this.groupServerSetting.Controls.Add(this.labelSecondaryPortNo);
            this.groupServerSetting.Controls.Add(this.labelSecondaryIP);
            this.groupServerSetting.Controls.Add(this.labelRangePrimaryPortNo);
            this.groupServerSetting.Controls.Add(this.textPrimaryPortNo);
            this.groupServerSetting.Controls.Add(this.labelRangePrimaryIP);
            this.groupServerSetting.Controls.Add(this.textPrimaryIP);
            this.groupServerSetting.Controls.Add(this.labelPrimaryPort);
            this.groupServerSetting.Controls.Add(this.labelPrimaryIP);
            resources.ApplyResources(this.groupServerSetting, "groupServerSetting");
            this.groupServerSetting.Name = "groupServerSetting";
            this.groupServerSetting.TabStop = false;
            // 
            // radioNone
            // 
            resources.ApplyResources(this.radioNone, "radioNone");
            this.radioNone.Name = "radioNone";
            this.radioNone.UseVisualStyleBackColor = true;
            // 
            // radioError
            // 
            resources.ApplyResources(this.radioError, "radioError");
            this.radioError.Name = "radioError";
            this.radioError.UseVisualStyleBackColor = true;
            // 
            // radioBoth
            // 
            resources.ApplyResources(this.radioBoth, "radioBoth");
            this.radioBoth.Checked = true;
            this.radioBoth.Name = "radioBoth";
            this.radioBoth.TabStop = true;
            this.radioBoth.UseVisualStyleBackColor = true;
            // 
            // labelNotifySetting
            // 
            resources.ApplyResources(this.labelNotifySetting, "labelNotifySetting");
            this.labelNotifySetting.Name = "labelNotifySetting";
            // 
            // labelRangeSecondaryPortNo
            // 
            resources.ApplyResources(this.labelRangeSecondaryPortNo, "labelRangeSecondaryPortNo");
            this.labelRangeSecondaryPortNo.Name = "labelRangeSecondaryPortNo";
            // 
            // textSecondaryPortNo
            // 
            resources.ApplyResources(this.textSecondaryPortNo, "textSecondaryPortNo");
            this.textSecondaryPortNo.Name = "textSecondaryPortNo";
            // 
            // labelRangeSecondaryIP
            // 
            resources.ApplyResources(this.labelRangeSecondaryIP, "labelRangeSecondaryIP");
            this.labelRangeSecondaryIP.Name = "labelRangeSecondaryIP";
            // 
            // textSecondaryIP
            // 
            resources.ApplyResources(this.textSecondaryIP, "textSecondaryIP");
            this.textSecondaryIP.Name = "textSecondaryIP";
            // 
            // labelSecondaryPortNo
            // 
            resources.ApplyResources(this.labelSecondaryPortNo, "labelSecondaryPortNo");
            this.labelSecondaryPortNo.Name = "labelSecondaryPortNo";
            // 
            // labelSecondaryIP
            // 
            resources.ApplyResources(this.labelSecondaryIP, "labelSecondaryIP");
            this.labelSecondaryIP.Name = "labelSecondaryIP";
            // 
            // labelRangePrimaryPortNo
            // 
            resources.ApplyResources(this.labelRangePrimaryPortNo, "labelRangePrimaryPortNo");
            this.labelRangePrimaryPortNo.Name = "labelRangePrimaryPortNo";
            // 
            // textPrimaryPortNo
            // 
            resources.ApplyResources(this.textPrimaryPortNo, "textPrimaryPortNo");
            this.textPrimaryPortNo.Name = "textPrimaryPortNo";
            // 
            // labelRangePrimaryIP
            // 
            resources.ApplyResources(this.labelRangePrimaryIP, "labelRangePrimaryIP");
            this.labelRangePrimaryIP.Name = "labelRangePrimaryIP";
            // 
            // textPrimaryIP
            // 
            resources.ApplyResources(this.textPrimaryIP, "textPrimaryIP");
            this.textPrimaryIP.Name = "textPrimaryIP";
            // 
            // labelPrimaryPort
            // 
            resources.ApplyResources(this.labelPrimaryPort, "labelPrimaryPort");
            this.labelPrimaryPort.Name = "labelPrimaryPort";
            // 
            // labelPrimaryIP
            // 
            resources.ApplyResources(this.labelPrimaryIP, "labelPrimaryIP");
            this.labelPrimaryIP.Name = "labelPrimaryIP";
            // 
            // InstallerCreateForm
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.panelMain);
            this.Name = "InstallerCreateForm";
            ((System.ComponentModel.ISupportInitialize)(this.dataGridDriverList)).EndInit();
            this.panelMain.ResumeLayout(false);
            this.panelMain.PerformLayout();
            this.groupDriverSetting.ResumeLayout(false);
            this.groupDriverSetting.PerformLayout();
            this.groupUserOperation.ResumeLayout(false);
            this.groupUserOperation.PerformLayout();
            this.groupUserInfo.ResumeLayout(false);
            this.groupUserInfo.PerformLayout();
            this.groupServerSetting.ResumeLayout(false);
            this.groupServerSetting.PerformLayout();
            this.ResumeLayout(false);

        }

        #endregion

    }
}
