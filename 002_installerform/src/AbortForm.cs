using System;
using System.Drawing;
using System.Windows.Forms;

namespace installerform
{
    /// <summary>
    /// インストール中止の確認
    /// </summary>
    public class AbortForm : Form
    {
        private Label labelMessage = new Label();
        private Button buttonYes = new Button();
        private Button buttonNo = new Button();
        private bool m_bOpened = false;

        public AbortForm()
        {
            this.Text = GenericSupport.APPLICATION_TITLE;
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.StartPosition = FormStartPosition.CenterParent;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.TopMost = true;
            this.ClientSize = new Size(360, 110);

            this.labelMessage.SetBounds(12, 12, 336, 56);
            this.buttonYes.SetBounds(192, 76, 75, 23);
            this.buttonYes.Text = "Yes";
            this.buttonYes.DialogResult = DialogResult.Yes;
            this.buttonNo.SetBounds(273, 76, 75, 23);
            this.buttonNo.Text = "No";
            this.buttonNo.DialogResult = DialogResult.No;

            this.Controls.AddRange(new Control[] { this.labelMessage, this.buttonYes, this.buttonNo });
            this.AcceptButton = this.buttonNo;
            this.CancelButton = this.buttonNo;
        }

        /// <summary>
        /// 確認を表示する(Yes: 中止する)
        /// </summary>
        public DialogResult ShowDialog(string message)
        {
            this.labelMessage.Text = message;
            m_bOpened = true;
            try
            {
                return this.ShowDialog();
            }
            finally
            {
                m_bOpened = false;
            }
        }

        public bool IsOpened()
        {
            return m_bOpened;
        }
    }
}
