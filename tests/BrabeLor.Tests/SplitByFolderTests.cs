/*
 * Each test writes an XML source store to a temporary folder and runs SplitByFolder just as
 * Program does, but from the test thread. While the split runs, it closes any message boxes that
 * appear, and it waits for EnableHelpDelegate before inspecting anything. It then reopens the
 * created .pst files and the ComparePST.csv report, checking names, item counts, part contents and
 * status texts. Tests run one at a time because the attribute above disables parallel execution.
 */
using Xunit;

// m_siNumBusy is static: one split at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace BrabeLor.Tests
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Threading;
    using System.Windows.Forms;
    using Redemption;

    /// <summary>
    /// xUnit builds a new instance per test, so each test gets a fresh random folder, and Dispose
    /// deletes it with all its contents.
    /// </summary>
    public class SplitByFolderTests : IDisposable
    {
        /// <summary>
        /// {0} takes the Inbox items and {1} the items of its Sub folder.
        /// </summary>
        private const string InboxWithSub = "<folder name=\"Inbox\" type=\"0\">{0}<folder name=\"Sub\" type=\"0\">{1}</folder></folder>";

        private readonly string dir = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
        /// <summary>
        /// Forms already closed; the Add in Split makes each form get closed once, and Count is the
        /// number of alerts seen.
        /// </summary>
        private readonly HashSet<Form> alerts = new HashSet<Form>();

        public SplitByFolderTests()
        {
            Directory.CreateDirectory(this.dir);
        }

        public void Dispose()
        {
            Directory.Delete(this.dir, true);
        }

        [Fact]
        public void SplitsEachTopLevelFolderIntoAPstOfItsOwn()
        {
            // The root has 2 items, Inbox 12 and Sub 3, each 1 KB, under a 100 KB limit. The test
            // expects 10 of Inbox's 12 items in its PST, but all 3 in Sub.
            this.Split(Items(2) + string.Format(InboxWithSub, Items(12), Items(3)), 100);

            Assert.Equal(2, Folder(this.Read("PrinoVex_SplitPST_Source").IPMRootFolder, "Source").Items.Count);
            RDOFolder root = this.Read("PrinoVex_SplitPST_Inbox").IPMRootFolder;
            Assert.Equal(new[] { "Inbox" }, root.Folders.Cast<RDOFolder>().Select(f => f.Name));
            Assert.Equal(10, Folder(root, "Inbox").Items.Count);
            Assert.Equal(3, Folder(Folder(root, "Inbox"), "Sub").Items.Count);
        }

        [Fact]
        public void SpreadsAFolderOverTheLimitOverNumberedParts()
        {
            // Limit 10 KB. The Big folder holds a, b and c (4 KB each), huge (30 KB) and d (2 KB),
            // and its Sub holds e and f (4 KB each). Expected parts are a+b at 8 KB (adding c
            // would make 12), c+d+e at exactly 10 KB, and f alone. The test expects huge in no
            // part.
            this.Split("<folder name=\"Big\" type=\"0\">" + Item("a", 4) + Item("b", 4) + Item("c", 4) + Item("huge", 30) + Item("d", 2)
                + "<folder name=\"Sub\" type=\"0\">" + Item("e", 4) + Item("f", 4) + "</folder></folder>", 10);

            // For parts 1 to 3, lists Big's subjects and then those of its subfolders, in stored
            // order.
            string[][] parts = Enumerable.Range(1, 3).Select(n => this.Read("PrinoVex_SplitPST_Big_" + n).IPMRootFolder).Select(root => Folder(root, "Big"))
                .Select(big => this.Subjects(big).Concat(big.Folders.Cast<RDOFolder>().SelectMany(this.Subjects)).ToArray()).ToArray();
            Assert.Equal(new[] { "a", "b" }, parts[0]);
            Assert.Equal(new[] { "c", "d", "e" }, parts[1]);
            Assert.Equal(new[] { "f" }, parts[2]);
            Assert.False(File.Exists(Path.Combine(this.dir, "PrinoVex_SplitPST_Big_4.pst")));
            // Two alert windows were closed while this split ran.
            Assert.Equal(2, this.alerts.Count);
        }

        [Fact]
        public void WritesTheCompareReportIntoTheDestination()
        {
            this.Split(Items(2) + string.Format(InboxWithSub, Items(12), Items(3)), 100);

            Dictionary<string, string>[] rows = this.Report();
            Assert.Equal(3, rows.Length);
            // The root row's FolderPath is written "\RootFolder", while subfolder rows have the
            // "\\\" form.
            Assert.Equal(new[] { "RootFolder", "2", "2" }, Cells(rows, @"\RootFolder", "FolderName", "Source PST", "PrinoVex_SplitPST_Source"));
            // The empty cell is the DBNull of a column that does not apply to Inbox; the Inbox PST
            // column shows 10 against the source's 12.
            Assert.Equal(new[] { "Inbox", "12", "", "10" }, Cells(rows, @"\\\Inbox", "FolderName", "Source PST", "PrinoVex_SplitPST_Source", "PrinoVex_SplitPST_Inbox"));
            Assert.Equal(new[] { "Sub", "3", "3" }, Cells(rows, @"\\\Inbox\Sub", "FolderName", "Source PST", "PrinoVex_SplitPST_Inbox"));
        }

        [Fact]
        public void ShowsTheProgressInTheStatusWindow()
        {
            // One root folder with 3 items. After completion, the bar has reached 100 and been
            // hidden by HideProgressBar.
            SplitStatus status = this.Split(Items(3), 100);

            Assert.Equal(100, status.progressBar.Value);
            Assert.False(status.progressBar.Visible);
            Assert.Equal("PST: PrinoVex_SplitPST_Source.pst", status.pstLabel.Text);
            Assert.Equal("Folder: Source", status.folderNameLabel.Text);
            Assert.Equal("3 items of Source copied into PrinoVex_SplitPST_Source.pst", status.itemCountLabel.Text);
        }

        [Fact]
        public void CreatesAnsiStoresWhenAskedAndUnicodeOtherwise()
        {
            // The first, ANSI run takes the plain name; the second finds it taken and gets the
            // suffix 1.
            this.Split(Items(1), 100, false);
            this.Split(Items(1), 100);

            Assert.Contains("format=\"3\"", File.ReadAllText(Path.Combine(this.dir, "PrinoVex_SplitPST_Source.pst")));
            Assert.Contains("format=\"2\"", File.ReadAllText(Path.Combine(this.dir, "PrinoVex_SplitPST_Source1.pst")));
        }

        [Fact]
        public void NumbersTheNewPstsOfRepeatedRuns()
        {
            // Three runs into the same folder, with 1, 2 and 3 items; source.pst is rewritten each
            // time.
            for (int run = 0; run < 3; run++)
            {
                this.Split(Items(1 + run), 100);
            }

            // Ordinal order puts uppercase first, so "source.pst" comes last. Only one
            // ComparePST.csv remains, and the third run's store is the one named with suffix 2.
            Assert.Equal(new[] { "ComparePST.csv", "PrinoVex_SplitPST_Source.pst", "PrinoVex_SplitPST_Source1.pst", "PrinoVex_SplitPST_Source2.pst", "source.pst" },
                Directory.GetFiles(this.dir).Select(Path.GetFileName).OrderBy(f => f, StringComparer.Ordinal));
            Assert.Equal(1, Folder(this.Read("PrinoVex_SplitPST_Source").IPMRootFolder, "Source").Items.Count);
            Assert.Equal(3, Folder(this.Read("PrinoVex_SplitPST_Source2").IPMRootFolder, "Source").Items.Count);
        }

        [Fact]
        public void NamesPstsByTheRules()
        {
            // A taken part name falls back to Split_<folder>_<n>; "/" is invalid in a file name.
            File.WriteAllText(Path.Combine(this.dir, "PrinoVex_SplitPST_Big_1.pst"), "");
            // "A/B" needs its "/" replaced in the file name. Big's two 8 KB items total 16 KB,
            // over the 10 KB limit, so each lands in a part of its own.
            this.Split("<folder name=\"A/B\" type=\"0\">" + Items(1) + "</folder><folder name=\"Big\" type=\"0\">" + Item("a", 8) + Item("b", 8) + "</folder>", 10);

            Assert.Equal(1, Folder(this.Read("PrinoVex_SplitPST_A_B").IPMRootFolder, "A/B").Items.Count);
            Assert.Equal(new[] { "a" }, this.Subjects(Folder(this.Read("Split_Big_1").IPMRootFolder, "Big")));
            Assert.Equal(new[] { "b" }, this.Subjects(Folder(this.Read("PrinoVex_SplitPST_Big_2").IPMRootFolder, "Big")));
            // Big's report row shows 1 item under each of its two part columns.
            Assert.Equal(new[] { "1", "1" }, Cells(this.Report(), @"\\\Big", "Split_Big_1", "PrinoVex_SplitPST_Big_2"));
        }

        /// <summary>An item of kb KB exactly.</summary>
        private static string Item(string subject, int kb)
        {
            // Size equals character count because the text is ASCII: Item("a", 4) is 1 subject
            // char plus 4095 x's, 4096 in all. kb * 1024 must be at least the subject length.
            return "<item subject=\"" + subject + "\">" + new string('x', (kb * 1024) - subject.Length) + "</item>";
        }

        private static string Items(int count)
        {
            // Subjects m1 to mN, each item 1 KB.
            return string.Concat(Enumerable.Range(1, count).Select(n => Item("m" + n, 1)));
        }

        private static RDOFolder Folder(RDOFolder parent, string name)
        {
            // Single throws unless exactly one subfolder has that name.
            return parent.Folders.Cast<RDOFolder>().Single(f => f.Name == name);
        }

        private IEnumerable<string> Subjects(RDOFolder folder)
        {
            // Each item is saved to the same item.msg and reloaded to read its subject. The
            // indexer counts from 1, and ToList runs every read before the file is used again.
            string path = Path.Combine(this.dir, "item.msg");
            return Enumerable.Range(1, folder.Items.Count).Select(n =>
            {
                folder.Items[n].SaveAs(path, 3);
                return System.Xml.Linq.XElement.Load(path).Attribute("subject").Value;
            }).ToList();
        }

        private static string[] Cells(Dictionary<string, string>[] rows, string folderPath, params string[] columns)
        {
            // Single throws if the FolderPath row is absent or repeated, and a missing column
            // throws KeyNotFoundException.
            return columns.Select(column => rows.Single(row => row["FolderPath"] == folderPath)[column]).ToArray();
        }

        /// <summary>Splits a source store of that content as Program does, closing the alerts.</summary>
        private SplitStatus Split(string content, long sizeKB, bool isUnicode = true)
        {
            // The same path is reused by every call in a test, so each split overwrites the
            // previous source.
            string source = Path.Combine(this.dir, "source.pst");
            File.WriteAllText(source, "<store name=\"Source\" format=\"2\">" + content + "</store>");
            RDOSession session = new RDOSessionClass();
            SplitStatus status = new SplitStatus();
            SplitByFolder split = new SplitByFolder(status);
            ManualResetEvent done = new ManualResetEvent(false);
            // The test takes this event as the end of the split.
            split.EnableHelpDelegate += () => done.Set();
            split.splitByFolder(this.dir, sizeKB, isUnicode, session.LogonPstStore(source), session);
            // Polls every 100 ms. alerts.Add is false for forms already seen, so each open form
            // with a handle is closed once, on its own thread through Invoke.
            while (!done.WaitOne(100))
            {
                foreach (Form alert in Application.OpenForms.Cast<Form>().Where(f => f.IsHandleCreated && this.alerts.Add(f)).ToList())
                {
                    alert.Invoke(new Action(alert.Close));
                }
            }
            return status;
        }

        private RDOPstStore Read(string pstName)
        {
            string path = Path.Combine(this.dir, pstName + ".pst");
            // The path is the failure message, naming which expected PST is missing.
            Assert.True(File.Exists(path), path);
            // A fresh session per read keeps each store lookup separate.
            return new RDOSessionClass().LogonPstStore(path);
        }

        private Dictionary<string, string>[] Report()
        {
            string[][] lines = File.ReadAllLines(Path.Combine(this.dir, "ComparePST.csv")).Select(line => line.Split(',')).ToArray();
            return lines.Skip(1).Select(cells => lines[0].Zip(cells, (column, cell) => new { column, cell }).ToDictionary(c => c.column, c => c.cell)).ToArray();
        }
    }
}
