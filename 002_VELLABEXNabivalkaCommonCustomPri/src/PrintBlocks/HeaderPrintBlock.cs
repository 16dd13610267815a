/*
 * Draws Text right-aligned on one line inside Rectangle. The size it reports spans the full
 * printable width, and its height is the measured text height plus 5 units.
 */
using System.Collections.Generic;
using System.Drawing;
using VELLABEX.Nabivalka.Common.Printing.DataGridViewPrint.DotNet2;

namespace VELLABEX.Nabivalka.Common.CustomPrintModule.PrintBlocks
{
    public class HeaderPrintBlock : PrintBlock
    {
        private readonly Font font = new Font("Times New Roman", 12, GraphicsUnit.Point);

        public string Text { get; set; }

        public override SizeF GetSize(Graphics g, DocumentMetrics metrics)
        {
            // The height comes from measuring Text in 12 pt Times New Roman, so a line that
            // measures 19 units reports 24.
            return new SizeF(metrics.PrintAbleWidth, g.MeasureString(Text, font).Height + 5);
        }

        public override void Draw(Graphics g, Dictionary<CodeEnum, string> codes)
        {
            using (var drawFormat = new StringFormat())
            using (var brush = new SolidBrush(Color.Black))
            {
                // NoWrap keeps the text on one line, and word trimming cuts it at a word boundary
                // when it is wider than Rectangle.
                drawFormat.Trimming = StringTrimming.Word;
                drawFormat.FormatFlags = StringFormatFlags.NoWrap;
                drawFormat.Alignment = StringAlignment.Far;
                g.DrawString(Text, font, brush, Rectangle, drawFormat);
            }
        }
    }
}
