namespace installerform
{
    partial class ProgressForm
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ProgressForm));
            this.buttonAbort = new System.Windows.Forms.Button();
            this.labelDescription1 = new System.Windows.Forms.Label();
            this.progressBarProcess = new System.Windows.Forms.ProgressBar();
            this.bgworkerProcess = new System.ComponentModel.BackgroundWorker();
            this.bgworkerUpdateProgress = new System.ComponentModel.BackgroundWorker();
            this.SuspendLayout();
            // 
            // buttonAbort
            // 
            resources.ApplyResources(this.buttonAbort, "buttonAbort");
            this.buttonAbort.Name = "buttonAbort";
            this.buttonAbort.UseVisualStyleBackColor = true;
            this.buttonAbort.Click += new System.EventHandler(this.buttonAbort_Click);
            // 
            // labelDescription1
            // 
            resources.ApplyResources(this.labelDescription1, "labelDescription1");
            this.labelDescription1.Name = "labelDescription1";
            // 
            // progressBarProcess
            // 
            resources.ApplyResources(this.progressBarProcess, "progressBarProcess");
            this.progressBarProcess.Maximum = 1000;
            this.progressBarProcess.Name = "progressBarProcess";
            this.progressBarProcess.Step = 1;
            // 
            // bgworkerProcess
            // 
            this.bgworkerProcess.WorkerReportsProgress = true;
            this.bgworkerProcess.WorkerSupportsCancellation = true;
            this.bgworkerProcess.DoWork += new System.ComponentModel.DoWorkEventHandler(this.bgworkerProcess_DoWork);
            this.bgworkerProcess.RunWorkerCompleted += new System.ComponentModel.RunWorkerCompletedEventHandler(this.bgworkerProcess_RunWorkerCompleted);
            this.bgworkerProcess.ProgressChanged += new System.ComponentModel.ProgressChangedEventHandler(this.bgworkerProcess_ProgressChanged);
            // 
            // bgworkerUpdateProgress
            // 
            this.bgworkerUpdateProgress.WorkerReportsProgress = true;
            this.bgworkerUpdateProgress.WorkerSupportsCancellation = true;
            this.bgworkerUpdateProgress.DoWork += new System.ComponentModel.DoWorkEventHandler(this.bgworkerUpdateProgress_DoWork);
            this.bgworkerUpdateProgress.ProgressChanged += new System.ComponentModel.ProgressChangedEventHandler(this.bgworkerUpdateProgress_ProgressChanged);
            // 
            // ProgressForm
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.progressBarProcess);
            this.Controls.Add(this.labelDescription1);
            this.Controls.Add(this.buttonAbort);
            this.Name = "ProgressForm";
            this.TopMost = true;
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.ProgressForm_FormClosing);
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.Button buttonAbort;
        private System.Windows.Forms.Label labelDescription1;
        private System.Windows.Forms.ProgressBar progressBarProcess;
        private System.ComponentModel.BackgroundWorker bgworkerProcess;
        private System.ComponentModel.BackgroundWorker bgworkerUpdateProgress;
    }
}
