/*
 * A status panel of four labels and a progress bar, all docked to the top. Each update method
 * either sets its control directly or re-invokes itself on the UI thread, so callers on any thread
 * reach the same code path. HideProgressBar also writes the compare table as a CSV file before
 * hiding the bar.
 */
namespace BrabeLor
{
    using System;
    using System.Data;
    using System.IO;
    using System.Linq;
    using System.Windows.Forms;

    /// <summary>
    /// The split's status. SplitByFolder reports from thread-pool threads, so each member passes
    /// itself to the UI thread when InvokeRequired.
    /// </summary>
    internal class SplitStatus : UserControl
    {
        internal readonly ProgressBar progressBar = new ProgressBar();
        internal readonly Label pstLabel = new Label();
        internal readonly Label folderNumberLabel = new Label();
        internal readonly Label folderNameLabel = new Label();
        internal readonly Label itemCountLabel = new Label();

        public SplitStatus()
        {
            // With DockStyle.Top the last control added docks first, so the progress bar appears
            // at the top and the item count label at the bottom.
            foreach (Control control in new Control[] { this.itemCountLabel, this.folderNameLabel, this.folderNumberLabel, this.pstLabel, this.progressBar })
            {
                control.Dock = DockStyle.Top;
                this.Controls.Add(control);
            }
        }

        public void UpdateProgressBarValue(int percent)
        {
            if (this.InvokeRequired)
            {
                // Invoke blocks the reporting thread until the UI thread has run the update.
                this.Invoke(new Action<int>(this.UpdateProgressBarValue), percent);
                return;
            }
            // The bar keeps its default range of 0 to 100, and a value outside it throws
            // ArgumentOutOfRangeException.
            this.progressBar.Value = percent;
        }

        public void UpdateLabelText(string pstName, int folderNumber, string folderName)
        {
            if (this.InvokeRequired)
            {
                this.Invoke(new Action<string, int, string>(this.UpdateLabelText), pstName, folderNumber, folderName);
                return;
            }
            this.pstLabel.Text = "PST: " + pstName;
            this.folderNumberLabel.Text = "Folder number: " + folderNumber;
            this.folderNameLabel.Text = "Folder: " + folderName;
        }

        public void UpdateItemCountEvent(long itemCount, string folderName, string pstName)
        {
            if (this.InvokeRequired)
            {
                this.Invoke(new Action<long, string, string>(this.UpdateItemCountEvent), itemCount, folderName, pstName);
                return;
            }
            // For example, (3, "Source", "x.pst") gives "3 items of Source copied into x.pst".
            this.itemCountLabel.Text = itemCount + " items of " + folderName + " copied into " + pstName;
        }

        /// <summary>
        /// Same effect as UpdateItemCountEvent, with identical arguments and text.
        /// </summary>
        public void UpdateItemCntByDate(long itemCount, string folderName, string pstName)
        {
            this.UpdateItemCountEvent(itemCount, folderName, pstName);
        }

        /// <summary>Writes the compare table to csvPath as CSV and hides the progress bar.</summary>
        public void HideProgressBar(DataTable compareTable, string csvPath)
        {
            if (this.InvokeRequired)
            {
                this.Invoke(new Action<DataTable, string>(this.HideProgressBar), compareTable, csvPath);
                return;
            }
            // StreamWriter replaces any existing file at csvPath.
            using (StreamWriter writer = new StreamWriter(csvPath))
            {
                // The header row is the column names in table order, and each data row follows the
                // same order.
                writer.WriteLine(string.Join(",", compareTable.Columns.Cast<DataColumn>().Select(column => column.ColumnName)));
                foreach (DataRow row in compareTable.Rows)
                {
                    // DBNull writes as an empty cell.
                    writer.WriteLine(string.Join(",", row.ItemArray));
                }
            }
            // The bar is hidden only after the file is closed, so a failed write leaves it
            // visible.
            this.progressBar.Hide();
        }
    }
}
