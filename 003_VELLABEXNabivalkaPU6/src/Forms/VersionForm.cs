/*
 * Shows the program, database and dictionaries versions in a fixed dialog: one label holds the
 * captions and a second holds the matching PU6Version values, line for line.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace VELLABEX.Nabivalka.PU6.Forms
{
    /// <summary>
    /// Версии программы, базы данных и справочников
    /// </summary>
    public class VersionForm : Form
    {
        private Label lblCaptions;
        private Label lblValues;
        private Button btnClose;

        public VersionForm()
        {
            InitializeComponent();
            var version = new PU6Version();
            lblValues.Text = string.Join(Environment.NewLine, version.CodeVersion, version.DbVersion, version.DictionariesVersion);
        }

        private void InitializeComponent()
        {
            lblCaptions = new Label();
            lblValues = new Label();
            btnClose = new Button();
            SuspendLayout();
            // 
            // lblCaptions
            // 
            lblCaptions.Location = new Point(12, 15);
            lblCaptions.Name = "lblCaptions";
            lblCaptions.Size = new Size(170, 50);
            lblCaptions.Text = string.Join(Environment.NewLine, "Версия программы", "Версия базы данных", "Версия справочников");
            // 
            // lblValues
            // 
            lblValues.Location = new Point(190, 15);
            lblValues.Name = "lblValues";
            lblValues.Size = new Size(100, 50);
            // 
            // btnClose
            // 
            btnClose.DialogResult = DialogResult.Cancel;
            btnClose.Location = new Point(200, 75);
            btnClose.Name = "btnClose";
            btnClose.Size = new Size(90, 25);
            btnClose.Text = "Закрыть";
            // 
            // VersionForm
            // 
            AcceptButton = btnClose;
            CancelButton = btnClose;
            ClientSize = new Size(302, 112);
            Controls.Add(lblCaptions);
            Controls.Add(lblValues);
            Controls.Add(btnClose);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            Name = "VersionForm";
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            Text = "О программе";
            ResumeLayout(false);
        }
    }
}
