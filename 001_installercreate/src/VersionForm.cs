using System;
using System.Drawing;
using System.Windows.Forms;

namespace installercreate
{
    /// <summary>
    /// バージョン情報(システムメニューから開く)
    /// </summary>
    public class VersionForm : Form
    {
        public VersionForm()
        {
            Label labelName = new Label();
            Label labelVersion = new Label();
            Button buttonOK = new Button();

            this.Text = installercreate.Properties.Resources.SystemMenu_Version;
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.StartPosition = FormStartPosition.CenterParent;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.ClientSize = new Size(320, 100);

            labelName.SetBounds(12, 12, 296, 20);
            labelName.Text = "SYVOZA JALNEVO " + Application.ProductName;
            labelVersion.SetBounds(12, 36, 296, 20);
            labelVersion.Text = "Version " + Application.ProductVersion;
            buttonOK.SetBounds(233, 66, 75, 23);
            buttonOK.Text = "OK";
            buttonOK.DialogResult = DialogResult.OK;

            this.Controls.AddRange(new Control[] { labelName, labelVersion, buttonOK });
            this.AcceptButton = buttonOK;
        }
    }
}
