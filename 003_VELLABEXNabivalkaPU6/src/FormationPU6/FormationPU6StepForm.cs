/*
 * Base window for each PU6 wizard step: a main panel for step content above a bottom bar with
 * Back, Next and Cancel buttons. Clicks go through the virtual OnNext, OnBack and OnCancel
 * methods, which derived steps override to act before the matching event reaches whoever drives
 * the wizard. Bind attaches the view model to an ErrorProvider, whose marks refresh on
 * UpdateErrors and every time the window is activated, and re-reads the bound values on the view
 * model's changes (Mono's bindings do not). On load (on Windows; not under Mono), the
 * window's system menu loses its last item.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using VELLABEX.Nabivalka.PU6.Model;
using VELLABEX.Nabivalka.Helpers;

namespace VELLABEX.Nabivalka.PU6.FormationPU6
{
    public class FormationPU6StepForm : Form
    {
        /// <summary>
        /// Win32 calls used by OnLoad to edit the window's system menu.
        /// </summary>
        [DllImport("User32")]
        static extern int RemoveMenu(IntPtr hMenu, int nPosition, int wFlags);

        [DllImport("User32")]
        static extern IntPtr GetSystemMenu(IntPtr hWnd, bool bRevert);

        [DllImport("User32")]
        static extern int GetMenuItemCount(IntPtr hWnd);

        /// <summary>
        /// Makes RemoveMenu treat its position argument as a zero-based index rather than a command
        /// ID.
        /// </summary>
        const int MF_BYPOSITION = 0x400;

        protected Panel mainPanel;
        protected Button btnBack;
        protected Button btnNext;
        protected Panel panelSteps;
        protected Button btnCancel;
        private ErrorProvider errorProvider;
        private IContainer components = null;

        /// <summary>
        /// Возникает при нажатии на кнопку Далее
        /// </summary>
        public event EventHandler NextStep;

        /// <summary>
        /// Возникает при нажатии на кнопку Назад
        /// </summary>
        public event EventHandler BackStep;

        /// <summary>
        /// Возникает при нажатии на кнопку Отмена
        /// </summary>
        public event EventHandler Cancel;

        /// <summary>
        /// These properties read and write the buttons directly, so a change made from outside
        /// takes effect at once. The Next and Back text properties have no getter.
        /// </summary>
        public bool NextStepEnabled
        {
            set { this.btnNext.Enabled = value; }
            get { return this.btnNext.Enabled; }
        }

        public bool BackStepEnabled
        {
            set { this.btnBack.Enabled = value; }
            get { return this.btnBack.Enabled; }
        }

        public string NextStepButtonText { set { this.btnNext.Text = value; } }
        public string BackStepButtonText { set { this.btnBack.Text = value; } }
        public string CancelStepButtonText { get { return this.btnCancel.Text; } set { this.btnCancel.Text = value; } }

        public FormationPU6StepForm()
        {
            InitializeComponent();
        }

        public virtual void Bind(ViewModel.PU6ViewModel viewModel)
        {
            // ErrorProvider reads errors through IDataErrorInfo when the source implements it, and
            // marks controls bound to those properties.
            this.errorProvider.DataSource = viewModel;
            Utils.MVVMHelper.ReadBindingsOnPropertyChanged(this, viewModel);
        }

        public void UpdateErrors()
        {
            this.errorProvider.UpdateBinding();
        }

        private void btnNext_Click(object sender, EventArgs e)
        {
            OnNext(e);
        }

        private void btnBack_Click(object sender, EventArgs e)
        {
            OnBack(e);
        }

        private void btnCancel_Click(object sender, EventArgs e)
        {
            OnCancel(e);
        }

        protected virtual void OnNext(EventArgs e)
        {
            // The null check lets a step run with no subscriber; the click then does nothing
            // beyond any override.
            if (this.NextStep != null)
            {
                this.NextStep(this, e);
            }
        }

        protected virtual void OnBack(EventArgs e)
        {
            if (this.BackStep != null)
            {
                this.BackStep(this, e);
            }
        }

        protected virtual void OnCancel(EventArgs e)
        {
            if (this.Cancel != null)
            {
                this.Cancel(this, e);
            }
        }

        protected override void OnLoad(EventArgs e)
        {
            // Passing false returns the window's own menu for editing. Items are counted first
            // because the position is zero-based: with 7 items, position 6 is removed. Under Mono
            // there is no user32, so the menu is left as it is.
            if (Type.GetType("Mono.Runtime") != null)
            {
                base.OnLoad(e);
                return;
            }
            IntPtr hMenu = GetSystemMenu(this.Handle, false);
            int nMenu = GetMenuItemCount(hMenu);
            RemoveMenu(hMenu, nMenu - 1, MF_BYPOSITION);

            base.OnLoad(e);
        }

        protected override void OnClosing(CancelEventArgs e)
        {
            // Every close reports OK, including one from the title bar, so DialogResult alone does
            // not separate it from a normal finish.
            DialogResult = DialogResult.OK;
            base.OnClosing(e);
        }

        /// <summary>
        /// A base step has nothing to report; null means no errors.
        /// </summary>
        public virtual string GetAllErrors()
        {
            return null;
        }

        protected override void OnActivated(EventArgs e)
        {
            base.OnActivated(e);
            // Re-reading errors on activation refreshes the marks after the user returns from
            // another window, such as a chooser dialog.
            errorProvider.UpdateBinding();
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
        /// Lays out mainPanel filling the window above a 47 px bottom bar whose buttons are
        /// anchored bottom-right. The error provider never blinks.
        /// </summary>
        private void InitializeComponent()
        {
            components = new Container();
            ComponentResourceManager resources = new ComponentResourceManager(typeof(FormationPU6StepForm));
            mainPanel = new Panel();
            btnBack = new Button();
            btnNext = new Button();
            panelSteps = new Panel();
            btnCancel = new Button();
            errorProvider = new ErrorProvider(components);
            panelSteps.SuspendLayout();
            ((ISupportInitialize)errorProvider).BeginInit();
            SuspendLayout();
            mainPanel.AutoSize = true;
            mainPanel.BackColor = System.Drawing.SystemColors.Control;
            mainPanel.Dock = DockStyle.Fill;
            mainPanel.Location = new System.Drawing.Point(0, 0);
            mainPanel.Margin = new Padding(0);
            mainPanel.Name = "mainPanel";
            mainPanel.Size = new System.Drawing.Size(727, 377);
            mainPanel.TabIndex = 0;
            btnBack.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            btnBack.Location = new System.Drawing.Point(409, 12);
            btnBack.Name = "btnBack";
            btnBack.Size = new System.Drawing.Size(75, 23);
            btnBack.TabIndex = 1;
            btnBack.Text = "Назад";
            btnBack.UseVisualStyleBackColor = true;
            btnBack.Click += btnBack_Click;
            btnNext.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            btnNext.Location = new System.Drawing.Point(520, 12);
            btnNext.Name = "btnNext";
            btnNext.Size = new System.Drawing.Size(75, 23);
            btnNext.TabIndex = 2;
            btnNext.Text = "Далее";
            btnNext.UseVisualStyleBackColor = true;
            btnNext.Click += btnNext_Click;
            panelSteps.Controls.Add(btnCancel);
            panelSteps.Controls.Add(btnBack);
            panelSteps.Controls.Add(btnNext);
            panelSteps.Dock = DockStyle.Bottom;
            panelSteps.Location = new System.Drawing.Point(0, 377);
            panelSteps.Name = "panelSteps";
            panelSteps.Size = new System.Drawing.Size(727, 47);
            panelSteps.TabIndex = 3;
            btnCancel.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            btnCancel.Location = new System.Drawing.Point(629, 12);
            btnCancel.Name = "btnCancel";
            btnCancel.Size = new System.Drawing.Size(75, 23);
            btnCancel.TabIndex = 3;
            btnCancel.Text = "Отменить";
            btnCancel.UseVisualStyleBackColor = true;
            btnCancel.Click += btnCancel_Click;
            errorProvider.BlinkRate = 0;
            errorProvider.BlinkStyle = ErrorBlinkStyle.NeverBlink;
            errorProvider.ContainerControl = this;
            AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            AutoScaleMode = AutoScaleMode.Font;
            ClientSize = new System.Drawing.Size(727, 424);
            Controls.Add(mainPanel);
            Controls.Add(panelSteps);
            Icon = BitmapUtils.LoadIcon("Images/this_icon.ico");
            Name = "FormationPU6StepForm";
            StartPosition = FormStartPosition.CenterParent;
            Text = "FormationPU6StepForm";
            panelSteps.ResumeLayout(false);
            ((ISupportInitialize)errorProvider).EndInit();
            ResumeLayout(false);
            PerformLayout();
        }
    }
}
