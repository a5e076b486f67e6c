/*
 * Main validates the command line, logs on to the source PST, and builds a form that holds a
 * docked SplitStatus. It runs the folder split only once the form is first shown, then keeps the
 * message loop going until the form closes.
 */
namespace BrabeLor
{
    using System;
    using System.Windows.Forms;
    using PrinoVex.Gadgets;
    using Redemption;

    internal static class Program
    {
        /// <summary>BrabeLor.exe source.pst destinationFolder sizeLimitKB [ansi]</summary>
        [STAThread]
        private static void Main(string[] args)
        {
            // With fewer than three arguments, the usage box is the only output and nothing is
            // opened.
            if (args.Length < 3)
            {
                Util.ShowAlert("PrinoVex", "PrinoVex Split PST", "Usage: BrabeLor.exe <source.pst> <destination folder> <size limit in KB> [ansi]", Choice.OK, IconType.Information);
                return;
            }
            RDOSession session = new RDOSessionClass();
            RDOPstStore sourceStore = session.LogonPstStore(args[0]);
            SplitStatus splitStatus = new SplitStatus();
            splitStatus.Dock = DockStyle.Fill;
            Form form = new Form();
            form.Text = "PrinoVex Split PST";
            form.Width = 600;
            form.Controls.Add(splitStatus);
            SplitByFolder splitByFolder = new SplitByFolder(splitStatus);
            // Unicode unless a fourth argument is exactly "ansi" (the comparison is
            // case-sensitive), so "ANSI" still gives Unicode.
            bool isUnicode = !(args.Length > 3 && args[3] == "ansi");
            // Starting in Shown means the form and SplitStatus have window handles, which their
            // Invoke calls need. long.Parse throws FormatException on a non-numeric size.
            form.Shown += delegate { splitByFolder.splitByFolder(args[1], long.Parse(args[2]), isUnicode, sourceStore, session); };
            Application.Run(form);
        }
    }
}
