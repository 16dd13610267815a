/*
 * Draws a right-aligned page counter of the form "page N of M" from the page number and page count
 * codes. Its reported size comes from measuring a fixed placeholder string, so the size stays the
 * same on every page.
 */
using System.Collections.Generic;
using System.Drawing;
using VELLABEX.Nabivalka.Common.Printing.DataGridViewPrint.DotNet2;

namespace VELLABEX.Nabivalka.Common.CustomPrintModule.PrintBlocks
{
    public class FooterPrintBlock : PrintBlock
    {
        private readonly Font font = new Font("Times New Roman", 12, GraphicsUnit.Point);

        public override SizeF GetSize(Graphics g, DocumentMetrics metrics)
        {
            return g.MeasureString("Страница X из Y", font);
        }

        public override void Draw(Graphics g, Dictionary<CodeEnum, string> codes)
        {
            var drawFormat = new StringFormat();
            drawFormat.Trimming = StringTrimming.Word;
            drawFormat.FormatFlags = StringFormatFlags.NoWrap;
            drawFormat.Alignment = StringAlignment.Far;
            // The rectangle moves 30 units left but keeps its width, so the right-aligned text
            // ends 30 units inside the block's right edge.
            var rect = new RectangleF(Rectangle.Left - 30, Rectangle.Top, Rectangle.Width, Rectangle.Height);
            // Both CodeEnum.PageNumber and CodeEnum.PageCount must be in codes, or the dictionary
            // indexer throws.
            g.DrawString(string.Format("Страница {0} из {1}", codes[CodeEnum.PageNumber], codes[CodeEnum.PageCount]),
                font, Brushes.Black, rect, drawFormat);
            drawFormat.Dispose();
        }
    }
}
