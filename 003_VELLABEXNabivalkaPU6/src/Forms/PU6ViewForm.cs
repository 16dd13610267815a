/*
 * Shows one saved PU6 form read-only: the common information, the activity periods (not editable)
 * and the monthly charges with their totals, all taken from a view model of the form.
 */
using System.Drawing;
using System.Windows.Forms;
using VELLABEX.Domain.PU6.DTO;
using VELLABEX.Nabivalka.PU6.Controls;
using VELLABEX.Nabivalka.PU6.ViewModel;

namespace VELLABEX.Nabivalka.PU6.Forms
{
    /// <summary>
    /// The form only displays data; it saves nothing and has no OK result.
    /// </summary>
    public class PU6ViewForm : Form
    {
        private PU6DisableCommonInformationControl pU6DisableCommonInformationControl;
        private PU6ActivityPeriodControl pU6ActivityPeriodControl;
        private PU6DisableChargeControl pU6DisableChargeControl;
        private Panel panelButtons;
        private Button btnClose;

        /// <summary>
        /// Конструктор
        /// </summary>
        /// <param name="pu6">Форма со всеми ее данными (PU6DB.GetPU6Form)</param>
        public PU6ViewForm(PU6DTO pu6)
        {
            InitializeComponent();
            // One view model is shared by all three controls, so they show the same form's data.
            PU6ViewModel viewModel = new PU6ViewModel(pu6);
            pU6DisableCommonInformationControl.Bind(viewModel);
            pU6ActivityPeriodControl.Bind(viewModel);
            pU6DisableChargeControl.Bind(viewModel);
        }

        /// <summary>
        /// The fill-docked periods control is added first. WinForms docks controls in reverse order
        /// of addition, so it is laid out last and takes the space left between the top and bottom
        /// blocks.
        /// </summary>
        private void InitializeComponent()
        {
            pU6DisableCommonInformationControl = new PU6DisableCommonInformationControl();
            pU6ActivityPeriodControl = new PU6ActivityPeriodControl();
            pU6DisableChargeControl = new PU6DisableChargeControl();
            panelButtons = new Panel();
            btnClose = new Button();
            panelButtons.SuspendLayout();
            SuspendLayout();
            // 
            // pU6DisableCommonInformationControl
            // 
            pU6DisableCommonInformationControl.BorderStyle = BorderStyle.Fixed3D;
            pU6DisableCommonInformationControl.Dock = DockStyle.Top;
            pU6DisableCommonInformationControl.Name = "pU6DisableCommonInformationControl";
            pU6DisableCommonInformationControl.Size = new Size(917, 320);
            pU6DisableCommonInformationControl.TabIndex = 0;
            // 
            // pU6ActivityPeriodControl
            // 
            pU6ActivityPeriodControl.AllowEdit = false;
            pU6ActivityPeriodControl.BorderStyle = BorderStyle.Fixed3D;
            pU6ActivityPeriodControl.Dock = DockStyle.Fill;
            pU6ActivityPeriodControl.Name = "pU6ActivityPeriodControl";
            pU6ActivityPeriodControl.TabIndex = 1;
            // 
            // pU6DisableChargeControl
            // 
            pU6DisableChargeControl.Dock = DockStyle.Bottom;
            pU6DisableChargeControl.Name = "pU6DisableChargeControl";
            pU6DisableChargeControl.Size = new Size(917, 263);
            pU6DisableChargeControl.TabIndex = 2;
            // 
            // panelButtons
            // 
            panelButtons.Controls.Add(btnClose);
            panelButtons.Dock = DockStyle.Bottom;
            panelButtons.Name = "panelButtons";
            panelButtons.Size = new Size(917, 40);
            panelButtons.TabIndex = 3;
            // 
            // btnClose
            // 
            btnClose.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            btnClose.DialogResult = DialogResult.Cancel;
            btnClose.Location = new Point(830, 8);
            btnClose.Name = "btnClose";
            btnClose.Size = new Size(75, 23);
            btnClose.TabIndex = 0;
            btnClose.Text = "Закрыть";
            btnClose.UseVisualStyleBackColor = true;
            // 
            // PU6ViewForm
            // 
            CancelButton = btnClose;
            ClientSize = new Size(917, 860);
            Controls.Add(pU6ActivityPeriodControl);
            Controls.Add(pU6DisableChargeControl);
            Controls.Add(panelButtons);
            Controls.Add(pU6DisableCommonInformationControl);
            MinimizeBox = false;
            Name = "PU6ViewForm";
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            Text = "Просмотр формы ПУ-6";
            panelButtons.ResumeLayout(false);
            ResumeLayout(false);
        }
    }
}
