/*
 * Splits a Redemption PST store into new PST files by folder, and tracks per-folder item counts in
 * a DataTable for comparison. splitByFolder starts a dedicated thread that runs threadFolderFunc,
 * which stores the shared settings and calls startSplitByFolder. That method fills the compare
 * table and queues one pool job for the root's own items and one per top-level folder. It then
 * blocks until the static busy counter, set beforehand to that job count, is brought to zero by
 * the last job. Each threadFunc job copies its folder into one new PST, or, when the folder is
 * over the size limit, has splitFolder spread its mails over numbered parts that createPST and
 * findFolder build.
 */
namespace BrabeLor
{
    using Redemption;
    using System;
    using System.Collections;
    using System.Data;
    using System.IO;
    using System.Runtime.InteropServices;
    using System.Text.RegularExpressions;
    using System.Threading;
    using PrinoVex.Gadgets;
    using System.Windows.Forms;

    /// <summary>
    /// Splits a source store by top-level folder. Instance fields such as folderName, m_pstName
    /// and m_folderName are shared by all pool threads without a lock, so their values only
    /// reflect whichever thread wrote last. The compare table is changed under m_LockObject.
    /// </summary>
    internal class SplitByFolder
    {
        /// <summary>
        /// Format arguments for LogonPstStore. threadFunc and createPST pick one of the two from
        /// the Unicode setting whenever they create an output PST.
        /// </summary>
        private const int PstFormatUnicode = 2;
        private const int PstFormatAnsi = 3;
        /// <summary>
        /// Format argument for SaveAs and Import in the MSG round trip that splitFolder falls back
        /// to when a direct copy fails.
        /// </summary>
        private const int MsgFormat = 3;

        private string m_destFolderPath;
        /// <summary>
        /// Counts started jobs. Each threadFunc raises it with Interlocked.Increment before any
        /// copying, and updateLabels shows it as the folder number.
        /// </summary>
        private int m_iFoldCnt;
        private string m_folderName;
        private string m_pstName;
        private ArrayList m_subFolderList;
        private ArrayList m_pstList;
        private SplitStatus SplitStatusControl;
        private UtilFunctions m_UtilFunctionControl;
        /// <summary>
        /// Progress in whole percent that updateProgressBarValue hands to SplitStatus. Each job
        /// sets it from m_icnt, and the end of the run forces it to 100.
        /// </summary>
        private int m_percent;
        private int m_demoCnt;
        private object m_LockObject;
        /// <summary>
        /// Keyed on the FolderPath column. It has one row per source folder from
        /// InitialiseDatatable, a Source PST count column, and one int column added per output PST
        /// whose cells addCountInCompareTable fills.
        /// </summary>
        internal DataTable m_objCompareTable;
        /// <summary>
        /// Jobs still running. threadFolderFunc sets it to the number of jobs startSplitByFolder
        /// will queue, and each job decrements it in its finally block. Being static, it is a
        /// single counter for the whole process.
        /// </summary>
        private static int m_siNumBusy;
        /// <summary>
        /// The event startSplitByFolder waits on. The job that drops m_siNumBusy to zero sets it.
        /// </summary>
        private ManualResetEvent folderSingleEvent;
        public string sourcePstName;
        public string sourcePstPath;
        public long pstSize;
        public long folderSize;
        public long folderCounter;
        public string folderName;
        public string defaultStoreName;
        public string destFolderPath;
        public string pstName;
        public int percent;
        public bool deleteFlag;
        public string parentText;
        public string foldParentText;
        public bool m_bIsDemo;
        /// <summary>
        /// Size limit for each output PST. It is compared against byte sizes divided by 1024, so it
        /// is in units of 1024 bytes.
        /// </summary>
        public long m_lngSizeToSplit;
        public bool m_bIsUnicode;
        /// <summary>
        /// Finished-job count, raised with Interlocked.Increment. m_itotalNoFolders below is the
        /// total it is divided by for the progress percentage.
        /// </summary>
        public int m_icnt;
        public int m_itotalNoFolders;
        public int m_iyearCnt;
        public int m_itotalYearCnt;
        public int m_itotalSelFolderCount;
        public string singleThreadYearQuery;
        private int m_ItemCnt;
        public ArrayList subFolderList;
        public ArrayList pstList;

        public event PercentIncrement percentEvent;

        public event LabelUpdate labelEvent;

        public event OnHideProgressBar hideProgressBarEvent;

        public event UpdateItemCountByDate itemCntByDateEvent;

        public event EnableHelp EnableHelpDelegate;

        public event UpdateItemCount eUpdateItemCount;

        public delegate void EnableHelp();

        public delegate void LabelUpdate();

        public delegate void OnHideProgressBar();

        public delegate void PercentIncrement();

        public delegate void UpdateItemCount(long p_itemCount, string p_folderName, string p_pstName);

        public delegate void UpdateItemCountByDate(long itemCount, string folderName, string pstName);

        /// <summary>
        /// Wires each progress event to a handler that forwards to the SplitStatus control, so the
        /// worker code can raise them without a null check. EnableHelpDelegate is left unwired
        /// here, which is why threadFolderFunc checks it before calling.
        /// </summary>
        public SplitByFolder(SplitStatus f_splitStatusControl)
        {
            this.m_subFolderList = new ArrayList();
            this.m_pstList = new ArrayList();
            this.m_demoCnt = 1;
            this.m_LockObject = new object();
            this.m_objCompareTable = new DataTable();
            this.sourcePstName = "";
            this.sourcePstPath = "";
            this.folderName = "";
            this.defaultStoreName = "";
            this.destFolderPath = "";
            this.pstName = "";
            this.parentText = "";
            this.foldParentText = "";
            this.singleThreadYearQuery = "CreationTime";
            this.subFolderList = new ArrayList();
            this.pstList = new ArrayList();
            this.SplitStatusControl = f_splitStatusControl;
            this.m_UtilFunctionControl = new UtilFunctions();
            this.percentEvent += new PercentIncrement(this.updateProgressBarValue);
            this.labelEvent += new LabelUpdate(this.updateLabels);
            this.hideProgressBarEvent += new OnHideProgressBar(this.SplitByFolder_hideProgressBarEvent);

            this.itemCntByDateEvent += new UpdateItemCountByDate(this.incrementItemCountByDate);
            this.eUpdateItemCount += new UpdateItemCount(this.SplitByFolder_eUpdateItemCount);
        }

        private void SplitByFolder_eUpdateItemCount(long p_itemCount, string p_folderName, string p_pstName)
        {
            this.SplitStatusControl.UpdateItemCountEvent(p_itemCount, p_folderName, p_pstName);
        }

        public void incrementItemCountByDate(long itemCnt, string folderName, string pstName)
        {
            this.SplitStatusControl.UpdateItemCntByDate(itemCnt, folderName, pstName);
        }

        /// <summary>
        /// Gives SplitStatus the finished compare table together with a ComparePST.csv path inside
        /// the destination folder. A failure here is logged and does not stop the remaining
        /// completion steps in threadFolderFunc.
        /// </summary>
        private void SplitByFolder_hideProgressBarEvent()
        {
            try
            {
                this.SplitStatusControl.HideProgressBar(this.m_objCompareTable, this.destFolderPath + @"\ComparePST.csv");
            }
            catch (Exception exception)
            {
                Message.objLogFile.Error(DateTime.Now.ToString() + "SplitByFolder    ->  SplitByFolder_hideProgressBarEvent    ->  " + exception.StackTrace + System.Environment.NewLine + exception.Message);
            }
        }

        public void updateProgressBarValue()
        {
            try
            {
                // Takes the same lock that guards PST naming and creation in threadFunc and
                // createPST, so a progress update waits while another job is creating a PST.
                lock (this)
                {
                    this.SplitStatusControl.UpdateProgressBarValue(this.m_percent);
                }
            }
            catch (Exception exception)
            {
                Message.objLogFile.Error(DateTime.Now.ToString() + "SplitByFolder    ->  updateProgressBarValue    ->  " + exception.StackTrace + System.Environment.NewLine + exception.Message);
            }
        }

        public void updateLabels()
        {
            try
            {
                // Passes the current output PST name, the started-job count and the current folder
                // name for display.
                this.SplitStatusControl.UpdateLabelText(this.m_pstName, this.m_iFoldCnt, this.m_folderName);
            }
            catch (Exception exception)
            {
                Message.objLogFile.Error(DateTime.Now.ToString() + "SplitByFolder    ->  updateLabels    ->  " + exception.StackTrace + System.Environment.NewLine + exception.Message);
            }
        }

        #region SplitByFolderEveryThreadSepFile

        /// <summary>
        /// Packs the arguments into ThreadDataFol and starts a new thread on threadFolderFunc, so
        /// this call returns before any splitting has been done.
        /// </summary>
        internal void splitByFolder(string f_destPSTPath, long f_selSize, bool f_bIsUnicode, RDOPstStore f_objSourceStore, RDOSession f_rdoSession)
        {
            try
            {
                Message.objLogFile.Debug("splitByFolder");

                ThreadDataFol threadData = new ThreadDataFol(f_destPSTPath, f_selSize, f_bIsUnicode, f_objSourceStore, f_rdoSession);
                Thread thread = new Thread(new ParameterizedThreadStart(this.threadFolderFunc));
                thread.Start(threadData);
            }
            catch (Exception exception)
            {
                Message.objLogFile.Error(DateTime.Now.ToString() + "SplitByFolder--> threadFolderFunc" + exception.StackTrace
                  + System.Environment.NewLine + exception.Message);
            }
        }

        public void threadFolderFunc(object obj)
        {
            try
            {
                ThreadDataFol threadData = (ThreadDataFol)obj;
                Application.DoEvents();
                // The settings must be stored in fields before startSplitByFolder queues the first
                // job, because every pool job reads them from there.
                this.m_lngSizeToSplit = threadData.m_selSize;
                this.m_bIsUnicode = threadData.m_bIsUnicode;
                RDOPstStore objSourceStore = threadData.m_objSourceStore;
                // One job for the root folder's own items plus one per top-level folder, matching
                // what startSplitByFolder queues. With 4 top-level folders the counter starts at
                // 5, and the fifth job to finish signals the wait.
                m_siNumBusy = objSourceStore.IPMRootFolder.Folders.Count + 1; 
                this.destFolderPath = threadData.m_destPSTPath;
                Application.DoEvents();
                // Blocks until every job has finished, and only then releases the source store.
                this.startSplitByFolder(objSourceStore, objSourceStore.IPMRootFolder);

                if (objSourceStore != null)
                {
                    Marshal.ReleaseComObject(objSourceStore);
                }
            }
            catch (Exception exception)
            {
                Message.objLogFile.Error(DateTime.Now.ToString() + "SplitByFolder--> threadFolderFunc" + exception.StackTrace
                   + System.Environment.NewLine + exception.Message);
            }
            finally
            {
                // This runs even after an error, so in every case the bar reaches 100, SplitStatus
                // receives the compare table, the completion alert appears and help is re-enabled.
                Application.DoEvents();
                this.m_percent = 100;
                this.percentEvent();
                this.hideProgressBarEvent();
                Message.objLogFile.Debug("Split done.................." + DateTime.Now);
                Util.ShowAlert("PrinoVex", "PrinoVex Split PST", "The splitting process is completed.", Choice.OK, IconType.Information);
                if (this.EnableHelpDelegate != null)
                {
                    this.EnableHelpDelegate();
                }
            }
        }

        private void StartSplitFolder(string destPSTPath, long p_lngSize, bool p_bIsUnicode, RDOPstStore objSourceStore, RDOSession rDOSession)
        {
        }

        private void startSplitByFolder(RDOPstStore objSourceStore, RDOFolder startFolder)
        {
            try
            {
                Application.DoEvents();
                // Caps the process-wide thread pool at 10 worker and 10 I/O threads, so folder
                // jobs beyond that number wait in the queue.
                ThreadPool.SetMaxThreads(10, 10);
                // Total job count, used as the denominator for progress. It is the same count
                // threadFolderFunc put into m_siNumBusy.
                m_itotalNoFolders = startFolder.Folders.Count + 1;
                int Number = 0;
                this.folderSingleEvent = new ManualResetEvent(false);
                // The root job gets number 0, and each top-level folder takes the next number in
                // enumeration order.
                ThreadPoolData state = new ThreadPoolData(objSourceStore, startFolder, "", Number);
                Number++;

                // The table's rows and primary key must exist before any job is queued, because
                // jobs add columns and look rows up by key.
                InitialiseDatatable(objSourceStore.IPMRootFolder, m_objCompareTable);
                WaitCallback callBack = new WaitCallback(this.threadFunc);
                ThreadPool.QueueUserWorkItem(callBack, state);
                foreach (RDOFolder folder in startFolder.Folders)
                {

                    // A fresh event is assigned before each queue call. The job that ends the
                    // count sets whatever event the field holds at that moment. That is the last
                    // one assigned, since the count cannot reach zero before the last job has been
                    // queued.
                    this.folderSingleEvent = new ManualResetEvent(false);
                    state = new ThreadPoolData(objSourceStore, folder, "", Number);
                    Number++;
                    callBack = new WaitCallback(this.threadFunc);
                    ThreadPool.QueueUserWorkItem(callBack, state);
                    Application.DoEvents();
                }
                // Waits for all jobs. With no top-level folders, the root job alone brings the
                // count to zero.
                this.folderSingleEvent.WaitOne();
                if (objSourceStore != null)
                {
                    Marshal.ReleaseComObject(objSourceStore);
                }
                if (startFolder != null)
                {
                    Marshal.ReleaseComObject(startFolder);
                }
                Application.DoEvents();
                this.m_percent = 100;
                this.percentEvent();
                Application.DoEvents();
            }
            catch (Exception exception)
            {
                Message.objLogFile.Error(DateTime.Now.ToString() + "SplitByFolder    ->  startSplitByFolder    ->  " + exception.StackTrace + System.Environment.NewLine + exception.Message);
            }
        }

        /// <summary>
        /// One pool job names an output PST after its folder, creates it and copies into it. The
        /// root job copies only the root's loose items, a folder within the size limit is copied
        /// whole, and a larger folder goes to splitFolder for numbered parts. The job then updates
        /// progress and, in finally, releases its PST and counts down m_siNumBusy.
        /// </summary>
        public void threadFunc(object obj)
        {
            ThreadPoolData state = (ThreadPoolData)obj;
            RDOFolder folder = state.objFolder;
            RDOPstStore store = null;
            RDOSession session = null;
            // Read once into a local, so this job uses one limit throughout.
            long sizeLimit = this.m_lngSizeToSplit;
            long folderSize = 0L;
            try
            {

                int suffix;
                int itemCnt = 0;
                Application.DoEvents();
                // The shared field feeds only the item-count display; this job itself works from
                // the local folder variable.
                this.folderName = folder.Name;
                // The root job skips the size scan and keeps 0, since the root branch below does
                // not depend on it. folderSize is this job's own, so other threads cannot change it.
                if (!state.objSourceStore.IPMRootFolder.Name.Equals(folder.Name))
                {
                    folderSize = this.determineSize(folder);
                }
                // Converts bytes to the units of sizeLimit: a folder of 3,145,728 bytes becomes
                // 3072.
                folderSize /= 0x400L;
                this.folderCounter = folderSize;
                // Counted before the branch below, so a job that later fails still appears in the
                // label count.
                Interlocked.Increment(ref this.m_iFoldCnt);
                this.m_folderName = folder.Name;


                // Example: with a limit of 2048, a folder of 1500 goes into one PST here, and a
                // folder of 5000 takes the else-if branch below. A job is treated as the root job
                // when its folder's name equals the root folder's name.
                if (state.objSourceStore.IPMRootFolder.Name.Equals(folder.Name) || (folderSize <= sizeLimit))
                {
                    Application.DoEvents();
                    // The name is a fixed prefix plus the folder name. state.parentText keeps it
                    // as the base for the numbered retries below.
                    string defaultStoreName = "PrinoVex_SplitPST_" + folder.Name;
                    char[] invalidFileNameChars = Path.GetInvalidFileNameChars();
                    string invalidChars = Regex.Escape(new string(invalidFileNameChars));
                    // Characters that are invalid in file names become "_", so a folder such as
                    // "A/B" yields "PrinoVex_SplitPST_A_B".
                    defaultStoreName = Regex.Replace(defaultStoreName, "[" + invalidChars + "]", "_");
                    this.pstName = defaultStoreName;
                    state.parentText = defaultStoreName;
                    string pstPath = this.destFolderPath + @"\" + defaultStoreName + ".pst";
                    this.m_pstName = this.pstName + ".pst";
                    this.labelEvent();
                    Application.DoEvents();
                    FileInfo info = new FileInfo(pstPath);
                    // The existence check and the PST creation share a lock, so two threads cannot
                    // pick the same free name. Each try is the base name, state.parentText, plus
                    // its number: "X" becomes "X1", then "X2", and so on.
                    lock (this)
                    {
                        suffix = 1;
                        while (info.Exists)
                        {
                            defaultStoreName = state.parentText + suffix++.ToString();
                            pstPath = this.destFolderPath + @"\" + defaultStoreName + ".pst";
                            info = new FileInfo(pstPath);
                        }
                        if (this.m_bIsUnicode)
                        {
                            session = new RDOSessionClass();
                            store = session.LogonPstStore(pstPath, PstFormatUnicode, defaultStoreName, null, null);
                        }
                        else
                        {
                            session = new RDOSessionClass();
                            store = session.LogonPstStore(pstPath, PstFormatAnsi, defaultStoreName, null, null);

                        }
                    }
                 
                    // Each output PST gets its own int column in the compare table. DataTable is
                    // not thread-safe, so every change to it takes m_LockObject.
                    lock (this.m_LockObject)
                    {
                        this.m_objCompareTable.Columns.Add(defaultStoreName, typeof(int));
                    }
                    Application.DoEvents();
                    Application.DoEvents();
                    // Deletes any folders already present under the root of the newly logged-on
                    // PST, so the output holds only the copied content.
                    foreach (RDOFolder defaultFolder in store.IPMRootFolder.Folders)
                    {
                        defaultFolder.Delete();
                    }

                
                    // In demo mode, copyDemoItems copies at most 10 items per folder instead of a
                    // full copy.
                    if (Message.IsDemoVersion)
                    {
                        if (state.objSourceStore.IPMRootFolder.Name.Equals(folder.Name))
                        {
                                this.copyDemoItems(folder, store.IPMRootFolder, defaultStoreName, true);
                                lock (this.m_LockObject)
                                {
                                    // The root row records how many root items were copied, capped
                                    // at 10 as in copyDemoItems: 25 items record 10, and 7 items
                                    // record 7.
                                    DataRow rootRow = this.m_objCompareTable.Rows.Find(@"\RootFolder");
                                    if (rootRow != null)
                                    {
                                        if (folder.Items.Count < 10)
                                        {
                                            rootRow[defaultStoreName] = folder.Items.Count;
                                        }
                                        else
                                        {
                                            rootRow[defaultStoreName] = 10;
                                        }
                                    }
                                }
                        }
                        else
                        {
                            this.copyDemoItems(folder, store.IPMRootFolder, defaultStoreName, false);
                            // Counts are read from the new PST's own folders. Their keys still
                            // match the source rows, because addCountInCompareTable drops the
                            // store segment of each path.
                            this.addCountOfSubFolderForSingleCopy((RDOFolder2)store.IPMRootFolder, defaultStoreName);
                        }
                    }
                    else
                    {
                        #region
                        if (state.objSourceStore.IPMRootFolder.Name.Equals(folder.Name))
                        {
                            try
                            {
                                Application.DoEvents();
                                if (folder.Items.Count > 0)
                                {
                                    // Redemption item collections are 1-based, so the loop runs
                                    // from 1 to Count inclusive. A message that fails to copy is
                                    // logged and skipped, and the loop goes on with the next one.
                                    for (int i = 1; i <= folder.Items.Count; i++)
                                    {
                                        try
                                        {
                                            folder.Items[i].CopyTo(store.IPMRootFolder);
                                        }
                                        catch (Exception exception)
                                        {
                                            Message.objLogFile.Error(DateTime.Now.ToString() + "SplitByFolder  --> threadfunc" + exception.StackTrace
                                              + System.Environment.NewLine + exception.Message);
                                            continue;
                                        }
                                        Application.DoEvents();
                                        itemCnt++;
                                        this.folderName = folder.Name;
                                        // Reports the running count after each successful copy, so
                                        // messages skipped after a failure do not raise it.
                                        this.eUpdateItemCount(itemCnt, this.folderName, defaultStoreName + ".pst");
                                    }
                                }
                                // Records the number of root items that were copied: the new
                                // store's root maps to the \RootFolder row.
                                this.addCountInCompareTable((RDOFolder2)store.IPMRootFolder, defaultStoreName);
                            }
                            catch (Exception exception)
                            {
                                Message.objLogFile.Error(DateTime.Now.ToString() + "SplitByFolder  --> threadfunc" + exception.StackTrace
                                  + System.Environment.NewLine + exception.Message);
                            }
                           
                            
                        }
                        else
                        {
                            Application.DoEvents();
                            // Copies the whole folder into the new store's root in one call. The
                            // counts that follow are read from the source folder tree, under the
                            // new PST's column.
                            folder.CopyTo(store.IPMRootFolder);
                            this.addCountOfSubFolderForSingleCopy((RDOFolder2)folder, defaultStoreName);

                            // The items were already copied by CopyTo above. This loop only raises
                            // the item-count event once per item, so the display ends at the
                            // folder's item count.
                            if (folder.Items.Count > 0)
                            {
                                for (int i = 1; i <= folder.Items.Count; i++)
                                {
                                    Application.DoEvents();                                  
                                    itemCnt++;
                                    this.folderName = folder.Name;
                                    this.eUpdateItemCount(itemCnt, this.folderName, defaultStoreName + ".pst");
                                }
                            }

                            Marshal.ReleaseComObject(folder);

                            Marshal.ReleaseComObject(state.objFolder);
                        }
                        #endregion
                    }

                    this.subFolderList.Clear();
                }
                else if (!state.objSourceStore.IPMRootFolder.Name.Equals(folder.Name) && (folderSize > sizeLimit))
                {
                    // Same naming as the branch above, but here the name is only shown in the
                    // label. splitFolder names each numbered part itself through createPST.
                    Application.DoEvents();
                    string defaultStoreName = "PrinoVex_SplitPST_" + folder.Name;
                    char[] invalidFileNameChars = Path.GetInvalidFileNameChars();
                    string invalidChars = Regex.Escape(new string(invalidFileNameChars));
                    defaultStoreName = Regex.Replace(defaultStoreName, "[" + invalidChars + "]", "_");
                    this.pstName = defaultStoreName;
                    state.parentText = defaultStoreName;
                    this.m_pstName = this.pstName + ".pst";
                    this.labelEvent();
                    Application.DoEvents();
                    // A fresh split state for each oversized folder. splitFolder and its recursive
                    // calls keep the remaining space, the part number and the flags in it.
                    SplitFolderReturnData splitFolderReturnData = new SplitFolderReturnData(sizeLimit, 0, true, false, null);
                    // The result is null when the folder tree held no mails, since parts are only
                    // created at a folder's first mail.
                    CreatePstReturnData createPstReturnData = this.splitFolder(folder, sizeLimit, this.m_bIsUnicode, splitFolderReturnData, null);
                    // The last part is still open; it is released with session and store below.
                    if (createPstReturnData != null)
                    {
                        session = createPstReturnData.objRDOTempSession;
                        store = createPstReturnData.objDestFolderStore;
                    }
                    if (folder != null)
                    {
                        Marshal.ReleaseComObject(folder);
                    }
                    if (state.objFolder != null)
                    {
                        Marshal.ReleaseComObject(state.objFolder);
                    }
                }
                // Example: after 3 of 8 jobs finish, 3 / 8 * 100 = 37.5, which is stored as 37. A
                // job that throws before this point is counted down in finally but not counted
                // here.
                Interlocked.Increment(ref this.m_icnt);
                float percentDone = (float)this.m_icnt / this.m_itotalNoFolders * 100f;
                this.m_percent = (int)percentDone;
                Application.DoEvents();
                this.percentEvent();
                Application.DoEvents();
            }
            catch (Exception exception)
            {
                Message.objLogFile.Error(DateTime.Now.ToString() + "SplitByFolder    ->  threadFunc    ->  " + exception.StackTrace + System.Environment.NewLine + exception.Message);
            }
            finally
            {
                // This runs in finally, so a failed folder still releases its PST and counts down.
                // Otherwise the PST would stay open and the splitting thread would wait forever.
                if (session != null)
                {
                    Marshal.ReleaseComObject(session);
                }
                if (store != null)
                {
                    Marshal.ReleaseComObject(store  );
                }
                if (Interlocked.Decrement(ref m_siNumBusy) == 0)
                {
                    this.folderSingleEvent.Set();
                }
            }
        }

        #endregion

        /// <summary>
        /// Recursively sums item sizes in bytes over the folder and all its subfolders. Redemption
        /// collections are 1-based, so both loops run from 1 to Count inclusive.
        /// </summary>
        public long determineSize(RDOFolder folder)
        {
            long i;
            long size = 0L;
            Application.DoEvents();
            for (i = 1L; i <= folder.Items.Count; i++)
            {
                size += folder.Items[i].Size;
            }
            for (i = 1L; i <= folder.Folders.Count; i++)
            {
                size += this.determineSize(folder.Folders[i]);
            }
            this.pstSize += size;
            return size;
        }

        /// <summary>
        /// Recreates objFolder under objParentFolder with a matching folder type and copies its
        /// items, at most 10 when the demo flag is set. It then recurses into subfolders unless
        /// called for the root. Each copied item raises the item-count event for strPstName.
        /// </summary>
        private void copyDemoItems(RDOFolder objFolder, RDOFolder objParentFolder, string strPstName, bool bIsRootFolder)
        {
            try
            {
                RDOFolder destFolder = null;
                int itemCnt = 0;
                int folderType = 0;
                int num3 = 1;
                string strFolderName = "";
                // Maps the source folder's default item type to the type code passed to
                // Folders.Add. Any other value leaves the code at 0.
                if (objFolder.DefaultItemType == 2)
                {
                    folderType = 10;
                }
                if (objFolder.DefaultItemType == 3)
                {
                    folderType = 13;
                }
                if (objFolder.DefaultItemType == 4)
                {
                    folderType = 11;
                }
                if (objFolder.DefaultItemType == 5)
                {
                    folderType = 12;
                }
                if (objFolder.DefaultItemType == 1)
                {
                    folderType = 9;
                }
                if (objFolder.DefaultItemType == 0)
                {
                    folderType = 6;
                }
                try
                {
                    strFolderName = objFolder.Name;
                    // Folder names can carry %25 and %2F escapes. They are turned back into % and
                    // / before the folder is created.
                    strFolderName = strFolderName.Replace("%25", "%");
                    strFolderName = strFolderName.Replace("%2F", "/");
               
                    destFolder = objParentFolder.Folders.Add(strFolderName, folderType);
                }
                catch (Exception exception)
                {
                    // If creation fails, destFolder stays null. The first item copy then throws
                    // into the outer catch, which ends this folder and its subfolders.
                    Message.objLogFile.Error("Error in creating folder due to Special characters" + objFolder.Name);
                    Message.objLogFile.Error(DateTime.Now.ToString() + "SplitByFolder    ->  copyDemoItems    ->  " + exception.StackTrace + System.Environment.NewLine + exception.Message);
                }
                for (int i = 1; i <= objFolder.Items.Count; i++)
                {
                    // num3 starts at 1 and the loop breaks once it exceeds 10, so at most 10 items
                    // are copied: a folder of 25 items yields 10.
                    if (Message.IsDemoVersion && (num3 > 10))
                    {
                        break;
                    }
                    num3++;
                    itemCnt++;
                    objFolder.Items[i].CopyTo(destFolder);
                    this.eUpdateItemCount(itemCnt, objFolder.Name, strPstName + ".pst");
                }
                // The root call copies only the root's own items, because its subfolders are
                // handled by their own jobs.
                if ((objFolder.Folders.Count > 0) && !bIsRootFolder)
                {
                    foreach (RDOFolder subFolder in objFolder.Folders)
                    {
                        this.copyDemoItems(subFolder, destFolder, strPstName, bIsRootFolder);
                    }
                }
            }
            catch (Exception exception)
            {
                Message.objLogFile.Error(DateTime.Now.ToString() + "SplitByFolder    ->  copyDemoItems    ->  " + exception.StackTrace + System.Environment.NewLine + exception.Message);
            }
        }

        /// <summary>
        /// Records counts for objFolder and every folder beneath it, under the folderPSTName
        /// column.
        /// </summary>
        public void addCountOfSubFolderForSingleCopy(RDOFolder2 objFolder, string folderPSTName)
        {
            Application.DoEvents();
            this.addCountInCompareTable(objFolder, folderPSTName);
            foreach (RDOFolder2 folder in objFolder.Folders)
            {
                this.addCountInCompareTable(folder, folderPSTName);
                if (folder.Folders.Count > 0)
                {
                    this.addCountOfSubFolderForSingleCopy(folder, folderPSTName);
                }
            }
        }

        #region splitSelected

        /// <summary>
        /// Copies objFolder's mails into the current numbered part until the remaining space runs
        /// out, then closes that part and starts the next one. It then recurses into subfolders. It
        /// returns the part in use at the end, still open, so the caller can keep filling it or
        /// release it.
        /// </summary>
        private CreatePstReturnData splitFolder(RDOFolder objFolder, long p_lngSizeLimit, bool p_bIsUnicode, SplitFolderReturnData splitFolderReturnData, CreatePstReturnData createPstReturnData)
        {
            try
            {
                Application.DoEvents();
                RDOFolder2 destFolder = null;
                int itemCnt = 0;
                long i = 0L;
                long mailSize = 0L;
                int num4 = 1;
                Application.DoEvents();
                #region mails iterator
                if ((objFolder.Items.Count) != 0L)
                {

                    for (i = 1L; i <= objFolder.Items.Count; i++)
                    {
                         Application.DoEvents();
                        if (Message.IsDemoVersion && (num4 > 10))
                        {
                            break;
                        }
                        num4++;
                        // When flag is false, this folder has no destination folder yet. The first
                        // mail resolves one: it creates the next part when createNewPst is set, or
                        // otherwise finds or creates the matching path in the current part.
                        if (!splitFolderReturnData.flag)
                        {
                            Application.DoEvents();
                            splitFolderReturnData.flag = true;
                            if (splitFolderReturnData.createNewPst)
                            {
                                splitFolderReturnData.pstCnt += 1;
                            }
                            if (splitFolderReturnData.createNewPst)
                            {
                                createPstReturnData = this.createPST(objFolder, splitFolderReturnData.pstCnt, p_bIsUnicode, splitFolderReturnData.createNewPst);
                                splitFolderReturnData.folderPSTName = createPstReturnData.folderPSTName;
                                splitFolderReturnData.createNewPst = false;
                                destFolder = createPstReturnData.objDestFolder;
                            }
                            else
                            {
                                destFolder = (RDOFolder2)this.findFolder(createPstReturnData.objRDOTempSession, createPstReturnData.objDestFolderStore, (RDOFolder2)objFolder, createPstReturnData.objDestFolderStore.Name);
                            }
                        }
                        itemCnt++;
                        this.folderName = objFolder.Name;
                        // The count is reported before the size check, so mails later skipped as
                        // oversized still raise it.
                        this.eUpdateItemCount(itemCnt, this.folderName, createPstReturnData.folderPSTName);
                     
                        if (splitFolderReturnData.flag && splitFolderReturnData.createNewPst)
                        {
                            destFolder = (RDOFolder2)this.findFolder(createPstReturnData.objRDOTempSession, createPstReturnData.objDestFolderStore, (RDOFolder2)objFolder, createPstReturnData.objDestFolderStore.Name);
                        }
                        RDOMail objrdoMail = objFolder.Items[i];
                        mailSize = objrdoMail.Size;
                        // Mail size in units of 1024 bytes, matching the limit. The alert divides
                        // once more to report MB.
                        mailSize /= 0x400L;
                        Application.DoEvents();
                        // A mail larger than a whole part can never fit, so it is reported, logged
                        // and skipped without using any space. The lock serializes these alerts
                        // across jobs.
                        if (mailSize > p_lngSizeLimit)
                        {
                            lock (this)
                            {
                                string text = "Found Mail Size is " + (mailSize / 0x400L) + " MB.\nFolder Name is " + objFolder.Name + "\nWhich is more than the specified PST size.\nSplit PST will ignore this mail and will continue split.";
                                Util.ShowAlert("PrinoVex", "PrinoVex Split PST", text, Choice.OK, IconType.Error);
                                Message.objLogFile.Info(text);
                            }
                        }
                        else if (mailSize <= splitFolderReturnData.sizeLimit)
                        {
                            // Example with a limit of 1000: mails of 600 and 300 fit, leaving 400
                            // and then 100. A mail of 200 does not fit, so the else branch opens
                            // the next part and copies it there, leaving 800.
                            try
                            {
                                objrdoMail.CopyTo(destFolder);
                                
                            }
                            catch
                            {
                                // When a direct CopyTo fails, the message is round-tripped through
                                // a temporary MSG file under a Temp folder of this thread's own.
                                try
                                {
                                    string strOutputMsg = Application.StartupPath + "\\Temp" + Thread.CurrentThread.ManagedThreadId;
                                    System.IO.Directory.CreateDirectory(strOutputMsg);
                                    strOutputMsg = strOutputMsg + "\\import.msg";
                                    objrdoMail.SaveAs(strOutputMsg, MsgFormat);

                                    // The fallback creates an empty item of the destination
                                    // folder's default type, imports the MSG into it and saves it.
                                    // It then removes the file and the per-thread directory.
                                    RDOMail objMail = destFolder.Items.Add(destFolder.DefaultItemType);

                                    objMail.Import(strOutputMsg, MsgFormat);
                                    objMail.Save();

                                    FileInfo f = new FileInfo(strOutputMsg);
                                    if (f.Exists)
                                    {
                                        f.Delete();
                                    }

                                    strOutputMsg = Application.StartupPath + "\\Temp" + Thread.CurrentThread.ManagedThreadId;
                                    System.IO.Directory.Delete(strOutputMsg);

                                }
                                catch (Exception e)
                                {
                                    Message.objLogFile.Error(DateTime.Now.ToString() + "SplitByFolder    ->  splitFolder    ->  " + e.StackTrace + System.Environment.NewLine + e.Message);
                                }
                            }
                            if (objrdoMail != null)
                            {
                                Marshal.ReleaseComObject(objrdoMail);
                            }
                            // Space is charged only in this branch, whether the direct copy or the
                            // MSG fallback ran.
                            splitFolderReturnData.sizeLimit -= mailSize;
                        }
                        else
                        {
                            //new pst should be created
                            Application.DoEvents();
                            // Records how many items the full part holds for this folder, before
                            // that part is released.
                            this.addCountInCompareTable(destFolder, splitFolderReturnData.folderPSTName);
                            // The finished part is released before the next one is opened.
                            Marshal.ReleaseComObject(createPstReturnData.objRDOTempSession);
                            Marshal.ReleaseComObject(createPstReturnData.objDestFolderStore);
                            // Starts part pstCnt + 1 with the full limit. Passing true for
                            // createNewPst makes createPST check the file name and add a compare
                            // column.
                            splitFolderReturnData.sizeLimit = p_lngSizeLimit;
                            splitFolderReturnData.flag = true;
                            splitFolderReturnData.pstCnt += 1;
                            createPstReturnData = this.createPST(objFolder, splitFolderReturnData.pstCnt, p_bIsUnicode, true);
                            splitFolderReturnData.createNewPst = false;
                            splitFolderReturnData.folderPSTName = createPstReturnData.folderPSTName;
                            destFolder = createPstReturnData.objDestFolder;
                            Application.DoEvents();
                            if (mailSize <= splitFolderReturnData.sizeLimit)
                            {
                                objFolder.Items[i].CopyTo(destFolder);
                                splitFolderReturnData.sizeLimit -= mailSize;
                            }
                        }
                    }
                }
                #endregion
                // Records the final count for this folder in the PST it ended in. destFolder is null
                // when the folder had no items, and addCountInCompareTable ignores null.
                this.addCountInCompareTable(destFolder, splitFolderReturnData.folderPSTName);
                // Each subfolder is handed splitFolderReturnData and the current part. flag is
                // cleared so that the subfolder's first mail resolves its own destination folder.
                if (objFolder.Folders.Count > 0)
                {
                    foreach (RDOFolder subFolder in objFolder.Folders)
                    {
                        Application.DoEvents();
                        splitFolderReturnData.flag = false;                       
                        // The returned part replaces createPstReturnData, so the next subfolder
                        // continues in whatever part the previous one ended in.
                        createPstReturnData = this.splitFolder(subFolder, p_lngSizeLimit, p_bIsUnicode, splitFolderReturnData, createPstReturnData);
                        
                        if (subFolder != null )
                        {
                            Marshal.ReleaseComObject(subFolder);
                        }
                    }
                  
                    if (objFolder != null)
                    {
                        Marshal.ReleaseComObject(objFolder);
                    }
                }
                if (objFolder != null)
                {
                    Marshal.ReleaseComObject(objFolder);
                }
               
                if (destFolder != null)
                {
                    Marshal.ReleaseComObject(destFolder);
                }
            }
            catch (Exception exception)
            {
                Message.objLogFile.Error(DateTime.Now.ToString() + "SplitByFolder    ->  splitFolder    ->  " + exception.StackTrace + System.Environment.NewLine + exception.Message);
            }
            // On an exception, returns the last part that was assigned before it.
            return createPstReturnData;
        }

        /// <summary>
        /// Builds the compare-table key from the folder's path and writes the folder's current item
        /// count into the folderPSTName column of that row. A path with no matching row is ignored.
        /// </summary>
        public void addCountInCompareTable(RDOFolder2 objfolder, string folderPSTName)
        {
            try
            {
                if (objfolder != null)
                {
                    Application.DoEvents();
                    string folderPath = objfolder.FolderPath;
                    // Example: \\Store\Inbox\Sub trims to Store\Inbox\Sub. Dropping the store
                    // segment gives \Inbox\Sub, and adding two backslashes gives \\\Inbox\Sub. It
                    // then loses its last segment and gets Name back, giving \\\Inbox\Sub. Because
                    // the store segment is dropped, source and output folders share a key.
                    folderPath = folderPath.TrimStart(new char[] { '\\' });
                    if (folderPath.IndexOf('\\') > 0)
                    {
                        folderPath = folderPath.Substring(folderPath.IndexOf('\\'));
                        folderPath = "\\\\" + folderPath;
                        folderPath = folderPath.Substring(0, folderPath.LastIndexOf("\\"));
                        folderPath += @"\" + objfolder.Name;

                    }
                    else
                    {
                        // A folder at the store root has no backslash in its trimmed path, so it
                        // maps to the root row.
                        folderPath = @"\RootFolder";
                    }
                    if (folderPath != string.Empty)
                    {
                        // The verbatim strings match the two-character text backslash-n, not a
                        // line break, and commas become underscores. addCompareTableColumns
                        // applies the same replacements, so the keys stay equal.
                        if (folderPath.Contains(@"\n"))
                        {
                            folderPath = folderPath.Replace(@"\n", "_");
                        }
                        if (folderPath.Contains(","))
                        {
                            folderPath = folderPath.Replace(",", "_");
                        }
                        if (folderPath.Contains(@"\r\n"))
                        {
                            folderPath = folderPath.Replace(@"\r\n", "_");
                        }
                    }

                    lock (this.m_LockObject)
                    {
                        // Rows.Find works through the FolderPath primary key that
                        // InitialiseDatatable sets.
                        DataRow row = this.m_objCompareTable.Rows.Find(folderPath);
                        if (row != null)
                        {
                            row[folderPSTName] = objfolder.Items.Count;
                        }
                    }
                }
            }
            catch (Exception exception)
            {
                Message.objLogFile.Error(DateTime.Now.ToString() + "SplitByFolder    ->  addCountInCompareTable    ->  " + exception.StackTrace + System.Environment.NewLine + exception.Message);
            }
        }

        /// <summary>
        /// Opens a new numbered output PST named after the source folder's top-level folder, adds
        /// its compare column when it is a new part, and resolves the destination folder for
        /// objFolder inside it. Returns null if any step throws.
        /// </summary>
        public CreatePstReturnData createPST(RDOFolder objFolder, int p_iPSTCnt, bool p_bIsUnicode, bool createNewPst)
        {
            CreatePstReturnData ret_val = null;
            try
            {
                Application.DoEvents();
                RDOSession rdoSession = null;
                RDOPstStore store = null;
                RDOFolder2 destFolder = null;
                string topFolderName = objFolder.FolderPath;
                topFolderName = topFolderName.TrimStart(new char[] { '\\' });
                // Example: \\Store\Inbox\Sub trims to Store\Inbox\Sub. Dropping the store segment
                // gives Inbox\Sub, and keeping the first segment gives Inbox. Part 2 is then named
                // with the prefix, Inbox and _2.
                topFolderName = topFolderName.Substring(topFolderName.IndexOf('\\') + 1);
                if (topFolderName.IndexOf('\\') > 0)
                {
                    topFolderName = topFolderName.Substring(0, topFolderName.IndexOf('\\'));
                }
                string storeName = "PrinoVex_SplitPST_" + topFolderName + "_" + p_iPSTCnt.ToString();
                string defaultStoreName = storeName;
                string path = this.destFolderPath + @"\" + storeName + ".pst";
                FileInfo info = new FileInfo(path);
                // This is the same lock that threadFunc uses for PST creation, so name checks and
                // logons from all jobs run one at a time.
                lock (this)
                {
                    int suffix = 1;
                    // When the name is taken, the fallback is "Split_<folder>_<n>", with n
                    // counting up from 1, rather than another PrinoVex prefix.
                    if (createNewPst)
                    {
                        while (info.Exists)
                        {
                            storeName = "Split_" + topFolderName + "_" + suffix++.ToString();
                            path = this.destFolderPath + @"\" + storeName + ".pst";
                            info = new FileInfo(path);
                        }
                    }
                    if (p_bIsUnicode)
                    {
                        rdoSession = new RDOSessionClass();
                        store = rdoSession.LogonPstStore(path, PstFormatUnicode, storeName, null, null);
                    }
                    else
                    {
                        rdoSession = new RDOSessionClass();
                        store = rdoSession.LogonPstStore(path, PstFormatAnsi, storeName, null, null);
                    }
                }
                // Adds a compare column only for parts that were newly named. This must use the
                // final name storeName, because addCountInCompareTable writes to that column.
                if (createNewPst)
                {
                    lock (this.m_LockObject)
                    {
                        this.m_objCompareTable.Columns.Add(storeName, typeof(int));
                    }
                }
                Application.DoEvents();
                // ret_val is handed defaultStoreName, the unsuffixed name, and storeName, the
                // actual file name, which it keeps as folderPSTName.
                destFolder = (RDOFolder2)this.findFolder(rdoSession, store, (RDOFolder2)objFolder, storeName);
                ret_val = new CreatePstReturnData(rdoSession, store, defaultStoreName, destFolder, storeName);
            }
            catch (Exception exception)
            {
                Message.objLogFile.Error(DateTime.Now.ToString() + "SplitByFolder    ->  createPST    ->  " + exception.StackTrace + System.Environment.NewLine + exception.Message);
            }
            return ret_val;
        }

        /// <summary>
        /// Maps the source folder's path into the destination store by replacing the store segment
        /// with destStoreName. It then walks the path segment by segment, opening each level by
        /// path and creating any missing level under the previous one. Returns the deepest folder
        /// reached, or null.
        /// </summary>
        internal RDOFolder findFolder(RDOSession rdoSession, RDOPstStore destStore, RDOFolder2 rdoSourceFolder, string destStoreName)
        {
            RDOFolder folder = null;
            RDOFolder parentFolder = null;
            try
            {
                Application.DoEvents();
                string path = @"\\";
                string destPath = rdoSourceFolder.FolderPath;
                destPath = destPath.TrimStart(new char[] { '\\' });
                // Example: source \\Src\Inbox\Sub with destStoreName P becomes P\Inbox\Sub, and
                // the loop tries \\P\, \\P\Inbox\ and \\P\Inbox\Sub\ in turn. A source at the
                // store root maps to P alone.
                if (destPath.IndexOf('\\') < 0)
                {
                    destPath = destStoreName;
                }
                else
                {
                    destPath = destPath.Substring(destPath.IndexOf('\\'));
                    destPath = destStoreName + destPath;
                }
                string[] segments = destPath.Split(new char[] { '\\' });
                for (int i = 0; i < segments.Length; i++)
                {
                    Application.DoEvents();
                    folder = null;
                    path = path + segments[i] + @"\";
                    try
                    {
                        path = path.Replace("%25", "%");
                        path = path.Replace("%2F", "/");
                        folder = rdoSession.GetFolderFromPath(path);
                    }
                    catch
                    {
                        // When the store segment itself cannot be opened by path, the store's IPM
                        // root stands in for it. A failure at a deeper level leaves folder null,
                        // so that level is created below.
                        if (i == 0)
                        {
                            parentFolder = destStore.IPMRootFolder;
                            folder = parentFolder;
                          
                        }
                    }
                    if (folder == null)
                    {
                        // Every missing level, intermediate ones included, gets the type code
                        // chosen from the source folder's default item type. For other types the
                        // folder is added without a type, with %2F, %25 and %5C decoded in the
                        // name.
                        switch (rdoSourceFolder.DefaultItemType)
                        {
                            case 1:
                                folder = parentFolder.Folders.Add(segments[i], 9);
                                break;

                            case 2:
                                folder = parentFolder.Folders.Add(segments[i], 10);
                                break;

                            case 3:
                                folder = parentFolder.Folders.Add(segments[i], 13);
                                break;
                            default:
                                string folderName = segments[i].Replace("%2F", "/");
                                folderName = folderName.Replace("%25", "%");
                                folderName = folderName.Replace("%5C", @"\");

                                try
                                {
                                    folder = parentFolder.Folders.Add(folderName, null);
                                }
                                catch (Exception exception)
                                {
                                    Message.objLogFile.Error(DateTime.Now.ToString() + "SplitByFolder    ->  findFolder    ->  " + exception.StackTrace + System.Environment.NewLine + exception.Message);
                                }
                                break;
                        }
                    }
                    // When a level could not be created, the previous folder stays the parent for
                    // the next segment.
                    if (folder != null)
                    {
                        parentFolder = folder;
                    }
                }
            }
            catch (Exception exception)
            {
                Message.objLogFile.Error(DateTime.Now.ToString() + "SplitByFolder    ->  findFolder    ->  " + exception.StackTrace + System.Environment.NewLine + exception.Message);
            }
            return folder;
        }

        #endregion

        #region initCompTab, addCompTabCol

        /// <summary>
        /// Defines the fixed columns and adds the root row, keyed \RootFolder, with the root's item
        /// count. It then sets FolderPath as the primary key so Rows.Find works, and adds a row for
        /// each folder beneath the root.
        /// </summary>
        public void InitialiseDatatable(RDOFolder rootFolder, DataTable compareTable)
        {
            try
            {
                Application.DoEvents();
                compareTable.Columns.Add("FolderName", typeof(string));
                compareTable.Columns.Add("FolderPath", typeof(string));
                compareTable.Columns.Add("Source PST", typeof(int));
                compareTable.Rows.Add(new object[] { "RootFolder", @"\RootFolder", rootFolder.Items.Count });
                DataColumn[] columns = new DataColumn[1];
                // Column 1 is FolderPath.
                columns[0] = compareTable.Columns[1];
                compareTable.PrimaryKey = columns;
                Application.DoEvents();
                this.addCompareTableColumns(rootFolder, ref compareTable);
            }
            catch (Exception exception)
            {
                Message.objLogFile.Error(DateTime.Now.ToString() + "SplitByFolder    ->  InitialiseDatatable    ->  " + exception.StackTrace + System.Environment.NewLine + exception.Message);
            }
        }

        /// <summary>
        /// Adds one row per folder below f_objFolder, depth first, holding its cleaned name, its
        /// path key and its source item count. Keys are built as in addCountInCompareTable, so
        /// those lookups find these rows.
        /// </summary>
        private void addCompareTableColumns(RDOFolder f_objFolder, ref DataTable compareTable)
        {
            try
            {
                string name;
                foreach (RDOFolder folder in f_objFolder.Folders)
                {
                    try
                    {
                        Application.DoEvents();
                        string folderPath = folder.FolderPath;
                        folderPath = folderPath.TrimStart(new char[] { '\\' });
                        name = folder.Name;
                        folderPath = folderPath.Substring(folderPath.IndexOf('\\'));
                        folderPath = "\\\\" + folderPath;
                        folderPath = folderPath.Substring(0, folderPath.LastIndexOf("\\"));
                        folderPath += @"\" + folder.Name;
                        if (name != string.Empty)
                        {
                            if (name.Contains(@"\n"))
                            {
                                name = name.Replace(@"\n", "_");
                            }
                            if (name.Contains(","))
                            {
                                name = name.Replace(",", "_");
                            }
                            if (name.Contains(@"\r\n"))
                            {
                                name = name.Replace(@"\r\n", "_");
                            }
                        }
                        if (folderPath != string.Empty)
                        {
                            if (folderPath.Contains(@"\n"))
                            {
                                folderPath = folderPath.Replace(@"\n", "_");
                            }
                            if (folderPath.Contains(","))
                            {
                                folderPath = folderPath.Replace(",", "_");
                            }
                            if (folderPath.Contains(@"\r\n"))
                            {
                                folderPath = folderPath.Replace(@"\r\n", "_");
                            }
                        }
                        Application.DoEvents();
                        // A duplicate key violates the primary key and throws. The catch below
                        // logs it, and the walk goes on into that folder's subfolders.
                        compareTable.Rows.Add(new object[] { name, folderPath, folder.Items.Count });
                    }
                    catch (Exception exception)
                    {
                        Message.objLogFile.Error(DateTime.Now.ToString() + "SplitByFolder    ->  addCompareTableColumns    ->  " + exception.StackTrace + System.Environment.NewLine + exception.Message);
                    }
                    if (folder.Folders.Count > 0)
                    {
                        this.addCompareTableColumns(folder, ref compareTable);
                        if (folder != null)
                        {
                            Marshal.ReleaseComObject(folder);
                        }
                    }
                }
            }
            catch (Exception exception)
            {
                Message.objLogFile.Error(DateTime.Now.ToString() + "SplitByFolder    ->  addCompareTableColumns    ->  " + exception.StackTrace + System.Environment.NewLine + exception.Message);
            }
        }

        #endregion


    }
}
