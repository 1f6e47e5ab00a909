/*
 * Lists the drivers found for a target folder in a grid with a checkbox per row and runs each
 * ticked installer. Init fills the grid from parallel lists returned by Util.DriverList.
 * DriverInstall is reached from the install button after a Yes/No prompt, or from Init directly
 * when exactly one driver is listed. It checks every ticked file with Util.IsDiff, stops at the
 * first mismatch, then starts each ticked installer and closes the form.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using installerform.Properties;

namespace installerform
{
    public partial class DriverForm : Form
    {
        /// <summary>
        /// Cell indexes follow the order in which the designer adds the columns, so changing one
        /// order without the other shifts every cell read and write.
        /// </summary>
        private const int COL_SELECT = 0;
        private const int COL_DISPLAYFILENAME = 1;
        private const int COL_FILEPATH = 2;
        private const int COL_FILEBYTESIZE = 3;
        private const int COL_FILENAME = 4;
        private const int COL_PRODUCTNAME = 5;
        private const int COL_PRODUCTVERSION = 6;

        /// <summary>
        /// Joined by plain string concatenation to each path from the file path column, with no
        /// separator added.
        /// </summary>
        private string m_targetDir = string.Empty;

        public DriverForm(string targetDir)
        {
            // Init adds rows to the grid, so the grid must be built first. Any exception from
            // Init, such as a list shorter than the driver key list, is shown as a message and the
            // form is still created.
            InitializeComponent();
            try
            {
                m_targetDir = targetDir;
                Init();
        }
            catch (Exception ex)
        {
                MessageBox.Show(ex.Message, "LK-114_InstallTool", MessageBoxButtons.OK
                                    , MessageBoxIcon.Exclamation, MessageBoxDefaultButton.Button1);
            }
            return;
        }

        private void buttonDriverInstall_Click(object sender, EventArgs e)
        {
            try
            {
                // The install runs only on Yes; exceptions from DriverInstall, including from
                // starting a process, reach the message box below.
                DialogResult result = MessageBox.Show(Resources.Message_AppInstall_Comfirm, 
                                "LK-114_InstallTool",
                                MessageBoxButtons.YesNo, MessageBoxIcon.Question);
                if (result == DialogResult.Yes)
                    {
                    DriverInstall();
                    }
            }
            catch(Exception ex)
            {
                MessageBox.Show(ex.Message, "LK-114_InstallTool", MessageBoxButtons.OK
                                    , MessageBoxIcon.Exclamation, MessageBoxDefaultButton.Button1);
            }
        }

        private void buttonCancel_Click(object sender, EventArgs e)
        {
            Close();
        }

        private void Init()
        {
            // The row count is the length of the driver key list. Every other list is indexed with
            // the same i, so each must be at least that long and in the same order. The byte sizes
            // come back as long[] and the rest as string[].
            int nDriverSize = ((string[])Util.DriverList("DriverKey",m_targetDir)).Length;
            for (int i = 0; i < nDriverSize; i++)
            {
                // Add to the list
                DataGridViewRow add = new DataGridViewRow();
                add.CreateCells(dataGridDriverList);
                add.Cells[COL_DISPLAYFILENAME].Value = ((string[])Util.DriverList("DriverDisplayFileName",m_targetDir))[i];
                add.Cells[COL_FILEPATH].Value = ((string[])Util.DriverList("DriverFilePath",m_targetDir))[i];
                add.Cells[COL_FILEBYTESIZE].Value = ((long[])Util.DriverList("DriverFileByteSize",m_targetDir))[i];
                add.Cells[COL_FILENAME].Value = ((string[])Util.DriverList("DriverFileName",m_targetDir))[i];
                add.Cells[COL_PRODUCTNAME].Value = ((string[])Util.DriverList("DriverProductName",m_targetDir))[i];
                add.Cells[COL_PRODUCTVERSION].Value = ((string[])Util.DriverList("DriverProductVersion",m_targetDir))[i];

                dataGridDriverList.Rows.Add(add);
            }

            //Each cell of each column can not be edited
            for (int i = COL_SELECT; i <= COL_PRODUCTVERSION; i++)
            {
                // Column 0, the checkbox, stays editable. Columns 1 to 6 are read-only and tinted,
                // and columns 2 to 6 are hidden, so the user sees only the checkbox and display
                // name while DriverInstall still reads the hidden cells.
                if (i > COL_SELECT)
                {
                    dataGridDriverList.Columns[i].DefaultCellStyle.BackColor = Color.LightCyan;
                    dataGridDriverList.Columns[i].ReadOnly = true;
                }
                if (i > COL_DISPLAYFILENAME)
                {
                    dataGridDriverList.Columns[i].Visible = false;
                }
                dataGridDriverList.Columns[i].AutoSizeMode = DataGridViewAutoSizeColumnMode.AllCells;
            }

            // With the new-row line off, Rows.Count equals the number of driver rows.
            dataGridDriverList.AllowUserToAddRows = false;
            dataGridDriverList.AllowUserToDeleteRows = false;

            // If the installation target driver is one, automatically start the installation
            if (nDriverSize == 1)
            {
                // With exactly one driver, its checkbox is ticked and the install starts at once,
                // with no Yes/No prompt.
                dataGridDriverList[0, 0].Value = true;
                DriverInstall();
            }
        }

        private void DriverInstall()
        {
            // Confirmation of installer file
            int nSelctedCount = 0;
            // The first pass checks every ticked row before anything is launched: if rows 0 and 2
            // are ticked and row 2 fails, neither installer runs.
            for (int i = 0; i < dataGridDriverList.Rows.Count; i++)
            {
                // A checkbox that was never touched holds null rather than false, so the null test
                // must come before the bool cast.
                if (dataGridDriverList.Rows[i].Cells[COL_SELECT].Value != null &&
                    (bool)dataGridDriverList.Rows[i].Cells[COL_SELECT].Value == true)
                {
                    string sPath = m_targetDir + dataGridDriverList.Rows[i].Cells[COL_FILEPATH].Value;
                    string sProductName = (string)dataGridDriverList.Rows[i].Cells[COL_PRODUCTNAME].Value;
                    string sProductVersion = (string)dataGridDriverList.Rows[i].Cells[COL_PRODUCTVERSION].Value;
                    long nFileByteSize = (long)dataGridDriverList.Rows[i].Cells[COL_FILEBYTESIZE].Value;
                    // True means the file does not match its expected product name, version and
                    // byte size; the failing row is then selected to show the user which one.
                    if (Util.IsDiff(sPath,sProductName,sProductVersion,nFileByteSize))
                    {
                        MessageBox.Show(Resources.Err_Installer_Not_Found, "LK-114_InstallTool"
                            , MessageBoxButtons.OK, MessageBoxIcon.Exclamation, MessageBoxDefaultButton.Button1);
                        dataGridDriverList.CurrentCell = null;
                        dataGridDriverList.Rows[i].Selected = true;
                        return;
                    }
                    nSelctedCount++;
                }
            }

            // unselect
            if (nSelctedCount == 0)
            {
                // With nothing ticked, the form stays open for another try.
                MessageBox.Show(Resources.Err_Not_Selected, "LK-114_InstallTool"
                    , MessageBoxButtons.OK, MessageBoxIcon.Exclamation, MessageBoxDefaultButton.Button1);
                return;
            }

            for (int i = 0; i < dataGridDriverList.Rows.Count; i++)
            {
                if (dataGridDriverList.Rows[i].Cells[COL_SELECT].Value != null &&
                    (bool)dataGridDriverList.Rows[i].Cells[COL_SELECT].Value == true)
                {
                    string sPath = m_targetDir + dataGridDriverList.Rows[i].Cells[COL_FILEPATH].Value;
                    try
                    {
                        // The panel stays disabled and the wait cursor stays shown while
                        // StartProcess runs. The finally block restores both even if StartProcess
                        // throws, and the exception then reaches the caller.
                        this.panelMain.Enabled = false;
                        Cursor.Current = Cursors.WaitCursor;
                        Util.StartProcess(sPath);
                    }
                    finally
                    {
                        Cursor.Current = Cursors.Default;
                        this.panelMain.Enabled = true;
                    }

                }
            }

            // Reached only after every ticked installer has been started.
            this.Close();
        }
    }
}
