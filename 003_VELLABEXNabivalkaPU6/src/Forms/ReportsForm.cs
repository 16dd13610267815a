/*
 * Lists the imported reports from ReportDB, sorted by ReportId, in the upper grid. On each change
 * of the current report it loads that report's rows, ordered by OrderNum, into the lower grid and
 * puts a summary of its reply into the label. Print turns the rows held in the rows field into
 * text-only PrintableReportRow objects and passes them to Printer with the report number, the
 * report's start date and the payer's short name. Because the grid and printing share one list,
 * the printout always matches the rows on screen.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using VELLABEX.Domain.Base;
using VELLABEX.Domain.PU6.DTO;
using VELLABEX.Domain.PU6.Helpers;
using VELLABEX.Nabivalka.PU6.DAL.Client;
using VELLABEX.Nabivalka.PU6.Printing;

namespace VELLABEX.Nabivalka.PU6.Forms
{
    /// <summary>
    /// Просмотр загруженных принятых перечней: строки и ответ выбранного перечня, его печать
    /// </summary>
    public class ReportsForm : Form
    {
        private SplitContainer splitContainer;
        private DataGridView dgvReports;
        private DataGridView dgvRows;
        private Label lblReply;
        private FlowLayoutPanel buttonsPanel;
        private Button btnPrint;
        private Button btnClose;

        /// <summary>
        /// The list bound to dgvRows and read by btnPrint_Click. ShowSelectedReport replaces it on
        /// every selection change, so it always belongs to the current report.
        /// </summary>
        private List<VELLABEXRowDTO> rows = new List<VELLABEXRowDTO>();

        public ReportsForm()
        {
            InitializeComponent();
            // Sorting by ReportId fixes the order of the upper grid regardless of the order
            // GetReports returns.
            dgvReports.DataSource = new ReportDB().GetReports().OrderBy(r => r.ReportId).ToList();
            // Called once here so the lower grid, the reply label and the Print button match
            // whatever row is current after binding, including the case where there are no reports
            // at all.
            ShowSelectedReport();
        }

        private Report SelectedReport
        {
            // The cast holds because the grid is bound to a list of Report; with an empty grid
            // CurrentRow is null and so is the result.
            get { return dgvReports.CurrentRow == null ? null : (Report)dgvReports.CurrentRow.DataBoundItem; }
        }

        private void ShowSelectedReport()
        {
            var report = SelectedReport;
            // With no report the grid gets an empty list rather than null, so the columns stay and
            // Print has nothing to print.
            rows = report == null ? new List<VELLABEXRowDTO>() : new VELLABEXRowDB().LoadReportRows(report.ReportId).OrderBy(r => r.OrderNum).ToList();
            dgvRows.DataSource = rows;

            var reply = report == null ? null : new VELLABEXReplyDB().LoadFromDB(report.ReportId);
            // No reply gives an empty label. Any status other than OK reads as "отклонен", and
            // each message is appended as its key and text, e.g. a message with key 3 adds ";
            // строка 3: " followed by its text.
            lblReply.Text = reply == null
                ? string.Empty
                : string.Format("Ответ от {0:d}: {1}", reply.Date, reply.Status == ReplyStatusEnum.OK ? "принят" : "отклонен")
                  + string.Concat(reply.Messages.Select(m => string.Format("; строка {0}: {1}", m.Key, m.Value)));
            // Print is enabled only while a report is selected; btnPrint_Click still checks for
            // null on its own.
            btnPrint.Enabled = report != null;
        }

        private void dgvReports_SelectionChanged(object sender, EventArgs e)
        {
            ShowSelectedReport();
        }

        private void btnPrint_Click(object sender, EventArgs e)
        {
            var report = SelectedReport;
            if (report == null)
                return;

            try
            {
                var payer = new PayerDB().GetPayer();
                // If no payer is stored, an empty string is passed as the short name instead of
                // null.
                Printer.Print(rows.Select(ToPrintableRow).ToList(), report.ReportId, report.StartDate, payer == null ? string.Empty : payer.ShortName);
            }
            catch (Exception ex)
            {
                // Any failure while printing is logged and shown to the user, and the form stays
                // open.
                Program.Log.Error("Печать перечня", ex);
                MessageBox.Show("Не удалось напечатать перечень: " + ex.Message, "Печать", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// Строка перечня для печати: значения уже в виде текста, пустые значения - пустой строкой
        /// </summary>
        private static PrintableReportRow ToPrintableRow(VELLABEXRowDTO row)
        {
            // Converts every value to text for printing. ProfessionCode becomes empty when unset,
            // "12" when only a code of 12 is set, and "12.3" when the subcode 3 is set as well.
            // Empty special marks are dropped before joining, so "A" and an empty second mark give
            // "A". Tariff is printed with one decimal place.
            return new PrintableReportRow
            {
                RowType = row.RowType.ToString(),
                RowId = row.ReportRowId,
                OrderNum = row.OrderNum,
                Reason = row.Reason,
                ProfessionCode = BaseDTO.IsNullValue(row.ProfessionCode) ? string.Empty
                    : BaseDTO.IsNullValue(row.ProfessionSubCode) ? row.ProfessionCode.ToString() : string.Format("{0}.{1}", row.ProfessionCode, row.ProfessionSubCode),
                ProfessionName = row.VELLABEXProfessionName,
                SubDivName = row.DepartmentName,
                SubDivCode = row.DepartmentCode,
                SpecialMark = string.Join("; ", new[] { row.SpecialMark, row.SpecialMark2 }.Where(s => !string.IsNullOrEmpty(s))),
                ActivityTypeCodeName = row.ActivityTypeCode,
                Tariff = BaseDTO.IsNullValue(row.Tariff) ? string.Empty : row.Tariff.ToString("N1"),
                WorkplacesAmount = BaseDTO.IsNullValue(row.WorkplacesAmount) ? string.Empty : row.WorkplacesAmount.ToString(),
                BeginDate = row.BeginDate.FormatDateToString(),
                EndDate = row.EndDate.FormatDateToString(),
                ActualDateFrom = row.ActualDateFrom.FormatDateToString(),
                ActualDateTo = row.ActualDateTo.FormatDateToString(),
                CancelDate = row.CancelDate.FormatDateToString(),
                DeletedByRowNum = BaseDTO.IsNullValue(row.DeletedByRow) ? string.Empty : row.DeletedByRow.ToString(),
                DeletedByReportNum = BaseDTO.IsNullValue(row.DeletedByReportNum) ? string.Empty : row.DeletedByReportNum.ToString(),
                ReportStartDate = row.ReportStartDate.FormatDateToString(),
                ReportID = row.ReportId
            };
        }

        /// <summary>
        /// Both grids come from MainForm.CreateGrid and use single-row selection. dgvRows also uses
        /// the shared MainForm.dgv_CellFormatting handler. FixedPanel.Panel1 keeps the report list
        /// at its height when the window is resized, and SplitterDistance is set only after both
        /// panels have their grids.
        /// </summary>
        private void InitializeComponent()
        {
            splitContainer = new SplitContainer();
            dgvReports = MainForm.CreateGrid("dgvReports");
            dgvReports.MultiSelect = false;
            dgvRows = MainForm.CreateGrid("dgvRows");
            dgvRows.MultiSelect = false;
            lblReply = new Label();
            buttonsPanel = new FlowLayoutPanel();
            btnPrint = new Button();
            btnClose = new Button();
            SuspendLayout();
            // 
            // dgvReports
            // 
            MainForm.AddColumn(dgvReports, "ReportId", "Номер перечня", 100);
            MainForm.AddColumn(dgvReports, "StartDate", "Дата перечня", 100, "d");
            MainForm.AddColumn(dgvReports, "ReplyFormDate", "Дата ответа", 100, "d");
            MainForm.AddColumn(dgvReports, "ImportDate", "Дата загрузки", 100, "d");
            dgvReports.SelectionChanged += dgvReports_SelectionChanged;
            // 
            // dgvRows
            // 
            MainForm.AddColumn(dgvRows, "OrderNum", "№ п/п", 45);
            MainForm.AddColumn(dgvRows, "RowType", "Тип строки", 70);
            MainForm.AddColumn(dgvRows, "Reason", "Основание", 130);
            MainForm.AddColumn(dgvRows, "ProfessionCode", "Код профессии", 70);
            MainForm.AddColumn(dgvRows, "VELLABEXProfessionName", "Наименование профессии (должности)", 220);
            MainForm.AddColumn(dgvRows, "DepartmentName", "Структурное подразделение", 150);
            MainForm.AddColumn(dgvRows, "SpecialMark", "Особые показатели", 110);
            MainForm.AddColumn(dgvRows, "ActivityTypeCode", "Код вида деятельности", 90);
            MainForm.AddColumn(dgvRows, "Tariff", "Тариф", 50, "N1");
            MainForm.AddColumn(dgvRows, "WorkplacesAmount", "Рабочих мест", 60);
            MainForm.AddColumn(dgvRows, "ActualDateFrom", "Дата начала", 80, "d");
            MainForm.AddColumn(dgvRows, "ActualDateTo", "Дата окончания", 80, "d");
            dgvRows.CellFormatting += MainForm.dgv_CellFormatting;
            // 
            // splitContainer
            // 
            splitContainer.Dock = DockStyle.Fill;
            splitContainer.FixedPanel = FixedPanel.Panel1;
            splitContainer.Orientation = Orientation.Horizontal;
            splitContainer.Size = new Size(1100, 530);
            splitContainer.Panel1.Controls.Add(dgvReports);
            splitContainer.Panel2.Controls.Add(dgvRows);
            // 
            // lblReply
            // 
            lblReply.Dock = DockStyle.Bottom;
            lblReply.Height = 36;
            lblReply.Name = "lblReply";
            lblReply.TextAlign = ContentAlignment.MiddleLeft;
            // 
            // buttonsPanel
            // 
            btnPrint.Name = "btnPrint";
            btnPrint.Text = "Печать";
            btnPrint.Click += btnPrint_Click;
            btnClose.Name = "btnClose";
            btnClose.Text = "Закрыть";
            btnClose.DialogResult = DialogResult.Cancel;
            buttonsPanel.Dock = DockStyle.Bottom;
            buttonsPanel.FlowDirection = FlowDirection.RightToLeft;
            buttonsPanel.Height = 34;
            buttonsPanel.Controls.Add(btnClose);
            buttonsPanel.Controls.Add(btnPrint);
            // 
            // ReportsForm
            // 
            CancelButton = btnClose;
            ClientSize = new Size(1100, 600);
            Controls.Add(splitContainer);
            Controls.Add(lblReply);
            Controls.Add(buttonsPanel);
            Name = "ReportsForm";
            StartPosition = FormStartPosition.CenterParent;
            Text = "Перечни рабочих мест с особыми условиями труда";
            splitContainer.SplitterDistance = 160;
            ResumeLayout(false);
        }
    }
}
