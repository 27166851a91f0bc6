using System.Drawing;
using System.Drawing.Printing;
using System.Windows.Forms;

namespace SetupWizard
{
    /// <summary>
    /// Prints plain text, such as the verify report, on the printer chosen in the print dialog,
    /// one line after another and as many pages as the text needs.
    /// </summary>
    public class PrintTextBox
    {
        private PrintDocument m_printDocument = new PrintDocument();
        private Font m_font = new Font("Courier", 10, FontStyle.Regular, GraphicsUnit.Point);
        private string[] m_lines;
        private int m_lineIndex;

        public PrintTextBox()
        {
            m_printDocument.PrintPage += new PrintPageEventHandler(PrintDocument_PrintPage);
        }

        /// <summary>
        /// Shows the print dialog for the document; true when the user pressed OK.
        /// </summary>
        public bool SetPrinterSettings()
        {
            using (PrintDialog dialog = new PrintDialog())
            {
                dialog.Document = m_printDocument;
                return dialog.ShowDialog(Global.MainForm) == DialogResult.OK;
            }
        }

        public void Print(string text)
        {
            m_lines = text.Replace("\r\n", "\n").Split('\n');
            m_lineIndex = 0;
            m_printDocument.Print();
        }

        /// <summary>
        /// Fills the page inside its margins and asks for another page while lines are left. Lines
        /// wider than the page are cut at its edge.
        /// </summary>
        private void PrintDocument_PrintPage(object sender, PrintPageEventArgs e)
        {
            float lineHeight = m_font.GetHeight(e.Graphics);
            float y = e.MarginBounds.Top;

            while (m_lineIndex < m_lines.Length && y + lineHeight <= e.MarginBounds.Bottom)
            {
                e.Graphics.DrawString(m_lines[m_lineIndex++], m_font, Brushes.Black, e.MarginBounds.Left, y);
                y += lineHeight;
            }

            e.HasMorePages = m_lineIndex < m_lines.Length;
        }
    }
}
