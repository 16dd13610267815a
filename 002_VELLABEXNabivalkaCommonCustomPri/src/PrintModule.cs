/*
 * Prepares dictionary data for printing. It links a print dialog and a preview to one document set
 * to A4 paper with narrow margins, and builds a sign-off block for the end of the printout. It
 * also makes a separate copy of a DataGridView that keeps only the chosen columns. The copy starts
 * with a row that numbers the columns 1 to n, followed by every source row or only the selected
 * ones, with dates shown as short date strings. For two named dictionaries, a flag column is then
 * made visible and its "1" values become "+".
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Printing;
using System.Linq;
using System.Windows.Forms;
using VELLABEX.Nabivalka.Common.CustomPrintModule.PrintBlocks;
using VELLABEX.Nabivalka.Common.Printing.DataGridViewPrint.DotNet2.Tools;

namespace VELLABEX.Nabivalka.Common.CustomPrintModule
{
    public class PrintModule
    {
        public readonly Font Font = new Font("Times New Roman", 12);

        /// <summary>
        /// The dialog and the preview end up pointing at the same document, so the page size and
        /// margins set on it apply to both printing and preview.
        /// </summary>
        public void InstallPrintProperties(PrintPreviewDialog printPreviewDialog, PrintDialog printDialog, PrintDocument printDocument)
        {
            printDialog = printDialog ?? new PrintDialog();
            printDocument = printDocument ?? new PrintDocument();
            printPreviewDialog = printPreviewDialog ?? new PrintPreviewDialog();
            printDialog.Document = printDocument;
            printDialog.UseEXDialog = true;
            printPreviewDialog.AutoScrollMargin = new Size(0, 0);
            printPreviewDialog.AutoScrollMinSize = new Size(0, 0);
            printPreviewDialog.ClientSize = new Size(400, 300);
            printPreviewDialog.Document = printDocument;
            printPreviewDialog.Enabled = true;
            printPreviewDialog.Name = "printPreviewDialog";
            printPreviewDialog.Visible = false;
            printPreviewDialog.Document.DefaultPageSettings.PaperSize = GetA4PaperSize(printDocument);
            printDocument.DefaultPageSettings.PaperSize = GetA4PaperSize(printDocument);
            printPreviewDialog.Document = printDocument;
            // Margins are in hundredths of an inch, so 4 gives about 0.04 inch on every side.
            printDocument.DefaultPageSettings.Margins = new Margins(4, 4, 4, 4);
        }

        /// <summary>
        /// Returns the first A4 entry the printer reports. If the printer lists no A4 size, First
        /// throws and the catch returns a custom 840 by 1180 size instead. Any other failure while
        /// reading printer settings takes the same path.
        /// </summary>
        private PaperSize GetA4PaperSize(PrintDocument doc)
        {
            try
            {
                var printerSettings = doc.PrinterSettings;
                var a4Size = printerSettings
                    .PaperSizes
                    .Cast<PaperSize>()
                    .ToList()
                    .First(paperSize => paperSize.Kind == PaperKind.A4);
                return a4Size;
            }
            catch (Exception)
            {
                var paperSize = new PaperSize("PaperA4", 840, 1180);
                return paperSize;
            }
        }

        /// <summary>
        /// Builds a single text block holding an approval form with signature, date and contact
        /// lines. The block is aligned top-left, offset 20 units down, and wrapped in a
        /// TitleEndPrintBlock.
        /// </summary>
        public TitleEndPrintBlock GetFooter()
        {
            var blocks = new List<StringBlock>();

            blocks.Add(new StringBlock
            {
                Font = Font,
                Format = new StringFormat
                {
                    Alignment = StringAlignment.Near,
                    LineAlignment = StringAlignment.Near
                },
                Title =
                    "СОГЛАСОВАНО \n" +
                    "Председатель профкома организации\n\n" +
                    "_____________________  ______________________________\n" +
                    "              (подпись)                             (инициалы, фамилия)\n\n" +
                    "_________ __________ 20 _____\n\n" +
                    " ________________________________________________________\n" +
                    "         (фамилия исполнителя, номер служебного телефона)\n\n" +
                    " __________________________\n" +
                    "                     (дата)",
                DeltaX = 0,
                DeltaY = 20
            });

            var fblock = new TitleEndPrintBlock(blocks);
            return fblock;
        }

        public DataGridView GetDataGridViewForPrintingDictionary(
            DataGridView dgvDictionary,
            string dictionaryName,
            IEnumerable<string> printColumns,
            bool isPrintSelected)
        {
            var printableDgv = InitNewCopyDataGridViewForDictionary(dgvDictionary, printColumns, isPrintSelected);

            // Row 0 is the column-numbering row, so Index > 0 skips it. In data rows a flag value
            // of "1" becomes "+", and other values stay unchanged.
            if (dictionaryName == "mnItmOkrb")
            {
                foreach (DataGridViewRow item in printableDgv.Rows)
                {
                    printableDgv.Columns["ISLEADER"].Visible = true;
                    if (item.Index > 0 && item.Cells["ISLEADER"].Value.ToString() == "1")
                        item.Cells["ISLEADER"].Value = "+";
                }
            }
            else if (dictionaryName == "mnItmVellabexProf")
            {
                printableDgv.Columns["ACTIVITYTYPECODE_BYUSE"].Visible = true;
                foreach (DataGridViewRow item in printableDgv.Rows)
                {
                    if (item.Index > 0 && item.Cells["ACTIVITYTYPECODE_BYUSE"].Value.ToString() == "1")
                        item.Cells["ACTIVITYTYPECODE_BYUSE"].Value = "+";
                }
            }

            return printableDgv;
        }

        public static DataGridView InitNewCopyDataGridViewForDictionary(
            DataGridView dgvDictionary,
            IEnumerable<string> printColumns,
            bool isPrintSelected)
        {
            var printableDgv = new DataGridView();
            var headerRow = new DataGridViewRow();

            foreach (var column in printColumns)
            {
                // Each column is cloned from the source grid by name, so every name in
                // printColumns must exist there. Frozen is cleared on the copy.
                var printedColumn = dgvDictionary.Columns[column].Clone() as DataGridViewColumn;
                printedColumn.Frozen = false;
                printableDgv.Columns.Add(printedColumn);
            }

            // This first row only numbers the columns; with three printed columns it holds "1",
            // "2" and "3".
            for (var i = 0; i < printableDgv.Columns.Count; i++)
            {
                DataGridViewCell headerCell = new DataGridViewTextBoxCell
                {
                    Value = (i + 1).ToString()
                };

                headerRow.Cells.Add(headerCell);
            }
            printableDgv.Rows.Add(headerRow);

            foreach (DataGridViewRow printRow in dgvDictionary.Rows)
            {
                // With isPrintSelected false, every source row is copied; with it true, only the
                // selected rows are.
                if (isPrintSelected && printRow.Selected || !isPrintSelected)
                {
                    var copyPrintRow = new DataGridViewRow();
                    foreach (var column in printColumns)
                    {
                        DataGridViewCell copyPrintCell = new DataGridViewTextBoxCell();
                        var printCell = printRow.Cells[column];
                        // Dates become short date strings in the current culture. Any other value,
                        // including null, is copied unchanged into a text cell.
                        if (printCell.Value != null && printCell.Value.GetType() == typeof(DateTime))
                        {
                            copyPrintCell.Value = ((DateTime) printCell.Value).ToShortDateString();
                        }
                        else
                        {
                            copyPrintCell.Value = printCell.Value;
                        }

                        copyPrintRow.Cells.Add(copyPrintCell);
                    }

                    printableDgv.Rows.Add(copyPrintRow);
                }
            }

            // Turning this off after the rows are added removes the empty new-row placeholder that
            // a new grid shows by default, so it is not printed.
            printableDgv.AllowUserToAddRows = false;
            printableDgv.Refresh();

            return printableDgv;
        }
    }
}
