/*
 * Drives the main converter window. Page 1 collects files and folders into inputList.
 * FillDataforTab2 then runs as a BackgroundWorker DoWork handler and scans them into nodeTree,
 * which page 2's outline shows. GetSelectedItems turns the ticked nodes into aligned lists for
 * export, and page 4 shows per-file counts, progress and the closing alerts. Worker code hands
 * text to the UI by writing a shared field and posting a main-thread call that copies it into a
 * control. Each add to a node list and each outline reload happens under a lock on nodeTree.
 * ViewDidLoad reads the edition from a config file in the user's home folder and binds the tables.
 */
using System;
using Foundation;
using AppKit;
using System.IO;
using System.Collections.Generic;


namespace EvernoteConverter
{
    /// <summary>
    /// Main Window Controller
    /// </summary>
    public partial class ViewController : NSViewController
    {
        // Page 1 list: files as they are, folders with a "_D" suffix (see Tab1AddFolderClick).
        public List<string> inputList = new List<string>();
        // The ticked files that GetSelectedItems collects, their folder paths and their formats
        // (1 enex, 2 html, 3 mht).
        public List<string> inputListFin = new List<string>();
        /// <summary>
        /// FillDataforTab2 clears this list at the start of each scan and appends the path of each
        /// accepted single file, so those paths are already in it before GetSelectedItems appends
        /// more.
        /// </summary>
        public List<string> inputListFinRoot = new List<string>();
        public List<int> inputListType = new List<int>();
        public List<string> inputOSTFilesList = new List<string>();
        public List<string> inputOLMFilesRootList = new List<string>();
        // The pages of the file being exported (ParseEnexFile fills it for an enex file).
        public List<string> srcResourceFiles = new List<string>();
        /// <summary>
        /// Root of the page 2 tree. GetSelectedItems recognises it by the name "Root". It is built
        /// with 101 in the place where FillDataforTab2 passes a node's own number, which is also
        /// the folderIndex value that top-level nodes get as their parent number. Locking this
        /// object guards the node lists between the scan thread and the main thread.
        /// </summary>
        public Node nodeTree = new Node("Root", "Root", " ", 101, 0, 1, 0);

        /// <summary>
        /// Page 1 and page 4 tables read their rows from these objects. ViewDidLoad binds them, and
        /// UpdateExportStatus rebinds page 4 after refilling its rows.
        /// </summary>
        public Tab1DataSource Tab1DataSourceObj = new Tab1DataSource();
        public Tab4DataSource Tab4DataSourceObj = new Tab4DataSource();

        // Per exported file, at index iFileCount.
        public List<int> TotNotesCountList = new List<int>();
        public List<int> ToAttCountList = new List<int>();
        public List<string> ExportedStatusList = new List<string>();
        public List<string> FileConversionFlag = new List<string>();
        public List<int> TotFilesCountList = new List<int>();
        public List<int> TotContactCountList = new List<int>();
        public List<int> TotCalendarCountList = new List<int>();
        public List<int> TotOtherCountList = new List<int>();
        public List<int> TotExportedCountList = new List<int>();
        public List<int> TotXMLFilesInOLMCountList = new List<int>();
        /// <summary>
        /// FillDataforTab2 clears TotFolderCountList and TotXMLFilesInOLMCountList at each scan and
        /// adds a 1 to TotFolderCountList for each single file. ThreadInitializaion clears most of
        /// the other per-file lists before an export.
        /// </summary>
        public List<int> TotFolderCountList = new List<int>();

        /// <summary>
        /// iFileCount is what page 4's file counter shows, and iFileCountForDispaly is how many
        /// rows UpdateExportStatus builds. ThreadInitializaion sets both back to 0.
        /// </summary>
        public int iFileCount = 0;
        public int iFileCountForDispaly = 0;
        /// <summary>
        /// FillDataforTab2 adds one for each accepted file, in folders and alone. A count of 0
        /// after the scan makes it return 2.
        /// </summary>
        public int iTotFilesSelected = 0;
        public int iTotFilesConverted = 0;
        public int iTotFoldersCountInOST = 0;
        public int iAttCountsG = 0;
        /// <summary>
        /// Export format code set by GetSelectedExportType from the popup. GetExportTypeString maps
        /// it back to a name.
        /// </summary>
        public int iExportType = 0;
        public int iFileParseFlag = 0;
        public int iStopFlagKey = 0;
        /// <summary>
        /// Set to 1 to stop the scan. FillDataforTab2 checks it before each input entry and before
        /// each file inside a folder. Tab2UIStatusUpdatePostOLMScan then reports the scan as
        /// aborted.
        /// </summary>
        public int Tab2StopFlag = 0;
        /// <summary>
        /// When true, OnExportComplete shows the aborted alert and stop icon instead of the
        /// completion alert.
        /// </summary>
        public bool StopFlag = false;
        public bool AdvSetCheck1Flag = false;
        public bool AdvSetCheck2Flag = false;
        public bool AdvSetCheck3Flag = false;
        public string AdvSetCheck3FlagText = "";
        /// <summary>
        /// Values copied into Tab4ProgressBar by UpdateProgressBar and
        /// UpdateIntermediateProgressBar. The export-end methods set the bar to 100 directly.
        /// </summary>
        public double FileProgress = 0;
        public double ProgressValue = 0;
        public double IntermediateProgress = 0;

        /// <summary>
        /// "1" selects the demo edition and "2" the standard one. ViewDidLoad overwrites this
        /// default from the config file.
        /// </summary>
        public string strProductType = "1";
        public string strEmail = "";
        public string strExpString = "";
        /// <summary>
        /// strDestFilePath is named in the final alerts. strDestFilePathForDisplay is opened after
        /// them. strDestFilePathTab3 is opened with the open command only at the end of
        /// OnExportCompleteInCaseOfError.
        /// </summary>
        public string strDestFilePath = "";
        public string strDestFilePathTab3 = "";
        public string strDestFilePathForDisplay = "";
        /// <summary>
        /// Text handed from worker code to labels. The thread sets a field, then posts the matching
        /// update method, which reads the field only when it runs on the main thread. A later write
        /// before that point replaces the value that gets shown.
        /// </summary>
        public string Tab2StatusUpdateStr = "";
        public string Tab4FilesCountStatusUpdateStr = "";
        public string Tab4FileStatusUpdateStr = "";
        public string Tab4EmailStatusUpdateStr = "";

        /// <summary>
        /// Built in ViewDidLoad from the user's home folder, Constants.PRODUCTNAMEDIR and
        /// Constants.CONFIGFILE, each joined with '/'.
        /// </summary>
        String strConfigBasePath;
        String CONFIGFILEPATH;
        String CONFIGFILENAMEWITHPATH;

        // Called when created from unmanaged code
        public ViewController(IntPtr handle) : base(handle)
        {
        }

        public override void ViewDidLoad()
        {
            base.ViewDidLoad();

            try
            {
                strConfigBasePath = System.Environment.GetFolderPath(Environment.SpecialFolder.UserProfile);
                CONFIGFILEPATH = strConfigBasePath + "/" + Constants.PRODUCTNAMEDIR;
                CONFIGFILENAMEWITHPATH = CONFIGFILEPATH + "/" + Constants.CONFIGFILE;

                // The first start writes the demo config.
                if (!File.Exists(CONFIGFILENAMEWITHPATH))
                {
                    CreateConfigFile(Constants.CONFIGFILE);
                    AddEntryInToConfigFile("PType:1");
                }

                // Any value other than "2" takes the demo branch below. The value is also copied
                // to Constants.strProdTypeG so it can be read outside this controller.
                strProductType = ReadEntryFromConfigFile(Constants.CONFIGFILE, "PType:");
                Constants.strProdTypeG = strProductType;
                if (strProductType == "2")
                {
                    // The standard edition disables and hides ActLic and uses the standard window
                    // title. Every other value keeps ActLic visible and uses the demo title.
                    ActLic.Enabled = false;
                    ActLic.Hidden = true;
                    SetWindowTitle(Constants.STANDARD_PRODUCTNAME);
                }
                else
                {
                    ActLic.Enabled = true;
                    ActLic.Hidden = false;
                    SetWindowTitle(Constants.PRODUCTNAMEDEMO);
                }

                // Binding sits in the same try as the config steps, so an exception from those
                // steps leaves the tables unbound. The outline's data source wraps nodeTree
                // itself, so a reload shows whatever nodes the scan has added so far.
                Tab1Table.DataSource = Tab1DataSourceObj;
                Tab1Table.Delegate = new Tab1TableDelegate(Tab1DataSourceObj);
                Tab2OutlineView.DataSource = new Tab2OutlineDataSource(nodeTree);
                Tab2OutlineView.Delegate = new Tab2OutlineDelegate();
                Tab4Table.DataSource = Tab4DataSourceObj;
                Tab4Table.Delegate = new Tab4TableDelegate(Tab4DataSourceObj);
            }
            catch (Exception e)
            {
                // Here and in the other methods, an exception is logged with a tag naming where it
                // happened and is not rethrown.
                string strCatch = String.Format("{0} exception caught", e);
                Log.WriteErrorLog(" " + strCatch + " in VC.ViewDidLoad func");
            }
        }

        public void SetWindowTitle(string strTitle)
        {
            View.Window.Title = strTitle;
        }

        public bool FindFileInInputList(string strFileName)
        {
            // List.Contains compares strings exactly and case-sensitively, so a folder entry is
            // only found when it is passed with its "_D" suffix.
            return inputList.Contains(strFileName);
        }

        /// <summary>
        /// Scans the page 1 list into the page 2 tree off the main thread, then ends the busy
        /// cursor and enables Next when a file was found.
        /// </summary>
        private void bkThreadTab1Next_DoWork(object sender, System.ComponentModel.DoWorkEventArgs eArgs)
        {
            // Return codes are 0 when at least one file was added, 1 on an error and 2 when
            // nothing was found. Only 0 enables Next, while the cursor, status text and outline
            // are updated in every case.
            int iRetCode = FillDataforTab2();
            BeginInvokeOnMainThread(() =>
            {
                Tab2StopBusyCursor();
                Tab2WaitCursor.Hidden = true;
                Tab2UIStatusUpdatePostOLMScan();
                RefreshTab2();
                if (iRetCode == 0)
                {
                    NextButton.Enabled = true;
                }
            });
        }

        /*******************************
         *  This function fills all the notes,files, folders in directory
         *  and notes,files inside the folders
         * ******************************/
        public int FillDataforTab2()
        {
            // Index hands out node numbers from 102 upward in creation order. folderIndex (101) is
            // the parent number given to the folder node of each "_D" entry and to each top-level
            // single file. ParentIndex follows the number of the node that new children go under.
            long Index = 102, folderIndex = 101, ParentIndex = 0;
            int retcode = 0;
            long tParentIndex;
            string root;
            try
            {
                // Each scan rebuilds the tree and the per-scan lists from scratch, so scanning
                // again after going back to page 1 does not duplicate nodes.
                lock (nodeTree) nodeTree.NodeList.Clear();
                nodeTree.State = (NSCellStateValue)NSCellState.On;
                inputOSTFilesList.Clear();
                inputOLMFilesRootList.Clear();
                TotXMLFilesInOLMCountList.Clear();
                TotFolderCountList.Clear();
                inputListFinRoot.Clear();
                iTotFilesSelected = 0;

                /* from root node add childrens*/
                foreach (string s in inputList)
                {
                    // This check ends the whole scan. After the break, the count check at the end
                    // still runs, so an aborted scan that already accepted files returns 0.
                    if (Tab2StopFlag == 1)
                        break;

                    // Entries ending in "_D" are folders; for example, "/Users/a/Notes_D" gives
                    // root "/Users/a/Notes". The suffix test is ordinal, so "_d" is treated as
                    // part of a file path.
                    if (s.EndsWith("_D", StringComparison.Ordinal))
                    {
                        /* It's folder. Traverse inside the folder*/
                        var len = s.Length;
                        root = s.Remove(len - 2);

                        string ext = "*.*";
                        // EnumerateFiles yields paths lazily and includes every subfolder, so
                        // files are fetched while the loop below runs and the stop flag can cut
                        // the walk short. Files of any extension come through and are filtered
                        // inside the loop.
                        var files = Directory.EnumerateFiles(root, ext, SearchOption.AllDirectories);
                        // The folder node is named by the full root path and hangs directly under
                        // nodeTree. Because of that name, searchFolder never mistakes it for a
                        // subfolder of the same short name.
                        Node folder = new Node(root, root, " ", Index, folderIndex, 1, 0);

                        if (folder == null)
                        {
                            NSAlert alert = new NSAlert() { AlertStyle = NSAlertStyle.Critical, Icon = NSImage.ImageNamed(NSImageName.StopProgressTemplate), MessageText = "Memory Error", InformativeText = "Memory allocation error during dir Tree creation." };
                            alert.RunModal();
                            Log.WriteErrorLog("FileInfo: " + root + " " + "Memory allocation error in VC.FDFT201");
                            retcode = 1;
                            goto outexit;
                        }

                        folder.Parent = nodeTree;
                        folder.State = (NSCellStateValue)NSCellState.On;
                        lock (nodeTree) nodeTree.NodeList.Add(folder);
                        ParentIndex = Index;
                        Index++;

                        /* Store the values locally*/
                        tParentIndex = ParentIndex;
                        Node parentNode;
                        parentNode = folder;

                        foreach (string file in files)
                        {
                            try
                            {
                                // The path goes into the shared field before the label update is
                                // posted. The label shows whatever path the field holds when the
                                // main thread gets to it.
                                Tab2StatusUpdateStr = file;
                                BeginInvokeOnMainThread(() =>
                                {
                                    Tab2ScanInProgressStatusUpdate();
                                });

                                // Breaking here leaves only the inner loop. The check at the top
                                // of the outer loop then ends the scan.
                                if (Tab2StopFlag == 1)
                                    break;

                                // This filter is case-insensitive and looks at the extension only.
                                string fileExt = Path.GetExtension(file);
                                int index1 = fileExt.LastIndexOf(".enex", StringComparison.CurrentCultureIgnoreCase);
                                int index2 = fileExt.LastIndexOf(".html", StringComparison.CurrentCultureIgnoreCase);
                                int index3 = fileExt.LastIndexOf(".mht", StringComparison.CurrentCultureIgnoreCase);
                                int index4 = fileExt.LastIndexOf(".mhtml", StringComparison.CurrentCultureIgnoreCase);

                                if ((index1 == -1) && (index2 == -1) && (index3 == -1) && (index4 == -1))
                                    continue;

                                FileInfo f = new FileInfo(file);

                                // Empty files are skipped, so they never become nodes or count
                                // toward iTotFilesSelected.
                                if (f.Length <= 0)
                                    continue;

                                Node lnode = folder;
                                int foundLevel = 0;
                                // FindNode starts at the scanned folder's node and walks the file's
                                // relative directories one level at a time. On return, foundLevel
                                // holds how many of those levels already exist, and lnode is the
                                // deepest match. When it returns 0, lnode may have been set to null, so
                                // only the found == 1 branch reads it.
                                int found = FindNode(ref lnode, root, file, ref foundLevel);

                                Node prevNode = parentNode;
                                string[] strDirArr;
                                // For root "/Users/a/Notes" and file
                                // "/Users/a/Notes/Work/Old/x.enex", this gives ["Work", "Old",
                                // "x.enex"]: the directories below root, then the file name.
                                strDirArr = getSubDirInfo(root, file);
                                if (strDirArr == null)
                                {
                                    retcode = 1;
                                    goto outexit;
                                }

                                // Example: a later file "/Users/a/Notes/Work/y.html" finds "Work"
                                // already in the tree. foundLevel is 1, and the loop below runs
                                // from 1 while below 1, so it makes no folder node and the file
                                // goes under the existing "Work" node.
                                if (found == 1)
                                {
                                    ParentIndex = lnode.Index;
                                    parentNode = lnode;

                                    // Only levels from foundLevel on are created, each under the
                                    // one before. The Length - 1 bound leaves out the last
                                    // element, which is the file name.
                                    for (var i = foundLevel; i < strDirArr.Length - 1; i++)
                                    {
                                        prevNode = new Node(strDirArr[i], strDirArr[i], " ", Index, ParentIndex, 1, 0);
                                        if (prevNode == null)
                                        {
                                            NSAlert alert = new NSAlert() { AlertStyle = NSAlertStyle.Critical, Icon = NSImage.ImageNamed(NSImageName.StopProgressTemplate), MessageText = "Memory Error", InformativeText = "Memory allocation error during dir 2 Tree creation." };
                                            alert.RunModal();
                                            Log.WriteErrorLog("FileInfo1: " + root + "FileInfo2: " + file + " " + "Memory allocation error in VC.FDFT202");
                                            retcode = 1;
                                            goto outexit;
                                        }

                                        prevNode.State = (NSCellStateValue)NSCellState.On;
                                        prevNode.Parent = parentNode;
                                        lock (nodeTree) parentNode.NodeList.Add(prevNode);
                                        ParentIndex = Index;
                                        Index++;
                                        parentNode = prevNode;

                                    }
                                }
                                else
                                {
                                    // Nothing matched, so the whole chain is rebuilt under the
                                    // scanned folder. For ["Work", "Old", "x.enex"] this makes
                                    // "Work", then "Old" under it, and stops at the element equal
                                    // to the file name.
                                    ParentIndex = tParentIndex;
                                    parentNode = folder;

                                    foreach (var strDir in strDirArr)
                                    {
                                        if (strDir == f.Name)
                                            break;

                                        prevNode = new Node(strDir, strDir, " ", Index, ParentIndex, 1, 0);
                                        if (prevNode == null)
                                        {
                                            NSAlert alert = new NSAlert() { AlertStyle = NSAlertStyle.Critical, Icon = NSImage.ImageNamed(NSImageName.StopProgressTemplate), MessageText = "Memory Error", InformativeText = "Memory allocation error during dir 3 Tree creation." };
                                            alert.RunModal();
                                            Log.WriteErrorLog("FileInfo1: " + root + "FileInfo2: " + file + " " + "Memory allocation error in VC.FDFT203");
                                            retcode = 1;
                                            goto outexit;
                                        }
                                        prevNode.State = (NSCellStateValue)NSCellState.On;
                                        prevNode.Parent = parentNode;
                                        lock (nodeTree) parentNode.NodeList.Add(prevNode);
                                        ParentIndex = Index;
                                        Index++;
                                        parentNode = prevNode;
                                    }
                                }
                                /* create children*/
                                iTotFoldersCountInOST = 1;
                                // allFolderPath ends up as the file's folder path starting at the
                                // scanned folder's own name. For root "/Users/a/Notes", obj is
                                // "Notes", and "/Users/a/Notes/Work/Old/x.enex" gives
                                // "Notes/Work/Old". A trailing '/' on root is dropped first so obj
                                // is not empty.
                                string obj = "";
                                string allFolderPath = "";
                                string rootDir = root;
                                int index = root.LastIndexOf('/');
                                var length = root.Length;
                                if (index == (length - 1))
                                {
                                    rootDir = root.Remove(length - 1);
                                    index = rootDir.LastIndexOf('/');
                                }
                                if (index != -1)
                                {
                                    obj = rootDir.Substring(index + 1);
                                }
                                index = file.LastIndexOf('/');
                                if (index != -1)
                                {
                                    allFolderPath = file.Substring(0, index);
                                    // The file's directory starts with rootDir, so obj starts where
                                    // it does in rootDir, whatever the subfolders are named.
                                    index = rootDir.Length - obj.Length;
                                    allFolderPath = allFolderPath.Substring(index);
                                }
                                FileInfo fi = new FileInfo(file);
                                int fileformat = 1;

                                // fileformat codes: 1 for ENEX, 2 for HTML, 3 for MHT and MHTML,
                                // whatever the extension's case.
                                switch (fi.Extension.ToLower())
                                {
                                    case (".enex"):
                                        {
                                            fileformat = 1;
                                            break;
                                        }

                                    case (".html"):
                                        {
                                            fileformat = 2;
                                            break;
                                        }

                                    case (".mht"):
                                    case (".mhtml"):
                                        {
                                            fileformat = 3;
                                            break;
                                        }

                                }
                                // File nodes pass 2 where folder nodes pass 1, along with the full
                                // path, the folder path worked out above and the format code. They
                                // hang under the deepest folder node just found or made.
                                Node n = new Node(fi.Name, file, allFolderPath, Index, ParentIndex, 2, fileformat);
                                if (n == null)
                                {
                                    NSAlert alert = new NSAlert() { AlertStyle = NSAlertStyle.Critical, Icon = NSImage.ImageNamed(NSImageName.StopProgressTemplate), MessageText = "Memory Error", InformativeText = "Memory allocation error during dir4 Tree creation." };
                                    alert.RunModal();
                                    Log.WriteErrorLog(" Memory allocation error in VC.FDFT204");
                                    retcode = 1;
                                    goto outexit;
                                }
                                iTotFilesSelected++;
                                n.State = (NSCellStateValue)NSCellState.On;
                                n.Parent = parentNode;
                                lock (nodeTree) parentNode.NodeList.Add(n);

                                // A refresh is posted after each file, so the outline grows while
                                // the scan runs. RefreshTab2 takes the same lock as the adds
                                // above.
                                BeginInvokeOnMainThread(() =>
                                {
                                    RefreshTab2();
                                });

                            }
                            catch (Exception e)
                            {
                                // A failure on one file is logged, and the loop moves on to the
                                // next file rather than ending the scan.
                                string em = String.Format("{0} exception caught", e);
                                Log.WriteErrorLog(" " + em + " in VC.FDFT205");
                            }

                        }

                    }
                    else {
                        /* Invidual file */
                        Tab2StatusUpdateStr = s;
                        BeginInvokeOnMainThread(() =>
                        {
                            Tab2ScanInProgressStatusUpdate();
                        });

                        // Single files skip the tree-building steps and sit directly under the
                        // root.
                        FileInfo f = new FileInfo(s);

                        // The extension is lower-cased for this check and the switch below.
                        var strFileFormat = f.Extension.ToLower();
                        // Unlike the folder filter, this is an exact match on the lower-cased
                        // extension, so only these four extensions pass.
                        if ((strFileFormat != ".enex") && (strFileFormat != ".html")
                            && (strFileFormat != ".mht") && (strFileFormat != ".mhtml"))
                            continue;

                        if (f.Length <= 0)
                            continue;

                        iTotFoldersCountInOST = 1;

                        // For "/Users/a/x.enex", this yields strParentFolderName "a". A path with
                        // no '/' keeps the empty string.
                        int index = s.LastIndexOf('/');
                        string strParentFolderName = "";

                        if (index != -1)
                        {
                            strParentFolderName = s.Substring(0, index);
                            index = strParentFolderName.LastIndexOf('/');
                            if (index != -1)
                            {
                                strParentFolderName = strParentFolderName.Substring(index + 1);
                            }
                        }

                        int fileformat = 1;

                        switch (strFileFormat)
                        {
                            case (".enex"):
                                {
                                    fileformat = 1;
                                    break;
                                }

                            case (".html"):
                                {
                                    fileformat = 2;
                                    break;
                                }

                            case (".mht"):
                            case (".mhtml"):
                                {
                                    fileformat = 3;
                                    break;
                                }

                        }

                        // A single file is named by its full path and hangs directly under
                        // nodeTree with parent number 101. Each one also adds 1 to
                        // TotFolderCountList and its path to inputListFinRoot, which files found
                        // inside folders do not.
                        Node n = new Node(s, s, strParentFolderName, Index, folderIndex, 2, fileformat);
                        if (n == null)
                        {
                            NSAlert alert = new NSAlert() { AlertStyle = NSAlertStyle.Critical, Icon = NSImage.ImageNamed(NSImageName.StopProgressTemplate), MessageText = "Memory Error", InformativeText = "Memory allocation error during files Tree creation." };
                            alert.RunModal();
                            Log.WriteErrorLog(" Memory allocation error in VC.FDFT206");
                            retcode = 1;
                            goto outexit;
                        }
                        n.State = (NSCellStateValue)NSCellState.On;
                        n.Parent = nodeTree;
                        lock (nodeTree) nodeTree.NodeList.Add(n);

                        TotFolderCountList.Add(iTotFoldersCountInOST);

                        iTotFilesSelected++;
                        inputListFinRoot.Add(s);
                        BeginInvokeOnMainThread(() =>
                        {
                            RefreshTab2();
                        });
                    }
                }

                if (iTotFilesSelected <= 0)
                {
                    // Code 2 tells the caller that nothing was added. This goto and those on the
                    // error paths jump straight to the return.
                    retcode = 2;
                    goto outexit;
                }
                else
                    retcode = 0;

            }
            catch (Exception r)
            {
                string s = String.Format("{0} exception caught", r);
                // Any failure outside the per-file try ends the scan with code 1. This includes a
                // folder that cannot be enumerated.
                Log.WriteErrorLog(" " + s + " in VC.FDFT207");
                retcode = 1;
            }
        outexit:
            return retcode;

        }

        /// <summary>
        /// Drops root and the one separator after it, then splits the rest on '/'. A path shorter
        /// than root plus one character makes Remove throw. That is logged and returns null, which
        /// FillDataforTab2 turns into code 1.
        /// </summary>
        public string[] getSubDirInfo(string root, string file)
        {

            string[] strDirArr;
            try
            {

                var rootLength = root.Length;
                string str = file.Remove(0, rootLength + 1);
                strDirArr = str.Split('/');
                return strDirArr;
            }
            catch (Exception t)
            {
                string strCatch = String.Format("{0} exception caught", t);
                Log.WriteErrorLog(" " + strCatch + " in VC.getSubDirInfo func");
                return null;
            }

        }

        /**************************/
        /* Updates wait message on Tab-2 once scan is complete*/
        /****************************/
        public void Tab2UIStatusUpdatePostOLMScan()
        {
            try
            {
                // Runs once after the scan. The Stop button is disabled either way, since there is
                // nothing left to stop.
                if (Tab2StopFlag == 1)
                {
                    Tab2WaitMessage2.StringValue = "File(s) scanning is aborted";
                }
                else
                {
                    Tab2WaitMessage2.StringValue = "File(s) scanning is complete";
                }
                Tab2StopButton.Enabled = false;
            }
            catch (Exception e)
            {
                string strCatch = String.Format("{0} exception caught", e);
                Log.WriteErrorLog(" " + strCatch + " in VC.Tab2UIStatusUpdatePostOLMScan func");
            }

        }

        /**************************/
        /* Updates wait message on Tab-2 */
        /****************************/
        public void Tab2ScanInProgressStatusUpdate()
        {
            try
            {
                // Reads Tab2StatusUpdateStr at the moment this runs on the main thread, not at the
                // moment the call was posted.
                Tab2WaitMessage.StringValue = Tab2StatusUpdateStr;
            }
            catch (Exception e)
            {
                string strCatch = String.Format("{0} exception caught", e);
                Log.WriteErrorLog(" " + strCatch + " in VC.Tab2ScanInProgressStatusUpdate func");
            }
        }

        public void Tab4EmailStatusUpdate()
        {
            try
            {
                // The label reads "Mail : " followed by Tab4EmailStatusUpdateStr.
                string hText = "Mail : ";
                hText += Tab4EmailStatusUpdateStr;
                Tab4StatusText3.StringValue = hText;
            }
            catch (Exception e)
            {
                string strCatch = String.Format("{0} exception caught", e);
                Log.WriteErrorLog(" " + strCatch + " in VC.Tab2ScanInProgressStatusUpdate func");
            }
        }

        public void Tab4ItemStatusUpdate()
        {
        }

        public void Tab4FileStatusUpdate()
        {
            try
            {
                // ThreadInitializaion empties both fields and posts this method to blank the
                // labels before an export.
                Tab4FileCountStatusText.StringValue = Tab4FilesCountStatusUpdateStr;
                Tab4StatusText.StringValue = Tab4FileStatusUpdateStr;
            }
            catch (Exception e)
            {
                string strCatch = String.Format("{0} exception caught", e);
                Log.WriteErrorLog(" " + strCatch + " in VC.Tab2ScanInProgressStatusUpdate func");
            }
        }
        /******************/
        /* Refresh        */
        /******************/

        public void RefreshTab2()
        {
            try
            {
                // The scan adds nodes off the main thread under the same lock.
                lock (nodeTree)
                {
                    Tab2OutlineView.ReloadData();
                    // Only the root and each node in its leaf collection are expanded, with false
                    // so their children stay as they are. Deeper folders are not opened by this
                    // call.
                    Tab2OutlineView.ExpandItem(nodeTree, false);
                    if (nodeTree.HasChildren)
                    {
                        foreach (Node n in nodeTree.leaf)
                        {
                            Tab2OutlineView.ExpandItem(n, false);
                        }
                    }
                }
            }
            catch (Exception e)
            {
                string strCatch = String.Format("{0} exception caught", e);
                Log.WriteErrorLog(" " + strCatch + " in VC.RefreshTab2 func");
            }
        }

        public void ShowAllNodes(Node node)
        {

            try
            {
                if (node.HasChildren && (node.Parent != null))
                {

                    foreach (Node n in node.leaf)
                    {
                        ShowAllNodes(n);
                    }
                }
            }
            catch (Exception e)
            {
                string strCatch = String.Format("{0} exception caught", e);
                Log.WriteErrorLog(" " + strCatch + " in VC.ShowAllNodes func");
            }
        }

        /// <summary>
        /// folder is the full file path. Its part below root is split on '/', and each directory
        /// level is looked up with searchFolder, starting from the node found for the previous
        /// level. The first missing level ends the walk, so foundLevel counts only the leading
        /// levels already present. The file name itself is never looked up. An exception logs and
        /// returns 0.
        /// </summary>
        public int FindNode(ref Node node, string root, string folder, ref int foundLevel)
        {

            int i;
            try
            {
                var rootLength = root.Length;
                string str = folder.Remove(0, rootLength + 1);
                var subDirInfo = str.Split('/');
                int subDirCount = subDirInfo.Length;

                i = 0;
                var j = 0;
                foundLevel = 0;
                Node lnode = null;

                for (j = 0; j < (subDirCount - 1); j++)
                {
                    i = 0;
                    // i is reset before each call because searchFolder only ever sets its flag to
                    // 1 and never clears it.
                    node = searchFolder(node, subDirInfo[j], ref i);
                    if (node == null)
                    {
                        i = 0;
                        break;
                    }
                    lnode = node;
                    foundLevel = foundLevel + 1;
                }

                if (foundLevel > 0)
                {
                    node = lnode;
                    return (1);
                }
                return (0);
            }
            catch (Exception e)
            {
                string strCatch = String.Format("{0} exception caught", e);
                Log.WriteErrorLog(" " + strCatch + " in VC.FindNode func");
                return (0);
            }
        }

        /// <summary>
        /// Depth-first search from node through everything below it for the first node whose Name
        /// equals folder exactly, case included. The node passed in is tested first, then each
        /// child subtree in order. found is set to 1 on a hit and stays 1 as the recursion unwinds,
        /// which tells each level to stop and pass the match up. A null node or no match returns
        /// null.
        /// </summary>
        public Node searchFolder(Node node, string folder, ref int found)
        {
            try
            {
                if (node == null)
                    return (null);

                if (node.Name == folder)
                {
                    found = 1;
                    return (node);
                }

                if (node.HasChildren)
                {
                    foreach (Node n in node.leaf)
                    {
                        Node lnode;
                        lnode = searchFolder(n, folder, ref found);
                        if (found == 1)
                        {
                            return (lnode);
                        }
                    }
                }

                return (null);
            }
            catch (Exception e)
            {
                string strCatch = String.Format("{0} exception caught", e);
                Log.WriteErrorLog(" " + strCatch + " in VC.searchFolder func");
                return (null);
            }
        }

        /******************/
        /* collect selected Nodes  */
        /******************/
        public void GetSelectedItems(Node node)
        {

            try
            {
                if (node.Name == "Root")
                {
                    if ((node.State == (NSCellStateValue)NSCellState.On) && (node.HasChildren == false))
                        return;
                }
                else if (node.HasChildren)
                {
                    // A folder in the Mixed state is descended, so its ticked files are collected.
                    if ((node.State == (NSCellStateValue)NSCellState.On) && (node.itemFlag == 2))
                    {
                        inputListFin.Add(node.FullName);
                        inputListFinRoot.Add(node.RootName);
                        inputListType.Add(node.FileIndex);
                    }
                }
                else
                {
                    // Leaves end the recursion here, whether or not they were added.
                    if ((node.State == (NSCellStateValue)NSCellState.On) && (node.itemFlag == 2))
                    {
                        inputListFin.Add(node.FullName);
                        inputListFinRoot.Add(node.RootName);
                        inputListType.Add(node.FileIndex);
                    }
                    return;
                }

                foreach (Node n in node.leaf)
                {
                    GetSelectedItems(n);
                }
            }
            catch (Exception e)
            {
                string strCatch = String.Format("{0} exception caught", e);
                Log.WriteErrorLog(" " + strCatch + " in VC.GetSelectedItems func");
            }
        }
        /// <summary>
        /// Collects the run of directory names ending in ".mbox" (ordinal, case-sensitive) at the
        /// end of the file's directory path, outermost first, each followed by '/'. For
        /// "/a/B.mbox/C.mbox/f.txt" it returns "B.mbox/C.mbox/". When the immediate directory does
        /// not end in ".mbox", it returns an empty string.
        /// </summary>
        public string getDestDir(string strPath)
        {

            var fi = new FileInfo(strPath);
            string dirName = fi.DirectoryName;
            string subDir = "";
            while (true)
            {
                var index = dirName.LastIndexOf('/');
                var lastDirName = dirName.Substring(index + 1);
                if (lastDirName.EndsWith(".mbox", StringComparison.Ordinal))
                {
                    subDir = lastDirName + '/' + subDir;
                    dirName = dirName.Remove(index, lastDirName.Length + 1);
                }
                else
                    break;
            }
            return subDir;
        }

        /// <summary>
        /// Hides the window's close button. ShowXButton brings it back, and both export-end methods
        /// call ShowXButton first.
        /// </summary>
        public void HideXButton()
        {
            View.Window.StandardWindowButton(NSWindowButton.CloseButton).Hidden = true;
        }
        public void ShowXButton()
        {
            View.Window.StandardWindowButton(NSWindowButton.CloseButton).Hidden = false;
        }

        /// <summary>
        /// Rebuilds page 4's rows from scratch for the first iFileCountForDispaly files. Row i is
        /// added only when inputListFin, ToAttCountList and ExportedStatusList all reach index i.
        /// The table then scrolls to the last row, and the counter shows iFileCount.
        /// </summary>
        public void UpdateExportStatus()
        {

            try
            {
                Tab4DataSourceObj.Tab4TableList.Clear();
                for (var i = 0; i < iFileCountForDispaly; i++)
                {
                    if ((inputListFin.Count >= (i + 1)) && (ToAttCountList.Count >= (i + 1)) && (ExportedStatusList.Count >= (i + 1)))
                    {
                        Tab4DataSourceObj.Tab4TableList.Add(new Tab4Table(inputListFin[i], TotNotesCountList[i].ToString(), ToAttCountList[i].ToString(), ExportedStatusList[i]));
                    }
                }

                Tab4Table.DataSource = Tab4DataSourceObj;
                Tab4Table.Delegate = new Tab4TableDelegate(Tab4DataSourceObj);
                Tab4Table.ReloadData();
                Tab4Table.ScrollRowToVisible(iFileCountForDispaly - 1);

                Tab4FileCount.DoubleValue = iFileCount;
            }
            catch (Exception e)
            {
                string strCatch = String.Format("{0} exception caught", e);
                Log.WriteErrorLog(" " + strCatch + " in UpdateExportStatus func");
            }
        }

        /// <summary>
        /// This method and UpdateIntermediateProgressBar drive the same bar, so whichever runs last
        /// decides what it shows.
        /// </summary>
        public void UpdateProgressBar()
        {
            try
            {
                Tab4ProgressBar.DoubleValue = FileProgress;
            }
            catch (Exception e)
            {
                string strCatch = String.Format("{0} exception caught", e);
                Log.WriteErrorLog(" " + strCatch + " in UpdateProgressBar func");
            }
        }

        public void UpdateIntermediateProgressBar()
        {
            try
            {
                Tab4ProgressBar.DoubleValue = IntermediateProgress;
            }
            catch (Exception e)
            {
                string strCatch = String.Format("{0} exception caught", e);
                Log.WriteErrorLog(" " + strCatch + " in UpdateIntermediateProgressBar func");
            }
        }

        public void UpdateIntermediateProgressBarLevel2()
        {
        }

        public void OnExceptionRaisedInThread()
        {
            // The alert's message is whatever strExpString holds when this runs.
            NSAlert alert = new NSAlert() { AlertStyle = NSAlertStyle.Critical, Icon = NSImage.ImageNamed(NSImageName.StopProgressTemplate), MessageText = strExpString };
            alert.RunModal();
        }

        public void OnExportComplete()
        {
            try
            {
                ShowXButton();
                BackButton.Enabled = true;
                StopButton.Title = "Show Report";
                Tab4ProgressBar.DoubleValue = 100;
                NSAlert alert;
                // StopFlag decides between the aborted and the completed wording. Both alerts name
                // strDestFilePath.
                if (StopFlag)
                {
                    alert = new NSAlert() { AlertStyle = NSAlertStyle.Informational, InformativeText = "Evernote conversion aborted. Please check destination folder " + strDestFilePath, Icon = NSImage.ImageNamed(NSImageName.StopProgressTemplate), MessageText = "Conversion Aborted" };

                }
                else
                {
                    alert = new NSAlert() { AlertStyle = NSAlertStyle.Informational, InformativeText = "Evernote conversion completed successfully. Please check destination folder " + strDestFilePath, Icon = NSImage.ImageNamed(NSImageName.Caution), MessageText = "Conversion Complete" };
                }

                alert.AddButton("Ok");
                alert.AddButton("Cancel");
                // Ok is the first button added, so RunModal returns AppKit's first-button code
                // 1000 for it and 1001 for Cancel.
                var m_res = alert.RunModal();

                // The trial notice follows whichever button was pressed, and it appears only for
                // the demo edition.
                if (strProductType == "1")
                {
                    NSAlert alert1 = new NSAlert() { AlertStyle = NSAlertStyle.Informational, InformativeText = "This will convert first 5 notes in first 5 files in trial edition. Purchase licensed edition for converting all notes.", Icon = NSImage.ImageNamed(NSImageName.Caution), MessageText = "Trial version" };
                    alert1.RunModal();
                }
                //Show Saving Log info
                if (m_res == 1000)
                {
                    // Pressing Ok opens SavingLog.txt from a fixed folder under the Desktop ending
                    // in Constants.PRODUCTNAMEDIR. A failure to open it is logged under its own
                    // tag, and the method carries on.
                    string dir = Environment.GetFolderPath(Environment.SpecialFolder.Desktop);
                    dir = dir + "/TalsaTix/" + Constants.PRODUCTNAMEDIR + "/SavingLog.txt";
                    try
                    {
                        System.Diagnostics.Process.Start(dir);
                    }
                    catch (Exception e)
                    {
                        string exStr = String.Format("{0} exception caught", e);
                        Log.WriteErrorLog(" " + exStr + " in OEC01");
                    }
                }

                // The destination is opened after either button. An exception here falls to the
                // outer catch.
                System.Diagnostics.Process.Start(strDestFilePathForDisplay);


            }
            catch (Exception e)
            {
                string exStr = String.Format("{0} exception caught", e);
                Log.WriteErrorLog(" " + exStr + " in OEC02");
            }
        }

        /// <summary>
        /// Same sequence as OnExportComplete, but with a fixed failure alert. At the end it also
        /// opens strDestFilePathTab3.
        /// </summary>
        public void OnExportCompleteInCaseOfError()
        {
            try
            {
                ShowXButton();
                BackButton.Enabled = true;
                StopButton.Title = "Show Report";
                Tab4ProgressBar.DoubleValue = 100;
                NSAlert alert = new NSAlert() { AlertStyle = NSAlertStyle.Informational, InformativeText = "Evernote conversion is not complete due to some error. Please check destination folder " + strDestFilePath, Icon = NSImage.ImageNamed(NSImageName.StopProgressTemplate), MessageText = "Aborted" };
                alert.AddButton("Ok");
                alert.AddButton("Cancel");
                var m_res = alert.RunModal();

                if (strProductType == "1")
                {
                    NSAlert alert1 = new NSAlert() { AlertStyle = NSAlertStyle.Informational, InformativeText = "This will convert first 5 notes in first 5 filess in trial edition. Purchase licensed edition for converting all notes.", Icon = NSImage.ImageNamed(NSImageName.Caution), MessageText = "Trial version" };
                    alert1.RunModal();
                }
                //Show Saving Log info
                if (m_res == 1000)
                {
                    string dir = Environment.GetFolderPath(Environment.SpecialFolder.Desktop);
                    dir = dir + "/TalsaTix/" + Constants.PRODUCTNAMEDIR + "/SavingLog.txt";
                    try
                    {
                        System.Diagnostics.Process.Start(dir);
                    }
                    catch (Exception e)
                    {
                        string exStr = String.Format("{0} exception caught", e);
                        Log.WriteErrorLog(" " + exStr + " OECICOE01");

                    }
                }

                System.Diagnostics.Process.Start(strDestFilePathForDisplay);
                // Passing "open" with the path as its argument runs the macOS open command on
                // strDestFilePathTab3. If the call before it throws, this line is skipped.
                System.Diagnostics.Process.Start("open", strDestFilePathTab3);


            }
            catch (Exception e)
            {
                string exStr = String.Format("{0} exception caught", e);
                Log.WriteErrorLog(" " + exStr + " in OECICOE02");
            }
        }

        public void GetSelectedExportType()
        {
            // Maps the popup's selected title to the code listed above GetExportTypeString. Titles
            // must match exactly, and a title not listed leaves iExportType at its previous value.
            string strConversionType = PopupExportType.SelectedItem.Title;
            switch (strConversionType)
            {
                case ("PST"):
                    {
                        iExportType = 0;
                        break;
                    }
                case ("MSG"):
                    {
                        iExportType = 1;
                        break;
                    }

                case ("EML"):
                    {
                        iExportType = 2;
                        break;
                    }
                case ("HTML"):
                    {
                        iExportType = 3;
                        break;
                    }
                case ("MHT"):
                    {
                        iExportType = 4;
                        break;
                    }
                case ("PDF"):
                    {
                        iExportType = 5;
                        break;
                    }
                case ("DOC"):
                    {
                        iExportType = 6;
                        break;
                    }
                case ("DOCX"):
                    {
                        iExportType = 7;
                        break;
                    }
                case ("TXT"):
                    {
                        iExportType = 8;
                        break;
                    }
                case ("RTF"):
                    {
                        iExportType = 9;
                        break;
                    }
                case ("XPS"):
                    {
                        iExportType = 10;
                        break;
                    }

                case ("OXPS"):
                    {
                        iExportType = 11;
                        break;
                    }

                case ("EMF"):
                    {
                        iExportType = 12;
                        break;
                    }
                case ("EPUB"):
                    {
                        iExportType = 13;
                        break;
                    }
                case ("JPG"):
                    {
                        iExportType = 14;
                        break;
                    }

                case ("GIF"):
                    {
                        iExportType = 15;
                        break;
                    }

                case ("BMP"):
                    {
                        iExportType = 16;
                        break;
                    }
                case ("PNG"):
                    {
                        iExportType = 17;
                        break;
                    }

                case ("TIFF"):
                    {
                        iExportType = 18;
                        break;
                    }
                case ("Extract Attachments"):
                    {
                        iExportType = 19;
                        break;
                    }
            }
        }
        // 0 : pst, 1 : MSG, 2: EML, 3 : HTML. 4 : MHT, 5: PDF 6 : DOC, 7 : DOCX 8 : TXT, 9 : RTF, 10 : XPS, 11 : OXPS, 12 : EMF, 13 : EPUB, 14 : JPG, 15: GIF, 16: BMP, 17 : PNG, 18 : TIFF, 19: Attachements
        public string GetExportTypeString(int ExportType)
        {
            // Inverse of GetSelectedExportType; for example, 5 gives "PDF" and 19 gives "Extract
            // Attachments". A code outside 0 to 19 returns a single space.
            string strConversionType = " ";
            switch (ExportType)
            {
                case (0):
                    {
                        strConversionType = "PST";
                        break;
                    }
                case (1):
                    {
                        strConversionType = "MSG";
                        break;
                    }
                case (2):
                    {
                        strConversionType = "EML";
                        break;
                    }
                case (3):
                    {
                        strConversionType = "HTML";
                        break;
                    }
                case (4):
                    {
                        strConversionType = "MHT";
                        break;
                    }
                case (5):
                    {
                        strConversionType = "PDF";
                        break;
                    }
                case (6):
                    {
                        strConversionType = "DOC";
                        break;
                    }
                case (7):
                    {
                        strConversionType = "DOCX";
                        break;
                    }
                case (8):
                    {
                        strConversionType = "TXT";
                        break;
                    }
                case (9):
                    {
                        strConversionType = "RTF";
                        break;
                    }

                case (10):
                    {
                        strConversionType = "XPS";
                        break;
                    }

                case (11):
                    {
                        strConversionType = "OXPS";
                        break;
                    }

                case (12):
                    {
                        strConversionType = "EMF";
                        break;
                    }
                case (13):
                    {
                        strConversionType = "EPUB";
                        break;
                    }
                case (14):
                    {
                        strConversionType = "JPG";
                        break;
                    }

                case (15):
                    {
                        strConversionType = "GIF";
                        break;
                    }

                case (16):
                    {
                        strConversionType = "BMP";
                        break;
                    }

                case (17):
                    {
                        strConversionType = "PNG";
                        break;
                    }

                case (18):
                    {
                        strConversionType = "TIFF";
                        break;
                    }
                case (19):
                    {
                        strConversionType = "Extract Attachments";
                        break;
                    }
            }
            return strConversionType;

        }
        /// <summary>
        /// Tab2StopBusyCursor only stops the animation. bkThreadTab1Next_DoWork hides the cursor
        /// separately after calling it.
        /// </summary>
        public void Tab2ShowBusyCursor()
        {
            Tab2WaitCursor.Hidden = false;
            Tab2WaitCursor.StartAnimation(this);
        }

        public void Tab2StopBusyCursor()
        {
            Tab2WaitCursor.StopAnimation(this);
        }
        public void ShowFirstProgressBar()
        {
            FirstProgressBar.Hidden = false;
            FirstProgressBar.StartAnimation(this);
        }
        /// <summary>
        /// Unlike the Tab2 pair, hiding this bar also stops its animation in the same call.
        /// </summary>
        public void HideFirstProgressBar()
        {
            FirstProgressBar.StopAnimation(this);
            FirstProgressBar.Hidden = true;
        }

        /// <summary>
        /// Resets the per-file export lists and counters so that index iFileCount starts again at 0
        /// for a new export. It then blanks page 4's status labels through a main-thread call.
        /// TotFolderCountList and TotXMLFilesInOLMCountList are left alone here, since
        /// FillDataforTab2 clears them at each scan.
        /// </summary>
        public void ThreadInitializaion()
        {
            try
            {
                iFileCount = 0;
                iFileCountForDispaly = 0;
                TotFilesCountList.Clear();
                FileConversionFlag.Clear();
                TotContactCountList.Clear();
                TotCalendarCountList.Clear();
                TotOtherCountList.Clear();
                TotExportedCountList.Clear();
                ExportedStatusList.Clear();
                TotNotesCountList.Clear();
                ToAttCountList.Clear();
                Tab4FilesCountStatusUpdateStr = "";
                Tab4FileStatusUpdateStr = "";
                BeginInvokeOnMainThread(() =>
                {
                    Tab4FileStatusUpdate();
                });
            }
            catch (Exception e)
            {
                string exStr = String.Format("{0} exception caught", e);
                Log.WriteErrorLog(" " + exStr + " in VC.TI01");
            }
        }
        /// <summary>
        /// Enables Back and disables Stop together.
        /// </summary>
        public void EnableTab4BackButton()
        {
            BackButton.Enabled = true;
            StopButton.Enabled = false;
        }
        public void MboxErrorAlert()
        {
            try
            {
                // A modal warning with a fixed message. An exception while showing it is logged.
                NSAlert alert = new NSAlert() { AlertStyle = NSAlertStyle.Warning, Icon = NSImage.ImageNamed(NSImageName.StopProgressTemplate), MessageText = "Error in creating mbox file." };
                alert.RunModal();
            }
            catch (Exception e)
            {
                string exStr = String.Format("{0} exception caught", e);
                Log.WriteErrorLog(" " + exStr + " in VC.MEA01");
            }
        }

        /// <summary>
        /// Splits the whole path on '/' without removing any root. "/a/b" gives ["", "a", "b"],
        /// where the leading empty entry comes from the first '/'.
        /// </summary>
        public string[] getSubDirInfo(string dir)
        {
            string[] strDirArr;
            try
            {
                strDirArr = dir.Split('/');
                return strDirArr;
            }
            catch (Exception t)
            {
                string strCatch = String.Format("{0} exception caught", t);
                Log.WriteErrorLog(" " + strCatch + " in VC.GSDI01");
                return null;
            }
        }
    }
}
