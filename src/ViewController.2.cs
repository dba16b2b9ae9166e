/*
 * Runs on a background worker and exports every queued input file into the format chosen by
 * iExportType, which ranges from a mail store and single messages to office documents, PDF and
 * images. Each file gets an output folder built from the destination, its root-relative folder and
 * its bare name. The file is parsed or copied into that folder, and then one branch per export
 * type turns each note or mail file into output. Progress and per-file results go into shared
 * lists indexed by iFileCount and are shown through calls queued to the main thread. A single mail
 * store, when chosen, is shared by all files and closed at the end.
 */
using System;
using System.IO;
using System.Text;
using System.Data;
using System.Net.Mail;
using System.Xml.Linq;
using System.Collections.Generic;

using AppKit;
using Foundation;
using CoreGraphics;
using ObjCRuntime;
using CoreImage;
using CoreFoundation;
using ImageIO;

using Syncfusion.Pdf;
using Syncfusion.Pdf.Parsing;
using Syncfusion.Pdf.Graphics;
using Syncfusion.Pdf.Grid;
using Syncfusion.Pdf.Tables;

using Syncfusion.XlsIO;
using Syncfusion.XlsIORenderer;
using Syncfusion.OfficeChartToImageConverter;

using Syncfusion.DocIO;
using Syncfusion.DocIO.DLS;
using Syncfusion.DocIORenderer;

using Aspose.Email.Mapi;
using Aspose.Email;
using Aspose.Email.Storage.Pst;

using Aspose.Words.Saving;
using Aspose.Words;
using Aspose.Words.Loading;
using Aspose.Words.Drawing;
using Aspose.Words.Replacing;

using Aspose.Pdf;

using iText.Html2pdf;
using iText.Kernel.Pdf;

using NReco.PdfGenerator;


using Document = Aspose.Words.Document;
using HtmlLoadOptions = Aspose.Words.Loading.HtmlLoadOptions;
using SaveFormat = Aspose.Words.SaveFormat;
using MailMessage = Aspose.Email.MailMessage;
using Attachment = Aspose.Email.Attachment;
using SaveOptions = Aspose.Email.SaveOptions;
using PdfDocument = iText.Kernel.Pdf.PdfDocument;


namespace EvernoteConverter
{
    public partial class ViewController : NSViewController
    {
        /// <summary>
        /// Worker body for the whole export run. Neither sender nor eArgs is read, and no result is
        /// set on eArgs. Every exception is caught inside, so the worker itself never faults. A
        /// normal run ends by queuing OnExportComplete on the main thread. A failure while creating
        /// the mail store, or any failure outside the per-file handler, queues
        /// OnExportCompleteInCaseOfError instead. An empty input list returns with neither callback
        /// queued.
        /// </summary>
        private void bkThreadTab4Next_DoWork(object sender, System.ComponentModel.DoWorkEventArgs eArgs) {
            // The run header is logged in its own try, so a failure to write the log is recorded
            // as VC.Thread01 and the export still goes on.
            try
            {
                Log.WriteLog("\n\n");
                Log.WriteLog("----------------------------------------------");
                // DateTime.Now.ToString() uses the current culture's default pattern, so the
                // header text varies with the machine's locale.
                Log.WriteLog("Start Date & Time : " + System.DateTime.Now.ToString());
                Log.WriteLog("----------------------------------------------");
                Log.WriteLog("\n");
            }
            catch (Exception eErr1)
            {
                // Every handler in this method logs the exception's full text followed by a fixed
                // location tag such as VC.Thread01. That tag is how a reader of the error log
                // tells which block failed. Several blocks share a tag, for example VC.Thread142
                // and VC.Thread41 to VC.Thread43.
                String errAsString = string.Format("{0} exception caught", eErr1);
                Log.WriteErrorLog(" " + errAsString+ " in VC.Thread01");
            }
            try
            {
                // GetExportTypeString turns the numeric iExportType into a display name. Its
                // lower-cased copy becomes the extension of the per-file output name built further
                // down, so whatever name it returns for a type also decides that extension.
                string exportTypeSel = GetExportTypeString(iExportType);
                string exportTypeSelSmall = exportTypeSel;
                exportTypeSelSmall = exportTypeSelSmall.ToLower();
                // The chosen type name goes into the log once per run, before any file is touched.
                Log.WriteLog("Saving Type : " + exportTypeSel);
                Log.WriteLog("\n");
                // This call runs before the empty-input check, so it happens even when nothing is
                // queued.
                ThreadInitializaion();
                try
                {
                    // Index into inputListFinRoot. It moves in step with iFileCount on every way
                    // out of a file's iteration: the two skips, the normal end and the per-file
                    // error handler. This keeps the root list aligned with inputListFin.
                    Int32 iLImpoFiles = 0;
                    // Attachment total for the current file. It is reset again at the start of
                    // each file and written to the log after each one.
                    iAttCountsG = 0;
                    // With nothing queued the method returns here, before any mail store is
                    // created and before either completion callback is queued. The main thread
                    // therefore gets no end-of-export call from this run.
                    if (inputListFin.Count <= 0)
                    {
                        return;
                    }
                    // Count of files marked converted in this run. The five-file stop for product
                    // type "1" reads it before each file starts.
                    iTotFilesConverted = 0;
                    System.DateTime currentDatePst = System.DateTime.Now;
                    // GetDateTimeFormats() lists the current culture's formatted forms of the
                    // time, and entry 15 (the sixteenth) is used in the store name. The name's
                    // shape therefore depends on the culture. A list shorter than sixteen entries
                    // throws into the handler that logs VC.Thread73 and queues the error callback.
                    String currentDatePstStr = currentDatePst.GetDateTimeFormats()[15];
                    // destLoc keeps the destination chosen for the run. strDestFilePath is set
                    // back to it at the start of each file, and at this point both hold the same
                    // string.
                    string destLoc = strDestFilePath;
                    // Mail-store handles, used only when iExportType is 0. pst is the store,
                    // pstFinal is the folder the next message goes into, and pstFinalRef is the
                    // root that pstFinal returns to before each file's folder walk.
                    PersonalStorage pst = null;
                    FolderInfo pstFinal = null;
                    FolderInfo pstFinalRef = null;
                    // Export type 0 writes every file into one shared PST store, created once here
                    // before the file loop.
                    if (iExportType == 0)
                    {
                        try
                        {
                            // A failure here is only logged. If the folder really is absent, the
                            // store creation below fails and ends the run through its own handler.
                            Directory.CreateDirectory(destLoc);
                        }
                        catch (Exception eErr)
                        {
                            String errAsString = string.Format("{0} exception caught", eErr);
                            Log.WriteErrorLog(" " + errAsString + " in VC.Thread02");
                        }
                        // Store path: the destination, a fixed prefix, the date text from above
                        // and the .pst extension.
                        string destLocFinLoc = destLoc + "/TalsaTix_" + currentDatePstStr+ ".pst";
                        Int32 count1 = 1;
                        // Collision naming: if name.pst exists, the loop tries name_1.pst, then
                        // name_2.pst, and stops at the first free name, so an existing store file
                        // is not reused. The retry path is built from strDestFilePath, which
                        // equals destLoc at this point.
                        while ((File.Exists(destLocFinLoc))) 
                        {
                            destLocFinLoc = strDestFilePath + "/TalsaTix_" + currentDatePstStr + "_" + count1.ToString() + ".pst";
                            count1++;
                        }
                        try
                        {
                            // Creates the store file at the chosen path in the Unicode PST format.
                            // Messages are added to it as each file is processed, and it is
                            // written out when disposed after the loop.
                            pst = PersonalStorage.Create(destLocFinLoc, FileFormatVersion.Unicode);
                            pstFinal = pst.RootFolder;
                            // The root is kept so that each file's folder walk can start again
                            // from the top of the store.
                            pstFinalRef = pstFinal;
                            // The store's display name matches the file name without the .pst
                            // extension and without any collision suffix.
                            pst.Store.ChangeDisplayName("TalsaTix_" + currentDatePstStr);
                        }
                        catch (Exception eErr)
                        {
                            String errAsString = string.Format("{0} exception caught", eErr);
                            Log.WriteErrorLog(" " + errAsString + " in VC.Thread03");
                            // Without a store there is nothing to export into, so the run ends
                            // here. The error callback is queued, and the file loop and
                            // OnExportComplete are both skipped.
                            BeginInvokeOnMainThread(() =>
                            {
                                OnExportCompleteInCaseOfError();
                            });
                            return;
                        }
                    }
                    // Root of the mirrored Extract tree. It is declared outside the loop and set
                    // only when AdvSetCheck1Flag and one of AdvSetCheck2Flag or AdvSetCheck3Flag
                    // are on. Every branch applies that same test before reading it.
                    string testVal="";
                    // Each pass handles one queued input file. iFileCount indexes inputListType
                    // and the per-file status lists, while iLImpoFiles indexes inputListFinRoot.
                    foreach (string file in inputListFin)
                    {
                        try
                        {
                            // StopFlag is checked here once per file and again before each note in
                            // the inner loops, so a stop request takes effect between notes. The
                            // current file still runs its closing steps and is marked aborted.
                            if (StopFlag) break;
                            // With product type "1", the loop stops once five files have been
                            // counted as converted. The test runs before a file is started, so
                            // with five already done the sixth is never begun. Files that end up
                            // Failed do not count toward the five.
                            if (strProductType == "1")
                            {
                                if (iTotFilesConverted >= 5)
                                {
                                    break;
                                }
                            }
                            // Per-file counters start again from zero for every file.
                            iAttCountsG = 0;
                            // iFileParseFlag stays 0 until the parse or copy step below finishes,
                            // and is then set to 1.
                            iFileParseFlag = 0;
                            Log.WriteLog("File Name : " + file);
                            // Interface work is queued with BeginInvokeOnMainThread because this
                            // method runs off the main thread. The queued lambdas read fields such
                            // as FileProgress when they run, not when they are queued, so they may
                            // show a later value than the one current here.
                            BeginInvokeOnMainThread(() =>
                            {
                                ShowFirstProgressBar();
                            });
                            // FileProgress is a percentage for the current file. Below it is
                            // rebuilt as ProgressValue times the number of notes finished so far.
                            FileProgress = 0;
                            BeginInvokeOnMainThread(() =>
                            {
                                UpdateProgressBar();
                            });
                            string filePath = file;
                            // strDestFilePath is set back to the run's destination before each
                            // file's paths are built from it.
                            strDestFilePath = destLoc;
                            // Count of files started in this run, raised by one per file. It feeds
                            // the "3/10" style display, names the temporary .msg file, and resets
                            // both indexes in the per-file error handler.
                            iFileCountForDispaly++;
                            // The four status lists are filled with Insert at iFileCount rather
                            // than Add, so the new entry lands at that index. If a list already
                            // holds that many entries, the later ones shift up by one. The entries
                            // start as "in progress", a blank flag, and zero notes and
                            // attachments.
                            ExportedStatusList.Insert(iFileCount, "in progress");
                            FileConversionFlag.Insert(iFileCount, " ");
                            TotNotesCountList.Insert(iFileCount, 0);
                            ToAttCountList.Insert(iFileCount, 0);
                            // Builds the progress text as started/total, for example 3/10 for the
                            // third of ten queued files.
                            Tab4FilesCountStatusUpdateStr = iFileCountForDispaly.ToString();
                            Tab4FilesCountStatusUpdateStr += "/";
                            Tab4FilesCountStatusUpdateStr += inputListFin.Count.ToString();
                            // The text shown for the current file is its full input path.
                            Tab4FileStatusUpdateStr = filePath;
                            BeginInvokeOnMainThread(() =>
                            {
                                Tab4FileStatusUpdate();
                            });
                            BeginInvokeOnMainThread(() =>
                            {
                                UpdateExportStatus();
                            });
                            // FileInfo is used here only to split the path into name and
                            // extension; the file is not opened.
                            var myFileInfo = new FileInfo(filePath);
                            string fileName = myFileInfo.Name;
                            string fileExt = myFileInfo.Extension;
                            // Strips the extension from the name: Notes.enex becomes Notes. A name
                            // with no extension is kept whole, because Extension is then empty and
                            // nothing is removed.
                            string fileNameWithoutExt = fileName.Remove(fileName.Length - fileExt.Length, fileExt.Length);
                            string OutFilePath = "";
                            string OutFileNameExt = "";
                            OutFilePath = strDestFilePath;
                            // inputListFinRoot runs parallel to inputListFin and gives, for each
                            // input, the relative folder its output goes under. It is read with
                            // iLImpoFiles, not iFileCount.
                            string curFileFullPath = inputListFinRoot[iLImpoFiles];
                            // Output folder for this file: the destination, then the root-relative
                            // folder, then the bare name. With destination /out, root Work and
                            // input Notes.enex, this gives /out/Work/Notes.
                            OutFilePath = OutFilePath + "/" + curFileFullPath + "/" + fileNameWithoutExt;
                            // The Extract tree exists only when AdvSetCheck1Flag is on together
                            // with AdvSetCheck2Flag or AdvSetCheck3Flag.
                            if (AdvSetCheck1Flag)
                            {
                                if (AdvSetCheck2Flag || AdvSetCheck3Flag)
                                {
                                    // The Extract folder sits inside this file's output folder,
                                    // for example /out/Work/Notes/Extract. The branches below
                                    // mirror each note's relative folder under it.
                                    testVal = OutFilePath + "/Extract";
                                }
                            }
                            if (iExportType == 0)
                            {
                                // Each file's store folder walk starts again from the root,
                                // because the walk below leaves pstFinal on the deepest folder of
                                // the previous file.
                                pstFinal = pstFinalRef;
                            }
                            try
                            {
                                // CreateDirectory also creates any absent parent folders, and does
                                // nothing if the folder already exists.
                                Directory.CreateDirectory(OutFilePath);
                            }
                            catch (Exception eErr)
                            {
                                String errAsString = string.Format("{0} exception caught", eErr);
                                Log.WriteErrorLog(" " + errAsString + " in VC.Thread04");
                            }
                            // If the folder still does not exist, the file is skipped. Both
                            // indexes move on so later files read their own entries, and this
                            // file's status entries stay as first inserted.
                            if (!(Directory.Exists(OutFilePath)))
                            {
                                iFileCount++;
                                iLImpoFiles++;
                                continue;
                            }
                            try
                            {
                                // Output name for this file with a collision suffix. With
                                // extension x, it tries Notes.x, then Notes_1.x, Notes_2.x and so
                                // on. The mail paths of types 1 and 2 save straight to this name,
                                // while the note paths of types 0 to 2 reuse the variable for
                                // their temporary RTF.
                                OutFileNameExt = OutFilePath + "/" + fileNameWithoutExt + "." + exportTypeSelSmall;
                                Int32 count1 = 1;
                                while ((File.Exists(OutFileNameExt)))
                                {
                                    OutFileNameExt = OutFilePath + "/" + fileNameWithoutExt + "_" + count1.ToString() + "." + exportTypeSelSmall;
                                    count1++;
                                }
                            }
                            catch (Exception eErr)
                            {
                                String errAsString = string.Format("{0} exception caught", eErr);
                                Log.WriteErrorLog(" " + errAsString + " in VC.Thread05");
                            }
                            // indV holds the position of the next slash in the part of the root
                            // path not yet walked. It starts at 0 so the loop runs at least once.
                            Int32 indV = 0;
                            // The store folder path is consumed one segment at a time from a copy
                            // of the root-relative path.
                            string localPath = curFileFullPath;
                            if (iExportType == 0)
                            {
                                try
                                {
                                    // Walks the root-relative path into the store. For Work/Team,
                                    // the loop finds or adds Work under the current folder, then
                                    // Team under Work, and leaves pstFinal on Team, where this
                                    // file's messages go.
                                    while ((indV != -1))
                                    {
                                        indV = localPath.IndexOf('/');
                                        if ((indV != -1))
                                        {
                                            // Text before the first slash is the next folder name:
                                            // Work from Work/Team.
                                            String tempMid = localPath.Substring(0, indV);
                                            // An existing folder with this name is reused. A null
                                            // result means none exists yet, and one is added under
                                            // the current folder.
                                            FolderInfo pstFin2 = pstFinal.GetSubFolder(tempMid, true);
                                            if (pstFin2 == null)
                                            {
                                                pstFinal = pstFinal.AddSubFolder(tempMid);
                                            }
                                            else
                                            {
                                                pstFinal = pstFin2;
                                            }
                                            // Drops the segment and its slash, so Work/Team
                                            // becomes Team for the next pass.
                                            localPath = localPath.Remove(0, indV + 1);
                                        }
                                        else
                                        {
                                            // Last segment, with no slash left. The loop ends
                                            // after it whether the folder was found or added.
                                            FolderInfo pstFin2 = pstFinal.GetSubFolder(localPath, true);
                                            if (pstFin2 == null)
                                            {
                                                pstFinal = pstFinal.AddSubFolder(localPath);
                                                break;
                                            }
                                            else
                                            {
                                                pstFinal = pstFin2;
                                                break;
                                            }
                                        }
                                    }
                                }
                                catch (Exception eErr)
                                {
                                    String errAsString = string.Format("{0} exception caught", eErr);
                                    Log.WriteErrorLog(" " + errAsString + " in VC.Thread06");
                                    // If the store folders cannot be prepared, the file is skipped
                                    // with both indexes advanced, the same as for an output folder
                                    // that could not be created.
                                    iFileCount++;
                                    iLImpoFiles++;
                                    continue;
                                }
                            }
                            try
                            {
                                // Path of the copied input inside the output folder. It stays
                                // empty for type 1 inputs, which are parsed instead of copied.
                                String ensFilePath = "";
                                // inputListType classifies the input by value. A value of 1 is
                                // parsed with ParseEnexFile; any other value is copied into the
                                // output folder. Values above 1 make the copy the only entry in
                                // srcResourceFiles, and values above 2 are handled as mail files
                                // by the branches that test for them.
                                if (inputListType[iFileCount] == 1)
                                {
                                    // This branch does not set srcResourceFiles itself; the note
                                    // loops below read that list as it stands after the call. The
                                    // Extract paths further on cut OutFilePath plus a slash from
                                    // the front of each entry.
                                    ParseEnexFile(2, filePath, OutFilePath);
                                }
                                else
                                {
                                    // The copy keeps its full file name, extension included,
                                    // inside the output folder, for example
                                    // /out/Work/Notes/Notes.eml.
                                    ensFilePath = OutFilePath + "/" + fileName;
                                    // File.Copy is called without the overwrite argument, so an
                                    // existing file of the same name makes it throw. The per-file
                                    // handler that logs VC.Thread71 then skips every branch and
                                    // the cleanup for this file.
                                    File.Copy(file, ensFilePath);
                                    if (inputListType[iFileCount] > 1)
                                    {
                                        // For a copied input the list is reset to hold just that
                                        // copy, so the branches treat the copy as the file's only
                                        // note or message.
                                        srcResourceFiles.Clear();
                                        srcResourceFiles.Add(ensFilePath);
                                    }
                                }
                                // Parsing or copying has finished for this file.
                                iFileParseFlag = 1;
                                // Progress share of one note. With 4 entries in srcResourceFiles
                                // each note is worth 25, so after 3 notes FileProgress is 75. The
                                // division is done in double, so an empty list gives infinity
                                // rather than throwing.
                                ProgressValue = ((double)100 / srcResourceFiles.Count);
                                // Hides the first progress bar, shown at the start of the file,
                                // once parsing or copying is done.
                                BeginInvokeOnMainThread(() =>
                                {
                                    HideFirstProgressBar();
                                });
                                // Type 0: each note or mail file becomes a message in the shared
                                // store, inside the folder reached by the walk above.
                                if (iExportType == 0)
                                {
                                    // Notes and attachments stored for this file. valConFiles
                                    // decides the Yes or No result at the end of the branch.
                                    Int32 valConFiles = 0;
                                    Int32 valConAttFiles = 0;
                                    // Mail input: the copied file itself is loaded as one message,
                                    // instead of walking srcResourceFiles note by note.
                                    if (inputListType[iFileCount] > 2)
                                    {
                                        try
                                        {
                                            // The loaded message gets the current time as its date
                                            // and the input file name, extension included, as its
                                            // subject. An empty name leaves the original subject.
                                            MailMessage message = MailMessage.Load(ensFilePath);
                                            message.Date = System.DateTime.Now;
                                            if ((fileName != null) && (fileName.Length > 0))
                                            {
                                                message.Subject = fileName;
                                            }
                                            try 
                                            {
                                                // Assigning the string converts it to an address,
                                                // and text that is not a valid address can throw.
                                                // The handler then logs VC.Thread1701 and sets a
                                                // fixed fallback sender.
                                                message.From = strEmail;
                                            }
                                            catch (Exception snErr)
                                            {
                                                String snErrAsString = string.Format("{0} exception caught", snErr);
                                                Log.WriteErrorLog(" " + snErrAsString + " in VC.Thread1701");
                                                message.From = "noreply@talsatix.example";
                                            }

                                            // The mail is converted to MAPI form and added to the
                                            // current store folder. The copy is then deleted, so
                                            // only the store keeps the message.
                                            MapiMessage mapiMessage = MapiMessage.FromMailMessage(message);
                                            pstFinal.AddMessage(mapiMessage);
                                            File.Delete(ensFilePath);
                                            // A mail file counts as one note, so its
                                            // TotNotesCountList entry becomes 1.
                                            valConFiles++;
                                            TotNotesCountList[iFileCount] = valConFiles;
                                            BeginInvokeOnMainThread(() =>
                                            {
                                                UpdateExportStatus();
                                            });
                                            // With the single entry set above, ProgressValue is
                                            // 100, so the bar jumps to full after this one
                                            // message.
                                            FileProgress = ProgressValue * valConFiles;
                                            BeginInvokeOnMainThread(() =>
                                            {
                                                UpdateProgressBar();
                                            });
                                        }
                                        catch (Exception eErr)
                                        {
                                            // A failure while loading or adding the message leaves
                                            // valConFiles at 0, so the file is marked No and
                                            // Failed below.
                                            String errAsString = string.Format("{0} exception caught", eErr);
                                            Log.WriteErrorLog(" " + errAsString + " in VC.Thread1702");
                                        }
                                    }
                                    else
                                    {
                                        try
                                        {
                                            // pstFinal2 keeps the file's folder so that each note
                                            // can start from it. Without the reset below, a note
                                            // placed in an Extract subfolder would move every
                                            // later note into that subfolder too.
                                            FolderInfo pstFinal2 = null;
                                            pstFinal2 = pstFinal;
                                            // Each entry is one HTML note file that becomes one
                                            // message.
                                            foreach (string file2 in srcResourceFiles)
                                            {
                                                if (StopFlag) break;
                                                // Back to the file's folder before each note,
                                                // because the Extract step below may move pstFinal
                                                // into a subfolder.
                                                pstFinal = pstFinal2;
                                                // Default subject and attachment key: the part after
                                                // the last slash, for example note1.html from
                                                // /out/Work/Notes/note1.html. An entry with no slash
                                                // leaves the name empty here.
                                                Int32 locIndV = file2.LastIndexOf("/");
                                                string fileNameReal = "";
                                                if (locIndV != -1)
                                                {
                                                    fileNameReal = file2.Substring(locIndV + 1);
                                                }
                                                locIndV = file2.LastIndexOf("/");

                                                if (AdvSetCheck1Flag)
                                                {
                                                    // With the Extract options on, a note's folder
                                                    // relative to the file's output folder is copied
                                                    // into the store as a subfolder.
                                                    if (AdvSetCheck2Flag || AdvSetCheck3Flag)
                                                    {
                                                        try
                                                        {

                                                            String dirLoc = "";
                                                            String newDirLoc = "";
                                                            locIndV = -1;
                                                            string localFileName = "";
                                                            // Path below the output folder:
                                                            // /out/Work/Notes/sub/note1.html with OutFilePath
                                                            // /out/Work/Notes gives sub/note1.html. An entry
                                                            // shorter than OutFilePath plus a slash makes
                                                            // Substring throw, and the handler then skips the
                                                            // note.
                                                            localFileName = file2.Substring(OutFilePath.Length + 1);
                                                            locIndV = localFileName.LastIndexOf("/");
                                                            if (locIndV != -1)
                                                            {
                                                                // The subject becomes the bare note name, note1.html
                                                                // in the example above.
                                                                fileNameReal = localFileName.Substring(locIndV + 1);
                                                                // dirLoc is the whole relative folder, slashes
                                                                // included, such as sub or sub/deeper.
                                                                dirLoc = localFileName.Substring(0, locIndV);
                                                                newDirLoc = testVal + "/" + dirLoc;
                                                                // The whole relative folder is passed as one name to
                                                                // GetSubFolder and AddSubFolder, unlike the
                                                                // segment-by-segment walk done for the root path.
                                                                FolderInfo pstFin2 = pstFinal.GetSubFolder(dirLoc, true);
                                                                if (pstFin2 == null)
                                                                {
                                                                    pstFinal = pstFinal.AddSubFolder(dirLoc);
                                                                }
                                                                else
                                                                {
                                                                    pstFinal = pstFin2;
                                                                }
                                                            }
                                                            else
                                                            {
                                                                // No folder part: the note sits directly in the
                                                                // output folder and its message stays in the file's
                                                                // store folder.
                                                                fileNameReal = localFileName;
                                                            }
                                                        }
                                                        catch (Exception eErr)
                                                        {
                                                            String errAsString = string.Format("{0} exception caught", eErr);
                                                            Log.WriteErrorLog(" " + errAsString + " in VC.Thread142");
                                                            // A failure in this step skips only this note; the
                                                            // loop moves on to the next entry.
                                                            continue;
                                                        }
                                                    }
                                                }
                                                // Without the Extract options, the subject is the
                                                // plain file name after the last slash.
                                                if (!(AdvSetCheck1Flag && (AdvSetCheck2Flag || AdvSetCheck3Flag)))
                                                {
                                                    Int32 locIndV2 = file2.LastIndexOf("/");
                                                    if (locIndV2 != -1)
                                                    {
                                                        fileNameReal = file2.Substring(locIndV2 + 1);
                                                    }
                                                }
                                                try
                                                {
                                                    // Temporary RTF for this note: Notes.rtf in the
                                                    // output folder, or Notes_1.rtf and so on if that
                                                    // name is taken. The name comes from the input file,
                                                    // not the note, so once the previous note's RTF is
                                                    // deleted the same name is used again.
                                                    OutFileNameExt = OutFilePath + "/" + fileNameWithoutExt + ".rtf";
                                                    Int32 count1 = 1;
                                                    while ((File.Exists(OutFileNameExt)))
                                                    {
                                                        OutFileNameExt = OutFilePath + "/" + fileNameWithoutExt + "_" + count1.ToString() + ".rtf";
                                                        count1++;
                                                    }
                                                    if ((File.Exists(OutFileNameExt)))
                                                    {
                                                        File.Delete(OutFileNameExt);
                                                    }
                                                }
                                                catch (Exception eErr)
                                                {
                                                    String errAsString = string.Format("{0} exception caught", eErr);
                                                    Log.WriteErrorLog(" " + errAsString + " in VC.Thread18");
                                                }
                                                // The note is read as UTF-8 text and handed to the
                                                // HTML loader through a memory stream. A read
                                                // failure here is not caught per note, so it ends
                                                // the whole note loop for this file through the
                                                // VC.Thread20 handler.
                                                Byte[] myV2 = File.ReadAllBytes(file2);
                                                String s2 = Encoding.UTF8.GetString(myV2);

                                                // The memory stream starts out holding the note's
                                                // UTF-8 bytes, and the writer then writes the same
                                                // text into it before loading.
                                                MemoryStream stream2 = new MemoryStream(Encoding.UTF8.GetBytes(s2));
                                                StreamWriter mywriter2 = new StreamWriter(stream2);
                                                mywriter2.Write(s2);
                                                mywriter2.Flush();
                                                // A new set of load options is built for every note,
                                                // so the base folder and callback always belong to
                                                // the current note.
                                                HtmlLoadOptions loadOptions2 = new HtmlLoadOptions();
                                                // Aspose calls the HTMLCallBack instance for each
                                                // external resource, such as an image, while it
                                                // loads the HTML.
                                                loadOptions2.ResourceLoadingCallback = new HTMLCallBack();
                                                // BaseUri is the note's folder with its trailing
                                                // slash, so relative links resolve next to the note:
                                                // /out/Work/Notes/note1.html gives /out/Work/Notes/.
                                                loadOptions2.BaseUri = file2.Substring(0, file2.LastIndexOf("/") + 1);
                                                // The loaded document's save below turns the note's
                                                // HTML into an RTF file that becomes the message
                                                // body.
                                                Document doc2 = new Document(stream2, loadOptions2);
                                                // The HTML is saved as RTF because the message body
                                                // below is set from RTF text.
                                                doc2.Save(OutFileNameExt, SaveFormat.Rtf);
                                                // If the save left no file, the note is skipped
                                                // without a message and without being counted, and
                                                // its HTML is kept.
                                                if ((File.Exists(OutFileNameExt)))
                                                {
                                                    using StreamReader sr = new StreamReader(OutFileNameExt, Encoding.UTF8);
                                                    // Sample.msg is opened by a relative path, so it is
                                                    // looked up from the process's current folder. Its
                                                    // body and subject are replaced, and the submit flag
                                                    // is set on the copy in memory.
                                                    MapiMessage message = MapiMessage.Load("Sample.msg");
                                                    // The RTF file's whole text becomes the message
                                                    // body.
                                                    message.BodyRtf = sr.ReadToEnd();
                                                    message.Subject = fileNameReal;
                                                    message.SetMessageFlags(MapiMessageFlags.MSGFLAG_SUBMIT);
                                                    sr.Close();
                                                    // Temporary message named after the file counter,
                                                    // such as 3.msg for the third file. It is deleted
                                                    // after each note, so every note of the file can
                                                    // reuse the name.
                                                    String fileStrTmp = OutFilePath + "/" + iFileCountForDispaly.ToString() + ".msg";

                                                    message.Save(fileStrTmp);

                                                    if ((File.Exists(fileStrTmp)))
                                                    {
                                                        // The saved message is read back as a MailMessage.
                                                        // The date, sender and attachments are then set on
                                                        // this copy, not on the MAPI object built above.
                                                        MailMessage message8 = MailMessage.Load(fileStrTmp);
                                                        message8.Date = System.DateTime.Now;
                                                        try
                                                        {
                                                            // As with mail files, an address that cannot be
                                                            // assigned is replaced by the fixed fallback sender
                                                            // after logging VC.Thread1301.
                                                            message8.From = strEmail;
                                                        }
                                                        catch (Exception eErr)
                                                        {
                                                            String errAsString = string.Format("{0} exception caught", eErr);
                                                            Log.WriteErrorLog(" " + errAsString + " in VC.Thread1301");
                                                            message8.From = "noreply@talsatix.example";
                                                        }
                                                        try
                                                        {
                                                            // Images and files for a note sit in img/<note file
                                                            // name> under the output folder, for example
                                                            // /out/Work/Notes/img/note1.html. Every file below
                                                            // it, in any subfolder, becomes an attachment.
                                                            String locAttPath = OutFilePath + "/img/" + fileNameReal;
                                                            if (Directory.Exists(locAttPath))
                                                            {
                                                                foreach (string imgss in Directory.EnumerateFiles(locAttPath, "*.*", SearchOption.AllDirectories))
                                                                {
                                                                    // Each attachment is built from a file path inside
                                                                    // the note's attachments folder.
                                                                    Attachment attachment = new Attachment(imgss);
                                                                    message8.AddAttachment(attachment);
                                                                    // valConAttFiles counts this file's attachments for
                                                                    // its status entry, while iAttCountsG counts the
                                                                    // same attachments for the log line written at the
                                                                    // end of the file.
                                                                    valConAttFiles++;
                                                                    iAttCountsG++;
                                                                    ToAttCountList[iFileCount] = valConAttFiles;
                                                                    BeginInvokeOnMainThread(() =>
                                                                    {
                                                                        UpdateExportStatus();
                                                                    });
                                                                }
                                                                // The attachments folder is removed after the last
                                                                // file is attached. A failure while attaching or
                                                                // deleting is logged, and the message is still
                                                                // stored with the attachments added so far.
                                                                Directory.Delete(locAttPath, true);
                                                            }
                                                        }
                                                        catch (Exception eErr)
                                                        {
                                                            String errAsString = string.Format("{0} exception caught", eErr);
                                                            Log.WriteErrorLog(" " + errAsString + " in VC.Thread142");
                                                        }
                                                        // The MailMessage is converted back to MAPI form for
                                                        // the store.
                                                        MapiMessage mapiMessage = MapiMessage.FromMailMessage(message8);
                                                        // The message goes into pstFinal, which is the
                                                        // file's folder or, with the Extract options, the
                                                        // note's own subfolder.
                                                        pstFinal.AddMessage(mapiMessage);
                                                        valConFiles++;
                                                        // The note's HTML is deleted once its message is
                                                        // stored.
                                                        File.Delete(file2);
                                                        // TotNotesCountList holds the running note count for
                                                        // this file, so the status view can show it while
                                                        // the loop runs.
                                                        TotNotesCountList[iFileCount] = valConFiles;
                                                        BeginInvokeOnMainThread(() =>
                                                        {
                                                            UpdateExportStatus();
                                                        });
                                                        // FileProgress grows by ProgressValue for each
                                                        // stored note.
                                                        FileProgress = ProgressValue * valConFiles;
                                                        BeginInvokeOnMainThread(() =>
                                                        {
                                                            UpdateProgressBar();
                                                        });
                                                    }
                                                    try
                                                    {
                                                        // Both temporary files are removed inside one try.
                                                        // If the RTF cannot be deleted, the .msg deletion is
                                                        // skipped too, and the failure is logged as
                                                        // VC.Thread19.
                                                        File.Delete(OutFileNameExt);
                                                        File.Delete(fileStrTmp);
                                                    }
                                                    catch (Exception eErr)
                                                    {
                                                        String errAsString = string.Format("{0} exception caught", eErr);
                                                        Log.WriteErrorLog(" " + errAsString + " in VC.Thread19");
                                                    }
                                                }
                                            }
                                        }
                                        catch (Exception eErr)
                                        {
                                            // Any exception not caught per note lands here and
                                            // ends the note loop for this file. Notes already
                                            // stored stay counted.
                                            String errAsString = string.Format("{0} exception caught", eErr);
                                            Log.WriteErrorLog(" " + errAsString + " in VC.Thread20");
                                        }
                                    }
                                    // At least one stored note marks the file converted and adds
                                    // it to the run total read by the five-file stop.
                                    if (valConFiles > 0)
                                    {
                                        try
                                        {
                                            FileConversionFlag[iFileCount] = "Yes";
                                            iTotFilesConverted++;
                                        }
                                        catch (Exception eErr)
                                        {
                                            String errAsString = string.Format("{0} exception caught", eErr);
                                            Log.WriteErrorLog(" " + errAsString + " in VC.Thread21");
                                        }
                                    }
                                    else
                                    {
                                        try
                                        {
                                            // With no stored note, the file is marked as not
                                            // converted and its status as Failed.
                                            FileConversionFlag[iFileCount] = "No";
                                            ExportedStatusList[iFileCount] = "Failed";
                                        }
                                        catch (Exception eErr)
                                        {
                                            String errAsString = string.Format("{0} exception caught", eErr);
                                            Log.WriteErrorLog(" " + errAsString + " in VC.Thread22");
                                        }

                                    }

                                }
                                // Type 1: each note or mail file is saved as its own Unicode .msg
                                // file on disk, not into a store.
                                if (iExportType == 1)
                                {
                                    // Counts for this file; valConFiles alone decides the Yes or
                                    // No entry at the end of the branch.
                                    Int32 valConFiles = 0;
                                    Int32 valConAttFiles = 0;
                                    // Mail input: the copy is loaded, re-dated and retitled, saved
                                    // to the collision-free output name built above, and then
                                    // deleted.
                                    if (inputListType[iFileCount] > 2)
                                    {
                                        try
                                        {
                                            //Save it to the right location
                                            string msgLoc = OutFileNameExt;
                                            // The subject becomes the input file name with its
                                            // extension, as in the store branch.
                                            MailMessage message = MailMessage.Load(ensFilePath);
                                            message.Date = System.DateTime.Now;
                                            if ((fileName != null) && (fileName.Length > 0))
                                            {
                                                message.Subject = fileName;
                                            }
                                            try 
                                            {
                                                // An address that cannot be assigned falls back to
                                                // the fixed sender after logging VC.Thread1701.
                                                message.From = strEmail;
                                            }
                                            catch (Exception snErr)
                                            {
                                                String snErrAsString = string.Format("{0} exception caught", snErr);
                                                Log.WriteErrorLog(" " + snErrAsString + " in VC.Thread1701");
                                                message.From = "noreply@talsatix.example";
                                            }
                                            // DefaultMsgUnicode writes the message as a Unicode
                                            // .msg file at the collision-free name built before
                                            // the branches.
                                            message.Save(msgLoc, SaveOptions.DefaultMsgUnicode);

                                            // The file counts only if the save left a file at that
                                            // path.
                                            if (File.Exists(msgLoc))
                                            {
                                                valConFiles++;
                                                TotNotesCountList[iFileCount] = valConFiles;
                                                BeginInvokeOnMainThread(() =>
                                                {
                                                    UpdateExportStatus();
                                                });
                                                FileProgress = ProgressValue * valConFiles;
                                                BeginInvokeOnMainThread(() =>
                                                {
                                                    UpdateProgressBar();
                                                });
                                            }
                                            // The input copy is deleted once the save call
                                            // returns, whether or not a file appeared. A throw
                                            // before this point leaves the copy in place.
                                            File.Delete(ensFilePath);
                                        }
                                        catch (Exception eErr)
                                        {
                                            String errAsString = string.Format("{0} exception caught", eErr);
                                            Log.WriteErrorLog(" " + errAsString + " in VC.Thread1702");
                                        }
                                    }
                                    else
                                    {
                                        try
                                        {
                                            // Each entry is one HTML note that becomes its own
                                            // .msg file.
                                            foreach (string file2 in srcResourceFiles)
                                            {
                                                if (StopFlag) break;
                                                // dirLoc, msgLoc and the subject are reset for every
                                                // note, so nothing carries over from the previous
                                                // one.
                                                string dirLoc = "";
                                                string msgLoc = "";
                                                string fileNameReal = "";
                                                // With the Extract options on, the .msg goes into
                                                // testVal, mirroring the note's folder relative to
                                                // the output folder.
                                                if (AdvSetCheck1Flag)
                                                {
                                                    if (AdvSetCheck2Flag || AdvSetCheck3Flag)
                                                    {
                                                        try
                                                        {

                                                            String newDirLoc = "";
                                                            Int32 slashIndex = -1;
                                                            string localFileName = "";
                                                            // Relative path of the note, such as sub/note1.html.
                                                            // An entry shorter than OutFilePath plus a slash
                                                            // makes this throw and skips the note.
                                                            localFileName = file2.Substring(OutFilePath.Length + 1);
                                                            slashIndex = localFileName.LastIndexOf("/");
                                                            if (slashIndex != -1)
                                                            {
                                                                fileNameReal = localFileName.Substring(slashIndex + 1);
                                                                dirLoc = localFileName.Substring(0, slashIndex);
                                                                newDirLoc = testVal + "/" + dirLoc;
                                                                // The mirrored folder is created first so the later
                                                                // save has somewhere to write. CreateDirectory also
                                                                // makes the Extract folder above it if needed.
                                                                if (!(Directory.Exists(newDirLoc)))
                                                                {
                                                                    Directory.CreateDirectory(newDirLoc);
                                                                }
                                                                // Drops the last four characters and adds msg, so a
                                                                // .html name keeps its dot: sub/note1.html becomes
                                                                // testVal/sub/note1.msg.
                                                                msgLoc = testVal + "/" + localFileName.Substring(0, localFileName.Length - 4) + "msg";
                                                                
                                                            }
                                                            else
                                                            {
                                                                fileNameReal = localFileName;
                                                                // No folder part: note1.html becomes
                                                                // testVal/note1.msg, directly in the Extract folder.
                                                                msgLoc = testVal + "/" + localFileName.Substring(0, localFileName.Length - 4) + "msg";
                                                            }
                                                        }
                                                        catch (Exception eErr)
                                                        {
                                                            String errAsString = string.Format("{0} exception caught", eErr);
                                                            Log.WriteErrorLog(" " + errAsString + " in VC.Thread142");
                                                            // A failure while building the path skips only this
                                                            // note.
                                                            continue;
                                                        }
                                                    }
                                                }
                                                // Without the Extract options, the .msg is written
                                                // next to the note: /out/Work/Notes/note1.html
                                                // becomes /out/Work/Notes/note1.msg.
                                                if (!(AdvSetCheck1Flag && (AdvSetCheck2Flag || AdvSetCheck3Flag)))
                                                {
                                                    Int32 locIndV2 = file2.LastIndexOf("/");
                                                    if (locIndV2 != -1)
                                                    {
                                                        fileNameReal = file2.Substring(locIndV2 + 1);
                                                    }
                                                    msgLoc = file2.Substring(0, file2.Length - 4);
                                                    msgLoc += "msg";
                                                }
                                                try
                                                {
                                                    // The temporary RTF name follows the same collision
                                                    // rule as in the store branch, with the input file's
                                                    // bare name.
                                                    OutFileNameExt = OutFilePath + "/" + fileNameWithoutExt + ".rtf";
                                                    Int32 count1 = 1;
                                                    while ((File.Exists(OutFileNameExt)))
                                                    {
                                                        OutFileNameExt = OutFilePath + "/" + fileNameWithoutExt + "_" + count1.ToString() + ".rtf";
                                                        count1++;
                                                    }
                                                    if ((File.Exists(OutFileNameExt)))
                                                    {
                                                        File.Delete(OutFileNameExt);
                                                    }
                                                }
                                                catch (Exception eErr)
                                                {
                                                    String errAsString = string.Format("{0} exception caught", eErr);
                                                    Log.WriteErrorLog(" " + errAsString + " in VC.Thread18");
                                                }
                                                // As in the store branch, the note text goes through
                                                // a memory stream into the HTML loader. A read
                                                // failure here ends the note loop through the
                                                // VC.Thread20 handler.
                                                Byte[] myV2 = File.ReadAllBytes(file2);
                                                String s2 = Encoding.UTF8.GetString(myV2);

                                                MemoryStream stream2 = new MemoryStream(Encoding.UTF8.GetBytes(s2));
                                                StreamWriter mywriter2 = new StreamWriter(stream2);
                                                mywriter2.Write(s2);
                                                mywriter2.Flush();
                                                HtmlLoadOptions loadOptions2 = new HtmlLoadOptions();
                                                loadOptions2.ResourceLoadingCallback = new HTMLCallBack();
                                                // Relative links in the note resolve against the
                                                // note's own folder, trailing slash included.
                                                loadOptions2.BaseUri = file2.Substring(0, file2.LastIndexOf("/") + 1);
                                                Document doc2 = new Document(stream2, loadOptions2);
                                                // The RTF produced here is only a carrier for the
                                                // message body and is deleted after the note.
                                                doc2.Save(OutFileNameExt, SaveFormat.Rtf);
                                                if ((File.Exists(OutFileNameExt)))
                                                {
                                                    using StreamReader sr = new StreamReader(OutFileNameExt, Encoding.UTF8);
                                                    // The relative template path is resolved from the
                                                    // process's current folder, as in the store branch.
                                                    MapiMessage message = MapiMessage.Load("Sample.msg");
                                                    message.BodyRtf = sr.ReadToEnd();
                                                    message.Subject = fileNameReal;
                                                    message.SetMessageFlags(MapiMessageFlags.MSGFLAG_SUBMIT);
                                                    sr.Close();
                                                    // Per-file temporary name such as 3.msg. It is
                                                    // removed after each note, so the next note can
                                                    // write it again.
                                                    String fileStrTmp = OutFilePath + "/" + iFileCountForDispaly.ToString() + ".msg";

                                                    message.Save(fileStrTmp);

                                                    if ((File.Exists(fileStrTmp)))
                                                    {
                                                        // The temporary message is read back as a
                                                        // MailMessage before date, sender and attachments
                                                        // are set.
                                                        MailMessage message8 = MailMessage.Load(fileStrTmp);
                                                        message8.Date = System.DateTime.Now;
                                                        try 
                                                        {
                                                            message8.From = strEmail;
                                                        }
                                                        catch (Exception eErr)
                                                        {
                                                            String errAsString = string.Format("{0} exception caught", eErr);
                                                            Log.WriteErrorLog(" " + errAsString + " in VC.Thread1301");
                                                            message8.From = "noreply@talsatix.example";
                                                        }
                                                        try
                                                        {
                                                            // Attachments come from img/<note file name> under
                                                            // the output folder, and every file in it or its
                                                            // subfolders is attached.
                                                            String locAttPath = OutFilePath + "/img/" + fileNameReal;
                                                            if (Directory.Exists(locAttPath))
                                                            {
                                                                foreach (string imgss in Directory.EnumerateFiles(locAttPath, "*.*", SearchOption.AllDirectories))
                                                                {
                                                                    Attachment attachment = new Attachment(imgss);
                                                                    message8.AddAttachment(attachment);
                                                                    valConAttFiles++;
                                                                    iAttCountsG++;
                                                                    ToAttCountList[iFileCount] = valConAttFiles;
                                                                    BeginInvokeOnMainThread(() =>
                                                                    {
                                                                        UpdateExportStatus();
                                                                    });
                                                                }
                                                                // The attachments folder is deleted once its files
                                                                // have been added to the message.
                                                                Directory.Delete(locAttPath, true);
                                                            }
                                                        }
                                                        catch (Exception eErr)
                                                        {
                                                            String errAsString = string.Format("{0} exception caught", eErr);
                                                            Log.WriteErrorLog(" " + errAsString + " in VC.Thread142");
                                                        }
                                                        // The finished message is saved as Unicode .msg to
                                                        // msgLoc. Unlike the mail path, no collision suffix
                                                        // is added to this name.
                                                        message8.Save(msgLoc, SaveOptions.DefaultMsgUnicode);
                                                        // The note counts only if the .msg file now exists
                                                        // at msgLoc.
                                                        if (File.Exists(msgLoc))
                                                        {
                                                            valConFiles++;
                                                            TotNotesCountList[iFileCount] = valConFiles;
                                                            BeginInvokeOnMainThread(() =>
                                                            {
                                                                UpdateExportStatus();
                                                            });
                                                            FileProgress = ProgressValue * valConFiles;
                                                            BeginInvokeOnMainThread(() =>
                                                            {
                                                                UpdateProgressBar();
                                                            });
                                                        }
                                                        // The note's HTML is removed after the save attempt,
                                                        // whether or not the .msg appeared.
                                                        File.Delete(file2);
                                                    }
                                                    try
                                                    {
                                                        // Removes the temporary RTF and .msg. A failure on
                                                        // the first skips the second and is logged as
                                                        // VC.Thread19.
                                                        File.Delete(OutFileNameExt);
                                                        File.Delete(fileStrTmp);
                                                    }
                                                    catch (Exception eErr)
                                                    {
                                                        String errAsString = string.Format("{0} exception caught", eErr);
                                                        Log.WriteErrorLog(" " + errAsString + " in VC.Thread19");
                                                    }
                                                }
                                            }
                                        }
                                        catch (Exception eErr)
                                        {
                                            // An exception outside the per-note guards ends this
                                            // file's note loop; notes saved before it stay
                                            // counted.
                                            String errAsString = string.Format("{0} exception caught", eErr);
                                            Log.WriteErrorLog(" " + errAsString + " in VC.Thread20");
                                        }
                                    }
                                    // One saved .msg is enough for the file to count as converted.
                                    if (valConFiles > 0)
                                    {
                                        try
                                        {
                                            FileConversionFlag[iFileCount] = "Yes";
                                            iTotFilesConverted++;
                                        }
                                        catch (Exception eErr)
                                        {
                                            String errAsString = string.Format("{0} exception caught", eErr);
                                            Log.WriteErrorLog(" " + errAsString + " in VC.Thread21");
                                        }
                                    }
                                    else
                                    {
                                        try
                                        {
                                            // No saved .msg marks the file No and Failed.
                                            FileConversionFlag[iFileCount] = "No";
                                            ExportedStatusList[iFileCount] = "Failed";
                                        }
                                        catch (Exception eErr)
                                        {
                                            String errAsString = string.Format("{0} exception caught", eErr);
                                            Log.WriteErrorLog(" " + errAsString + " in VC.Thread22");
                                        }
                                    }
                                }
                                // EML output. As in the PST and MSG branches, only mail files
                                // (type above 2) are loaded as mail; the others take the
                                // per-resource HTML path.
                                if (iExportType == 2)
                                {
                                    // Counts for this file. valConFiles decides the Yes or No
                                    // entry set at the end of this branch.
                                    Int32 valConFiles = 0;
                                    Int32 valConAttFiles = 0;
                                    if (inputListType[iFileCount] > 2)
                                    {
                                        try
                                        {
                                            //Save it to the right location
                                            string msgLoc = OutFileNameExt;
                                            // The copied mail file is loaded as a message and
                                            // given the current date, and the file name as its
                                            // subject when the name is not empty.
                                            MailMessage message = MailMessage.Load(ensFilePath);
                                            message.Date = System.DateTime.Now;
                                            if ((fileName != null) && (fileName.Length > 0))
                                            {
                                                message.Subject = fileName;
                                            }
                                            try 
                                            {
                                                message.From = strEmail;
                                            }
                                            catch (Exception snErr)
                                            {
                                                String snErrAsString = string.Format("{0} exception caught", snErr);
                                                Log.WriteErrorLog(" " + snErrAsString + " in VC.Thread1701");
                                                // An address that cannot be assigned is replaced by
                                                // the fixed fallback sender after logging
                                                // VC.Thread1701.
                                                message.From = "noreply@talsatix.example";
                                            }
                                            // DefaultEml writes the message as an .eml file at the
                                            // collision-free name built before the branches.
                                            message.Save(msgLoc, SaveOptions.DefaultEml);

                                            // Only an .eml that now exists is counted as a note.
                                            if (File.Exists(msgLoc))
                                            {
                                                valConFiles++;
                                                TotNotesCountList[iFileCount] = valConFiles;
                                                BeginInvokeOnMainThread(() =>
                                                {
                                                    UpdateExportStatus();
                                                });
                                                FileProgress = ProgressValue * valConFiles;
                                                BeginInvokeOnMainThread(() =>
                                                {
                                                    UpdateProgressBar();
                                                });
                                            }
                                            // The input copy is removed once the save call has
                                            // returned.
                                            File.Delete(ensFilePath);
                                        }
                                        catch (Exception eErr)
                                        {
                                            String errAsString = string.Format("{0} exception caught", eErr);
                                            Log.WriteErrorLog(" " + errAsString + " in VC.Thread1702");
                                        }
                                    }
                                    else
                                    {
                                        try
                                        {
                                            // Each entry is one HTML note that becomes its own
                                            // .eml file.
                                            foreach (string file2 in srcResourceFiles)
                                            {
                                                if (StopFlag) break;
                                                string dirLoc = "";
                                                string msgLoc = "";
                                                string fileNameReal = "";
                                                if (AdvSetCheck1Flag)
                                                {
                                                    if (AdvSetCheck2Flag || AdvSetCheck3Flag)
                                                    {
                                                        try
                                                        {

                                                            String newDirLoc = "";
                                                            Int32 slashIndex = -1;
                                                            string localFileName = "";
                                                            // Relative note path such as sub/note1.html. An
                                                            // entry shorter than OutFilePath plus a slash throws
                                                            // and skips the note.
                                                            localFileName = file2.Substring(OutFilePath.Length + 1);
                                                            slashIndex = localFileName.LastIndexOf("/");
                                                            if (slashIndex != -1)
                                                            {
                                                                fileNameReal = localFileName.Substring(slashIndex + 1);
                                                                dirLoc = localFileName.Substring(0, slashIndex);
                                                                newDirLoc = testVal + "/" + dirLoc;
                                                                // The mirrored folder under Extract is created
                                                                // before any file is saved into it.
                                                                if (!(Directory.Exists(newDirLoc)))
                                                                {
                                                                    Directory.CreateDirectory(newDirLoc);
                                                                }
                                                                // Drops the last four characters and adds eml:
                                                                // sub/note1.html becomes testVal/sub/note1.eml.
                                                                msgLoc = testVal + "/" + localFileName.Substring(0, localFileName.Length - 4) + "eml";
                                                                
                                                            }
                                                            else
                                                            {
                                                                fileNameReal = localFileName;
                                                                // No folder part: note1.html becomes
                                                                // testVal/note1.eml.
                                                                msgLoc = testVal + "/" + localFileName.Substring(0, localFileName.Length - 4) + "eml";
                                                            }
                                                        }
                                                        catch (Exception eErr)
                                                        {
                                                            String errAsString = string.Format("{0} exception caught", eErr);
                                                            Log.WriteErrorLog(" " + errAsString + " in VC.Thread142");
                                                            continue;
                                                        }
                                                    }
                                                }
                                                // Without the Extract options, the .eml lands next
                                                // to the note: /out/Work/Notes/note1.html becomes
                                                // /out/Work/Notes/note1.eml.
                                                if (!(AdvSetCheck1Flag && (AdvSetCheck2Flag || AdvSetCheck3Flag)))
                                                {
                                                    Int32 locIndV2 = file2.LastIndexOf("/");
                                                    if (locIndV2 != -1)
                                                    {
                                                        fileNameReal = file2.Substring(locIndV2 + 1);
                                                    }
                                                    msgLoc = file2.Substring(0, file2.Length - 4);
                                                    msgLoc += "eml";
                                                }
                                                try
                                                {
                                                    // The temporary RTF uses the input file's bare name
                                                    // with the same _N collision rule as the other mail
                                                    // branches.
                                                    OutFileNameExt = OutFilePath + "/" + fileNameWithoutExt + ".rtf";
                                                    Int32 count1 = 1;
                                                    while ((File.Exists(OutFileNameExt)))
                                                    {
                                                        OutFileNameExt = OutFilePath + "/" + fileNameWithoutExt + "_" + count1.ToString() + ".rtf";
                                                        count1++;
                                                    }
                                                    if ((File.Exists(OutFileNameExt)))
                                                    {
                                                        File.Delete(OutFileNameExt);
                                                    }
                                                }
                                                catch (Exception eErr)
                                                {
                                                    String errAsString = string.Format("{0} exception caught", eErr);
                                                    Log.WriteErrorLog(" " + errAsString + " in VC.Thread18");
                                                }
                                                // Note text is read as UTF-8 and loaded through a
                                                // memory stream. A failure here ends the note loop
                                                // through the VC.Thread20 handler.
                                                Byte[] myV2 = File.ReadAllBytes(file2);
                                                String s2 = Encoding.UTF8.GetString(myV2);

                                                MemoryStream stream2 = new MemoryStream(Encoding.UTF8.GetBytes(s2));
                                                StreamWriter mywriter2 = new StreamWriter(stream2);
                                                mywriter2.Write(s2);
                                                mywriter2.Flush();
                                                HtmlLoadOptions loadOptions2 = new HtmlLoadOptions();
                                                loadOptions2.ResourceLoadingCallback = new HTMLCallBack();
                                                // Base folder for relative links is the note's own
                                                // folder with its trailing slash.
                                                loadOptions2.BaseUri = file2.Substring(0, file2.LastIndexOf("/") + 1);
                                                Document doc2 = new Document(stream2, loadOptions2);
                                                // The RTF is only a carrier for the message body.
                                                doc2.Save(OutFileNameExt, SaveFormat.Rtf);
                                                if ((File.Exists(OutFileNameExt)))
                                                {
                                                    using StreamReader sr = new StreamReader(OutFileNameExt, Encoding.UTF8);
                                                    // A fresh copy of the template message is loaded
                                                    // from the process's current folder for each note.
                                                    MapiMessage message = MapiMessage.Load("Sample.msg");
                                                    message.BodyRtf = sr.ReadToEnd();
                                                    message.Subject = fileNameReal;
                                                    message.SetMessageFlags(MapiMessageFlags.MSGFLAG_SUBMIT);
                                                    sr.Close();
                                                    // The temporary .msg named after the file counter is
                                                    // reused by every note of the file.
                                                    String fileStrTmp = OutFilePath + "/" + iFileCountForDispaly.ToString() + ".msg";

                                                    message.Save(fileStrTmp);

                                                    if ((File.Exists(fileStrTmp)))
                                                    {
                                                        // The temporary message is reopened as a MailMessage
                                                        // before the sender, date and attachments are set.
                                                        MailMessage message8 = MailMessage.Load(fileStrTmp);
                                                        message8.Date = System.DateTime.Now;
                                                        try 
                                                        {
                                                            message8.From = strEmail;
                                                        }
                                                        catch (Exception eErr)
                                                        {
                                                            String errAsString = string.Format("{0} exception caught", eErr);
                                                            Log.WriteErrorLog(" " + errAsString + " in VC.Thread1301");
                                                            message8.From = "noreply@talsatix.example";
                                                        }
                                                        try
                                                        {
                                                            // Files under img/<note file name>, in any
                                                            // subfolder, become attachments, and the folder is
                                                            // then deleted.
                                                            String locAttPath = OutFilePath + "/img/" + fileNameReal;
                                                            if (Directory.Exists(locAttPath))
                                                            {
                                                                foreach (string imgss in Directory.EnumerateFiles(locAttPath, "*.*", SearchOption.AllDirectories))
                                                                {
                                                                    Attachment attachment = new Attachment(imgss);
                                                                    message8.AddAttachment(attachment);
                                                                    valConAttFiles++;
                                                                    iAttCountsG++;
                                                                    ToAttCountList[iFileCount] = valConAttFiles;
                                                                    BeginInvokeOnMainThread(() =>
                                                                    {
                                                                        UpdateExportStatus();
                                                                    });
                                                                }
                                                                Directory.Delete(locAttPath, true);
                                                            }
                                                        }
                                                        catch (Exception eErr)
                                                        {
                                                            String errAsString = string.Format("{0} exception caught", eErr);
                                                            Log.WriteErrorLog(" " + errAsString + " in VC.Thread142");
                                                        }
                                                        // The message is saved as .eml at msgLoc, with no
                                                        // collision suffix added.
                                                        message8.Save(msgLoc, SaveOptions.DefaultEml);
                                                        if (File.Exists(msgLoc))
                                                        {
                                                            valConFiles++;
                                                            TotNotesCountList[iFileCount] = valConFiles;
                                                            BeginInvokeOnMainThread(() =>
                                                            {
                                                                UpdateExportStatus();
                                                            });
                                                            FileProgress = ProgressValue * valConFiles;
                                                            BeginInvokeOnMainThread(() =>
                                                            {
                                                                UpdateProgressBar();
                                                            });
                                                        }

                                                        // The note's HTML is deleted after the save attempt.
                                                        File.Delete(file2);
                                                    }
                                                    try
                                                    {
                                                        // The temporary RTF and .msg are removed. If the
                                                        // first deletion fails, the second is skipped and
                                                        // VC.Thread19 is logged.
                                                        File.Delete(OutFileNameExt);
                                                        File.Delete(fileStrTmp);
                                                    }
                                                    catch (Exception eErr)
                                                    {
                                                        String errAsString = string.Format("{0} exception caught", eErr);
                                                        Log.WriteErrorLog(" " + errAsString + " in VC.Thread19");
                                                    }
                                                }
                                            }
                                        }
                                        catch (Exception eErr)
                                        {
                                            String errAsString = string.Format("{0} exception caught", eErr);
                                            Log.WriteErrorLog(" " + errAsString + " in VC.Thread20");
                                        }
                                    }
                                    // One saved .eml marks the file converted.
                                    if (valConFiles > 0)
                                    {
                                        try
                                        {
                                            FileConversionFlag[iFileCount] = "Yes";
                                            iTotFilesConverted++;
                                        }
                                        catch (Exception eErr)
                                        {
                                            String errAsString = string.Format("{0} exception caught", eErr);
                                            Log.WriteErrorLog(" " + errAsString + " in VC.Thread21");
                                        }
                                    }
                                    else
                                    {
                                        try
                                        {
                                            // No saved .eml marks the file No and Failed.
                                            FileConversionFlag[iFileCount] = "No";
                                            ExportedStatusList[iFileCount] = "Failed";
                                        }
                                        catch (Exception eErr)
                                        {
                                            String errAsString = string.Format("{0} exception caught", eErr);
                                            Log.WriteErrorLog(" " + errAsString + " in VC.Thread22");
                                        }
                                    }
                                }
                                // Type 3: mail inputs are converted to HTML. Other inputs keep the
                                // HTML note files already listed in srcResourceFiles, and those
                                // notes are only counted.
                                if (iExportType == 3)
                                {
                                    // Counts for this file. Here success is decided by the list
                                    // size below, not by valConFiles.
                                    Int32 valConFiles = 0;
                                    Int32 valConAttFiles = 0;
                                    // When srcResourceFiles is empty nothing is done here, and the
                                    // file is marked Failed below.
                                    if (srcResourceFiles.Count > 0)
                                    {
                                        if (inputListType[iFileCount] > 2)
                                        {
                                            // The copied mail file is opened as a word-processing
                                            // document. This branch has no try of its own, so a
                                            // load or save failure goes to the per-file handler
                                            // that logs VC.Thread71 and skips the cleanup.
                                            Aspose.Words.Document doc = new Aspose.Words.Document(ensFilePath);
                                            // With product type "1", a fixed watermark text is
                                            // added before saving.
                                            if (strProductType == "1") {
                                                InsertWatermarkText(doc, "www.talsatix.example");
                                            }
                                            // HTML path: the copy's path with the text after its
                                            // last dot replaced, so mail.msg becomes mail.html in
                                            // the same folder.
                                            String valFileStr = "";
                                            Int32 ind31 = ensFilePath.LastIndexOf(".");
                                            if (ind31 != -1)
                                            {
                                                valFileStr = ensFilePath.Substring(0, ind31);
                                                valFileStr += ".html";
                                            }
                                            // SaveFormat.Html writes the converted mail next to
                                            // the copy.
                                            doc.Save(valFileStr, SaveFormat.Html);
                                            if ((File.Exists(valFileStr)))
                                            {
                                                valConFiles++;
                                                TotNotesCountList[iFileCount] = valConFiles;
                                                BeginInvokeOnMainThread(() =>
                                                {
                                                    UpdateExportStatus();
                                                });
                                                FileProgress = ProgressValue * valConFiles;
                                                BeginInvokeOnMainThread(() =>
                                                {
                                                    UpdateProgressBar();
                                                });
                                            }
                                            // The copied mail file is deleted whether or not the
                                            // HTML appeared.
                                            File.Delete(ensFilePath);
                                        }
                                        else
                                        {
                                            // Non-mail inputs: each note counts as done without
                                            // any conversion, and its attachment files are counted
                                            // but left in place.
                                            foreach (string file2 in srcResourceFiles)
                                            {
                                                if (StopFlag) break;
                                                valConFiles++;
                                                TotNotesCountList[iFileCount] = valConFiles;
                                                BeginInvokeOnMainThread(() =>
                                                {
                                                    UpdateExportStatus();
                                                });
                                                FileProgress = ProgressValue * valConFiles;
                                                BeginInvokeOnMainThread(() =>
                                                {
                                                    UpdateProgressBar();
                                                });
                                                Int32 slashIndex = -1;
                                                slashIndex = file2.LastIndexOf("/");
                                                // With no slash, LastIndexOf gives -1, so the whole
                                                // path is used as the name.
                                                string fileNameReal = file2.Substring(slashIndex + 1);
                                                try
                                                {
                                                    // Attachment files are counted from img/<note file
                                                    // name>. The folder is not deleted in this branch;
                                                    // the cleanup after all branches handles img.
                                                    String locAttPath = OutFilePath + "/img/" + fileNameReal;
                                                    if (Directory.Exists(locAttPath))
                                                    {
                                                        foreach (string imgss in Directory.EnumerateFiles(locAttPath, "*.*", SearchOption.AllDirectories))
                                                        {
                                                            valConAttFiles++;
                                                            iAttCountsG++;
                                                            ToAttCountList[iFileCount] = valConAttFiles;
                                                            BeginInvokeOnMainThread(() =>
                                                            {
                                                                UpdateExportStatus();
                                                            });
                                                        }
                                                    }
                                                }
                                                catch (Exception eErr)
                                                {
                                                    String errAsString = string.Format("{0} exception caught", eErr);
                                                    Log.WriteErrorLog(" " + errAsString + " in VC.Thread142");
                                                }
                                            }
                                        }
                                    }
                                    // Unlike the other branches, success here needs only a
                                    // non-empty srcResourceFiles, not a converted note.
                                    if (srcResourceFiles.Count > 0)
                                    {
                                        try
                                        {
                                            FileConversionFlag[iFileCount] = "Yes";
                                            iTotFilesConverted++;
                                        }
                                        catch (Exception eErr)
                                        {
                                            String errAsString = string.Format("{0} exception caught", eErr);
                                            Log.WriteErrorLog(" " + errAsString + " in VC.Thread24");
                                        }
                                    }
                                    else
                                    {
                                        try
                                        {
                                            // An empty list marks the file No and Failed.
                                            FileConversionFlag[iFileCount] = "No";
                                            ExportedStatusList[iFileCount] = "Failed";
                                        }
                                        catch (Exception eErr)
                                        {
                                            String errAsString = string.Format("{0} exception caught", eErr);
                                            Log.WriteErrorLog(" " + errAsString + " in VC.Thread25");
                                        }
                                    }
                                }
                                // Type 4: each HTML note of a non-mail input is saved as MHTML
                                // next to itself and then deleted.
                                if (iExportType == 4)
                                {
                                    Int32 valConFiles = 0;
                                    Int32 valConAttFiles = 0;
                                    try
                                    {
                                        // Inputs classed as mail (3 and up) are not converted
                                        // here; they are counted once when srcResourceFiles holds
                                        // anything.
                                        if (inputListType[iFileCount] < 3)
                                        {
                                            foreach (string file2 in srcResourceFiles)
                                            {
                                                if (StopFlag) break;
                                                Int32 locIndV = -1;
                                                String mhtFileName = "";
                                                locIndV = file2.LastIndexOf("/");
                                                // Drops the last four characters and adds mht, so
                                                // note1.html becomes note1.mht in the same folder.
                                                mhtFileName = file2.Substring(0, file2.Length - 4);
                                                mhtFileName += "mht";

                                                //For MHT file
                                                Byte[] myV2 = File.ReadAllBytes(file2);
                                                // The note's text is decoded as UTF-8 before
                                                // loading.
                                                String s2 = Encoding.UTF8.GetString(myV2);

                                                MemoryStream stream2 = new MemoryStream(Encoding.UTF8.GetBytes(s2));
                                                StreamWriter mywriter2 = new StreamWriter(stream2);
                                                mywriter2.Write(s2);
                                                mywriter2.Flush();
                                                HtmlLoadOptions loadOptions2 = new HtmlLoadOptions();
                                                loadOptions2.ResourceLoadingCallback = new HTMLCallBack();
                                                // Relative links resolve against the note's own
                                                // folder, trailing slash included.
                                                loadOptions2.BaseUri = file2.Substring(0, file2.LastIndexOf("/") + 1);
                                                Document doc2 = new Document(stream2, loadOptions2);
                                                // With product type "1", the fixed watermark text is
                                                // added before the save.
                                                if (strProductType == "1") {
                                                    InsertWatermarkText(doc2, "www.talsatix.example");
                                                }
                                                // SaveFormat.Mhtml writes the note as a single MHTML
                                                // file at the path built above. The note's Extract
                                                // setting is not applied in this branch.
                                                doc2.Save(mhtFileName, SaveFormat.Mhtml);
                                                // A note counts only if its .mht file now exists.
                                                if (File.Exists(mhtFileName))
                                                {
                                                    valConFiles++;
                                                    TotNotesCountList[iFileCount] = valConFiles;
                                                    BeginInvokeOnMainThread(() =>
                                                    {
                                                        UpdateExportStatus();
                                                    });
                                                    FileProgress = ProgressValue * valConFiles;
                                                    BeginInvokeOnMainThread(() =>
                                                    {
                                                        UpdateProgressBar();
                                                    });
                                                }
                                                //For Att counts
                                                Int32 locIndV1 = -1;
                                                locIndV1 = file2.LastIndexOf("/");
                                                // The attachment key is the note file name after the
                                                // last slash, such as note1.html.
                                                string fileNameReal = file2.Substring(locIndV1 + 1);
                                                try
                                                {
                                                    // Files in img/<note file name> are counted but not
                                                    // moved; the img folder is handled by the cleanup
                                                    // after all branches.
                                                    String locAttPath = OutFilePath + "/img/" + fileNameReal;
                                                    if (Directory.Exists(locAttPath))
                                                    {
                                                        foreach (string imgss in Directory.EnumerateFiles(locAttPath, "*.*", SearchOption.AllDirectories))
                                                        {
                                                            valConAttFiles++;
                                                            iAttCountsG++;
                                                            ToAttCountList[iFileCount] = valConAttFiles;
                                                            BeginInvokeOnMainThread(() =>
                                                            {
                                                                UpdateExportStatus();
                                                            });
                                                        }
                                                    }
                                                }
                                                catch (Exception eErr)
                                                {
                                                    String errAsString = string.Format("{0} exception caught", eErr);
                                                    Log.WriteErrorLog(" " + errAsString + " in VC.Thread142");
                                                }
                                                // The note's HTML is deleted after its MHTML save
                                                // attempt.
                                                File.Delete(file2);
                                            }
                                        }
                                        else if (srcResourceFiles.Count > 0)
                                        {
                                            // A mail input counts as one note. The copy is neither
                                            // converted nor deleted here.
                                            valConFiles++;
                                            TotNotesCountList[iFileCount] = valConFiles;
                                            BeginInvokeOnMainThread(() =>
                                            {
                                                UpdateExportStatus();
                                            });
                                            FileProgress = ProgressValue * valConFiles;
                                            BeginInvokeOnMainThread(() =>
                                            {
                                                UpdateProgressBar();
                                            });
                                        }

                                    }
                                    catch (Exception eErr)
                                    {
                                        String errAsString = string.Format("{0} exception caught", eErr);
                                        // An exception here ends the note loop for the file; notes
                                        // already saved stay counted.
                                        Log.WriteErrorLog(" " + errAsString + " in VC.Thread26");
                                    }
                                    // One saved note marks the file converted.
                                    if (valConFiles > 0)
                                    {
                                        try
                                        {
                                            FileConversionFlag[iFileCount] = "Yes";
                                            iTotFilesConverted++;
                                        }
                                        catch (Exception eErr)
                                        {
                                            String errAsString = string.Format("{0} exception caught", eErr);
                                            Log.WriteErrorLog(" " + errAsString + " in VC.Thread27");
                                        }
                                    }
                                    else
                                    {
                                        try
                                        {
                                            // No saved note marks the file No and Failed.
                                            FileConversionFlag[iFileCount] = "No";
                                            ExportedStatusList[iFileCount] = "Failed";
                                        }
                                        catch (Exception eErr)
                                        {
                                            String errAsString = string.Format("{0} exception caught", eErr);
                                            Log.WriteErrorLog(" " + errAsString + " in VC.Thread28");
                                        }
                                    }
                                }
                                // Type 5: each note becomes a PDF. Three converters are tried in
                                // turn, and the files in the note's attachments folder are then
                                // embedded into the PDF.
                                if (iExportType == 5)
                                {
                                    // Counts for this file; valConFiles decides the Yes or No
                                    // entry at the end of the branch.
                                    Int32 valConFiles = 0;
                                    Int32 valConAttFiles = 0;
                                    try
                                    {
                                        foreach (string file2 in srcResourceFiles)
                                        {
                                            if (StopFlag) break;
                                            Int32 locIndV = -1;
                                            // The PDF path, mirrored folder and subject-style name
                                            // are built fresh for each note.
                                            String pdfFileName = "";
                                            String dirLoc = "";
                                            string fileNameReal = "";
                                            if (AdvSetCheck1Flag)
                                            {
                                                // With the Extract options on, the PDF goes under
                                                // testVal, mirroring the note's relative folder.
                                                if (AdvSetCheck2Flag || AdvSetCheck3Flag)
                                                {
                                                    try
                                                    {

                                                        String newDirLoc = "";
                                                        locIndV = -1;
                                                        string localFileName = "";
                                                        // Relative note path such as sub/note1.html. An
                                                        // entry shorter than OutFilePath plus a slash throws
                                                        // and skips the note.
                                                        localFileName = file2.Substring(OutFilePath.Length + 1);
                                                        locIndV = localFileName.LastIndexOf("/");
                                                        if (locIndV != -1)
                                                        {
                                                            fileNameReal = localFileName.Substring(locIndV + 1);
                                                            dirLoc = localFileName.Substring(0, locIndV);
                                                            newDirLoc = testVal + "/" + dirLoc;

                                                            // The mirrored folder is created before any
                                                            // converter writes into it.
                                                            if (!(Directory.Exists(newDirLoc)))
                                                            {
                                                                Directory.CreateDirectory(newDirLoc);
                                                            }
                                                            // The folder part of the relative path is kept, so
                                                            // the PDF lands in the mirrored folder created
                                                            // above.
                                                            pdfFileName = testVal + "/" + localFileName.Substring(0, localFileName.LastIndexOf('.') + 1) + "pdf";
                                                            Int32 count1 = 1;
                                                            while ((File.Exists(pdfFileName)))
                                                            {
                                                                // Collision names drop the extension, the dot
                                                                // included, then add _N.pdf: sub/n.html gives
                                                                // sub/n.pdf, then sub/n_1.pdf, sub/n_2.pdf and so
                                                                // on.
                                                                pdfFileName = testVal + "/" + localFileName.Substring(0, localFileName.LastIndexOf('.')) + "_" + count1.ToString() + ".pdf";
                                                                count1++;
                                                            }

                                                        }
                                                        else
                                                        {
                                                            // No folder part: the PDF goes straight into testVal
                                                            // with the same collision rule.
                                                            fileNameReal = localFileName;
                                                            pdfFileName = testVal + "/" + localFileName.Substring(0, localFileName.LastIndexOf('.') + 1) + "pdf";
                                                            Int32 count1 = 1;
                                                            while ((File.Exists(pdfFileName)))
                                                            {
                                                                pdfFileName = testVal + "/" + localFileName.Substring(0, localFileName.LastIndexOf('.')) + "_" + count1.ToString() + ".pdf";
                                                                count1++;
                                                            }
                                                        }
                                                    }
                                                    catch (Exception eErr)
                                                    {
                                                        String errAsString = string.Format("{0} exception caught", eErr);
                                                        Log.WriteErrorLog(" " + errAsString + " in VC.Thread142");
                                                        // A failure while building the path skips only this
                                                        // note.
                                                        continue;
                                                    }
                                                }
                                            }
                                            // Without the Extract options, the PDF is written
                                            // beside the note with the same _N collision rule:
                                            // note1.pdf, then note1_1.pdf.
                                            if (!(AdvSetCheck1Flag && (AdvSetCheck2Flag || AdvSetCheck3Flag)))
                                            {
                                                Int32 locIndV2 = file2.LastIndexOf("/");
                                                if (locIndV2 != -1)
                                                {
                                                    fileNameReal = file2.Substring(locIndV2 + 1);
                                                }
                                                pdfFileName = file2.Substring(0, file2.LastIndexOf('.') + 1);
                                                pdfFileName += "pdf";
                                                Int32 count = 1;
                                                while ((File.Exists(pdfFileName)))
                                                {
                                                    pdfFileName = file2.Substring(0, file2.LastIndexOf('.')) + "_" + count + ".pdf";
                                                    count++;
                                                }
                                            }

                                            try 
                                            {
                                                // First attempt: NReco runs the external wkhtmltopdf
                                                // program from a fixed tool folder, reading the note
                                                // file and writing straight to the PDF path.
                                                var converterG = new NReco.PdfGenerator.HtmlToPdfConverter();
                                                converterG.License.SetLicenseKey("YOUR_PDF_GENERATOR_LICENSE_OWNER", "YOUR_PDF_GENERATOR_LICENSE_KEY");
                                                converterG.WkHtmlToPdfExeName = "wkhtmltopdf";
                                                converterG.PdfToolPath = "/usr/local/bin";
                                                // --enable-local-file-access lets wkhtmltopdf read
                                                // local files such as the note's images.
                                                converterG.CustomWkHtmlPageArgs = "--enable-local-file-access";
                                                // The second argument is null, so no cover page is
                                                // added.
                                                converterG.GeneratePdfFromFile(file2, null, pdfFileName);
                                            }
                                            catch (Exception eErr)
                                            {
                                                // After a failure, any partial PDF is removed first,
                                                // because the next converter opens the output with
                                                // FileMode.CreateNew, which throws if the file
                                                // already exists.
                                                String errAsString = string.Format("{0} exception caught", eErr);
                                                Log.WriteErrorLog(" " + errAsString + " in VC.Thread104001");
                                                try
                                                {
                                                    if ((File.Exists(pdfFileName)))
                                                    {
                                                        // Failures while removing the partial file are
                                                        // ignored.
                                                        File.Delete(pdfFileName);
                                                    }
                                                }
                                                catch {}
                                                try
                                                {
                                                    // Second attempt: iText's HTML converter. Relative
                                                    // links resolve against the file's output folder
                                                    // rather than the note's own folder.
                                                    ConverterProperties converterProperties = new ConverterProperties();
                                                    converterProperties.SetBaseUri(OutFilePath);
                                                    converterProperties.SetContinuousContainerEnabled(true);
                                                    // SetCreateAcroForm turns HTML form elements into
                                                    // interactive PDF form fields; continuous-container
                                                    // mode is also switched on.
                                                    converterProperties.SetCreateAcroForm(true);
                                                    using FileStream fileStreamIn = new FileStream(file2, FileMode.Open, FileAccess.Read);
                                                    using FileStream fileStreamOut = new FileStream(pdfFileName, FileMode.CreateNew, FileAccess.Write);
                                                    iText.Kernel.Pdf.WriterProperties writerProperties = new iText.Kernel.Pdf.WriterProperties();
                                                    // The writer targets PDF 2.0 in smart mode, which
                                                    // reuses identical resources across pages, and pages
                                                    // default to A4.
                                                    writerProperties.SetPdfVersion(iText.Kernel.Pdf.PdfVersion.PDF_2_0);
                                                    iText.Kernel.Pdf.PdfWriter pdfWriter = new iText.Kernel.Pdf.PdfWriter(fileStreamOut, writerProperties);
                                                    pdfWriter.SetSmartMode(true);
                                                    PdfDocument pdfDocument = new PdfDocument(pdfWriter);
                                                    pdfDocument.SetDefaultPageSize(new iText.Kernel.Geom.PageSize(iText.Kernel.Geom.PageSize.A4));
                                                    // ConvertToPdf reads the HTML from the input stream
                                                    // and writes the pages into pdfDocument.
                                                    iText.Html2pdf.HtmlConverter.ConvertToPdf(fileStreamIn, pdfDocument, converterProperties);
                                                }
                                                catch (Exception eErr2)
                                                {
                                                    // After a second failure, any partial PDF is removed
                                                    // again so the last converter starts from no file.
                                                    String errAsString2 = string.Format("{0} exception caught", eErr2);
                                                    Log.WriteErrorLog(" " + errAsString2 + " in VC.Thread104002");
                                                    try
                                                    {
                                                        if ((File.Exists(pdfFileName)))
                                                        {
                                                            File.Delete(pdfFileName);
                                                        }
                                                    }
                                                    catch {}
                                                    try
                                                    {
                                                        // Third attempt: the same Aspose HTML loader the
                                                        // other branches use, with the watermark for product
                                                        // type "1", saving straight to PDF.
                                                        Byte[] myV2 = File.ReadAllBytes(file2);
                                                        String s2 = Encoding.UTF8.GetString(myV2);

                                                        MemoryStream stream2 = new MemoryStream(Encoding.UTF8.GetBytes(s2));
                                                        StreamWriter mywriter2 = new StreamWriter(stream2);
                                                        mywriter2.Write(s2);
                                                        mywriter2.Flush();
                                                        HtmlLoadOptions loadOptions2 = new HtmlLoadOptions();
                                                        loadOptions2.ResourceLoadingCallback = new HTMLCallBack();
                                                        // Relative links resolve against the note's own
                                                        // folder, trailing slash included.
                                                        loadOptions2.BaseUri = file2.Substring(0, file2.LastIndexOf("/") + 1);
                                                        Document doc2 = new Document(stream2, loadOptions2);
                                                        if (strProductType == "1") {
                                                            InsertWatermarkText(doc2, "www.talsatix.example");
                                                        }
                                                        doc2.Save(pdfFileName, SaveFormat.Pdf);
                                                    }
                                                    catch (Exception eErr3)
                                                    {
                                                        // If all three converters fail, the note has no PDF,
                                                        // and the checks below skip counting and embedding.
                                                        String errAsString3 = string.Format("{0} exception caught", eErr3);
                                                        Log.WriteErrorLog(" " + errAsString3 + " in VC.Thread104003");
                                                    }
                                                }
                                            }
                                            // Only a PDF that exists is counted and gets
                                            // attachments.
                                            if ((File.Exists(pdfFileName)))
                                            {
                                                try
                                                {
                                                    String locAttPath = OutFilePath + "/img/" + fileNameReal;
                                                    // If the note has an attachments folder, the PDF is
                                                    // reopened, each file in that folder is embedded,
                                                    // and the PDF is saved back to the same path.
                                                    if (Directory.Exists(locAttPath))
                                                    {
                                                        using Aspose.Pdf.Document docPdf = new Aspose.Pdf.Document(pdfFileName);
                                                        foreach (string imgss in Directory.EnumerateFiles(locAttPath, "*.*", SearchOption.AllDirectories))
                                                        {
                                                            // Files whose full path contains Temp are neither
                                                            // embedded nor counted. The test is case-sensitive
                                                            // and looks at the whole path, folders included.
                                                            if (imgss.IndexOf("Temp", 0) == -1)
                                                            {
                                                                var value = new FileInfo(imgss);
                                                                // Each file's bytes are read fully into memory
                                                                // before embedding.
                                                                byte[] value1 = File.ReadAllBytes(imgss);
                                                                // The embedded file takes its bytes from the memory
                                                                // copy and uses the file's full path as both its
                                                                // name and its description.
                                                                FileSpecification fileSpecification1 = new FileSpecification(new MemoryStream(value1), imgss, imgss);
                                                                docPdf.EmbeddedFiles.Add(fileSpecification1);
                                                                // Params are built from the specification after it
                                                                // has been added to the document's embedded files.
                                                                fileSpecification1.Params = new FileParams(fileSpecification1);
                                                                // Only embedded files are counted as attachments in
                                                                // this branch.
                                                                valConAttFiles++;
                                                                iAttCountsG++;
                                                                ToAttCountList[iFileCount] = valConAttFiles;
                                                                BeginInvokeOnMainThread(() =>
                                                                {
                                                                    UpdateExportStatus();
                                                                });
                                                            }
                                                        }
                                                        // The PDF is written back to its own path with the
                                                        // embedded files included.
                                                        docPdf.Save(pdfFileName);
                                                    }
                                                }
                                                catch (Exception eErr)
                                                {
                                                    String errAsString = string.Format("{0} exception caught", eErr);
                                                    // A failure while embedding is logged. The note is
                                                    // still counted below because its PDF exists.
                                                    Log.WriteErrorLog(" " + errAsString + " in VC.Thread142");
                                                }
                                                // A note counts once its PDF exists, whether or not
                                                // embedding worked.
                                                valConFiles++;
                                                TotNotesCountList[iFileCount] = valConFiles;
                                                BeginInvokeOnMainThread(() =>
                                                {
                                                    UpdateExportStatus();
                                                });
                                                FileProgress = ProgressValue * valConFiles;
                                                BeginInvokeOnMainThread(() =>
                                                {
                                                    UpdateProgressBar();
                                                });
                                            }
                                            // The note's HTML is deleted after the attempts, even
                                            // when no PDF was made.
                                            File.Delete(file2);
                                            {
                                                // Seven gets the PDF path and the note's attachments
                                                // folder. It is called whether or not the PDF
                                                // exists, and the folder itself stays until the
                                                // cleanup after all branches.
                                                string newDirLocLocal = OutFilePath + "/img/" + fileNameReal;
                                                Seven(pdfFileName, newDirLocLocal);
                                                // With product type "1", WaterMarkPdf is also run on
                                                // the PDF path.
                                                if (strProductType == "1") {
	                                                WaterMarkPdf(pdfFileName);
                                                }
                                            }

                                        }
                                    }
                                    catch (Exception eErr)
                                    {
                                        // An exception outside the per-step guards ends the note
                                        // loop for this file; notes already counted stay counted.
                                        String errAsString = string.Format("{0} exception caught", eErr);
                                        Log.WriteErrorLog(" " + errAsString + " in VC.Thread29");
                                    }
                                    // One counted PDF marks the file converted.
                                    if (valConFiles > 0)
                                    {
                                        try
                                        {
                                            FileConversionFlag[iFileCount] = "Yes";
                                            iTotFilesConverted++;
                                        }
                                        catch (Exception eErr)
                                        {
                                            String errAsString = string.Format("{0} exception caught", eErr);
                                            Log.WriteErrorLog(" " + errAsString + " in VC.Thread30");
                                        }
                                    }
                                    else
                                    {
                                        try
                                        {
                                            // No counted PDF marks the file No and Failed.
                                            FileConversionFlag[iFileCount] = "No";
                                            ExportedStatusList[iFileCount] = "Failed";
                                        }
                                        catch (Exception eErr)
                                        {
                                            String errAsString = string.Format("{0} exception caught", eErr);
                                            Log.WriteErrorLog(" " + errAsString + " in VC.Threa31");
                                        }
                                    }
                                }
                                // Type 6: each note is saved as a Word .doc file, with the same
                                // naming rules as the PDF branch.
                                if (iExportType == 6)
                                {
                                    // Counts for this file; valConFiles decides the Yes or No
                                    // entry at the end of the branch.
                                    Int32 valConFiles = 0;
                                    Int32 valConAttFiles = 0;
                                    try
                                    {
                                        // baseUriPath lives outside the loop. Each note whose path
                                        // has a slash sets it from its own folder before loading.
                                        string baseUriPath = string.Empty;
                                        foreach (string file2 in srcResourceFiles)
                                        {
                                            if (StopFlag) break;
                                            string filePathLocMht = "";
                                            if (AdvSetCheck1Flag)
                                            {
                                                if (AdvSetCheck2Flag || AdvSetCheck3Flag)
                                                {
                                                    try
                                                    {
                                                        String dirLoc = "";
                                                        String newDirLoc = "";
                                                        Int32 slashIndex = -1;

                                                        // The base folder for relative links is the note's
                                                        // folder with a trailing slash: /out/Work/Notes/sub/
                                                        // for /out/Work/Notes/sub/note1.html.
                                                        slashIndex = file2.LastIndexOf("/");
                                                        if (slashIndex != -1)
                                                        {
                                                            baseUriPath = file2.Substring(0, slashIndex);
                                                            baseUriPath += "/";
                                                        }
                                                        slashIndex = -1;
                                                        string localFileName = "";
                                                        // Relative note path such as sub/note1.html. An
                                                        // entry shorter than OutFilePath plus a slash throws
                                                        // and skips the note.
                                                        localFileName = file2.Substring(OutFilePath.Length + 1);
                                                        slashIndex = localFileName.LastIndexOf("/");
                                                        if (slashIndex != -1)
                                                        {
                                                            dirLoc = localFileName.Substring(0, slashIndex);
                                                            newDirLoc = testVal + "/" + dirLoc;
                                                            // The mirrored folder under Extract is created
                                                            // before the save.
                                                            if (!(Directory.Exists(newDirLoc)))
                                                            {
                                                                Directory.CreateDirectory(newDirLoc);
                                                            }
                                                            // Same naming as the PDF branch, with .doc:
                                                            // sub/n.html gives testVal/sub/n.doc, then n_1.doc,
                                                            // n_2.doc and so on.
                                                            filePathLocMht = testVal + "/" + localFileName.Substring(0, localFileName.LastIndexOf('.') + 1) + "doc";
                                                            Int32 count = 1;
                                                            while ((File.Exists(filePathLocMht)))
                                                            {
                                                                filePathLocMht = testVal + "/" + localFileName.Substring(0, localFileName.LastIndexOf('.')) + "_" + count + ".doc";
                                                                count++;
                                                            }
                                                        }
                                                        else
                                                        {
                                                            // No folder part: the .doc goes straight into
                                                            // testVal, using the same collision rule.
                                                            filePathLocMht = testVal + "/" + localFileName.Substring(0, localFileName.LastIndexOf('.') + 1) + "doc";
                                                            Int32 count = 1;
                                                            while ((File.Exists(filePathLocMht)))
                                                            {
                                                                filePathLocMht = testVal + "/" + localFileName.Substring(0, localFileName.LastIndexOf('.')) + "_" + count + ".doc";
                                                                count++;
                                                            }
                                                        }
                                                    }
                                                    catch (Exception eErr)
                                                    {
                                                        String errAsString = string.Format("{0} exception caught", eErr);
                                                        Log.WriteErrorLog(" " + errAsString + " in VC.Thread142");
                                                        // A failure while building the path skips only this
                                                        // note.
                                                        continue;
                                                    }
                                                }
                                            }
                                            if (!(AdvSetCheck1Flag && (AdvSetCheck2Flag || AdvSetCheck3Flag)))
                                            {
                                                // Without the Extract options, the .doc is written
                                                // beside the note: note1.html gives note1.doc, then
                                                // note1_1.doc if taken.
                                                filePathLocMht = file2.Substring(0, file2.LastIndexOf('.') + 1);
                                                filePathLocMht += "doc";
                                                Int32 count1 = 1;
                                                while ((File.Exists(filePathLocMht)))
                                                {
                                                    filePathLocMht = file2.Substring(0, file2.LastIndexOf('.')) + "_" + count1 + ".doc";
                                                    count1++;
                                                }
                                                Int32 ind11 = -1;
                                                ind11 = file2.LastIndexOf("/");
                                                // The base folder is taken from the note's own path,
                                                // as in the Extract case.
                                                if (ind11 != -1)
                                                {
                                                    baseUriPath = file2.Substring(0, ind11);
                                                    baseUriPath += "/";
                                                }
                                            }
                                            // Note text is read as UTF-8 and loaded through a
                                            // memory stream. A failure here ends the note loop
                                            // through the VC.Thread32 handler.
                                            Byte[] myV2 = File.ReadAllBytes(file2);
                                            String s2 = Encoding.UTF8.GetString(myV2);

                                            MemoryStream stream2 = new MemoryStream(Encoding.UTF8.GetBytes(s2));
                                            StreamWriter mywriter2 = new StreamWriter(stream2);
                                            mywriter2.Write(s2);
                                            mywriter2.Flush();
                                            HtmlLoadOptions loadOptions2 = new HtmlLoadOptions();
                                            // The base folder computed above is applied here; a
                                            // note path without a slash keeps the previous note's
                                            // value.
                                            loadOptions2.BaseUri = baseUriPath;
                                            loadOptions2.ResourceLoadingCallback = new HTMLCallBack();
                                            Document doc2 = new Document(stream2, loadOptions2);
                                            // With product type "1", the fixed watermark text is
                                            // added before saving.
                                            if (strProductType == "1") {
                                                InsertWatermarkText(doc2, "www.talsatix.example");
                                            }
                                            // SaveFormat.Doc writes the older binary Word format
                                            // to the path built above.
                                            doc2.Save(filePathLocMht, SaveFormat.Doc);
                                            // A note counts only if its .doc file now exists.
                                            if (File.Exists(filePathLocMht))
                                            {
                                                valConFiles++;
                                                TotNotesCountList[iFileCount] = valConFiles;
                                                BeginInvokeOnMainThread(() =>
                                                {
                                                    UpdateExportStatus();
                                                });
                                                FileProgress = ProgressValue * valConFiles;
                                                BeginInvokeOnMainThread(() =>
                                                {
                                                    UpdateProgressBar();
                                                });
                                            }
                                            //For Att counts
                                            Int32 locIndV1 = -1;
                                            locIndV1 = file2.LastIndexOf("/");
                                            // The attachment key is the note file name after the
                                            // last slash, such as note1.html.
                                            string fileNameReal = file2.Substring(locIndV1 + 1);
                                            try
                                            {
                                                // Files in img/<note file name> are counted only;
                                                // the img folder is handled by the cleanup after all
                                                // branches.
                                                String locAttPath = OutFilePath + "/img/" + fileNameReal;
                                                if (Directory.Exists(locAttPath))
                                                {
                                                    foreach (string imgss in Directory.EnumerateFiles(locAttPath, "*.*", SearchOption.AllDirectories))
                                                    {
                                                        valConAttFiles++;
                                                        iAttCountsG++;
                                                        ToAttCountList[iFileCount] = valConAttFiles;
                                                        BeginInvokeOnMainThread(() =>
                                                        {
                                                            UpdateExportStatus();
                                                        });
                                                    }
                                                }
                                            }
                                            catch (Exception eErr)
                                            {
                                                String errAsString = string.Format("{0} exception caught", eErr);
                                                Log.WriteErrorLog(" " + errAsString + " in VC.Thread142");
                                            }
                                            // The note's HTML is deleted after its save attempt.
                                            File.Delete(file2);
                                        }
                                    }
                                    catch (Exception eErr)
                                    {
                                        String errAsString = string.Format("{0} exception caught", eErr);
                                        Log.WriteErrorLog(" " + errAsString + " in VC.Thread32");
                                    }
                                    // One saved .doc marks the file converted.
                                    if (valConFiles > 0)
                                    {
                                        try
                                        {
                                            FileConversionFlag[iFileCount] = "Yes";
                                            iTotFilesConverted++;
                                        }
                                        catch (Exception eErr)
                                        {
                                            String errAsString = string.Format("{0} exception caught", eErr);
                                            Log.WriteErrorLog(" " + errAsString + " in VC.Thread33");
                                        }
                                    }
                                    else
                                    {
                                        try
                                        {
                                            // No saved .doc marks the file No and Failed.
                                            FileConversionFlag[iFileCount] = "No";
                                            ExportedStatusList[iFileCount] = "Failed";
                                        }
                                        catch (Exception eErr)
                                        {
                                            String errAsString = string.Format("{0} exception caught", eErr);
                                            Log.WriteErrorLog(" " + errAsString + " in VC.Thread34");
                                        }
                                    }
                                }
                                // Type 7: each note is saved as a .docx file, with the same
                                // folder, naming and base-folder rules as the .doc branch.
                                if (iExportType == 7)
                                {
                                    // Counts for this file; valConFiles decides the Yes or No
                                    // entry at the end of the branch.
                                    Int32 valConFiles = 0;
                                    Int32 valConAttFiles = 0;
                                    try
                                    {
                                        // baseUriPath is shared across notes and is set from each
                                        // note's folder when its path has a slash.
                                        string baseUriPath = string.Empty;
                                        foreach (string file2 in srcResourceFiles)
                                        {
                                            if (StopFlag) break;
                                            string filePathLocAnother = "";
                                            if (AdvSetCheck1Flag)
                                            {
                                                if (AdvSetCheck2Flag || AdvSetCheck3Flag)
                                                {
                                                    try
                                                    {
                                                        String dirLoc = "";
                                                        String newDirLoc = "";
                                                        Int32 slashIndex = -1;
                                                        // The base folder for relative links is the note's
                                                        // folder with a trailing slash.
                                                        slashIndex = file2.LastIndexOf("/");
                                                        if (slashIndex != -1)
                                                        {
                                                            baseUriPath = file2.Substring(0, slashIndex);
                                                            baseUriPath += "/";
                                                        }
                                                        slashIndex = -1;
                                                        string localFileName = "";
                                                        // Relative note path such as sub/note1.html. A
                                                        // too-short entry throws and skips the note.
                                                        localFileName = file2.Substring(OutFilePath.Length + 1);
                                                        slashIndex = localFileName.LastIndexOf("/");
                                                        if (slashIndex != -1)
                                                        {
                                                            dirLoc = localFileName.Substring(0, slashIndex);
                                                            newDirLoc = testVal + "/" + dirLoc;
                                                            // The mirrored folder is created before the save
                                                            // writes into it.
                                                            if (!(Directory.Exists(newDirLoc)))
                                                            {
                                                                Directory.CreateDirectory(newDirLoc);
                                                            }
                                                            // sub/n.html gives testVal/sub/n.docx, then n_1.docx
                                                            // and so on while the name is taken.
                                                            filePathLocAnother = testVal + "/" + localFileName.Substring(0, localFileName.LastIndexOf('.') + 1) + "docx";
                                                            Int32 count = 1;
                                                            while ((File.Exists(filePathLocAnother)))
                                                            {
                                                                filePathLocAnother = testVal + "/" + localFileName.Substring(0, localFileName.LastIndexOf('.')) + "_" + count + ".docx";
                                                                count++;
                                                            }
                                                        }
                                                        else
                                                        {
                                                            // No folder part: the .docx goes straight into
                                                            // testVal with the same collision rule.
                                                            filePathLocAnother = testVal + "/" + localFileName.Substring(0, localFileName.LastIndexOf('.') + 1) + "docx";
                                                            Int32 count = 1;
                                                            while ((File.Exists(filePathLocAnother)))
                                                            {
                                                                filePathLocAnother = testVal + "/" + localFileName.Substring(0, localFileName.LastIndexOf('.')) + "_" + count + ".docx";
                                                                count++;
                                                            }
                                                        }
                                                    }
                                                    catch (Exception eErr)
                                                    {
                                                        String errAsString = string.Format("{0} exception caught", eErr);
                                                        Log.WriteErrorLog(" " + errAsString + " in VC.Thread142");
                                                        // A failure while building the path skips only this
                                                        // note.
                                                        continue;
                                                    }
                                                }
                                            }
                                            if (!(AdvSetCheck1Flag && (AdvSetCheck2Flag || AdvSetCheck3Flag)))
                                            {
                                                // Without the Extract options, the .docx is written
                                                // beside the note: note1.html gives note1.docx, then
                                                // note1_1.docx.
                                                filePathLocAnother = file2.Substring(0, file2.LastIndexOf('.') + 1);
                                                filePathLocAnother += "docx";
                                                Int32 count1 = 1;
                                                while ((File.Exists(filePathLocAnother)))
                                                {
                                                    filePathLocAnother = file2.Substring(0, file2.LastIndexOf('.')) + "_" + count1 + ".docx";
                                                    count1++;
                                                }
                                                // The base folder is taken from the note's own path.
                                                Int32 lastSlashIndex = file2.LastIndexOf("/");
                                                if (lastSlashIndex != -1)
                                                {
                                                    baseUriPath = file2.Substring(0, lastSlashIndex);
                                                    baseUriPath += "/";
                                                }
                                            }
                                            // Note text is read as UTF-8 and loaded through a
                                            // memory stream. A failure here ends the note loop
                                            // through the handler below.
                                            Byte[] myV2 = File.ReadAllBytes(file2);
                                            String s2 = Encoding.UTF8.GetString(myV2);

                                            MemoryStream stream2 = new MemoryStream(Encoding.UTF8.GetBytes(s2));
                                            StreamWriter mywriter2 = new StreamWriter(stream2);
                                            mywriter2.Write(s2);
                                            mywriter2.Flush();
                                            HtmlLoadOptions loadOptions2 = new HtmlLoadOptions();
                                            // A note path without a slash leaves the base folder
                                            // from the previous note.
                                            loadOptions2.BaseUri = baseUriPath;
                                            loadOptions2.ResourceLoadingCallback = new HTMLCallBack();
                                            Document doc2 = new Document(stream2, loadOptions2);
                                            // With product type "1", the fixed watermark text is
                                            // added before saving.
                                            if (strProductType == "1") {
                                                InsertWatermarkText(doc2, "www.talsatix.example");
                                            }
                                            // SaveFormat.Docx writes the Office Open XML Word
                                            // format.
                                            doc2.Save(filePathLocAnother, SaveFormat.Docx);
                                            // A note counts only if its .docx file now exists.
                                            if (File.Exists(filePathLocAnother))
                                            {
                                                valConFiles++;
                                                TotNotesCountList[iFileCount] = valConFiles;
                                                BeginInvokeOnMainThread(() =>
                                                {
                                                    UpdateExportStatus();
                                                });
                                                FileProgress = ProgressValue * valConFiles;
                                                BeginInvokeOnMainThread(() =>
                                                {
                                                    UpdateProgressBar();
                                                });
                                            }
                                            //For Att counts
                                            Int32 locIndV1 = -1;
                                            locIndV1 = file2.LastIndexOf("/");
                                            // The attachment key is the note file name after the
                                            // last slash.
                                            string fileNameReal = file2.Substring(locIndV1 + 1);
                                            try
                                            {
                                                // Attachment files are counted but not moved; the
                                                // cleanup after all branches handles the img folder.
                                                String locAttPath = OutFilePath + "/img/" + fileNameReal;
                                                if (Directory.Exists(locAttPath))
                                                {
                                                    foreach (string imgss in Directory.EnumerateFiles(locAttPath, "*.*", SearchOption.AllDirectories))
                                                    {
                                                        valConAttFiles++;
                                                        iAttCountsG++;
                                                        ToAttCountList[iFileCount] = valConAttFiles;
                                                        BeginInvokeOnMainThread(() =>
                                                        {
                                                            UpdateExportStatus();
                                                        });
                                                    }
                                                }
                                            }
                                            catch (Exception eErr)
                                            {
                                                String errAsString = string.Format("{0} exception caught", eErr);
                                                Log.WriteErrorLog(" " + errAsString + " in VC.Thread142");
                                            }
                                            // The note's HTML is deleted after its save attempt.
                                            File.Delete(file2);
                                        }

                                    }
                                    catch (Exception eErr)
                                    {
                                        String errAsString = string.Format("{0} exception caught", eErr);
                                        // This handler logs a bare "1" as its tag rather than a
                                        // VC.Thread name.
                                        Log.WriteErrorLog(" " + errAsString + " in 1");
                                    }
                                    // One saved .docx marks the file converted.
                                    if (valConFiles > 0)
                                    {
                                        try
                                        {
                                            FileConversionFlag[iFileCount] = "Yes";
                                            iTotFilesConverted++;
                                        }
                                        catch (Exception eErr)
                                        {
                                            String errAsString = string.Format("{0} exception caught", eErr);
                                            Log.WriteErrorLog(" " + errAsString + " in VC.Thread36");
                                        }
                                    }
                                    else
                                    {
                                        try
                                        {
                                            // No saved .docx marks the file No and Failed.
                                            FileConversionFlag[iFileCount] = "No";
                                            ExportedStatusList[iFileCount] = "Failed";
                                        }
                                        catch (Exception eErr)
                                        {
                                            String errAsString = string.Format("{0} exception caught", eErr);
                                            Log.WriteErrorLog(" " + errAsString + " in VC.Thread37");
                                        }
                                    }
                                }
                                // Type 8: each note is saved as plain text. From this branch on,
                                // output names get no _N collision suffix.
                                if (iExportType == 8)
                                {
                                    // Counts for this file; valConFiles decides the Yes or No
                                    // entry at the end of the branch.
                                    Int32 valConFiles = 0;
                                    Int32 valConAttFiles = 0;
                                    try
                                    {
                                        foreach (string file2 in srcResourceFiles)
                                        {
                                            // StopFlag is checked before each note, so a stop
                                            // takes effect between notes.
                                            if (StopFlag) break;
                                            // With the Extract options on, the text file goes
                                            // under testVal, mirroring the note's folder.
                                            string fileNamemyV3 = ""; if (AdvSetCheck1Flag)
                                            {
                                                if (AdvSetCheck2Flag || AdvSetCheck3Flag)
                                                {
                                                    try
                                                    {
                                                        String dirLoc = "";
                                                        String newDirLoc = "";
                                                        Int32 slashIndex = -1;
                                                        string localFileName = "";
                                                        // Relative note path such as sub/note1.html. An
                                                        // entry shorter than OutFilePath plus a slash throws
                                                        // and skips the note.
                                                        localFileName = file2.Substring(OutFilePath.Length + 1);
                                                        slashIndex = localFileName.LastIndexOf("/");
                                                        if (slashIndex != -1)
                                                        {
                                                            dirLoc = localFileName.Substring(0, slashIndex);
                                                            newDirLoc = testVal + "/" + dirLoc;
                                                            // The mirrored folder is created before the save
                                                            // writes into it.
                                                            if (!(Directory.Exists(newDirLoc)))
                                                            {
                                                                Directory.CreateDirectory(newDirLoc);
                                                            }
                                                            // The extension after the last dot is replaced:
                                                            // sub/note1.html gives testVal/sub/note1.txt.
                                                            fileNamemyV3 = testVal + "/" + localFileName.Substring(0, localFileName.LastIndexOf('.') + 1) + "txt";
                                                        }
                                                        else
                                                        {
                                                            // No folder part: note1.html gives
                                                            // testVal/note1.txt.
                                                            fileNamemyV3 = testVal + "/" + localFileName.Substring(0, localFileName.LastIndexOf('.') + 1) + "txt";
                                                        }
                                                    }
                                                    catch (Exception eErr)
                                                    {
                                                        String errAsString = string.Format("{0} exception caught", eErr);
                                                        Log.WriteErrorLog(" " + errAsString + " in VC.Thread142");
                                                        // A failure while building the path skips only this
                                                        // note.
                                                        continue;
                                                    }
                                                }
                                            }
                                            if (!(AdvSetCheck1Flag && (AdvSetCheck2Flag || AdvSetCheck3Flag)))
                                            {
                                                // Without the Extract options, the text file is
                                                // written beside the note:
                                                // /out/Work/Notes/note1.html gives
                                                // /out/Work/Notes/note1.txt.
                                                fileNamemyV3 = file2.Substring(0, file2.LastIndexOf('.') + 1);
                                                fileNamemyV3 += "txt";
                                            }
                                            // Note text is read as UTF-8 and loaded through a
                                            // memory stream. A failure here ends the note loop
                                            // through the VC.Thread38 handler.
                                            Byte[] myV2 = File.ReadAllBytes(file2);
                                            String s2 = Encoding.UTF8.GetString(myV2);

                                            MemoryStream stream2 = new MemoryStream(Encoding.UTF8.GetBytes(s2));
                                            StreamWriter mywriter2 = new StreamWriter(stream2);
                                            mywriter2.Write(s2);
                                            mywriter2.Flush();
                                            HtmlLoadOptions loadOptions2 = new HtmlLoadOptions();
                                            loadOptions2.ResourceLoadingCallback = new HTMLCallBack();
                                            // Relative links resolve against the note's own
                                            // folder, trailing slash included.
                                            loadOptions2.BaseUri = file2.Substring(0, file2.LastIndexOf("/") + 1);
                                            Document doc2 = new Document(stream2, loadOptions2);
                                            // With product type "1", the fixed watermark text is
                                            // added before saving.
                                            if (strProductType == "1") {
                                                InsertWatermarkText(doc2, "www.talsatix.example");
                                            }
                                            // SaveFormat.Text writes the document's text only, so
                                            // images from the note do not appear in this output.
                                            doc2.Save(fileNamemyV3, SaveFormat.Text);
                                            // A note counts only if its .txt file now exists.
                                            if (File.Exists(fileNamemyV3))
                                            {
                                                valConFiles++;
                                                TotNotesCountList[iFileCount] = valConFiles;
                                                BeginInvokeOnMainThread(() =>
                                                {
                                                    UpdateExportStatus();
                                                });
                                                FileProgress = ProgressValue * valConFiles;
                                                BeginInvokeOnMainThread(() =>
                                                {
                                                    UpdateProgressBar();
                                                });
                                            }
                                            //For Att counts
                                            Int32 locIndV1 = -1;
                                            locIndV1 = file2.LastIndexOf("/");
                                            // The attachment key is the note file name after the
                                            // last slash.
                                            string fileNameReal = file2.Substring(locIndV1 + 1);
                                            try
                                            {
                                                // Files in img/<note file name> are counted only;
                                                // the cleanup after all branches handles the img
                                                // folder.
                                                String locAttPath = OutFilePath + "/img/" + fileNameReal;
                                                if (Directory.Exists(locAttPath))
                                                {
                                                    foreach (string imgss in Directory.EnumerateFiles(locAttPath, "*.*", SearchOption.AllDirectories))
                                                    {
                                                        valConAttFiles++;
                                                        iAttCountsG++;
                                                        ToAttCountList[iFileCount] = valConAttFiles;
                                                        BeginInvokeOnMainThread(() =>
                                                        {
                                                            UpdateExportStatus();
                                                        });
                                                    }
                                                }
                                            }
                                            catch (Exception eErr)
                                            {
                                                String errAsString = string.Format("{0} exception caught", eErr);
                                                Log.WriteErrorLog(" " + errAsString + " in VC.Thread142");
                                            }
                                            // The note's HTML is deleted after its save attempt.
                                            File.Delete(file2);
                                        }
                                    }
                                    catch (Exception eErr)
                                    {
                                        // An exception outside the per-step guards ends the note
                                        // loop; saved notes stay counted.
                                        String errAsString = string.Format("{0} exception caught", eErr);
                                        Log.WriteErrorLog(" " + errAsString + " in VC.Thread38");
                                    }
                                    // One saved text file marks the file converted.
                                    if (valConFiles > 0)
                                    {
                                        try
                                        {
                                            FileConversionFlag[iFileCount] = "Yes";
                                            iTotFilesConverted++;
                                        }
                                        catch (Exception eErr)
                                        {
                                            String errAsString = string.Format("{0} exception caught", eErr);
                                            Log.WriteErrorLog(" " + errAsString + " in VC.Thread39");
                                        }
                                    }
                                    else
                                    {
                                        try
                                        {
                                            // No saved text file marks the file No and Failed.
                                            FileConversionFlag[iFileCount] = "No";
                                            ExportedStatusList[iFileCount] = "Failed";
                                        }
                                        catch (Exception eErr)
                                        {
                                            String errAsString = string.Format("{0} exception caught", eErr);
                                            Log.WriteErrorLog(" " + errAsString + " in VC.Thread40");
                                        }
                                    }
                                }
                                // Type 9: each note is saved as RTF, with the same folder and
                                // naming rules as the text branch.
                                if (iExportType == 9)
                                {
                                    // Counts for this file; valConFiles decides the Yes or No
                                    // entry at the end of the branch.
                                    Int32 valConFiles = 0;
                                    Int32 valConAttFiles = 0;
                                    try
                                    {
                                        foreach (string file2 in srcResourceFiles)
                                        {
                                            // A stop request is honoured between notes.
                                            if (StopFlag) break;
                                            // With the Extract options on, the RTF goes under
                                            // testVal, mirroring the note's relative folder.
                                            string fileNamemyV3 = ""; if (AdvSetCheck1Flag)
                                            {
                                                if (AdvSetCheck2Flag || AdvSetCheck3Flag)
                                                {
                                                    try
                                                    {
                                                        String dirLoc = "";
                                                        String newDirLoc = "";
                                                        Int32 slashIndex = -1;
                                                        string localFileName = "";
                                                        // Relative note path such as sub/note1.html. A
                                                        // too-short entry throws and skips the note.
                                                        localFileName = file2.Substring(OutFilePath.Length + 1);
                                                        slashIndex = localFileName.LastIndexOf("/");
                                                        if (slashIndex != -1)
                                                        {
                                                            dirLoc = localFileName.Substring(0, slashIndex);
                                                            newDirLoc = testVal + "/" + dirLoc;
                                                            // The mirrored folder is created before the save.
                                                            if (!(Directory.Exists(newDirLoc)))
                                                            {
                                                                Directory.CreateDirectory(newDirLoc);
                                                            }
                                                            // sub/note1.html gives testVal/sub/note1.rtf. No
                                                            // collision suffix is added.
                                                            fileNamemyV3 = testVal + "/" + localFileName.Substring(0, localFileName.LastIndexOf('.') + 1) + "rtf";
                                                        }
                                                        else
                                                        {
                                                            // No folder part: note1.html gives
                                                            // testVal/note1.rtf.
                                                            fileNamemyV3 = testVal + "/" + localFileName.Substring(0, localFileName.LastIndexOf('.') + 1) + "rtf";
                                                        }
                                                    }
                                                    catch (Exception eErr)
                                                    {
                                                        String errAsString = string.Format("{0} exception caught", eErr);
                                                        Log.WriteErrorLog(" " + errAsString + " in VC.Thread142");
                                                        // A failure while building the path skips only this
                                                        // note.
                                                        continue;
                                                    }
                                                }
                                            }
                                            if (!(AdvSetCheck1Flag && (AdvSetCheck2Flag || AdvSetCheck3Flag)))
                                            {
                                                // Without the Extract options, the RTF is written
                                                // beside the note: note1.html gives note1.rtf in the
                                                // same folder.
                                                fileNamemyV3 = file2.Substring(0, file2.LastIndexOf('.') + 1);
                                                fileNamemyV3 += "rtf";
                                            }
                                            // Note text is read as UTF-8 and loaded through a
                                            // memory stream. A failure here ends the note loop
                                            // through the VC.Thread41 handler.
                                            Byte[] myV2 = File.ReadAllBytes(file2);
                                            String s2 = Encoding.UTF8.GetString(myV2);

                                            MemoryStream stream2 = new MemoryStream(Encoding.UTF8.GetBytes(s2));
                                            StreamWriter mywriter2 = new StreamWriter(stream2);
                                            mywriter2.Write(s2);
                                            mywriter2.Flush();
                                            HtmlLoadOptions loadOptions2 = new HtmlLoadOptions();
                                            loadOptions2.ResourceLoadingCallback = new HTMLCallBack();
                                            // Relative links resolve against the note's own
                                            // folder.
                                            loadOptions2.BaseUri = file2.Substring(0, file2.LastIndexOf("/") + 1);
                                            Document doc2 = new Document(stream2, loadOptions2);
                                            // With product type "1", the fixed watermark text is
                                            // added before saving.
                                            if (strProductType == "1") {
                                                InsertWatermarkText(doc2, "www.talsatix.example");
                                            }
                                            // SaveFormat.Rtf writes the note as a standalone RTF
                                            // document that stays as output.
                                            doc2.Save(fileNamemyV3, SaveFormat.Rtf);
                                            // A note counts only if its .rtf file now exists.
                                            if (File.Exists(fileNamemyV3))
                                            {
                                                valConFiles++;
                                                TotNotesCountList[iFileCount] = valConFiles;
                                                BeginInvokeOnMainThread(() =>
                                                {
                                                    UpdateExportStatus();
                                                });
                                                FileProgress = ProgressValue * valConFiles;
                                                BeginInvokeOnMainThread(() =>
                                                {
                                                    UpdateProgressBar();
                                                });
                                            }
                                            //For Att counts
                                            Int32 locIndV1 = -1;
                                            locIndV1 = file2.LastIndexOf("/");
                                            // The attachment key is the note file name after the
                                            // last slash.
                                            string fileNameReal = file2.Substring(locIndV1 + 1);
                                            try
                                            {
                                                // Attachment files are counted only; the cleanup
                                                // after all branches removes the img subfolders.
                                                String locAttPath = OutFilePath + "/img/" + fileNameReal;
                                                if (Directory.Exists(locAttPath))
                                                {
                                                    foreach (string imgss in Directory.EnumerateFiles(locAttPath, "*.*", SearchOption.AllDirectories))
                                                    {
                                                        valConAttFiles++;
                                                        iAttCountsG++;
                                                        ToAttCountList[iFileCount] = valConAttFiles;
                                                        BeginInvokeOnMainThread(() =>
                                                        {
                                                            UpdateExportStatus();
                                                        });
                                                    }
                                                }
                                            }
                                            catch (Exception eErr)
                                            {
                                                String errAsString = string.Format("{0} exception caught", eErr);
                                                Log.WriteErrorLog(" " + errAsString + " in VC.Thread142");
                                            }
                                            // The note's HTML is deleted after its save attempt.
                                            File.Delete(file2);
                                        }
                                    }
                                    catch (Exception eErr)
                                    {
                                        // This handler's tag, VC.Thread41, is shared by the later
                                        // image and page-format branches.
                                        String errAsString = string.Format("{0} exception caught", eErr);
                                        Log.WriteErrorLog(" " + errAsString + " in VC.Thread41");
                                    }
                                    // One saved RTF marks the file converted.
                                    if (valConFiles > 0)
                                    {
                                        try
                                        {
                                            FileConversionFlag[iFileCount] = "Yes";
                                            iTotFilesConverted++;
                                        }
                                        catch (Exception eErr)
                                        {
                                            String errAsString = string.Format("{0} exception caught", eErr);
                                            Log.WriteErrorLog(" " + errAsString + " in VC.Thread42");
                                        }
                                    }
                                    else
                                    {
                                        try
                                        {
                                            // No saved RTF marks the file No and Failed.
                                            FileConversionFlag[iFileCount] = "No";
                                            ExportedStatusList[iFileCount] = "Failed";
                                        }
                                        catch (Exception eErr)
                                        {
                                            String errAsString = string.Format("{0} exception caught", eErr);
                                            Log.WriteErrorLog(" " + errAsString + " in VC.Thread43");
                                        }
                                    }
                                }

                                // Type 10: each note is saved as XPS, with the same folder and
                                // naming rules as the text branch.
                                if (iExportType == 10)
                                {
                                    // Counts for this file; valConFiles decides the Yes or No
                                    // entry at the end of the branch.
                                    Int32 valConFiles = 0;
                                    Int32 valConAttFiles = 0;
                                    try
                                    {

                                        foreach (string file2 in srcResourceFiles)
                                        {
                                            // A stop request is honoured between notes.
                                            if (StopFlag) break;
                                            // Full output path for this note's XPS file.
                                            string fileNameReal2 = "";
                                            if (AdvSetCheck1Flag)
                                            {
                                                if (AdvSetCheck2Flag || AdvSetCheck3Flag)
                                                {
                                                    try
                                                    {
                                                        String dirLoc = "";
                                                        String newDirLoc = "";
                                                        Int32 slashIndex = -1;
                                                        string localFileName = "";
                                                        // Relative note path such as sub/note1.html. A
                                                        // too-short entry throws and skips the note.
                                                        localFileName = file2.Substring(OutFilePath.Length + 1);
                                                        slashIndex = localFileName.LastIndexOf("/");
                                                        if (slashIndex != -1)
                                                        {
                                                            dirLoc = localFileName.Substring(0, slashIndex);
                                                            newDirLoc = testVal + "/" + dirLoc;
                                                            // The mirrored folder is created before the save.
                                                            if (!(Directory.Exists(newDirLoc)))
                                                            {
                                                                Directory.CreateDirectory(newDirLoc);
                                                            }
                                                            // sub/note1.html gives testVal/sub/note1.xps, with
                                                            // no collision suffix.
                                                            fileNameReal2 = testVal + "/" + localFileName.Substring(0, localFileName.LastIndexOf('.') + 1) + "xps";
                                                        }
                                                        else
                                                        {
                                                            // No folder part: note1.html gives
                                                            // testVal/note1.xps.
                                                            fileNameReal2 = testVal + "/" + localFileName.Substring(0, localFileName.LastIndexOf('.') + 1) + "xps";
                                                        }
                                                    }
                                                    catch (Exception eErr)
                                                    {
                                                        String errAsString = string.Format("{0} exception caught", eErr);
                                                        Log.WriteErrorLog(" " + errAsString + " in VC.Thread142");
                                                        // A failure while building the path skips only this
                                                        // note.
                                                        continue;
                                                    }
                                                }
                                            }
                                            if (!(AdvSetCheck1Flag && (AdvSetCheck2Flag || AdvSetCheck3Flag)))
                                            {
                                                // Without the Extract options, the XPS is written
                                                // beside the note: note1.html gives note1.xps.
                                                fileNameReal2 = file2.Substring(0, file2.LastIndexOf('.') + 1);
                                                fileNameReal2 += "xps";
                                            }

                                            // Note text is read as UTF-8 and loaded through a
                                            // memory stream. A failure here ends the note loop
                                            // through the VC.Thread41 handler.
                                            Byte[] myV2 = File.ReadAllBytes(file2);
                                            String s2 = Encoding.UTF8.GetString(myV2);

                                            MemoryStream stream2 = new MemoryStream(Encoding.UTF8.GetBytes(s2));
                                            StreamWriter mywriter2 = new StreamWriter(stream2);
                                            mywriter2.Write(s2);
                                            mywriter2.Flush();
                                            HtmlLoadOptions loadOptions2 = new HtmlLoadOptions();
                                            loadOptions2.ResourceLoadingCallback = new HTMLCallBack();
                                            // Relative links resolve against the note's own
                                            // folder.
                                            loadOptions2.BaseUri = file2.Substring(0, file2.LastIndexOf("/") + 1);
                                            Document doc2 = new Document(stream2, loadOptions2);
                                            // With product type "1", the fixed watermark text is
                                            // added before saving.
                                            if (strProductType == "1") {
                                                InsertWatermarkText(doc2, "www.talsatix.example");
                                            }
                                            // SaveFormat.Xps writes a fixed-page XPS document.
                                            doc2.Save(fileNameReal2, SaveFormat.Xps);
                                            // A note counts only if its .xps file now exists.
                                            if (File.Exists(fileNameReal2))
                                            {
                                                valConFiles++;
                                                TotNotesCountList[iFileCount] = valConFiles;
                                                BeginInvokeOnMainThread(() =>
                                                {
                                                    UpdateExportStatus();
                                                });
                                                FileProgress = ProgressValue * valConFiles;
                                                BeginInvokeOnMainThread(() =>
                                                {
                                                    UpdateProgressBar();
                                                });
                                            }
                                            //For Att counts
                                            Int32 locIndV1 = -1;
                                            locIndV1 = file2.LastIndexOf("/");
                                            // The attachment key is the note file name after the
                                            // last slash.
                                            string fileNameReal = file2.Substring(locIndV1 + 1);
                                            try
                                            {
                                                // Attachment files are counted only; the img folder
                                                // is handled by the cleanup.
                                                String locAttPath = OutFilePath + "/img/" + fileNameReal;
                                                if (Directory.Exists(locAttPath))
                                                {
                                                    foreach (string imgss in Directory.EnumerateFiles(locAttPath, "*.*", SearchOption.AllDirectories))
                                                    {
                                                        valConAttFiles++;
                                                        iAttCountsG++;
                                                        ToAttCountList[iFileCount] = valConAttFiles;
                                                        BeginInvokeOnMainThread(() =>
                                                        {
                                                            UpdateExportStatus();
                                                        });
                                                    }
                                                }
                                            }
                                            catch (Exception eErr)
                                            {
                                                String errAsString = string.Format("{0} exception caught", eErr);
                                                Log.WriteErrorLog(" " + errAsString + " in VC.Thread142");
                                            }
                                            // The note's HTML is deleted after its save attempt.
                                            File.Delete(file2);
                                        }
                                    }
                                    catch (Exception eErr)
                                    {
                                        // This tag is shared with other branches, so the log line
                                        // alone does not show which format failed.
                                        String errAsString = string.Format("{0} exception caught", eErr);
                                        Log.WriteErrorLog(" " + errAsString + " in VC.Thread41");
                                    }
                                    // One saved XPS marks the file converted.
                                    if (valConFiles > 0)
                                    {
                                        try
                                        {
                                            FileConversionFlag[iFileCount] = "Yes";
                                            iTotFilesConverted++;
                                        }
                                        catch (Exception eErr)
                                        {
                                            String errAsString = string.Format("{0} exception caught", eErr);
                                            Log.WriteErrorLog(" " + errAsString + " in VC.Thread42");
                                        }
                                    }
                                    else
                                    {
                                        try
                                        {
                                            // No saved XPS marks the file No and Failed.
                                            FileConversionFlag[iFileCount] = "No";
                                            ExportedStatusList[iFileCount] = "Failed";
                                        }
                                        catch (Exception eErr)
                                        {
                                            String errAsString = string.Format("{0} exception caught", eErr);
                                            Log.WriteErrorLog(" " + errAsString + " in VC.Thread43");
                                        }
                                    }
                                }

                                // Type 11: each note is saved as OpenXPS, with the same folder and
                                // naming rules as the XPS branch.
                                if (iExportType == 11)
                                {
                                    // Counts for this file; valConFiles decides the Yes or No
                                    // entry at the end of the branch.
                                    Int32 valConFiles = 0;
                                    Int32 valConAttFiles = 0;
                                    try
                                    {

                                        foreach (string file2 in srcResourceFiles)
                                        {
                                            if (StopFlag) break;
                                            // Full output path for this note's .oxps file.
                                            string fileNameReal2 = "";
                                            if (AdvSetCheck1Flag)
                                            {
                                                if (AdvSetCheck2Flag || AdvSetCheck3Flag)
                                                {
                                                    try
                                                    {
                                                        String dirLoc = "";
                                                        String newDirLoc = "";
                                                        Int32 slashIndex = -1;
                                                        string localFileName = "";
                                                        // Relative note path such as sub/note1.html. A
                                                        // too-short entry throws and skips the note.
                                                        localFileName = file2.Substring(OutFilePath.Length + 1);
                                                        slashIndex = localFileName.LastIndexOf("/");
                                                        if (slashIndex != -1)
                                                        {
                                                            dirLoc = localFileName.Substring(0, slashIndex);
                                                            newDirLoc = testVal + "/" + dirLoc;
                                                            // The mirrored folder under Extract is created
                                                            // before the save.
                                                            if (!(Directory.Exists(newDirLoc)))
                                                            {
                                                                Directory.CreateDirectory(newDirLoc);
                                                            }
                                                            // sub/note1.html gives testVal/sub/note1.oxps, with
                                                            // no collision suffix.
                                                            fileNameReal2 = testVal + "/" + localFileName.Substring(0, localFileName.LastIndexOf('.') + 1) + "oxps";
                                                        }
                                                        else
                                                        {
                                                            // No folder part: note1.html gives
                                                            // testVal/note1.oxps.
                                                            fileNameReal2 = testVal + "/" + localFileName.Substring(0, localFileName.LastIndexOf('.') + 1) + "oxps";
                                                        }
                                                    }
                                                    catch (Exception eErr)
                                                    {
                                                        String errAsString = string.Format("{0} exception caught", eErr);
                                                        Log.WriteErrorLog(" " + errAsString + " in VC.Thread142");
                                                        // A failure while building the path skips only this
                                                        // note.
                                                        continue;
                                                    }
                                                }
                                            }
                                            if (!(AdvSetCheck1Flag && (AdvSetCheck2Flag || AdvSetCheck3Flag)))
                                            {
                                                // Without the Extract options, the file is written
                                                // beside the note: note1.html gives note1.oxps.
                                                fileNameReal2 = file2.Substring(0, file2.LastIndexOf('.') + 1);
                                                fileNameReal2 += "oxps";
                                            }

                                            // Note text is read as UTF-8 and loaded through a
                                            // memory stream. A failure here ends the note loop
                                            // through the VC.Thread41 handler.
                                            Byte[] myV2 = File.ReadAllBytes(file2);
                                            String s2 = Encoding.UTF8.GetString(myV2);

                                            MemoryStream stream2 = new MemoryStream(Encoding.UTF8.GetBytes(s2));
                                            StreamWriter mywriter2 = new StreamWriter(stream2);
                                            mywriter2.Write(s2);
                                            mywriter2.Flush();
                                            HtmlLoadOptions loadOptions2 = new HtmlLoadOptions();
                                            loadOptions2.ResourceLoadingCallback = new HTMLCallBack();
                                            // Relative links resolve against the note's own
                                            // folder.
                                            loadOptions2.BaseUri = file2.Substring(0, file2.LastIndexOf("/") + 1);
                                            Document doc2 = new Document(stream2, loadOptions2);
                                            // With product type "1", the fixed watermark text is
                                            // added before saving.
                                            if (strProductType == "1") {
                                                InsertWatermarkText(doc2, "www.talsatix.example");
                                            }
                                            // SaveFormat.OpenXps writes the OpenXPS variant of the
                                            // fixed-page format.
                                            doc2.Save(fileNameReal2, SaveFormat.OpenXps);
                                            // A note counts only if its .oxps file now exists.
                                            if (File.Exists(fileNameReal2))
                                            {
                                                valConFiles++;
                                                TotNotesCountList[iFileCount] = valConFiles;
                                                BeginInvokeOnMainThread(() =>
                                                {
                                                    UpdateExportStatus();
                                                });
                                                FileProgress = ProgressValue * valConFiles;
                                                BeginInvokeOnMainThread(() =>
                                                {
                                                    UpdateProgressBar();
                                                });
                                            }
                                            //For Att counts
                                            Int32 locIndV1 = -1;
                                            locIndV1 = file2.LastIndexOf("/");
                                            // The attachment key is the note file name after the
                                            // last slash.
                                            string fileNameReal = file2.Substring(locIndV1 + 1);
                                            try
                                            {
                                                // Attachment files are counted only; the cleanup
                                                // handles the img folder.
                                                String locAttPath = OutFilePath + "/img/" + fileNameReal;
                                                if (Directory.Exists(locAttPath))
                                                {
                                                    foreach (string imgss in Directory.EnumerateFiles(locAttPath, "*.*", SearchOption.AllDirectories))
                                                    {
                                                        valConAttFiles++;
                                                        iAttCountsG++;
                                                        ToAttCountList[iFileCount] = valConAttFiles;
                                                        BeginInvokeOnMainThread(() =>
                                                        {
                                                            UpdateExportStatus();
                                                        });
                                                    }
                                                }
                                            }
                                            catch (Exception eErr)
                                            {
                                                String errAsString = string.Format("{0} exception caught", eErr);
                                                Log.WriteErrorLog(" " + errAsString + " in VC.Thread142");
                                            }
                                            // The note's HTML is deleted after its save attempt.
                                            File.Delete(file2);
                                        }
                                    }
                                    catch (Exception eErr)
                                    {
                                        // This tag is shared by several format branches.
                                        String errAsString = string.Format("{0} exception caught", eErr);
                                        Log.WriteErrorLog(" " + errAsString + " in VC.Thread41");
                                    }
                                    // One saved .oxps marks the file converted.
                                    if (valConFiles > 0)
                                    {
                                        try
                                        {
                                            FileConversionFlag[iFileCount] = "Yes";
                                            iTotFilesConverted++;
                                        }
                                        catch (Exception eErr)
                                        {
                                            String errAsString = string.Format("{0} exception caught", eErr);
                                            Log.WriteErrorLog(" " + errAsString + " in VC.Thread42");
                                        }
                                    }
                                    else
                                    {
                                        try
                                        {
                                            // No saved .oxps marks the file No and Failed.
                                            FileConversionFlag[iFileCount] = "No";
                                            ExportedStatusList[iFileCount] = "Failed";
                                        }
                                        catch (Exception eErr)
                                        {
                                            String errAsString = string.Format("{0} exception caught", eErr);
                                            Log.WriteErrorLog(" " + errAsString + " in VC.Thread43");
                                        }
                                    }
                                }

                                // Type 12: each note is rendered to an EMF image, with the same
                                // folder and naming rules as the text branch.
                                if (iExportType == 12)
                                {
                                    // Counts for this file; valConFiles decides the Yes or No
                                    // entry at the end of the branch.
                                    Int32 valConFiles = 0;
                                    Int32 valConAttFiles = 0;
                                    try
                                    {

                                        foreach (string file2 in srcResourceFiles)
                                        {
                                            if (StopFlag) break;
                                            // Full output path for this note's .emf file.
                                            string fileNameReal2 = "";
                                            if (AdvSetCheck1Flag)
                                            {
                                                if (AdvSetCheck2Flag || AdvSetCheck3Flag)
                                                {
                                                    try
                                                    {
                                                        String dirLoc = "";
                                                        String newDirLoc = "";
                                                        Int32 slashIndex = -1;
                                                        string localFileName = "";
                                                        // Relative note path such as sub/note1.html. A
                                                        // too-short entry throws and skips the note.
                                                        localFileName = file2.Substring(OutFilePath.Length + 1);
                                                        slashIndex = localFileName.LastIndexOf("/");
                                                        if (slashIndex != -1)
                                                        {
                                                            dirLoc = localFileName.Substring(0, slashIndex);
                                                            newDirLoc = testVal + "/" + dirLoc;
                                                            // The mirrored folder is created before the save.
                                                            if (!(Directory.Exists(newDirLoc)))
                                                            {
                                                                Directory.CreateDirectory(newDirLoc);
                                                            }
                                                            // sub/note1.html gives testVal/sub/note1.emf, with
                                                            // no collision suffix.
                                                            fileNameReal2 = testVal + "/" + localFileName.Substring(0, localFileName.LastIndexOf('.') + 1) + "emf";
                                                        }
                                                        else
                                                        {
                                                            // No folder part: note1.html gives
                                                            // testVal/note1.emf.
                                                            fileNameReal2 = testVal + "/" + localFileName.Substring(0, localFileName.LastIndexOf('.') + 1) + "emf";
                                                        }
                                                    }
                                                    catch (Exception eErr)
                                                    {
                                                        String errAsString = string.Format("{0} exception caught", eErr);
                                                        Log.WriteErrorLog(" " + errAsString + " in VC.Thread142");
                                                        // A failure while building the path skips only this
                                                        // note.
                                                        continue;
                                                    }
                                                }
                                            }
                                            if (!(AdvSetCheck1Flag && (AdvSetCheck2Flag || AdvSetCheck3Flag)))
                                            {
                                                // Without the Extract options, the image is written
                                                // beside the note: note1.html gives note1.emf.
                                                fileNameReal2 = file2.Substring(0, file2.LastIndexOf('.') + 1);
                                                fileNameReal2 += "emf";
                                            }

                                            // Note text is read as UTF-8 and loaded through a
                                            // memory stream. A failure here ends the note loop
                                            // through the VC.Thread41 handler.
                                            Byte[] myV2 = File.ReadAllBytes(file2);
                                            String s2 = Encoding.UTF8.GetString(myV2);

                                            MemoryStream stream2 = new MemoryStream(Encoding.UTF8.GetBytes(s2));
                                            StreamWriter mywriter2 = new StreamWriter(stream2);
                                            mywriter2.Write(s2);
                                            mywriter2.Flush();
                                            HtmlLoadOptions loadOptions2 = new HtmlLoadOptions();
                                            loadOptions2.ResourceLoadingCallback = new HTMLCallBack();
                                            // Relative links resolve against the note's own
                                            // folder.
                                            loadOptions2.BaseUri = file2.Substring(0, file2.LastIndexOf("/") + 1);
                                            Document doc2 = new Document(stream2, loadOptions2);
                                            // With product type "1", the fixed watermark text is
                                            // added before rendering.
                                            if (strProductType == "1") {
                                                InsertWatermarkText(doc2, "www.talsatix.example");
                                            }
                                            // SaveFormat.Emf renders the document to an EMF file,
                                            // with default image options.
                                            doc2.Save(fileNameReal2, SaveFormat.Emf);
                                            // A note counts only if its .emf file now exists.
                                            if (File.Exists(fileNameReal2))
                                            {
                                                valConFiles++;
                                                TotNotesCountList[iFileCount] = valConFiles;
                                                BeginInvokeOnMainThread(() =>
                                                {
                                                    UpdateExportStatus();
                                                });
                                                FileProgress = ProgressValue * valConFiles;
                                                BeginInvokeOnMainThread(() =>
                                                {
                                                    UpdateProgressBar();
                                                });
                                            }
                                            //For Att counts
                                            Int32 locIndV1 = -1;
                                            locIndV1 = file2.LastIndexOf("/");
                                            // The attachment key is the note file name after the
                                            // last slash.
                                            string fileNameReal = file2.Substring(locIndV1 + 1);
                                            try
                                            {
                                                // Attachment files are counted only; the cleanup
                                                // handles the img folder.
                                                String locAttPath = OutFilePath + "/img/" + fileNameReal;
                                                if (Directory.Exists(locAttPath))
                                                {
                                                    foreach (string imgss in Directory.EnumerateFiles(locAttPath, "*.*", SearchOption.AllDirectories))
                                                    {
                                                        valConAttFiles++;
                                                        iAttCountsG++;
                                                        ToAttCountList[iFileCount] = valConAttFiles;
                                                        BeginInvokeOnMainThread(() =>
                                                        {
                                                            UpdateExportStatus();
                                                        });
                                                    }
                                                }
                                            }
                                            catch (Exception eErr)
                                            {
                                                String errAsString = string.Format("{0} exception caught", eErr);
                                                Log.WriteErrorLog(" " + errAsString + " in VC.Thread142");
                                            }
                                            // The note's HTML is deleted after its save attempt.
                                            File.Delete(file2);
                                        }
                                    }
                                    catch (Exception eErr)
                                    {
                                        // This tag is shared by several format branches.
                                        String errAsString = string.Format("{0} exception caught", eErr);
                                        Log.WriteErrorLog(" " + errAsString + " in VC.Thread41");
                                    }
                                    // One saved image marks the file converted.
                                    if (valConFiles > 0)
                                    {
                                        try
                                        {
                                            FileConversionFlag[iFileCount] = "Yes";
                                            iTotFilesConverted++;
                                        }
                                        catch (Exception eErr)
                                        {
                                            String errAsString = string.Format("{0} exception caught", eErr);
                                            Log.WriteErrorLog(" " + errAsString + " in VC.Thread42");
                                        }
                                    }
                                    else
                                    {
                                        try
                                        {
                                            // No saved image marks the file No and Failed.
                                            FileConversionFlag[iFileCount] = "No";
                                            ExportedStatusList[iFileCount] = "Failed";
                                        }
                                        catch (Exception eErr)
                                        {
                                            String errAsString = string.Format("{0} exception caught", eErr);
                                            Log.WriteErrorLog(" " + errAsString + " in VC.Thread43");
                                        }
                                    }
                                }

                                // Type 13: each note is saved as EPUB, with the same folder and
                                // naming rules as the text branch.
                                if (iExportType == 13)
                                {
                                    // Counts for this file; valConFiles decides the Yes or No
                                    // entry at the end of the branch.
                                    Int32 valConFiles = 0;
                                    Int32 valConAttFiles = 0;
                                    try
                                    {

                                        foreach (string file2 in srcResourceFiles)
                                        {
                                            if (StopFlag) break;
                                            // Full output path for this note's .epub file.
                                            string fileNameReal2 = "";
                                            if (AdvSetCheck1Flag)
                                            {
                                                if (AdvSetCheck2Flag || AdvSetCheck3Flag)
                                                {
                                                    try
                                                    {
                                                        String dirLoc = "";
                                                        String newDirLoc = "";
                                                        Int32 slashIndex = -1;
                                                        string localFileName = "";
                                                        // Relative note path such as sub/note1.html. A
                                                        // too-short entry throws and skips the note.
                                                        localFileName = file2.Substring(OutFilePath.Length + 1);
                                                        slashIndex = localFileName.LastIndexOf("/");
                                                        if (slashIndex != -1)
                                                        {
                                                            dirLoc = localFileName.Substring(0, slashIndex);
                                                            newDirLoc = testVal + "/" + dirLoc;
                                                            // The mirrored folder is created before the save.
                                                            if (!(Directory.Exists(newDirLoc)))
                                                            {
                                                                Directory.CreateDirectory(newDirLoc);
                                                            }
                                                            // sub/note1.html gives testVal/sub/note1.epub, with
                                                            // no collision suffix.
                                                            fileNameReal2 = testVal + "/" + localFileName.Substring(0, localFileName.LastIndexOf('.') + 1) + "epub";
                                                        }
                                                        else
                                                        {
                                                            // No folder part: note1.html gives
                                                            // testVal/note1.epub.
                                                            fileNameReal2 = testVal + "/" + localFileName.Substring(0, localFileName.LastIndexOf('.') + 1) + "epub";
                                                        }
                                                    }
                                                    catch (Exception eErr)
                                                    {
                                                        String errAsString = string.Format("{0} exception caught", eErr);
                                                        Log.WriteErrorLog(" " + errAsString + " in VC.Thread142");
                                                        // A failure while building the path skips only this
                                                        // note.
                                                        continue;
                                                    }
                                                }
                                            }
                                            if (!(AdvSetCheck1Flag && (AdvSetCheck2Flag || AdvSetCheck3Flag)))
                                            {
                                                // Without the Extract options, the book is written
                                                // beside the note: note1.html gives note1.epub.
                                                fileNameReal2 = file2.Substring(0, file2.LastIndexOf('.') + 1);
                                                fileNameReal2 += "epub";
                                            }

                                            // Note text is read as UTF-8 and loaded through a
                                            // memory stream. A failure here ends the note loop
                                            // through the VC.Thread41 handler.
                                            Byte[] myV2 = File.ReadAllBytes(file2);
                                            String s2 = Encoding.UTF8.GetString(myV2);

                                            MemoryStream stream2 = new MemoryStream(Encoding.UTF8.GetBytes(s2));
                                            StreamWriter mywriter2 = new StreamWriter(stream2);
                                            mywriter2.Write(s2);
                                            mywriter2.Flush();
                                            HtmlLoadOptions loadOptions2 = new HtmlLoadOptions();
                                            loadOptions2.ResourceLoadingCallback = new HTMLCallBack();
                                            // Relative links resolve against the note's own
                                            // folder.
                                            loadOptions2.BaseUri = file2.Substring(0, file2.LastIndexOf("/") + 1);
                                            Document doc2 = new Document(stream2, loadOptions2);
                                            // With product type "1", the fixed watermark text is
                                            // added before saving.
                                            if (strProductType == "1") {
                                                InsertWatermarkText(doc2, "www.talsatix.example");
                                            }
                                            // SaveFormat.Epub writes an EPUB package.
                                            doc2.Save(fileNameReal2, SaveFormat.Epub);
                                            // A note counts only if its .epub file now exists.
                                            if (File.Exists(fileNameReal2))
                                            {
                                                valConFiles++;
                                                TotNotesCountList[iFileCount] = valConFiles;
                                                BeginInvokeOnMainThread(() =>
                                                {
                                                    UpdateExportStatus();
                                                });
                                                FileProgress = ProgressValue * valConFiles;
                                                BeginInvokeOnMainThread(() =>
                                                {
                                                    UpdateProgressBar();
                                                });
                                            }
                                            //For Att counts
                                            Int32 locIndV1 = -1;
                                            locIndV1 = file2.LastIndexOf("/");
                                            // The attachment key is the note file name after the
                                            // last slash.
                                            string fileNameReal = file2.Substring(locIndV1 + 1);
                                            try
                                            {
                                                // Attachment files are counted only; the cleanup
                                                // handles the img folder.
                                                String locAttPath = OutFilePath + "/img/" + fileNameReal;
                                                if (Directory.Exists(locAttPath))
                                                {
                                                    foreach (string imgss in Directory.EnumerateFiles(locAttPath, "*.*", SearchOption.AllDirectories))
                                                    {
                                                        valConAttFiles++;
                                                        iAttCountsG++;
                                                        ToAttCountList[iFileCount] = valConAttFiles;
                                                        BeginInvokeOnMainThread(() =>
                                                        {
                                                            UpdateExportStatus();
                                                        });
                                                    }
                                                }
                                            }
                                            catch (Exception eErr)
                                            {
                                                String errAsString = string.Format("{0} exception caught", eErr);
                                                Log.WriteErrorLog(" " + errAsString + " in VC.Thread142");
                                            }
                                            // The note's HTML is deleted after its save attempt.
                                            File.Delete(file2);
                                        }
                                    }
                                    catch (Exception eErr)
                                    {
                                        // This tag is shared by several format branches.
                                        String errAsString = string.Format("{0} exception caught", eErr);
                                        Log.WriteErrorLog(" " + errAsString + " in VC.Thread41");
                                    }
                                    // One saved EPUB marks the file converted.
                                    if (valConFiles > 0)
                                    {
                                        try
                                        {
                                            FileConversionFlag[iFileCount] = "Yes";
                                            iTotFilesConverted++;
                                        }
                                        catch (Exception eErr)
                                        {
                                            String errAsString = string.Format("{0} exception caught", eErr);
                                            Log.WriteErrorLog(" " + errAsString + " in VC.Thread42");
                                        }
                                    }
                                    else
                                    {
                                        try
                                        {
                                            // No saved EPUB marks the file No and Failed.
                                            FileConversionFlag[iFileCount] = "No";
                                            ExportedStatusList[iFileCount] = "Failed";
                                        }
                                        catch (Exception eErr)
                                        {
                                            String errAsString = string.Format("{0} exception caught", eErr);
                                            Log.WriteErrorLog(" " + errAsString + " in VC.Thread43");
                                        }
                                    }
                                }
                                // Type 14: each note is rendered to a JPEG image, with the same
                                // folder and naming rules as the text branch.
                                if (iExportType == 14)
                                {
                                    // Counts for this file; valConFiles decides the Yes or No
                                    // entry at the end of the branch.
                                    Int32 valConFiles = 0;
                                    Int32 valConAttFiles = 0;
                                    try
                                    {

                                        foreach (string file2 in srcResourceFiles)
                                        {
                                            if (StopFlag) break;
                                            // Full output path for this note's .jpg file.
                                            string fileNameReal2 = "";
                                            if (AdvSetCheck1Flag)
                                            {
                                                if (AdvSetCheck2Flag || AdvSetCheck3Flag)
                                                {
                                                    try
                                                    {
                                                        String dirLoc = "";
                                                        String newDirLoc = "";
                                                        Int32 slashIndex = -1;
                                                        string localFileName = "";
                                                        // Relative note path such as sub/note1.html. A
                                                        // too-short entry throws and skips the note.
                                                        localFileName = file2.Substring(OutFilePath.Length + 1);
                                                        slashIndex = localFileName.LastIndexOf("/");
                                                        if (slashIndex != -1)
                                                        {
                                                            dirLoc = localFileName.Substring(0, slashIndex);
                                                            newDirLoc = testVal + "/" + dirLoc;
                                                            // The mirrored folder is created before the save.
                                                            if (!(Directory.Exists(newDirLoc)))
                                                            {
                                                                Directory.CreateDirectory(newDirLoc);
                                                            }
                                                            // sub/note1.html gives testVal/sub/note1.jpg, with
                                                            // no collision suffix.
                                                            fileNameReal2 = testVal + "/" + localFileName.Substring(0, localFileName.LastIndexOf('.') + 1) + "jpg";
                                                        }
                                                        else
                                                        {
                                                            // No folder part: note1.html gives
                                                            // testVal/note1.jpg.
                                                            fileNameReal2 = testVal + "/" + localFileName.Substring(0, localFileName.LastIndexOf('.') + 1) + "jpg";
                                                        }
                                                    }
                                                    catch (Exception eErr)
                                                    {
                                                        String errAsString = string.Format("{0} exception caught", eErr);
                                                        Log.WriteErrorLog(" " + errAsString + " in VC.Thread142");
                                                        // A failure while building the path skips only this
                                                        // note.
                                                        continue;
                                                    }
                                                }
                                            }
                                            if (!(AdvSetCheck1Flag && (AdvSetCheck2Flag || AdvSetCheck3Flag)))
                                            {
                                                // Without the Extract options, the image is written
                                                // beside the note: note1.html gives note1.jpg.
                                                fileNameReal2 = file2.Substring(0, file2.LastIndexOf('.') + 1);
                                                fileNameReal2 += "jpg";
                                            }

                                            // Note text is read as UTF-8 and loaded through a
                                            // memory stream. A failure here ends the note loop
                                            // through the VC.Thread41 handler.
                                            Byte[] myV2 = File.ReadAllBytes(file2);
                                            String s2 = Encoding.UTF8.GetString(myV2);

                                            MemoryStream stream2 = new MemoryStream(Encoding.UTF8.GetBytes(s2));
                                            StreamWriter mywriter2 = new StreamWriter(stream2);
                                            mywriter2.Write(s2);
                                            mywriter2.Flush();
                                            HtmlLoadOptions loadOptions2 = new HtmlLoadOptions();
                                            loadOptions2.ResourceLoadingCallback = new HTMLCallBack();
                                            // Relative links resolve against the note's own
                                            // folder.
                                            loadOptions2.BaseUri = file2.Substring(0, file2.LastIndexOf("/") + 1);
                                            Document doc2 = new Document(stream2, loadOptions2);
                                            // With product type "1", the fixed watermark text is
                                            // added before rendering.
                                            if (strProductType == "1") {
                                                InsertWatermarkText(doc2, "www.talsatix.example");
                                            }
                                            // SaveFormat.Jpeg renders the document to a JPEG file,
                                            // with default image options.
                                            doc2.Save(fileNameReal2, SaveFormat.Jpeg);
                                            // A note counts only if its .jpg file now exists.
                                            if (File.Exists(fileNameReal2))
                                            {
                                                valConFiles++;
                                                TotNotesCountList[iFileCount] = valConFiles;
                                                BeginInvokeOnMainThread(() =>
                                                {
                                                    UpdateExportStatus();
                                                });
                                                FileProgress = ProgressValue * valConFiles;
                                                BeginInvokeOnMainThread(() =>
                                                {
                                                    UpdateProgressBar();
                                                });
                                            }
                                            //For Att counts
                                            Int32 locIndV1 = -1;
                                            locIndV1 = file2.LastIndexOf("/");
                                            // The attachment key is the note file name after the
                                            // last slash.
                                            string fileNameReal = file2.Substring(locIndV1 + 1);
                                            try
                                            {
                                                // Attachment files are counted only; the cleanup
                                                // handles the img folder.
                                                String locAttPath = OutFilePath + "/img/" + fileNameReal;
                                                if (Directory.Exists(locAttPath))
                                                {
                                                    foreach (string imgss in Directory.EnumerateFiles(locAttPath, "*.*", SearchOption.AllDirectories))
                                                    {
                                                        valConAttFiles++;
                                                        iAttCountsG++;
                                                        ToAttCountList[iFileCount] = valConAttFiles;
                                                        BeginInvokeOnMainThread(() =>
                                                        {
                                                            UpdateExportStatus();
                                                        });
                                                    }
                                                }
                                            }
                                            catch (Exception eErr)
                                            {
                                                String errAsString = string.Format("{0} exception caught", eErr);
                                                Log.WriteErrorLog(" " + errAsString + " in VC.Thread142");
                                            }
                                            // The note's HTML is deleted after its save attempt.
                                            File.Delete(file2);
                                        }
                                    }
                                    catch (Exception eErr)
                                    {
                                        // This tag is shared by several format branches.
                                        String errAsString = string.Format("{0} exception caught", eErr);
                                        Log.WriteErrorLog(" " + errAsString + " in VC.Thread41");
                                    }
                                    // One saved image marks the file converted.
                                    if (valConFiles > 0)
                                    {
                                        try
                                        {
                                            FileConversionFlag[iFileCount] = "Yes";
                                            iTotFilesConverted++;
                                        }
                                        catch (Exception eErr)
                                        {
                                            String errAsString = string.Format("{0} exception caught", eErr);
                                            Log.WriteErrorLog(" " + errAsString + " in VC.Thread42");
                                        }
                                    }
                                    else
                                    {
                                        try
                                        {
                                            // No saved image marks the file No and Failed.
                                            FileConversionFlag[iFileCount] = "No";
                                            ExportedStatusList[iFileCount] = "Failed";
                                        }
                                        catch (Exception eErr)
                                        {
                                            String errAsString = string.Format("{0} exception caught", eErr);
                                            Log.WriteErrorLog(" " + errAsString + " in VC.Thread43");
                                        }
                                    }
                                }
                                // Type 15: each note is rendered to a GIF image, with the same
                                // folder and naming rules as the text branch.
                                if (iExportType == 15)
                                {
                                    // Counts for this file; valConFiles decides the Yes or No
                                    // entry at the end of the branch.
                                    Int32 valConFiles = 0;
                                    Int32 valConAttFiles = 0;
                                    try
                                    {

                                        foreach (string file2 in srcResourceFiles)
                                        {
                                            if (StopFlag) break;
                                            // Full output path for this note's .gif file.
                                            string fileNameReal2 = "";
                                            if (AdvSetCheck1Flag)
                                            {
                                                if (AdvSetCheck2Flag || AdvSetCheck3Flag)
                                                {
                                                    try
                                                    {
                                                        String dirLoc = "";
                                                        String newDirLoc = "";
                                                        Int32 slashIndex = -1;
                                                        string localFileName = "";
                                                        // Relative note path such as sub/note1.html. A
                                                        // too-short entry throws and skips the note.
                                                        localFileName = file2.Substring(OutFilePath.Length + 1);
                                                        slashIndex = localFileName.LastIndexOf("/");
                                                        if (slashIndex != -1)
                                                        {
                                                            dirLoc = localFileName.Substring(0, slashIndex);
                                                            newDirLoc = testVal + "/" + dirLoc;
                                                            // The mirrored folder is created before the save.
                                                            if (!(Directory.Exists(newDirLoc)))
                                                            {
                                                                Directory.CreateDirectory(newDirLoc);
                                                            }
                                                            // sub/note1.html gives testVal/sub/note1.gif, with
                                                            // no collision suffix.
                                                            fileNameReal2 = testVal + "/" + localFileName.Substring(0, localFileName.LastIndexOf('.') + 1) + "gif";
                                                        }
                                                        else
                                                        {
                                                            // No folder part: note1.html gives
                                                            // testVal/note1.gif.
                                                            fileNameReal2 = testVal + "/" + localFileName.Substring(0, localFileName.LastIndexOf('.') + 1) + "gif";
                                                        }
                                                    }
                                                    catch (Exception eErr)
                                                    {
                                                        String errAsString = string.Format("{0} exception caught", eErr);
                                                        Log.WriteErrorLog(" " + errAsString + " in VC.Thread142");
                                                        // A failure while building the path skips only this
                                                        // note.
                                                        continue;
                                                    }
                                                }
                                            }
                                            if (!(AdvSetCheck1Flag && (AdvSetCheck2Flag || AdvSetCheck3Flag)))
                                            {
                                                // Without the Extract options, the image is written
                                                // beside the note: note1.html gives note1.gif.
                                                fileNameReal2 = file2.Substring(0, file2.LastIndexOf('.') + 1);
                                                fileNameReal2 += "gif";
                                            }

                                            // Note text is read as UTF-8 and loaded through a
                                            // memory stream. A failure here ends the note loop
                                            // through the VC.Thread41 handler.
                                            Byte[] myV2 = File.ReadAllBytes(file2);
                                            String s2 = Encoding.UTF8.GetString(myV2);

                                            MemoryStream stream2 = new MemoryStream(Encoding.UTF8.GetBytes(s2));
                                            StreamWriter mywriter2 = new StreamWriter(stream2);
                                            mywriter2.Write(s2);
                                            mywriter2.Flush();
                                            HtmlLoadOptions loadOptions2 = new HtmlLoadOptions();
                                            loadOptions2.ResourceLoadingCallback = new HTMLCallBack();
                                            // Relative links resolve against the note's own
                                            // folder.
                                            loadOptions2.BaseUri = file2.Substring(0, file2.LastIndexOf("/") + 1);
                                            Document doc2 = new Document(stream2, loadOptions2);
                                            // With product type "1", the fixed watermark text is
                                            // added before rendering.
                                            if (strProductType == "1") {
                                                InsertWatermarkText(doc2, "www.talsatix.example");
                                            }
                                            // SaveFormat.Gif renders the document to a GIF file,
                                            // with default image options.
                                            doc2.Save(fileNameReal2, SaveFormat.Gif);
                                            // A note counts only if its .gif file now exists.
                                            if (File.Exists(fileNameReal2))
                                            {
                                                valConFiles++;
                                                TotNotesCountList[iFileCount] = valConFiles;
                                                BeginInvokeOnMainThread(() =>
                                                {
                                                    UpdateExportStatus();
                                                });
                                                FileProgress = ProgressValue * valConFiles;
                                                BeginInvokeOnMainThread(() =>
                                                {
                                                    UpdateProgressBar();
                                                });
                                            }
                                            //For Att counts
                                            Int32 locIndV1 = -1;
                                            locIndV1 = file2.LastIndexOf("/");
                                            // The attachment key is the note file name after the
                                            // last slash.
                                            string fileNameReal = file2.Substring(locIndV1 + 1);
                                            try
                                            {
                                                // Attachment files are counted only; the cleanup
                                                // handles the img folder.
                                                String locAttPath = OutFilePath + "/img/" + fileNameReal;
                                                if (Directory.Exists(locAttPath))
                                                {
                                                    foreach (string imgss in Directory.EnumerateFiles(locAttPath, "*.*", SearchOption.AllDirectories))
                                                    {
                                                        valConAttFiles++;
                                                        iAttCountsG++;
                                                        ToAttCountList[iFileCount] = valConAttFiles;
                                                        BeginInvokeOnMainThread(() =>
                                                        {
                                                            UpdateExportStatus();
                                                        });
                                                    }
                                                }
                                            }
                                            catch (Exception eErr)
                                            {
                                                String errAsString = string.Format("{0} exception caught", eErr);
                                                Log.WriteErrorLog(" " + errAsString + " in VC.Thread142");
                                            }
                                            // The note's HTML is deleted after its save attempt.
                                            File.Delete(file2);
                                        }
                                    }
                                    catch (Exception eErr)
                                    {
                                        // This tag is shared by several format branches.
                                        String errAsString = string.Format("{0} exception caught", eErr);
                                        Log.WriteErrorLog(" " + errAsString + " in VC.Thread41");
                                    }
                                    // One saved image marks the file converted.
                                    if (valConFiles > 0)
                                    {
                                        try
                                        {
                                            FileConversionFlag[iFileCount] = "Yes";
                                            iTotFilesConverted++;
                                        }
                                        catch (Exception eErr)
                                        {
                                            String errAsString = string.Format("{0} exception caught", eErr);
                                            Log.WriteErrorLog(" " + errAsString + " in VC.Thread42");
                                        }
                                    }
                                    else
                                    {
                                        try
                                        {
                                            // No saved image marks the file No and Failed.
                                            FileConversionFlag[iFileCount] = "No";
                                            ExportedStatusList[iFileCount] = "Failed";
                                        }
                                        catch (Exception eErr)
                                        {
                                            String errAsString = string.Format("{0} exception caught", eErr);
                                            Log.WriteErrorLog(" " + errAsString + " in VC.Thread43");
                                        }
                                    }
                                }
                                // Type 16: each note is rendered to a BMP image, with the same
                                // folder and naming rules as the text branch.
                                if (iExportType == 16)
                                {
                                    // Counts for this file; valConFiles decides the Yes or No
                                    // entry at the end of the branch.
                                    Int32 valConFiles = 0;
                                    Int32 valConAttFiles = 0;
                                    try
                                    {

                                        foreach (string file2 in srcResourceFiles)
                                        {
                                            if (StopFlag) break;
                                            // Full output path for this note's .bmp file.
                                            string fileNameReal2 = "";
                                            if (AdvSetCheck1Flag)
                                            {
                                                if (AdvSetCheck2Flag || AdvSetCheck3Flag)
                                                {
                                                    try
                                                    {
                                                        String dirLoc = "";
                                                        String newDirLoc = "";
                                                        Int32 slashIndex = -1;
                                                        string localFileName = "";
                                                        // Relative note path such as sub/note1.html. A
                                                        // too-short entry throws and skips the note.
                                                        localFileName = file2.Substring(OutFilePath.Length + 1);
                                                        slashIndex = localFileName.LastIndexOf("/");
                                                        if (slashIndex != -1)
                                                        {
                                                            dirLoc = localFileName.Substring(0, slashIndex);
                                                            newDirLoc = testVal + "/" + dirLoc;
                                                            // The mirrored folder is created before the save.
                                                            if (!(Directory.Exists(newDirLoc)))
                                                            {
                                                                Directory.CreateDirectory(newDirLoc);
                                                            }
                                                            // sub/note1.html gives testVal/sub/note1.bmp, with
                                                            // no collision suffix.
                                                            fileNameReal2 = testVal + "/" + localFileName.Substring(0, localFileName.LastIndexOf('.') + 1) + "bmp";
                                                        }
                                                        else
                                                        {
                                                            // No folder part: note1.html gives
                                                            // testVal/note1.bmp.
                                                            fileNameReal2 = testVal + "/" + localFileName.Substring(0, localFileName.LastIndexOf('.') + 1) + "bmp";
                                                        }
                                                    }
                                                    catch (Exception eErr)
                                                    {
                                                        String errAsString = string.Format("{0} exception caught", eErr);
                                                        Log.WriteErrorLog(" " + errAsString + " in VC.Thread142");
                                                        // A failure while building the path skips only this
                                                        // note.
                                                        continue;
                                                    }
                                                }
                                            }
                                            if (!(AdvSetCheck1Flag && (AdvSetCheck2Flag || AdvSetCheck3Flag)))
                                            {
                                                // Without the Extract options, the image is written
                                                // beside the note: note1.html gives note1.bmp.
                                                fileNameReal2 = file2.Substring(0, file2.LastIndexOf('.') + 1);
                                                fileNameReal2 += "bmp";
                                            }

                                            // Note text is read as UTF-8 and loaded through a
                                            // memory stream. A failure here ends the note loop
                                            // through the VC.Thread41 handler.
                                            Byte[] myV2 = File.ReadAllBytes(file2);
                                            String s2 = Encoding.UTF8.GetString(myV2);

                                            MemoryStream stream2 = new MemoryStream(Encoding.UTF8.GetBytes(s2));
                                            StreamWriter mywriter2 = new StreamWriter(stream2);
                                            mywriter2.Write(s2);
                                            mywriter2.Flush();
                                            HtmlLoadOptions loadOptions2 = new HtmlLoadOptions();
                                            loadOptions2.ResourceLoadingCallback = new HTMLCallBack();
                                            // Relative links resolve against the note's own
                                            // folder.
                                            loadOptions2.BaseUri = file2.Substring(0, file2.LastIndexOf("/") + 1);
                                            Document doc2 = new Document(stream2, loadOptions2);
                                            // With product type "1", the fixed watermark text is
                                            // added before rendering.
                                            if (strProductType == "1") {
                                                InsertWatermarkText(doc2, "www.talsatix.example");
                                            }
                                            // SaveFormat.Bmp renders the document to a BMP file,
                                            // with default image options.
                                            doc2.Save(fileNameReal2, SaveFormat.Bmp);
                                            // A note counts only if its .bmp file now exists.
                                            if (File.Exists(fileNameReal2))
                                            {
                                                valConFiles++;
                                                TotNotesCountList[iFileCount] = valConFiles;
                                                BeginInvokeOnMainThread(() =>
                                                {
                                                    UpdateExportStatus();
                                                });
                                                FileProgress = ProgressValue * valConFiles;
                                                BeginInvokeOnMainThread(() =>
                                                {
                                                    UpdateProgressBar();
                                                });
                                            }
                                            //For Att counts
                                            Int32 locIndV1 = -1;
                                            locIndV1 = file2.LastIndexOf("/");
                                            // The attachment key is the note file name after the
                                            // last slash.
                                            string fileNameReal = file2.Substring(locIndV1 + 1);
                                            try
                                            {
                                                // Attachment files are counted only; the cleanup
                                                // handles the img folder.
                                                String locAttPath = OutFilePath + "/img/" + fileNameReal;
                                                if (Directory.Exists(locAttPath))
                                                {
                                                    foreach (string imgss in Directory.EnumerateFiles(locAttPath, "*.*", SearchOption.AllDirectories))
                                                    {
                                                        valConAttFiles++;
                                                        iAttCountsG++;
                                                        ToAttCountList[iFileCount] = valConAttFiles;
                                                        BeginInvokeOnMainThread(() =>
                                                        {
                                                            UpdateExportStatus();
                                                        });
                                                    }
                                                }
                                            }
                                            catch (Exception eErr)
                                            {
                                                String errAsString = string.Format("{0} exception caught", eErr);
                                                Log.WriteErrorLog(" " + errAsString + " in VC.Thread142");
                                            }
                                            // The note's HTML is deleted after its save attempt.
                                            File.Delete(file2);
                                        }
                                    }
                                    catch (Exception eErr)
                                    {
                                        // This tag is shared by several format branches.
                                        String errAsString = string.Format("{0} exception caught", eErr);
                                        Log.WriteErrorLog(" " + errAsString + " in VC.Thread41");
                                    }
                                    // One saved image marks the file converted.
                                    if (valConFiles > 0)
                                    {
                                        try
                                        {
                                            FileConversionFlag[iFileCount] = "Yes";
                                            iTotFilesConverted++;
                                        }
                                        catch (Exception eErr)
                                        {
                                            String errAsString = string.Format("{0} exception caught", eErr);
                                            Log.WriteErrorLog(" " + errAsString + " in VC.Thread42");
                                        }
                                    }
                                    else
                                    {
                                        try
                                        {
                                            // No saved image marks the file No and Failed.
                                            FileConversionFlag[iFileCount] = "No";
                                            ExportedStatusList[iFileCount] = "Failed";
                                        }
                                        catch (Exception eErr)
                                        {
                                            String errAsString = string.Format("{0} exception caught", eErr);
                                            Log.WriteErrorLog(" " + errAsString + " in VC.Thread43");
                                        }
                                    }
                                }
                                // Type 17: each note is rendered to a PNG image, with the same
                                // folder and naming rules as the text branch.
                                if (iExportType == 17)
                                {
                                    // Counts for this file; valConFiles decides the Yes or No
                                    // entry at the end of the branch.
                                    Int32 valConFiles = 0;
                                    Int32 valConAttFiles = 0;
                                    try
                                    {

                                        foreach (string file2 in srcResourceFiles)
                                        {
                                            if (StopFlag) break;
                                            // Full output path for this note's .png file.
                                            string fileNameReal2 = "";
                                            if (AdvSetCheck1Flag)
                                            {
                                                if (AdvSetCheck2Flag || AdvSetCheck3Flag)
                                                {
                                                    try
                                                    {
                                                        String dirLoc = "";
                                                        String newDirLoc = "";
                                                        Int32 slashIndex = -1;
                                                        string localFileName = "";
                                                        // Relative note path such as sub/note1.html. A
                                                        // too-short entry throws and skips the note.
                                                        localFileName = file2.Substring(OutFilePath.Length + 1);
                                                        slashIndex = localFileName.LastIndexOf("/");
                                                        if (slashIndex != -1)
                                                        {
                                                            dirLoc = localFileName.Substring(0, slashIndex);
                                                            newDirLoc = testVal + "/" + dirLoc;
                                                            // The mirrored folder is created before the save.
                                                            if (!(Directory.Exists(newDirLoc)))
                                                            {
                                                                Directory.CreateDirectory(newDirLoc);
                                                            }
                                                            // sub/note1.html gives testVal/sub/note1.png, with
                                                            // no collision suffix.
                                                            fileNameReal2 = testVal + "/" + localFileName.Substring(0, localFileName.LastIndexOf('.') + 1) + "png";
                                                        }
                                                        else
                                                        {
                                                            // No folder part: note1.html gives
                                                            // testVal/note1.png.
                                                            fileNameReal2 = testVal + "/" + localFileName.Substring(0, localFileName.LastIndexOf('.') + 1) + "png";
                                                        }
                                                    }
                                                    catch (Exception eErr)
                                                    {
                                                        String errAsString = string.Format("{0} exception caught", eErr);
                                                        Log.WriteErrorLog(" " + errAsString + " in VC.Thread142");
                                                        // A failure while building the path skips only this
                                                        // note.
                                                        continue;
                                                    }
                                                }
                                            }
                                            if (!(AdvSetCheck1Flag && (AdvSetCheck2Flag || AdvSetCheck3Flag)))
                                            {
                                                // Without the Extract options, the image is written
                                                // beside the note: note1.html gives note1.png.
                                                fileNameReal2 = file2.Substring(0, file2.LastIndexOf('.') + 1);
                                                fileNameReal2 += "png";
                                            }

                                            // Note text is read as UTF-8 and loaded through a
                                            // memory stream. A failure here ends the note loop
                                            // through the VC.Thread41 handler.
                                            Byte[] myV2 = File.ReadAllBytes(file2);
                                            String s2 = Encoding.UTF8.GetString(myV2);

                                            MemoryStream stream2 = new MemoryStream(Encoding.UTF8.GetBytes(s2));
                                            StreamWriter mywriter2 = new StreamWriter(stream2);
                                            mywriter2.Write(s2);
                                            mywriter2.Flush();
                                            HtmlLoadOptions loadOptions2 = new HtmlLoadOptions();
                                            loadOptions2.ResourceLoadingCallback = new HTMLCallBack();
                                            // Relative links resolve against the note's own
                                            // folder.
                                            loadOptions2.BaseUri = file2.Substring(0, file2.LastIndexOf("/") + 1);
                                            Document doc2 = new Document(stream2, loadOptions2);
                                            // With product type "1", the fixed watermark text is
                                            // added before rendering.
                                            if (strProductType == "1") {
                                                InsertWatermarkText(doc2, "www.talsatix.example");
                                            }
                                            // SaveFormat.Png renders the document to a PNG file,
                                            // with default image options.
                                            doc2.Save(fileNameReal2, SaveFormat.Png);
                                            // A note counts only if its .png file now exists.
                                            if (File.Exists(fileNameReal2))
                                            {
                                                valConFiles++;
                                                TotNotesCountList[iFileCount] = valConFiles;
                                                BeginInvokeOnMainThread(() =>
                                                {
                                                    UpdateExportStatus();
                                                });
                                                FileProgress = ProgressValue * valConFiles;
                                                BeginInvokeOnMainThread(() =>
                                                {
                                                    UpdateProgressBar();
                                                });
                                            }
                                            //For Att counts
                                            Int32 locIndV1 = -1;
                                            locIndV1 = file2.LastIndexOf("/");
                                            // The attachment key is the note file name after the
                                            // last slash.
                                            string fileNameReal = file2.Substring(locIndV1 + 1);
                                            try
                                            {
                                                // Attachment files are counted only; the cleanup
                                                // handles the img folder.
                                                String locAttPath = OutFilePath + "/img/" + fileNameReal;
                                                if (Directory.Exists(locAttPath))
                                                {
                                                    foreach (string imgss in Directory.EnumerateFiles(locAttPath, "*.*", SearchOption.AllDirectories))
                                                    {
                                                        valConAttFiles++;
                                                        iAttCountsG++;
                                                        ToAttCountList[iFileCount] = valConAttFiles;
                                                        BeginInvokeOnMainThread(() =>
                                                        {
                                                            UpdateExportStatus();
                                                        });
                                                    }
                                                }
                                            }
                                            catch (Exception eErr)
                                            {
                                                String errAsString = string.Format("{0} exception caught", eErr);
                                                Log.WriteErrorLog(" " + errAsString + " in VC.Thread142");
                                            }
                                            // The note's HTML is deleted after its save attempt.
                                            File.Delete(file2);
                                        }
                                    }
                                    catch (Exception eErr)
                                    {
                                        // This tag is shared by several format branches.
                                        String errAsString = string.Format("{0} exception caught", eErr);
                                        Log.WriteErrorLog(" " + errAsString + " in VC.Thread41");
                                    }
                                    // One saved image marks the file converted.
                                    if (valConFiles > 0)
                                    {
                                        try
                                        {
                                            FileConversionFlag[iFileCount] = "Yes";
                                            iTotFilesConverted++;
                                        }
                                        catch (Exception eErr)
                                        {
                                            String errAsString = string.Format("{0} exception caught", eErr);
                                            Log.WriteErrorLog(" " + errAsString + " in VC.Thread42");
                                        }
                                    }
                                    else
                                    {
                                        try
                                        {
                                            // No saved image marks the file No and Failed.
                                            FileConversionFlag[iFileCount] = "No";
                                            ExportedStatusList[iFileCount] = "Failed";
                                        }
                                        catch (Exception eErr)
                                        {
                                            String errAsString = string.Format("{0} exception caught", eErr);
                                            Log.WriteErrorLog(" " + errAsString + " in VC.Thread43");
                                        }
                                    }
                                }
                                // Type 18: each note is rendered to a TIFF image, with the same
                                // folder and naming rules as the text branch.
                                if (iExportType == 18)
                                {
                                    // Counts for this file; valConFiles decides the Yes or No
                                    // entry at the end of the branch.
                                    Int32 valConFiles = 0;
                                    Int32 valConAttFiles = 0;
                                    try
                                    {

                                        foreach (string file2 in srcResourceFiles)
                                        {
                                            if (StopFlag) break;
                                            // Full output path for this note's .tiff file, which
                                            // uses a four-letter extension.
                                            string fileNameReal2 = "";
                                            if (AdvSetCheck1Flag)
                                            {
                                                if (AdvSetCheck2Flag || AdvSetCheck3Flag)
                                                {
                                                    try
                                                    {
                                                        String dirLoc = "";
                                                        String newDirLoc = "";
                                                        Int32 slashIndex = -1;
                                                        string localFileName = "";
                                                        // Relative note path such as sub/note1.html. A
                                                        // too-short entry throws and skips the note.
                                                        localFileName = file2.Substring(OutFilePath.Length + 1);
                                                        slashIndex = localFileName.LastIndexOf("/");
                                                        if (slashIndex != -1)
                                                        {
                                                            dirLoc = localFileName.Substring(0, slashIndex);
                                                            newDirLoc = testVal + "/" + dirLoc;
                                                            // The mirrored folder is created before the save.
                                                            if (!(Directory.Exists(newDirLoc)))
                                                            {
                                                                Directory.CreateDirectory(newDirLoc);
                                                            }
                                                            // sub/note1.html gives testVal/sub/note1.tiff, with
                                                            // no collision suffix.
                                                            fileNameReal2 = testVal + "/" + localFileName.Substring(0, localFileName.LastIndexOf('.') + 1) + "tiff";
                                                        }
                                                        else
                                                        {
                                                            // No folder part: note1.html gives
                                                            // testVal/note1.tiff.
                                                            fileNameReal2 = testVal + "/" + localFileName.Substring(0, localFileName.LastIndexOf('.') + 1) + "tiff";
                                                        }
                                                    }
                                                    catch (Exception eErr)
                                                    {
                                                        String errAsString = string.Format("{0} exception caught", eErr);
                                                        Log.WriteErrorLog(" " + errAsString + " in VC.Thread142");
                                                        // A failure while building the path skips only this
                                                        // note.
                                                        continue;
                                                    }
                                                }
                                            }
                                            if (!(AdvSetCheck1Flag && (AdvSetCheck2Flag || AdvSetCheck3Flag)))
                                            {
                                                // Without the Extract options, the image is written
                                                // beside the note: note1.html gives note1.tiff.
                                                fileNameReal2 = file2.Substring(0, file2.LastIndexOf('.') + 1);
                                                fileNameReal2 += "tiff";
                                            }

                                            // Note text is read as UTF-8 and loaded through a
                                            // memory stream. A failure here ends the note loop
                                            // through the VC.Thread41 handler.
                                            Byte[] myV2 = File.ReadAllBytes(file2);
                                            String s2 = Encoding.UTF8.GetString(myV2);

                                            MemoryStream stream2 = new MemoryStream(Encoding.UTF8.GetBytes(s2));
                                            StreamWriter mywriter2 = new StreamWriter(stream2);
                                            mywriter2.Write(s2);
                                            mywriter2.Flush();
                                            HtmlLoadOptions loadOptions2 = new HtmlLoadOptions();
                                            loadOptions2.ResourceLoadingCallback = new HTMLCallBack();
                                            // Relative links resolve against the note's own
                                            // folder.
                                            loadOptions2.BaseUri = file2.Substring(0, file2.LastIndexOf("/") + 1);
                                            Document doc2 = new Document(stream2, loadOptions2);
                                            // With product type "1", the fixed watermark text is
                                            // added before rendering.
                                            if (strProductType == "1") {
                                                InsertWatermarkText(doc2, "www.talsatix.example");
                                            }
                                            // SaveFormat.Tiff renders the document to a TIFF file,
                                            // with default image options.
                                            doc2.Save(fileNameReal2, SaveFormat.Tiff);
                                            // A note counts only if its .tiff file now exists.
                                            if (File.Exists(fileNameReal2))
                                            {
                                                valConFiles++;
                                                TotNotesCountList[iFileCount] = valConFiles;
                                                BeginInvokeOnMainThread(() =>
                                                {
                                                    UpdateExportStatus();
                                                });
                                                FileProgress = ProgressValue * valConFiles;
                                                BeginInvokeOnMainThread(() =>
                                                {
                                                    UpdateProgressBar();
                                                });
                                            }
                                            //For Att counts
                                            Int32 locIndV1 = -1;
                                            locIndV1 = file2.LastIndexOf("/");
                                            // The attachment key is the note file name after the
                                            // last slash.
                                            string fileNameReal = file2.Substring(locIndV1 + 1);
                                            try
                                            {
                                                // Attachment files are counted only; the cleanup
                                                // handles the img folder.
                                                String locAttPath = OutFilePath + "/img/" + fileNameReal;
                                                if (Directory.Exists(locAttPath))
                                                {
                                                    foreach (string imgss in Directory.EnumerateFiles(locAttPath, "*.*", SearchOption.AllDirectories))
                                                    {
                                                        valConAttFiles++;
                                                        iAttCountsG++;
                                                        ToAttCountList[iFileCount] = valConAttFiles;
                                                        BeginInvokeOnMainThread(() =>
                                                        {
                                                            UpdateExportStatus();
                                                        });
                                                    }
                                                }
                                            }
                                            catch (Exception eErr)
                                            {
                                                String errAsString = string.Format("{0} exception caught", eErr);
                                                Log.WriteErrorLog(" " + errAsString + " in VC.Thread142");
                                            }
                                            // The note's HTML is deleted after its save attempt.
                                            File.Delete(file2);
                                        }
                                    }
                                    catch (Exception eErr)
                                    {
                                        // This tag is shared by several format branches.
                                        String errAsString = string.Format("{0} exception caught", eErr);
                                        Log.WriteErrorLog(" " + errAsString + " in VC.Thread41");
                                    }
                                    // One saved image marks the file converted.
                                    if (valConFiles > 0)
                                    {
                                        try
                                        {
                                            FileConversionFlag[iFileCount] = "Yes";
                                            iTotFilesConverted++;
                                        }
                                        catch (Exception eErr)
                                        {
                                            String errAsString = string.Format("{0} exception caught", eErr);
                                            Log.WriteErrorLog(" " + errAsString + " in VC.Thread42");
                                        }
                                    }
                                    else
                                    {
                                        try
                                        {
                                            // No saved image marks the file No and Failed.
                                            FileConversionFlag[iFileCount] = "No";
                                            ExportedStatusList[iFileCount] = "Failed";
                                        }
                                        catch (Exception eErr)
                                        {
                                            String errAsString = string.Format("{0} exception caught", eErr);
                                            Log.WriteErrorLog(" " + errAsString + " in VC.Thread43");
                                        }
                                    }
                                }
                                // Type 19: every note file is deleted and counted, and nothing is
                                // written. This branch sets neither the Yes/No flag nor
                                // iTotFilesConverted, so the five-file stop does not trigger in
                                // this mode.
                                if (iExportType == 19)
                                {
                                    // Counts shown in the status view for this file.
                                    Int32 valConFiles = 0;
                                    Int32 valConAttFiles = 0;
                                    // An index loop is used here, and StopFlag is not checked, so
                                    // every entry is visited.
                                    for (Int32 z1 = 0; z1 < srcResourceFiles.Count; z1++)
                                    {
                                        try
                                        {
                                            // The note is deleted first; if that throws, the empty
                                            // catch below skips the counting for this entry
                                            // silently.
                                            File.Delete(srcResourceFiles[z1]);
                                            // Each deleted note counts as one.
                                            valConFiles++;
                                            TotNotesCountList[iFileCount] = valConFiles;
                                            BeginInvokeOnMainThread(() =>
                                            {
                                                UpdateExportStatus();
                                            });
                                            // Progress advances by ProgressValue per deleted note.
                                            FileProgress = ProgressValue * valConFiles;
                                            BeginInvokeOnMainThread(() =>
                                            {
                                                UpdateProgressBar();
                                            });
                                            //For Att counts
                                            Int32 locIndV1 = -1;
                                            locIndV1 = srcResourceFiles[z1].LastIndexOf("/");
                                            // The attachment key is the note file name after the
                                            // last slash.
                                            string fileNameReal = srcResourceFiles[z1].Substring(locIndV1 + 1);
                                            try
                                            {
                                                // Attachment files are counted but kept; this type
                                                // is skipped by the cleanup below.
                                                String locAttPath = OutFilePath + "/img/" + fileNameReal;
                                                if (Directory.Exists(locAttPath))
                                                {
                                                    foreach (string imgss in Directory.EnumerateFiles(locAttPath, "*.*", SearchOption.AllDirectories))
                                                    {
                                                        valConAttFiles++;
                                                        iAttCountsG++;
                                                        ToAttCountList[iFileCount] = valConAttFiles;
                                                        BeginInvokeOnMainThread(() =>
                                                        {
                                                            UpdateExportStatus();
                                                        });
                                                    }
                                                }
                                            }
                                            catch (Exception eErr)
                                            {
                                                String errAsString = string.Format("{0} exception caught", eErr);
                                                Log.WriteErrorLog(" " + errAsString + " in VC.Thread142");
                                            }
                                        }
                                        catch
                                        {
                                        }
                                    }

                                }
                                // One more status refresh once the chosen branch has finished.
                                BeginInvokeOnMainThread(() =>
                                {
                                    UpdateExportStatus();
                                });
                                // Cleanup of intermediate folders and files. What is removed
                                // depends on the export type and the Extract options, and any
                                // failure is logged as VC.Thread73 without affecting the counts.
                                try
                                {
                                    // The Extract options change the cleanup only when
                                    // AdvSetCheck2Flag or AdvSetCheck3Flag is also on; otherwise
                                    // the same rules apply as with AdvSetCheck1Flag off.
                                    if (AdvSetCheck1Flag)
                                    {
                                        if (AdvSetCheck2Flag || AdvSetCheck3Flag)
                                        {
                                            // For the store type, every folder one level up from
                                            // the output folder is deleted. With OutFilePath
                                            // /out/Work/Notes, that removes every folder in
                                            // /out/Work, this file's output folder included.
                                            if (iExportType == 0)
                                            {
                                                // A path with no slash gives -1, and Substring then
                                                // throws into the VC.Thread73 handler.
                                                Int32 locVarV = -1;
                                                locVarV = OutFilePath.LastIndexOf("/");
                                                foreach (string dir in Directory.EnumerateDirectories(OutFilePath.Substring(0, locVarV), "*.*", SearchOption.TopDirectoryOnly))
                                                {
                                                    Directory.Delete(dir, true);
                                                }
                                            }
                                            else if (iExportType == 3 || iExportType == 4)
                                            {
                                                // For types 3 and 4, every file directly in the
                                                // output folder is deleted, whatever its extension.
                                                foreach (string imgss in Directory.EnumerateFiles(OutFilePath, "*.*", SearchOption.TopDirectoryOnly))
                                                {
                                                    File.Delete(imgss);
                                                }
                                                // The subfolders of img are removed. If img does not
                                                // exist, the enumeration throws into the VC.Thread73
                                                // handler.
                                                foreach (string imgss in Directory.EnumerateDirectories(OutFilePath + "/img", "*.*", SearchOption.TopDirectoryOnly))
                                                {
                                                    Directory.Delete(imgss, true);
                                                }
                                            }
                                            else if (iExportType == 5)
                                            {
                                                // For PDF, top-level folders are kept only if their
                                                // full path contains Extract; every other folder is
                                                // deleted, img included.
                                                foreach (string imgss in Directory.EnumerateDirectories(OutFilePath, "*.*", SearchOption.TopDirectoryOnly))
                                                {
                                                    // The test is on the full path, so if OutFilePath
                                                    // itself contains Extract, no folder is deleted
                                                    // here.
                                                    if (imgss.IndexOf("Extract") == -1)
                                                    {
                                                        Directory.Delete(imgss, true);
                                                    }
                                                }
                                                // Leftover top-level .html files are removed.
                                                foreach (string imgss in Directory.EnumerateFiles(OutFilePath, "*.html", SearchOption.TopDirectoryOnly))
                                                {
                                                    File.Delete(imgss);
                                                }
                                            }
                                            else if (iExportType == 19)
                                            {
                                            }
                                            else
                                            {
                                                // For the other types, top-level folders are kept if
                                                // their full path contains Extract or img; the rest
                                                // are deleted.
                                                foreach (string imgss in Directory.EnumerateDirectories(OutFilePath, "*.*", SearchOption.TopDirectoryOnly))
                                                {
                                                    int v1 = imgss.IndexOf("Extract");
                                                    int v2 = imgss.IndexOf("img");
                                                    if (v1 == -1 && v2 == -1)
                                                    {
                                                        Directory.Delete(imgss, true);
                                                    }
                                                }
                                                // Leftover top-level .html files are removed.
                                                foreach (string imgss in Directory.EnumerateFiles(OutFilePath, "*.html", SearchOption.TopDirectoryOnly))
                                                {
                                                    File.Delete(imgss);
                                                }
                                                // Each note's attachments subfolder under img is
                                                // removed, while the img folder itself stays.
                                                foreach (string imgss in Directory.EnumerateDirectories(OutFilePath + "/img", "*.*", SearchOption.TopDirectoryOnly))
                                                {
                                                    Directory.Delete(imgss, true);
                                                }
                                            }
                                        }
                                        else
                                        {
                                            // This case, and the one below with AdvSetCheck1Flag
                                            // off, apply the same rules per type.
                                            if (iExportType == 0)
                                            {
                                                Int32 locVarV = -1;
                                                locVarV = OutFilePath.LastIndexOf("/");
                                                // As above, every folder in the output folder's
                                                // parent is removed for the store type.
                                                foreach (string imgss in Directory.EnumerateDirectories(OutFilePath.Substring(0, locVarV), "*.*", SearchOption.TopDirectoryOnly))
                                                {
                                                    Directory.Delete(imgss, true);
                                                }
                                            }
                                            else if (iExportType == 3 || iExportType == 4)
                                            {
                                                // For types 3 and 4, only the subfolders of img are
                                                // removed.
                                                foreach (string imgss in Directory.EnumerateDirectories(OutFilePath + "/img", "*.*", SearchOption.TopDirectoryOnly))
                                                {
                                                    Directory.Delete(imgss, true);
                                                }
                                            }
                                            else if (iExportType == 5)
                                            {
                                                // For PDF, the whole img folder goes. It was still
                                                // needed during the loop for embedding and for
                                                // Seven.
                                                Directory.Delete(OutFilePath + "/img", true);
                                            }
                                            else if (iExportType != 19)
                                            {
                                                // For every type except 19, the subfolders of img
                                                // are removed; type 19 keeps them.
                                                foreach (string imgss in Directory.EnumerateDirectories(OutFilePath + "/img", "*.*", SearchOption.TopDirectoryOnly))
                                                {
                                                    Directory.Delete(imgss, true);
                                                }
                                            }
                                        }
                                    }
                                    else
                                    {
                                        // Without the Extract options, the same per-type rules
                                        // apply as in the case above.
                                        if (iExportType == 0)
                                        {
                                            Int32 locVarV = -1;
                                            locVarV = OutFilePath.LastIndexOf("/");
                                            // Every folder in the output folder's parent is
                                            // removed for the store type.
                                            foreach (string imgss in Directory.EnumerateDirectories(OutFilePath.Substring(0, locVarV), "*.*", SearchOption.TopDirectoryOnly))
                                            {
                                                Directory.Delete(imgss, true);
                                            }
                                        }
                                        else if (iExportType == 3 || iExportType == 4)
                                        {
                                            // For types 3 and 4, only the subfolders of img are
                                            // removed.
                                            foreach (string imgss in Directory.EnumerateDirectories(OutFilePath + "/img", "*.*", SearchOption.TopDirectoryOnly))
                                            {
                                                Directory.Delete(imgss, true);
                                            }
                                        }
                                        else if (iExportType == 5)
                                        {
                                            // For PDF, the whole img folder is deleted.
                                            Directory.Delete(OutFilePath + "/img", true);
                                        }
                                        else if (iExportType != 19)
                                        {
                                            // For the remaining types except 19, the subfolders of
                                            // img are removed.
                                            foreach (string imgss in Directory.EnumerateDirectories(OutFilePath + "/img", "*.*", SearchOption.TopDirectoryOnly))
                                            {
                                                Directory.Delete(imgss, true);
                                            }
                                        }
                                    }
                                }
                                catch (Exception eErr)
                                {
                                    // A failure anywhere in the cleanup stops the rest of it for
                                    // this file and is logged only.
                                    String errAsString = string.Format("{0} exception caught", eErr);
                                    Log.WriteErrorLog(" " + errAsString + " in VC.Thread73");
                                }
                            }
                            catch (Exception eErr)
                            {
                                // Reached when a branch throws outside its own guards, or the copy
                                // fails. This file's cleanup is skipped, but its closing steps
                                // below still run.
                                String errAsString = string.Format("{0} exception caught", eErr);
                                Log.WriteErrorLog(" " + errAsString + " in VC.Thread71");
                            }
                            // The final status text for this file's slot depends on StopFlag at
                            // this point.
                            if (StopFlag) {
                                ExportedStatusList[iFileCount] = "aborted";
                            } else {
                                ExportedStatusList[iFileCount] = "Complete";
                            }
                            // The status view and progress bar are refreshed once more for this
                            // file.
                            BeginInvokeOnMainThread(() =>
                            {
                                UpdateExportStatus();
                            });
                            BeginInvokeOnMainThread(() =>
                            {
                                UpdateProgressBar();
                            });
                            // The note count logged is the file's entry in TotNotesCountList.
                            Log.WriteLog("No of Notes Saved: " + TotNotesCountList[iFileCount].ToString());
                            // iAttCountsG was reset at the start of this file, so this is the
                            // file's own attachment total.
                            Log.WriteLog("No of Attachments Saved : " + iAttCountsG.ToString());
                            Log.WriteLog("\n");
                            // Both indexes move to the next file.
                            iFileCount++;
                            iLImpoFiles++;
                        }
                        catch (Exception eErr)
                        {
                            // A failure in the file's outer steps, such as the status or log lines
                            // above, is logged as VC.Thread72.
                            String errAsString = string.Format("{0} exception caught", eErr);
                            Log.WriteErrorLog(" " + errAsString + " in VC.Thread72");
                            // Both indexes are set to the count of files started. For example, if
                            // the third file fails, iFileCountForDispaly is 3, so the next file
                            // reads index 3, assuming iFileCount started at 0 for this run.
                            iFileCount = iFileCountForDispaly;
                            iLImpoFiles = iFileCountForDispaly;
                        }

                    }
                    // The PST store is written out when it is disposed.
                    pst?.Dispose();
                    // Reached after the loop ends normally or through a stop or the five-file
                    // limit.
                    BeginInvokeOnMainThread(() =>
                    {
                        UpdateExportStatus();
                    });
                    // OnExportComplete is queued after the last status refresh, so it runs after
                    // that refresh on the main thread.
                    BeginInvokeOnMainThread(() =>
                    {
                        OnExportComplete();
                    });
                    // strDestFilePath still equals destLoc here, since every file set it back to
                    // that value.
                    Log.WriteLog("Destination Path :" + strDestFilePath);
                    Log.WriteLog("\n");
                    // The last line of the run log depends on whether a stop was requested.
                    if (StopFlag)
                    {
                        Log.WriteLog("Conversion aborted.");
                    }
                    else
                    {
                        Log.WriteLog("Conversion completed successfully");
                    }
                    Log.WriteLog("\n");
                    Log.WriteLog("----------------------------------------------");
                }
                catch (Exception eErr1)
                {
                    // Catches failures outside the per-file handler, such as the date format
                    // lookup or closing the store. The error callback replaces OnExportComplete in
                    // that case.
                    BeginInvokeOnMainThread(() =>
                    {
                        OnExportCompleteInCaseOfError();
                    });
                    // Logged with the same VC.Thread73 tag as the cleanup handler above.
                    String errAsString = string.Format("{0} exception caught", eErr1);
                    Log.WriteErrorLog(" " + errAsString + " in VC.Thread73");
                }
            }
            catch (Exception eErr)
            {
                // An error before the file loop ends the run through the error callback too.
                BeginInvokeOnMainThread(() =>
                {
                    // Failures in GetExportTypeString, ThreadInitializaion or the first log lines
                    // end the run through this handler.
                    OnExportCompleteInCaseOfError();
                });
                // VC.Thread75 marks a failure before the file list was read.
                String errAsString = string.Format("{0} exception caught", eErr);
                Log.WriteErrorLog(" " + errAsString + " in VC.Thread75");
            }
        }
	}
}
