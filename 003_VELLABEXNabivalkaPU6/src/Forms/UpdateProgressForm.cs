/*
 * A small topmost wait window with no control box that shows the given text above a marquee bar,
 * which moves without a progress value; the caller decides when to close it.
 */
using System.Drawing;
using System.Windows.Forms;

namespace VELLABEX.Nabivalka.PU6.Forms
{
    /// <summary>
    /// Окно ожидания с текстом операции и бегущим индикатором
    /// </summary>
    public class UpdateProgressForm : Form
    {
        private Label lblText;
        private ProgressBar progressBar;

        public UpdateProgressForm(string text)
        {
            InitializeComponent();
            lblText.Text = text;
        }

        private void InitializeComponent()
        {
            lblText = new Label();
            progressBar = new ProgressBar();
            SuspendLayout();
            // 
            // lblText
            // 
            lblText.Location = new Point(12, 12);
            lblText.Name = "lblText";
            lblText.Size = new Size(336, 23);
            lblText.TextAlign = ContentAlignment.MiddleCenter;
            // 
            // progressBar
            // 
            progressBar.Location = new Point(12, 42);
            progressBar.Name = "progressBar";
            progressBar.Size = new Size(336, 20);
            progressBar.Style = ProgressBarStyle.Marquee;
            // 
            // UpdateProgressForm
            // 
            ClientSize = new Size(360, 76);
            ControlBox = false;
            Controls.Add(lblText);
            Controls.Add(progressBar);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            Name = "UpdateProgressForm";
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterScreen;
            Text = "Подождите...";
            TopMost = true;
            ResumeLayout(false);
        }
    }
}
