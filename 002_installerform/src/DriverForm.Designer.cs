namespace installerform
{
    partial class DriverForm
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(DriverForm));
            this.buttonDriverInstall = new System.Windows.Forms.Button();
            this.buttonCancel = new System.Windows.Forms.Button();
            this.dataGridDriverList = new System.Windows.Forms.DataGridView();
            this.colSelect = new System.Windows.Forms.DataGridViewCheckBoxColumn();
            this.colDisplayFileName = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.colFilePath = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.colFileByteSize = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.colFileName = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.colProductName = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.colProductVersion = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.panelMain = new System.Windows.Forms.Panel();
            ((System.ComponentModel.ISupportInitialize)(this.dataGridDriverList)).BeginInit();
            this.panelMain.SuspendLayout();
            this.SuspendLayout();
            // 
            // buttonDriverInstall
            // 
            resources.ApplyResources(this.buttonDriverInstall, "buttonDriverInstall");
            this.buttonDriverInstall.Name = "buttonDriverInstall";
            this.buttonDriverInstall.UseVisualStyleBackColor = true;
            this.buttonDriverInstall.Click += new System.EventHandler(this.buttonDriverInstall_Click);
            // 
            // buttonCancel
            // 
            resources.ApplyResources(this.buttonCancel, "buttonCancel");
            this.buttonCancel.Name = "buttonCancel";
            this.buttonCancel.UseVisualStyleBackColor = true;
            this.buttonCancel.Click += new System.EventHandler(this.buttonCancel_Click);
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
            this.panelMain.Controls.Add(this.dataGridDriverList);
            this.panelMain.Controls.Add(this.buttonCancel);
            this.panelMain.Controls.Add(this.buttonDriverInstall);
            resources.ApplyResources(this.panelMain, "panelMain");
            this.panelMain.Name = "panelMain";
            // 
            // DriverForm
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.panelMain);
            this.Name = "DriverForm";
            ((System.ComponentModel.ISupportInitialize)(this.dataGridDriverList)).EndInit();
            this.panelMain.ResumeLayout(false);
            this.ResumeLayout(false);
        }

        #endregion

        private System.Windows.Forms.Button buttonDriverInstall;
        private System.Windows.Forms.Button buttonCancel;
        private System.Windows.Forms.DataGridView dataGridDriverList;
        private System.Windows.Forms.Panel panelMain;
        private System.Windows.Forms.DataGridViewCheckBoxColumn colSelect;
        private System.Windows.Forms.DataGridViewTextBoxColumn colDisplayFileName;
        private System.Windows.Forms.DataGridViewTextBoxColumn colFilePath;
        private System.Windows.Forms.DataGridViewTextBoxColumn colFileByteSize;
        private System.Windows.Forms.DataGridViewTextBoxColumn colFileName;
        private System.Windows.Forms.DataGridViewTextBoxColumn colProductName;
        private System.Windows.Forms.DataGridViewTextBoxColumn colProductVersion;
    }
}
