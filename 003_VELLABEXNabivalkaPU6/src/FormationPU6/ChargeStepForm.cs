/*
 * The second PU6 wizard step: the common information of the first step shown read-only above the
 * monthly charges grid and the total paid. When shown, the months covered by the activity periods
 * become editable (the others are greyed and emptied, the covered empty ones set to zero) and the
 * cursor goes to the first editable payment; Enter past the last field moves to the save button.
 */
using System;

namespace VELLABEX.Nabivalka.PU6.FormationPU6
{
    public class ChargeStepForm : FormationPU6StepForm
    {
        private Controls.PU6DisableCommonInformationControl pU6DisableCommonInformationControl;
        private Controls.PU6ChargeControl pU6ChargeControl;
        private System.ComponentModel.IContainer components = null;

        public ChargeStepForm()
        {
            InitializeComponent();
            pU6ChargeControl.SelectSaveButton += PU6ChargeControl_SelectSaveButton;
        }

        private void PU6ChargeControl_SelectSaveButton(object sender, EventArgs e)
        {
            btnNext.Focus();
        }

        public override void Bind(ViewModel.PU6ViewModel viewModel)
        {
            base.Bind(viewModel);
            pU6DisableCommonInformationControl.Bind(viewModel);
            pU6ChargeControl.Bind(viewModel);
        }

        protected override void OnShown(EventArgs e)
        {
            base.OnShown(e);
            pU6ChargeControl.UpdateStatusCharges();
            pU6ChargeControl.SelectFirstPaymentSum();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Docks the read-only common information at the top (320 px, room for its rows when the font is scaled) above the charges, which fill
        /// the rest of mainPanel.
        /// </summary>
        private void InitializeComponent()
        {
            pU6DisableCommonInformationControl = new Controls.PU6DisableCommonInformationControl();
            pU6ChargeControl = new Controls.PU6ChargeControl();
            mainPanel.SuspendLayout();
            panelSteps.SuspendLayout();
            SuspendLayout();
            mainPanel.Controls.Add(pU6ChargeControl);
            mainPanel.Controls.Add(pU6DisableCommonInformationControl);
            mainPanel.Size = new System.Drawing.Size(700, 624);
            btnBack.Location = new System.Drawing.Point(382, 12);
            btnNext.Location = new System.Drawing.Point(493, 12);
            panelSteps.Location = new System.Drawing.Point(0, 624);
            panelSteps.Size = new System.Drawing.Size(700, 47);
            btnCancel.Location = new System.Drawing.Point(602, 12);
            pU6DisableCommonInformationControl.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            pU6DisableCommonInformationControl.Dock = System.Windows.Forms.DockStyle.Top;
            pU6DisableCommonInformationControl.Location = new System.Drawing.Point(0, 0);
            pU6DisableCommonInformationControl.Name = "pU6DisableCommonInformationControl";
            pU6DisableCommonInformationControl.Size = new System.Drawing.Size(700, 320);
            pU6DisableCommonInformationControl.TabIndex = 1;
            pU6DisableCommonInformationControl.TabStop = false;
            pU6ChargeControl.Dock = System.Windows.Forms.DockStyle.Fill;
            pU6ChargeControl.Location = new System.Drawing.Point(0, 320);
            pU6ChargeControl.Name = "pU6ChargeControl";
            pU6ChargeControl.Size = new System.Drawing.Size(700, 304);
            pU6ChargeControl.TabIndex = 0;
            AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            ClientSize = new System.Drawing.Size(700, 671);
            Icon = Helpers.BitmapUtils.LoadIcon("Images/this_icon.ico");
            Name = "ChargeStepForm";
            Text = "Начисления и взносы";
            mainPanel.ResumeLayout(false);
            panelSteps.ResumeLayout(false);
            ResumeLayout(false);
            PerformLayout();
        }
    }
}
