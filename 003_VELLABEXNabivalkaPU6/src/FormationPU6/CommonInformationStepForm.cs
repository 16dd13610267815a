/*
 * Hosts the common-information control and the activity-period control of one PU6 wizard step, and
 * connects both to a shared PU6ViewModel. Bind must run before either chooser event fires, because
 * the handlers write into viewModel, which is null until then. Person and profession picks come
 * from modal dialogs and are copied into the view model. The view model's Info and Error events
 * become tooltips on the control bound to the named property. Leaving the step either way first
 * asks the periods control to show its errors, then lets the base form raise the step event.
 */
using System;
using VELLABEX.Domain.PU6.DTO;

namespace VELLABEX.Nabivalka.PU6.FormationPU6
{
    public class CommonInformationStepForm : FormationPU6StepForm
    {
        /// <summary>
        /// Set only in Bind. The same instance is shared with both child controls and with the base
        /// form's error provider.
        /// </summary>
        private ViewModel.PU6ViewModel viewModel;
        private Controls.PU6CommonInformationControl pU6CommonInformationControl;
        private Controls.PU6ActivityPeriodControl PU6ActivityPeriodControl;
        private Controls.PU6CommonInformationControl pU6CommonInformationControl1;
        private System.Windows.Forms.ToolTip toolTip;
        private System.ComponentModel.IContainer components = null;

        public CommonInformationStepForm()
        {
            InitializeComponent();
            // Wired in the constructor, so the handlers exist before Bind. They all dereference
            // viewModel, which stays null until Bind has run.
            pU6CommonInformationControl.ChoosePerson += PU6CommonInformationControl_ChoosePerson;
            pU6CommonInformationControl.ChooseProfession += PU6CommonInformationControl_ChooseProfession;
            pU6CommonInformationControl.GoToActivityPeriods += PU6CommonInformationControl_GoToActivityPeriods;
        }

        private void PU6CommonInformationControl_GoToActivityPeriods(object sender, EventArgs e)
        {
            // Focus fails while the control is disabled, which it stays until the
            // ActivityPeriodAccess binding enables it.
            PU6ActivityPeriodControl.Focus();
        }

        private void PU6CommonInformationControl_ChoosePerson(object sender, EventArgs e)
        {
            // Only an OK result with a non-null selection changes the view model; a cancelled or
            // empty pick leaves it as it was.
            using (Forms.PersonsForm form = new Forms.PersonsForm(true))
            if (form.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                PersonDTO person = form.SelectedPerson;
                if (person != null)
                {
                    viewModel.PersonId = person.PersonId;
                    viewModel.EnsuranceNumber = person.EnsuranceNumber;
                    viewModel.LastName = person.LastName;
                    viewModel.FirstName = person.FirstName;
                    viewModel.MiddleName = person.MiddleName;
                    // Only the edit view model re-checks the person, and only then is
                    // EnsuranceNumber explicitly re-announced so its bound controls refresh.
                    if (viewModel is ViewModel.EditPU6ViewModel)
                    {
                        ((ViewModel.EditPU6ViewModel)viewModel).CheckPerson();
                        viewModel.RaisePropertyChanged(nameof(viewModel.EnsuranceNumber));
                    }
                }
            }
        }

        private void PU6CommonInformationControl_ChooseProfession(object sender, EventArgs e)
        {
            using (Forms.ChooseProfessionForm form = new Forms.ChooseProfessionForm(this.viewModel.Year, this.viewModel.Quarter))
            if (form.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                Model.PU6ProfessionModel profession = form.SelectedProfession;
                if (profession != null)
                {
                    // The code list is emptied before Profession is assigned, so whatever the
                    // setter does sees an empty list.
                    viewModel.ProfessionCodeDataSource.Clear();
                    viewModel.Profession = profession;
                }
            }
        }

        void viewModel_Info(object o, ViewModel.PU6InfoEventArgs e)
        {
            // When no control is bound to e.PropertyName, the message is dropped without being
            // shown.
            System.Windows.Forms.Control control = Utils.MVVMHelper.FindBindingControl(this, e.PropertyName);
            if (control != null)
            {
                // Title and icon are reset on the single shared tooltip before every Show, so an
                // info message after an error does not keep the error styling.
                toolTip.ToolTipTitle = "Внимание";
                toolTip.ToolTipIcon = System.Windows.Forms.ToolTipIcon.Info;
                toolTip.Show(e.Message, control);
            }
        }

        void viewModel_Error(object o, ViewModel.PU6InfoEventArgs e)
        {
            System.Windows.Forms.Control control = Utils.MVVMHelper.FindBindingControl(this, e.PropertyName);
            if (control != null)
            {
                toolTip.ToolTipTitle = "Ошибка ввода";
                toolTip.ToolTipIcon = System.Windows.Forms.ToolTipIcon.Error;
                toolTip.Show(e.Message, control);
            }
        }

        public override void Bind(ViewModel.PU6ViewModel viewModel)
        {
            base.Bind(viewModel);
            this.viewModel = viewModel;
            // Enabled follows ActivityPeriodAccess: the periods control unlocks as soon as the view
            // model reports the change, and stays disabled, its designer value, until then. The
            // binding only reads: under Mono a modal dialog disables the step's controls, which
            // would otherwise write false back into ActivityPeriodAccess.
            PU6ActivityPeriodControl.DataBindings.Add("Enabled", viewModel, "ActivityPeriodAccess", false, System.Windows.Forms.DataSourceUpdateMode.Never);
            // Child controls are bound after the base call, so they and the error provider work on
            // the same view model.
            pU6CommonInformationControl.Bind(viewModel);
            PU6ActivityPeriodControl.Bind(viewModel);
            viewModel.ViewModelError += viewModel_Error;
            viewModel.ViewModelInfo += viewModel_Info;
        }

        protected override void OnNext(EventArgs e)
        {
            // The period errors are displayed before the step event on both Next and Back. They do
            // not stop the navigation.
            PU6ActivityPeriodControl.ShowError();
            base.OnNext(e);
        }

        protected override void OnBack(EventArgs e)
        {
            PU6ActivityPeriodControl.ShowError();
            base.OnBack(e);
        }

        public override string GetAllErrors()
        {
            string result = null;
            // Only the edit view model reports errors; any other view model yields null, the same
            // as the base form.
            if (this.viewModel is ViewModel.EditPU6ViewModel)
            {
                result = ((ViewModel.EditPU6ViewModel)this.viewModel).GetAllErrors();
            }
            return result;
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
        /// Docks the common-information control at the top (282 px) above the periods control,
        /// which fills the rest of mainPanel. Back is hidden and the periods start disabled. Zero
        /// delays make tooltips appear at once, and they close after 5000 ms.
        /// </summary>
        private void InitializeComponent()
        {
            components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(CommonInformationStepForm));
            pU6CommonInformationControl = new Controls.PU6CommonInformationControl();
            PU6ActivityPeriodControl = new Controls.PU6ActivityPeriodControl();
            pU6CommonInformationControl1 = new Controls.PU6CommonInformationControl();
            toolTip = new System.Windows.Forms.ToolTip(components);
            mainPanel.SuspendLayout();
            panelSteps.SuspendLayout();
            SuspendLayout();
            mainPanel.Controls.Add(PU6ActivityPeriodControl);
            mainPanel.Controls.Add(pU6CommonInformationControl);
            mainPanel.Size = new System.Drawing.Size(917, 557);
            btnBack.Location = new System.Drawing.Point(599, 12);
            btnBack.Visible = false;
            btnNext.Location = new System.Drawing.Point(710, 12);
            panelSteps.Location = new System.Drawing.Point(0, 557);
            panelSteps.Size = new System.Drawing.Size(917, 47);
            btnCancel.Location = new System.Drawing.Point(819, 12);
            pU6CommonInformationControl.AutoScroll = true;
            pU6CommonInformationControl.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            pU6CommonInformationControl.Cursor = System.Windows.Forms.Cursors.Default;
            pU6CommonInformationControl.Dock = System.Windows.Forms.DockStyle.Top;
            pU6CommonInformationControl.Location = new System.Drawing.Point(0, 0);
            pU6CommonInformationControl.Name = "pU6CommonInformationControl";
            pU6CommonInformationControl.Size = new System.Drawing.Size(917, 282);
            pU6CommonInformationControl.TabIndex = 0;
            PU6ActivityPeriodControl.AllowEdit = true;
            PU6ActivityPeriodControl.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            PU6ActivityPeriodControl.Dock = System.Windows.Forms.DockStyle.Fill;
            PU6ActivityPeriodControl.Enabled = false;
            PU6ActivityPeriodControl.IsShowTotalTime = true;
            PU6ActivityPeriodControl.Location = new System.Drawing.Point(0, 282);
            PU6ActivityPeriodControl.Name = "PU6ActivityPeriodControl";
            PU6ActivityPeriodControl.Size = new System.Drawing.Size(917, 275);
            PU6ActivityPeriodControl.TabIndex = 1;
            pU6CommonInformationControl1.AutoScroll = true;
            pU6CommonInformationControl1.BackColor = System.Drawing.Color.AliceBlue;
            pU6CommonInformationControl1.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            pU6CommonInformationControl1.Cursor = System.Windows.Forms.Cursors.Default;
            pU6CommonInformationControl1.Dock = System.Windows.Forms.DockStyle.Top;
            pU6CommonInformationControl1.Location = new System.Drawing.Point(0, 0);
            pU6CommonInformationControl1.Name = "pU6CommonInformationControl1";
            pU6CommonInformationControl1.Size = new System.Drawing.Size(746, 282);
            pU6CommonInformationControl1.TabIndex = 0;
            toolTip.AutomaticDelay = 0;
            toolTip.AutoPopDelay = 5000;
            toolTip.InitialDelay = 0;
            toolTip.ReshowDelay = 0;
            toolTip.ShowAlways = true;
            toolTip.ToolTipIcon = System.Windows.Forms.ToolTipIcon.Info;
            AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            ClientSize = new System.Drawing.Size(917, 604);
            Icon = Helpers.BitmapUtils.LoadIcon("Images/this_icon.ico");
            Name = "CommonInformationStepForm";
            Text = "Общие сведения, периоды работ";
            mainPanel.ResumeLayout(false);
            panelSteps.ResumeLayout(false);
            ResumeLayout(false);
            PerformLayout();
        }
    }
}
