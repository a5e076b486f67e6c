/*
 * Plain holder classes whose public fields carry state between the split's steps: the destination,
 * size limit, format flag, source store and session for one run; one folder work item; a newly
 * opened PST with its folder and name; and counters and flags for recursion. Constructors do
 * nothing but assign fields. Being classes, they are passed by reference, so a change made through
 * one holder is seen by every other holder of it.
 */
namespace BrabeLor
{
    using Redemption;

    /// <summary>What splitByFolder hands to threadFolderFunc.</summary>
    internal class ThreadDataFol
    {
        /// <summary>
        /// Destination given for the new PSTs.
        /// </summary>
        public string m_destPSTPath;
        /// <summary>
        /// Size limit as handed in; the test helper passes it in KB.
        /// </summary>
        public long m_selSize;
        /// <summary>
        /// Chooses between Unicode and ANSI formats for created stores.
        /// </summary>
        public bool m_bIsUnicode;
        public RDOPstStore m_objSourceStore;
        public RDOSession m_rdoSession;

        /// <summary>
        /// Stores each argument as given, with no null or range checks.
        /// </summary>
        public ThreadDataFol(string destPSTPath, long selSize, bool isUnicode, RDOPstStore sourceStore, RDOSession session)
        {
            this.m_destPSTPath = destPSTPath;
            this.m_selSize = selSize;
            this.m_bIsUnicode = isUnicode;
            this.m_objSourceStore = sourceStore;
            this.m_rdoSession = session;
        }
    }

    /// <summary>One work item of threadFunc: a top-level folder, or the root for its own items.</summary>
    internal class ThreadPoolData
    {
        public RDOPstStore objSourceStore;
        public RDOFolder objFolder;
        public string parentText;

        /// <summary>
        /// Assigns the store, folder and parent text.
        /// </summary>
        public ThreadPoolData(RDOPstStore sourceStore, RDOFolder folder, string parentText, int number)
        {
            this.objSourceStore = sourceStore;
            this.objFolder = folder;
            this.parentText = parentText;
        }
    }

    /// <summary>The PST that createPST opened; folderPSTName is its final name and compare column.</summary>
    internal class CreatePstReturnData
    {
        /// <summary>
        /// Session under which the destination PST was opened.
        /// </summary>
        public RDOSession objRDOTempSession;
        public RDOPstStore objDestFolderStore;
        public RDOFolder2 objDestFolder;
        public string folderPSTName;

        /// <summary>
        /// Assigns the session, store, destination folder and name.
        /// </summary>
        public CreatePstReturnData(RDOSession session, RDOPstStore store, string defaultStoreName, RDOFolder2 destFolder, string folderPSTName)
        {
            this.objRDOTempSession = session;
            this.objDestFolderStore = store;
            this.objDestFolder = destFolder;
            this.folderPSTName = folderPSTName;
        }
    }

    /// <summary>The state that splitFolder carries across its recursion.</summary>
    internal class SplitFolderReturnData
    {
        public long sizeLimit;
        public int pstCnt;
        public bool createNewPst;
        public bool flag;
        public string folderPSTName;

        /// <summary>
        /// A recursion that holds this object and changes its fields leaves those changes visible
        /// to its caller, because the instance is shared.
        /// </summary>
        public SplitFolderReturnData(long sizeLimit, int pstCnt, bool createNewPst, bool flag, string folderPSTName)
        {
            this.sizeLimit = sizeLimit;
            this.pstCnt = pstCnt;
            this.createNewPst = createNewPst;
            this.flag = flag;
            this.folderPSTName = folderPSTName;
        }
    }
}
