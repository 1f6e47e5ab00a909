using System;
using System.Drawing;
using System.Windows.Forms;

namespace ompMonitorUI
{
    /// <summary>
    /// 認証ダイアログ(ユーザー名とパスワードの入力)
    /// </summary>
    public class DlgAuthen : Form
    {
        private TextBox textUserName = new TextBox();
        private TextBox textPassword = new TextBox();
        private Button buttonOK = new Button();
        private Button buttonCancel = new Button();
        private bool m_bAuthenCancel = true;

        public DlgAuthen()
        {
            this.Text = Properties.Resources.App_TitleName;
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.StartPosition = FormStartPosition.CenterScreen;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.ClientSize = new Size(300, 110);

            this.textUserName.SetBounds(12, 12, 276, 20);
            this.textPassword.SetBounds(12, 40, 276, 20);
            this.textPassword.UseSystemPasswordChar = true;
            this.buttonOK.SetBounds(132, 74, 75, 23);
            this.buttonOK.Text = "OK";
            this.buttonOK.Click += new EventHandler(this.buttonOK_Click);
            this.buttonCancel.SetBounds(213, 74, 75, 23);
            this.buttonCancel.Text = "Cancel";
            this.buttonCancel.DialogResult = DialogResult.Cancel;

            this.Controls.AddRange(new Control[] { this.textUserName, this.textPassword, this.buttonOK, this.buttonCancel });
            this.AcceptButton = this.buttonOK;
            this.CancelButton = this.buttonCancel;
        }

        /// <summary>
        /// 再入力(前回の入力値を表示する)
        /// </summary>
        public bool Retry { get; set; }

        public string UserName
        {
            get { return this.textUserName.Text; }
            set { this.textUserName.Text = value; }
        }

        public string Password
        {
            get { return this.textPassword.Text; }
            set { this.textPassword.Text = value; }
        }

        /// <summary>
        /// OK 以外で閉じられた
        /// </summary>
        public bool AuthenCancel
        {
            get { return m_bAuthenCancel; }
        }

        private void buttonOK_Click(object sender, EventArgs e)
        {
            m_bAuthenCancel = false;
            this.DialogResult = DialogResult.OK;
        }
    }
}
