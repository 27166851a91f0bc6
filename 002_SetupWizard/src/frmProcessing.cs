/*
 * The work runs in the Shown handler, so the dialog is already visible; Application.DoEvents after
 * each step keeps it painted, and the form closes itself when the loop ends.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace SetupWizard
{
    /// <summary>
    /// A modal progress dialog. Once shown it calls OnUpdateLoop for each value from start to
    /// count-1 (from count-1 down to start when reverse), moving its progress bar, then closes.
    /// </summary>
    public class frmProcessing : Form
    {
        public delegate void UpdateLoopDelegate(int loopValue, int loopCount);

        public event UpdateLoopDelegate OnUpdateLoop;

        private ProgressBar prgProcessing;
        private int m_count;
        private int m_start;
        private bool m_reverse;

        public frmProcessing(int count, int start, bool reverse)
        {
            m_count = count;
            m_start = start;
            m_reverse = reverse;

            // Called after the fields are set because it sizes the bar from m_count and m_start.
            InitializeComponent();
        }

        private void InitializeComponent()
        {
            this.prgProcessing = new ProgressBar();
            this.SuspendLayout();
            // 
            // prgProcessing
            // 
            this.prgProcessing.Location = new Point(8, 8);
            this.prgProcessing.Name = "prgProcessing";
            this.prgProcessing.Size = new Size(288, 23);
            this.prgProcessing.Minimum = 0;
            this.prgProcessing.Maximum = Math.Max(1, m_count - m_start);
            // 
            // frmProcessing
            // 
            this.ClientSize = new Size(304, 39);
            this.ControlBox = false;
            this.Controls.Add(this.prgProcessing);
            this.FormBorderStyle = FormBorderStyle.FixedToolWindow;
            this.Name = "frmProcessing";
            this.ShowInTaskbar = false;
            this.StartPosition = FormStartPosition.CenterParent;
            this.Text = "Processing...";
            this.Shown += new EventHandler(this.frmProcessing_Shown);
            this.ResumeLayout(false);
        }

        private void frmProcessing_Shown(object sender, EventArgs e)
        {
            int loopCount = m_count - m_start;

            for (int i = 0; i < loopCount; i++)
            {
                // With count 5 and start 2 the values are 2, 3, 4, or 4, 3, 2 when reversed; a
                // count at or below start runs nothing.
                int loopValue = m_reverse ? m_count - 1 - i : m_start + i;

                if (OnUpdateLoop != null)
                    OnUpdateLoop(loopValue, loopCount);

                prgProcessing.Value = i + 1;
                Application.DoEvents();
            }

            Close();
        }
    }
}
