/*
 * Shows quarterly totals in a fixed dialog. The constructor fills the year, quarter and tariff
 * drop-downs from the view model's data sources and preselects the items that match the model's
 * current filters. It then prints the model's values. The calculate button copies the chosen
 * filters back into the model, runs Calculate and prints the values again. Captions and values are
 * two side-by-side labels that line up line by line.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using VELLABEX.Nabivalka.PU6.ViewModel;

namespace VELLABEX.Nabivalka.PU6.Forms
{
    /// <summary>
    /// Итоги последнего квартала по оперативным формам: число форм, суммы выплат, начисленных и
    /// уплаченных взносов; год, квартал и тариф можно выбрать и пересчитать
    /// </summary>
    public class LastQuarterInfoForm : Form
    {
        private Label lblFilterYear;
        private ComboBox cbFilterYear;
        private Label lblFilterQuarter;
        private ComboBox cbFilterQuarter;
        private Label lblFilterTariff;
        private ComboBox cbFilterTariff;
        private Button btnCalculate;
        private Label lblCaptions;
        private Label lblValues;
        private Button btnClose;

        private readonly LastQuarterInfoViewModel viewModel;

        public LastQuarterInfoForm()
        {
            // The combo boxes exist only after this call, so it must come before the filling
            // loops.
            InitializeComponent();
            viewModel = new LastQuarterInfoViewModel();
            foreach (YearViewModel year in viewModel.YearDataSource)
            {
                cbFilterYear.Items.Add(year);
                // If no item equals the model's filter, the box is left with no selection.
                if (year.Year == viewModel.FilterYear)
                    cbFilterYear.SelectedItem = year;
            }
            foreach (QuarterViewModel quarter in viewModel.QuarterDataSource)
            {
                cbFilterQuarter.Items.Add(quarter);
                if (quarter.Quarter == viewModel.FilterQuarter)
                    cbFilterQuarter.SelectedItem = quarter;
            }
            foreach (TariffViewModel tariff in viewModel.TariffDataSource)
            {
                cbFilterTariff.Items.Add(tariff);
                if (tariff.Tariff == viewModel.FilterTariff)
                    cbFilterTariff.SelectedItem = tariff;
            }
            ShowInfo();
        }

        /// <summary>
        /// Calculate не уведомляет об изменениях, поэтому значения перечитываются из модели
        /// </summary>
        private void ShowInfo()
        {
            // Seven values, one per line, each beside the caption at the same position in
            // lblCaptions. A new value therefore needs a caption inserted at the same place.
            lblValues.Text = string.Join(Environment.NewLine, viewModel.Year, viewModel.Quarter, viewModel.Tariff,
                viewModel.FormsCount, viewModel.PaymentSum, viewModel.ContributionSum, viewModel.Contribution);
        }

        private void btnCalculate_Click(object sender, EventArgs e)
        {
            // When nothing is selected the pattern match fails, and 0 (or a zero tariff) is sent
            // as the filter.
            viewModel.FilterYear = cbFilterYear.SelectedItem is YearViewModel year ? year.Year : 0;
            viewModel.FilterQuarter = cbFilterQuarter.SelectedItem is QuarterViewModel quarter ? quarter.Quarter : 0;
            viewModel.FilterTariff = cbFilterTariff.SelectedItem is TariffViewModel tariff ? tariff.Tariff : decimal.Zero;
            // The filters must be set before Calculate runs, and ShowInfo must come after it to
            // show the new results.
            viewModel.Calculate();
            ShowInfo();
        }

        private void InitializeComponent()
        {
            lblFilterYear = new Label();
            cbFilterYear = new ComboBox();
            lblFilterQuarter = new Label();
            cbFilterQuarter = new ComboBox();
            lblFilterTariff = new Label();
            cbFilterTariff = new ComboBox();
            btnCalculate = new Button();
            lblCaptions = new Label();
            lblValues = new Label();
            btnClose = new Button();
            SuspendLayout();
            // 
            // lblFilterYear
            // 
            lblFilterYear.AutoSize = true;
            lblFilterYear.Location = new Point(12, 15);
            lblFilterYear.Name = "lblFilterYear";
            lblFilterYear.Text = "Год";
            // 
            // cbFilterYear
            // 
            cbFilterYear.DropDownStyle = ComboBoxStyle.DropDownList;
            cbFilterYear.Location = new Point(45, 12);
            cbFilterYear.Name = "cbFilterYear";
            cbFilterYear.Size = new Size(85, 21);
            // 
            // lblFilterQuarter
            // 
            lblFilterQuarter.AutoSize = true;
            lblFilterQuarter.Location = new Point(140, 15);
            lblFilterQuarter.Name = "lblFilterQuarter";
            lblFilterQuarter.Text = "Квартал";
            // 
            // cbFilterQuarter
            // 
            cbFilterQuarter.DropDownStyle = ComboBoxStyle.DropDownList;
            cbFilterQuarter.Location = new Point(195, 12);
            cbFilterQuarter.Name = "cbFilterQuarter";
            cbFilterQuarter.Size = new Size(85, 21);
            // 
            // lblFilterTariff
            // 
            lblFilterTariff.AutoSize = true;
            lblFilterTariff.Location = new Point(290, 15);
            lblFilterTariff.Name = "lblFilterTariff";
            lblFilterTariff.Text = "Тариф";
            // 
            // cbFilterTariff
            // 
            cbFilterTariff.DropDownStyle = ComboBoxStyle.DropDownList;
            cbFilterTariff.Location = new Point(335, 12);
            cbFilterTariff.Name = "cbFilterTariff";
            cbFilterTariff.Size = new Size(60, 21);
            // 
            // btnCalculate
            // 
            btnCalculate.Location = new Point(405, 10);
            btnCalculate.Name = "btnCalculate";
            btnCalculate.Size = new Size(95, 25);
            btnCalculate.Text = "Рассчитать";
            btnCalculate.Click += btnCalculate_Click;
            // 
            // lblCaptions
            // 
            lblCaptions.Location = new Point(12, 50);
            lblCaptions.Name = "lblCaptions";
            lblCaptions.Size = new Size(200, 120);
            lblCaptions.Text = string.Join(Environment.NewLine, "Год", "Квартал", "Тариф", "Количество форм",
                "Сумма выплат", "Начислено взносов", "Уплачено взносов");
            // 
            // lblValues
            // 
            lblValues.Location = new Point(220, 50);
            lblValues.Name = "lblValues";
            lblValues.Size = new Size(200, 120);
            // 
            // btnClose
            // 
            btnClose.DialogResult = DialogResult.Cancel;
            btnClose.Location = new Point(410, 180);
            btnClose.Name = "btnClose";
            btnClose.Size = new Size(90, 25);
            btnClose.Text = "Закрыть";
            // 
            // LastQuarterInfoForm
            // 
            CancelButton = btnClose;
            ClientSize = new Size(512, 217);
            Controls.Add(lblFilterYear);
            Controls.Add(cbFilterYear);
            Controls.Add(lblFilterQuarter);
            Controls.Add(cbFilterQuarter);
            Controls.Add(lblFilterTariff);
            Controls.Add(cbFilterTariff);
            Controls.Add(btnCalculate);
            Controls.Add(lblCaptions);
            Controls.Add(lblValues);
            Controls.Add(btnClose);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            Name = "LastQuarterInfoForm";
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            Text = "Итоги последнего квартала";
            ResumeLayout(false);
        }
    }
}
