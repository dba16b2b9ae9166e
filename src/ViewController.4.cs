/*
 * Splits a multi-note XML export file into one HTML file per note, then rewrites each of those
 * files in place into plain HTML. ParseEnexFile works in three passes. First, a chunked byte scan
 * records where each note starts and ends. Second, each note is read back by offset and written to
 * disk with the file header in front of it. Third, each written file is reopened and transformed:
 * task blocks become tables, base64 resources are saved under an img folder with their hash
 * references turned into paths, metadata becomes a header table, and export markup is swapped for
 * HTML tags. The shared fields srcResourceFiles (cleared at the start and left holding the output
 * paths), StopFlag (polled in the loops and reset between passes), and the product, export-type
 * and advanced-setting fields steer the passes, while IsInsideFolder checks the folder paths built
 * from resource names and tags.
 */
using AppKit;
using Foundation;
using System;
using System.Collections.Generic;

namespace EvernoteConverter
{
    public partial class ViewController : NSViewController
    {
        #region Private Methods

        /// <summary>
        /// Returns true only when strPath resolves to a location strictly below strBase. Both paths
        /// go through GetFullPath first, so ".." segments are resolved before the prefix test. For
        /// example, base "/out/img" with path "/out/img/../x.png" resolves to "/out/x.png", which
        /// does not start with "/out/img/", so the result is false. The base folder itself also
        /// fails, because "/out/img" lacks the appended trailing slash.
        /// </summary>
        private static bool IsInsideFolder(string strBase, string strPath)
        {
            // Trimming and then adding exactly one '/' gives the base a single trailing separator
            // whatever the caller passed. Without it, a sibling such as "/out/imgX/a" would pass
            // the prefix test against "/out/img".
            string strFullBase = System.IO.Path.GetFullPath(strBase).TrimEnd('/') + "/";
            string strFullPath = System.IO.Path.GetFullPath(strPath);
            // Ordinal comparison compares characters exactly, so paths that differ only in letter
            // case count as different.
            return strFullPath.StartsWith(strFullBase, StringComparison.Ordinal);
        }

        /// <summary>
        /// Turns the file at strSource into HTML files inside strFolderPath, together with task XML
        /// temporaries, an img folder and, under some settings, per-tag subfolders. Nothing is
        /// returned: the resulting paths are left in srcResourceFiles. iSrNo is used only to build
        /// fallback resource names. Every exception ends up in an empty catch, so a failure
        /// part-way leaves behind whatever files were already written.
        /// </summary>
        private void ParseEnexFile(int iSrNo, string strSource, string strFolderPath)
        {
            try
            {
                // Clearing first means the list holds only this call's output. tmpCount numbers
                // the fallback names of second resource copies and restarts at 0 on every call.
                srcResourceFiles.Clear();
                int tmpCount = 0;

                #region Parsing the Note
                // When the source does not exist nothing is written and srcResourceFiles stays
                // empty.
                if (System.IO.File.Exists(strSource))
                {
                    // iTotalNotes counts note files actually written. It supplies the number in
                    // each "Note-n" name and drives both the note limit and the whole-file
                    // fallback after the scan.
                    int iTotalNotes = 0;
                    // The two lists hold absolute byte offsets into the source and are paired by
                    // index in the second pass. A start offset points at the '<' of "<note>"; an
                    // end offset points just past the '>' of "</note>".
                    List<long> lstStartTags = new List<long>();
                    List<long> lstEndTags = new List<long>();
                    int iFileSize = 0;
                    // 2 to the power 19 is 524288 bytes, so each read takes up to 512 KiB. The
                    // same size is used for the FileStream's internal buffer.
                    int iBufferSize = (int)Math.Pow(2, 19);
                    byte[] buffer = new byte[iBufferSize];

                    // FileShare.None keeps other handles from opening the file while it is scanned
                    // and re-read.
                    using (System.IO.FileStream fileStream = new System.IO.FileStream(strSource, System.IO.FileMode.Open, System.IO.FileAccess.Read, System.IO.FileShare.None, iBufferSize))
                    {
                        using (System.IO.BinaryReader sr1 = new System.IO.BinaryReader(fileStream))
                        {
                            #region Read Note Tag
                            // blNotICompleteFound carries state across chunks. It is set when a
                            // chunk held a "<note>" with no "</note>" after it, so that the next
                            // chunk first looks for the closing tag before looking for new notes.
                            bool blNotICompleteFound = false;
                            bool blStartNode = false;
                            string strEmlFilePath = String.Empty;
                            int iFoundStart = -1;
                            int iFoundEnd = -1;
                            // strFileHeader is the text before the first "<note>", taken from the
                            // chunk where a note start is first seen. It is put in front of every
                            // extracted note so that each output file begins with the same
                            // declaration, doctype and opening export tag as the source.
                            string strFileHeader = string.Empty;

                            string strNote = string.Empty;
                            string Datastring = string.Empty;

                            // Every read appends up to one buffer of bytes, and the loop ends when
                            // Read returns 0 at end of file or StopFlag is set.
                            long iTotalBytes = fileStream.Length;
                            while (true)
                            {
                                // StopFlag is checked before each chunk and again inside each
                                // chunk. When it is true the scan ends early, and the second pass
                                // still extracts the notes whose offsets were recorded so far.
                                if (StopFlag)
                                {
                                    break;
                                }
                                // oldPosition is the file offset of the chunk about to be read.
                                // Adding a character index within the chunk to it gives an
                                // absolute byte offset.
                                long oldPosition = fileStream.Position;
                                int iRead = sr1.Read(buffer, 0, iBufferSize);
                                if (iRead == 0)
                                {
                                    break;
                                }
                                try
                                {
                                    iFileSize += iRead;
                                    // ASCII decoding yields exactly one character per byte, with
                                    // non-ASCII bytes becoming '?', so character indexes in
                                    // Datastring equal byte offsets within the chunk. The tag
                                    // names searched for are plain ASCII, so they are still found.
                                    Datastring = System.Text.Encoding.ASCII.GetString(buffer, 0, iRead);
                                    int iPos = 0;
                                    while (iPos < Datastring.Length)
                                    {
                                        if (StopFlag)
                                        {
                                            break;
                                        }
                                        // This completes a note left open by the previous chunk.
                                        // For example, if the last chunk ended inside a note and
                                        // this chunk, starting at offset 524288, has "</note>" at
                                        // index 40, the end offset recorded is 524288 + 40 + 7 =
                                        // 524335, and the search continues at index 47.
                                        if (blNotICompleteFound)
                                        {
                                            iFoundEnd = Datastring.IndexOf("</note>", iPos);
                                            if (iFoundEnd != -1)
                                            {
                                                blNotICompleteFound = false;
                                                lstEndTags.Add(oldPosition + iFoundEnd + 7);
                                                iPos = iFoundEnd + 7;
                                            }
                                        }
                                        // Both tags are searched from the same position, so one
                                        // pass of this loop can record a start and an end together
                                        // when a whole note fits in the remaining text.
                                        iFoundStart = Datastring.IndexOf("<note>", iPos);
                                        iFoundEnd = Datastring.IndexOf("</note>", iPos);

                                        try
                                        {
                                            if (iFoundStart != -1)
                                            {
                                                // The header is captured only once, from the
                                                // beginning of the chunk that contains the first
                                                // note start.
                                                if (!blStartNode)
                                                {
                                                    strFileHeader = Datastring.Substring(0, iFoundStart);
                                                    blStartNode = true;
                                                }
                                                lstStartTags.Add(oldPosition + iFoundStart);
                                                // Moving one character past the start tag keeps the
                                                // next IndexOf from finding the same "<note>" again.
                                                iPos = iFoundStart + 1;
                                            }
                                            // The 7 added here is the length of "</note>". For
                                            // example, "</note>" at index 100 of a chunk read at
                                            // offset 0 is recorded as 107, one past its closing
                                            // '>'.
                                            if (iFoundEnd != -1)
                                            {
                                                lstEndTags.Add(oldPosition + iFoundEnd + 7);
                                                iPos = iFoundEnd + 7;
                                            }
                                            // When neither tag remains in the rest of the chunk,
                                            // the inner loop ends and the next chunk is read.
                                            if (iFoundStart == -1 && iFoundEnd == -1)
                                            {
                                                break;
                                            }
                                            else
                                            {
                                                // A start with no end in this chunk means the note
                                                // runs on into the next chunk. The flag makes the
                                                // next chunk look for "</note>" first, and the break
                                                // stops further scanning of this chunk.
                                                if (iFoundStart != -1 && iFoundEnd == -1)
                                                {
                                                    blNotICompleteFound = true;
                                                    break;
                                                }
                                            }
                                        }
                                        catch
                                        {
                                        }
                                    }
                                }
                                catch
                                {
                                }
                            }
                            // StopFlag is reset here so the extraction pass below starts without a
                            // pending stop, even if a stop ended the scan.
                            StopFlag = false;
                            if (lstStartTags.Count > 0)
                            {
                                // Start and end offsets are paired by position in their lists. If
                                // there are fewer end offsets than starts, lstEndTags[i] throws
                                // and the per-note catch skips that note.
                                for (int i = 0; i < lstStartTags.Count; i++)
                                {
                                    try
                                    {
                                        if (StopFlag)
                                        {
                                            break;
                                        }
                                        long lngStart = lstStartTags[i];
                                        long lngEnd = lstEndTags[i];
                                        // Only offsets above zero are used, so a note whose
                                        // "<note>" sits at byte 0 is not extracted.
                                        if (lngStart > 0 && lngEnd > 0)
                                        {
                                            // The shared stream is moved to the note's start
                                            // offset, and the BinaryReader reads on from that
                                            // position.
                                            fileStream.Seek(lstStartTags[i], System.IO.SeekOrigin.Begin);
                                            long lngTagLen = lngEnd - lngStart;
                                            try
                                            {
                                                // The buffer is 200 bytes larger than the note, but
                                                // only lngTagLen bytes are requested. For example,
                                                // start 1000 and end 1500 give a 500-byte note.
                                                // Convert.ToInt32 throws for lengths beyond Int32
                                                // range, and the surrounding catch then skips the
                                                // note.
                                                byte[] buffer2 = new byte[lngTagLen + 200];
                                                if (buffer2 != null)
                                                {
                                                    int iRead = sr1.Read(buffer2, 0, Convert.ToInt32(lngTagLen));
                                                    if (iRead != 0)
                                                    {
                                                        // This time the bytes are decoded as UTF-8, so
                                                        // multi-byte characters in note text come out
                                                        // intact. The ASCII scan gave byte offsets that also
                                                        // fit UTF-8, because the tags it matched are
                                                        // single-byte sequences.
                                                        strNote = System.Text.Encoding.UTF8.GetString(buffer2, 0, iRead);
                                                        // Each note becomes a small standalone document: the
                                                        // file header, a CRLF, the "<note>...</note>" bytes,
                                                        // and a closing "</en-export>". The third pass later
                                                        // turns that closing tag into "</body></html>".
                                                        strNote = strNote + "</en-export>";
                                                        string strTempTitle = string.Empty;
                                                        try
                                                        {
                                                            strNote = strFileHeader + "\r\n" + strNote;

                                                            #region For Getting Title i.e Individual Note Title
                                                            try
                                                            {
                                                                // The title comes from the first "<title>" in the
                                                                // assembled text, header included, and is used only
                                                                // to build the file name. The 7 added below is the
                                                                // length of "<title>".
                                                                int iP1 = strNote.IndexOf("<title>", 0);
                                                                if (iP1 != -1)
                                                                {
                                                                    int iP2 = strNote.IndexOf("</title>", iP1);
                                                                    if (iP2 != -1)
                                                                    {
                                                                        iP1 = iP1 + 7;
                                                                        strTempTitle = strNote.Substring(iP1, iP2 - iP1);
                                                                        try
                                                                        {
                                                                            if (strTempTitle.Length > 0)
                                                                            {
                                                                                // The title is trimmed and then 11 characters that
                                                                                // are troublesome in file names are replaced with
                                                                                // '_'. For example, "a/b: c?" becomes "a_b_ c_".
                                                                                strTempTitle = strTempTitle.Trim();
                                                                                strTempTitle = strTempTitle.Replace(':', '_');
                                                                                strTempTitle = strTempTitle.Replace('*', '_');
                                                                                strTempTitle = strTempTitle.Replace('?', '_');
                                                                                strTempTitle = strTempTitle.Replace('>', '_');
                                                                                strTempTitle = strTempTitle.Replace('<', '_');
                                                                                strTempTitle = strTempTitle.Replace('|', '_');
                                                                                strTempTitle = strTempTitle.Replace('\"', '_');
                                                                                strTempTitle = strTempTitle.Replace('\\', '_');
                                                                                strTempTitle = strTempTitle.Replace('/', '_');
                                                                                strTempTitle = strTempTitle.Replace('\t', '_');
                                                                                strTempTitle = strTempTitle.Replace('\n', '_');
                                                                            }
                                                                        }
                                                                        catch
                                                                        {
                                                                        }
                                                                    }
                                                                }
                                                            }
                                                            catch
                                                            {
                                                            }
                                                            #endregion

                                                            // Output names follow "Note-<n>-<title>.html", with
                                                            // n one above the number of notes written so far.
                                                            // For example, the first note titled "Trip" becomes
                                                            // "<folder>/Note-1-Trip.html". An empty title gives
                                                            // "Note-1-.html".
                                                            strEmlFilePath = strFolderPath + "/" + "Note-" + (iTotalNotes + 1).ToString() + "-" + strTempTitle + ".html";

                                                            // Deleting any existing file first makes the probe
                                                            // below test whether the name can be created, not
                                                            // merely whether it already exists.
                                                            if (System.IO.File.Exists(strEmlFilePath))
                                                            {
                                                                System.IO.File.Delete(strEmlFilePath);
                                                            }

                                                            try
                                                            {
                                                                // The probe creates the file, once in the using
                                                                // statement and once inside it, and both handles are
                                                                // closed. Any exception, such as an invalid or
                                                                // over-long name, is swallowed, so the File.Exists
                                                                // check afterwards decides whether the name works.
                                                                using (System.IO.File.Create(strEmlFilePath))
                                                                {
                                                                    System.IO.File.Create(strEmlFilePath).Close();
                                                                }
                                                            }
                                                            catch
                                                            {
                                                            }

                                                            // If the probe file exists, the name is usable: the
                                                            // empty probe is removed and the path is kept for
                                                            // WriteAllBytes below.
                                                            if (System.IO.File.Exists(strEmlFilePath))
                                                            {
                                                                System.IO.File.Delete(strEmlFilePath);
                                                            }
                                                            else
                                                            {
                                                                bool blIsFileCreate = true;
                                                                // When the full name could not be created and the
                                                                // title is longer than 100 characters, the name is
                                                                // retried with only the first 100 characters of the
                                                                // title.
                                                                if (strTempTitle.Length > 100)
                                                                {
                                                                    strTempTitle = strTempTitle.Substring(0, 100);

                                                                    strEmlFilePath = strFolderPath + "/" + "Note-" + (iTotalNotes + 1).ToString() + "-" + strTempTitle + ".html";
                                                                    if (System.IO.File.Exists(strEmlFilePath))
                                                                    {
                                                                        System.IO.File.Delete(strEmlFilePath);
                                                                    }

                                                                    try
                                                                    {
                                                                        using (System.IO.File.Create(strEmlFilePath))
                                                                        {
                                                                            System.IO.File.Create(strEmlFilePath).Close();
                                                                        }
                                                                    }
                                                                    catch
                                                                    {
                                                                    }

                                                                    if (System.IO.File.Exists(strEmlFilePath))
                                                                    {
                                                                        // A successful probe of the shortened name keeps
                                                                        // that path. Clearing blIsFileCreate prevents the
                                                                        // fallback below from replacing it.
                                                                        blIsFileCreate = false;
                                                                        System.IO.File.Delete(strEmlFilePath);
                                                                    }
                                                                }

                                                                // The fallback "Note-<n>.html" is used in two cases:
                                                                // the full-title probe failed and the title was 100
                                                                // characters or shorter, or the shortened probe also
                                                                // failed.
                                                                if (blIsFileCreate)
                                                                {
                                                                    strEmlFilePath = strFolderPath + "/" + "Note-" + (iTotalNotes + 1).ToString() + ".html";
                                                                }
                                                            }

                                                            // The assembled note is written as UTF-8 bytes. An
                                                            // exception here skips the note through the catch
                                                            // below, without counting it.
                                                            System.IO.File.WriteAllBytes(strEmlFilePath, System.Text.Encoding.UTF8.GetBytes(strNote));

                                                            // Only a file that exists after writing is counted
                                                            // and listed. A failed note does not raise
                                                            // iTotalNotes, so the next note reuses the same
                                                            // number in its name.
                                                            if (System.IO.File.Exists(strEmlFilePath))
                                                            {
                                                                iTotalNotes++;
                                                                srcResourceFiles.Add(strEmlFilePath);

                                                                #region Free Version Limitations

                                                                // When strProductType is "1", extraction stops after
                                                                // 5 notes. The break leaves the per-note loop, and
                                                                // the remaining offsets are ignored.
                                                                if ((strProductType == "1") && (iTotalNotes >= 5))
                                                                {
                                                                    break;
                                                                }

                                                                #endregion Free Version Limitations
                                                            }
                                                        }
                                                        catch
                                                        {
                                                        }
                                                    }
                                                }
                                            }
                                            catch
                                            {
                                            }
                                        }
                                    }
                                    catch
                                    {
                                    }
                                }
                                lstStartTags.Clear();
                                lstEndTags.Clear();
                            }
                            #endregion Read Note Tag
                        }
                        // The stream is closed here, before the output files are processed. The
                        // using block would also dispose it.
                        fileStream.Close();
                    }//*.enex

                    // If no note was written, for example because the source has no "<note>" tags,
                    // the whole source is copied as "1.html" into the output folder, overwriting
                    // any existing file. That copy becomes the single file transformed below.
                    if (iTotalNotes == 0)
                    {
                        try
                        {
                            string filePath = strFolderPath + "/" + (iTotalNotes + 1).ToString() + ".html";
                            System.IO.File.Copy(strSource, filePath, true);
                            srcResourceFiles.Add(filePath);
                        }
                        catch
                        {
                        }
                    }//iTotalNotes == 0

                    #endregion Parsing the Note

                    // StopFlag is reset again so the transformation pass starts without a pending
                    // stop.
                    StopFlag = false;
                    // iResourcesInMsg counts resource files written across all notes of this call.
                    // It drives the limit checks and the prefix added to colliding names.
                    // unWantedCount likewise numbers fallback resource names across all notes.
                    int iResourcesInMsg = 0;
                    int unWantedCount = 0;

                    // exceptionFilePaths collects note paths to drop from srcResourceFiles, and
                    // lstAdvSetFilePaths collects the tag-folder copies to add in their place,
                    // with exceptionIndexes filled in step with it. lstEvernoteTaskFiles holds the
                    // current note's task files and is cleared for each note.
                    List<string> exceptionFilePaths = new List<string>();
                    List<int> exceptionIndexes = new List<int>();
                    List<string> lstAdvSetFilePaths = new List<string>();
                    List<string> lstEvernoteTaskFiles = new List<string>();

                    // For each Note inside the *.enex file
                    for (int i = 0; i < srcResourceFiles.Count; i++)
                    {
                        try
                        {
                            #region Free Version Limitations

                            // When strProductType is "1" and iExportType is 19, no further notes
                            // are processed once 5 resources have been written in total.
                            if ((strProductType == "1") && (iExportType == 19))
                            {
                                if (iResourcesInMsg >= 5)
                                {
                                    break;
                                }
                            }

                            #endregion Free Version Limitations

                            List<string> lstTags = new List<string>();
                            lstEvernoteTaskFiles.Clear();

                            if (StopFlag)
                            {
                                break;
                            }
                            // strFileName is the output file's name without its folder, for
                            // example "Note-1-Trip.html". Further down it names the per-note
                            // subfolder under img.
                            string newFile = ((string)srcResourceFiles[i]).ToString();
                            string strFileName = string.Empty;
                            int iPos = newFile.LastIndexOf('/');
                            if (iPos != -1)
                            {
                                strFileName = newFile.Substring(iPos + 1);
                            }

                            // The note written by the extraction pass is read back whole and
                            // decoded as UTF-8. All later edits work on this string, which
                            // overwrites the same file at the end.
                            byte[] buffer2 = System.IO.File.ReadAllBytes(newFile);

                            string strNote = System.Text.Encoding.UTF8.GetString(buffer2);

                            int iBegin = 0;

                            int iStartingTag = -1;
                            int iEndingTag = -1;

                            bool blFoundStartNode = false;

                            long iFileOpenedOldPos = 0;
                            string strHeaderMsg = string.Empty;

                            int iTaskNumber = 1;

                            // Task blocks are cut out one at a time. iBegin stays 0 and
                            // iFileOpenedOldPos stays 0, so the indexes are plain string
                            // positions, and because each extracted task is removed from strNote,
                            // the next iteration finds the next remaining task from the start.
                            while (true)
                            {
                                if (StopFlag)
                                {
                                    break;
                                }

                                iStartingTag = strNote.IndexOf("<task>", iBegin);
                                iEndingTag = strNote.IndexOf("</task>", iBegin);

                                try
                                {
                                    if (iStartingTag != -1)
                                    {
                                        if (!blFoundStartNode)
                                        {
                                            strHeaderMsg = strNote.Substring(0, iStartingTag);
                                            blFoundStartNode = true;
                                        }
                                    }
                                    else
                                    {
                                        // The loop ends when no "<task>" is left, or when a start
                                        // tag has no "</task>" after it.
                                        break;
                                    }

                                    if (iEndingTag == -1)
                                    {
                                        break;
                                    }
                                    else
                                    {
                                        // The 7 added is the length of "</task>". For example,
                                        // "<task>" at 50 and "</task>" at 120 give lStart 50 and
                                        // lEnd 127, so a 77-character block is copied out and then
                                        // removed from the note.
                                        long lStart = iFileOpenedOldPos + iStartingTag;
                                        long lEnd = iFileOpenedOldPos + iEndingTag + 7;

                                        if ((lStart >= 0) && (lEnd >= lStart))
                                        {
                                            long iDiff = lEnd - lStart;
                                            byte[] taskBuffer = new byte[iDiff];
                                            // The task text is written as UTF-8 to its own XML
                                            // file. It is later loaded as XML and rendered as a
                                            // table inside the note.
                                            string strMsg = strNote.Substring((int)lStart, (int)iDiff);
                                            byte[] MsgBytes = System.Text.Encoding.UTF8.GetBytes(strMsg);

                                            // Task files are named "task_<n>.xml" in the output
                                            // folder. n restarts at 1 for each note, and the list
                                            // holds only this note's files.
                                            string strResourceTmpFile = strFolderPath + "/task_" + iTaskNumber + ".xml";
                                            System.IO.File.WriteAllBytes(strResourceTmpFile, MsgBytes);
                                            lstEvernoteTaskFiles.Add(strResourceTmpFile);
                                            iTaskNumber++;

                                            // Removing the block keeps the raw task markup out of
                                            // the HTML body and moves the loop on to the next
                                            // task.
                                            strNote = strNote.Remove(iStartingTag, iEndingTag + 7 - iStartingTag);
                                        }

                                        if (iStartingTag == -1 && iEndingTag == -1)
                                        {
                                            break;
                                        }
                                    }
                                }
                                catch
                                {
                                }
                            }

                            // Resources are processed one per iteration, always the first
                            // "<resource>" left in the note, because each processed element is
                            // removed further down. The loop ends when no "<resource>" remains, on
                            // a stop request, on any exception, when a hash step fails, or at the
                            // resource limit.
                            int lastColonPos;
                            while (true)
                            {
                                try
                                {
                                    if (StopFlag)
                                    {
                                        break;
                                    }

                                    int Index1 = strNote.IndexOf("<resource>", 0);
                                    if (Index1 != -1)
                                    {
                                        int Index2 = strNote.IndexOf("</resource>", Index1);
                                        if (Index2 != -1)
                                        {
                                            // The 11 added is the length of "</resource>", so
                                            // Index2 now points just past the closing tag and the
                                            // substring covers the whole element.
                                            Index2 = Index2 + 11;

                                            string strDataBuffer = string.Empty;
                                            string strResource = strNote.Substring(Index1, (Index2 - Index1));
                                            // The payload tag is looked for in two forms. The
                                            // attributed form is 24 characters long and the bare
                                            // "<data>" is 6, and iIncReference holds whichever
                                            // length applies so the payload start can be computed.
                                            int iPos1 = strResource.IndexOf("<data encoding=\"base64\">", 0);
                                            int iIncReference = 24;
                                            if (iPos1 == -1)
                                            {
                                                iPos1 = strResource.IndexOf("<data>", 0);
                                                iIncReference = 6;
                                            }
                                            if (iPos1 != -1)
                                            {
                                                byte[] x = new byte[] { 0x0a };
                                                String y = System.Text.Encoding.UTF8.GetString(x);
                                                int iPos2 = strResource.IndexOf(y, iPos1);
                                                bool blRemove = false;
                                                // When a newline follows the opening tag directly,
                                                // the payload starts after that newline. blRemove
                                                // then also drops the line break before "</data>",
                                                // whether it is "\r\n" or "\n".
                                                if (iPos2 != -1 && ((iPos2 - iPos1) == iIncReference))
                                                {
                                                    blRemove = true;
                                                    // For example, if the 24-character tag starts at 10
                                                    // and the newline is at 34, then 34 - 10 equals 24,
                                                    // so the payload starts at 35, just after the
                                                    // newline.
                                                    iPos1 = iPos1 + ((iPos2 - iPos1) + 1);
                                                }
                                                else
                                                {
                                                    iPos1 = iPos1 + iIncReference;
                                                }
                                                // The payload runs up to "</data>". Without a
                                                // closing tag strDataBuffer stays empty, and no file
                                                // is written for this resource.
                                                int iPos3 = strResource.IndexOf("</data>", iPos1);
                                                if (iPos3 != -1)
                                                {
                                                    if (blRemove)
                                                    {
                                                        strDataBuffer = strResource.Substring(iPos1, (iPos3 - iPos1)).TrimEnd();
                                                    }
                                                    else
                                                    {
                                                        strDataBuffer = strResource.Substring(iPos1, (iPos3 - iPos1));
                                                    }
                                                }
                                            }
                                            bool blTempFilePath = false;
                                            string _filePath = string.Empty;
                                            iPos1 = strResource.IndexOf("<file-name>", 0);
                                            if (iPos1 != -1)
                                            {
                                                iPos1 = iPos1 + 11;
                                                int iPos3 = strResource.IndexOf("</file-name>", iPos1);
                                                if (iPos3 != -1)
                                                {
                                                    _filePath = strResource.Substring(iPos1, (iPos3 - iPos1));
                                                }
                                            }

                                            if (_filePath.Length == 0)
                                            {
                                                iPos1 = strResource.IndexOf("<source-url>", 0);
                                                if (iPos1 != -1)
                                                {
                                                    iPos1 = iPos1 + 12;
                                                    int iPos3 = strResource.IndexOf("</source-url>", iPos1);
                                                    if (iPos3 != -1)
                                                    {
                                                        _filePath = strResource.Substring(iPos1, (iPos3 - iPos1));
                                                        _filePath = _filePath.Replace("file://", "");

                                                        try
                                                        {
                                                            string strImgFolder = strFolderPath + "/img";
                                                            if (!System.IO.Directory.Exists(strImgFolder))
                                                            {
                                                                System.IO.Directory.CreateDirectory(strImgFolder);
                                                            }
                                                            string strImgBase = strImgFolder;
                                                            strImgFolder = strImgFolder + "/" + _filePath;

                                                            // A name that resolves outside the img folder, for
                                                            // example through "..", is cleared so that the
                                                            // fallback name is used instead.
                                                            if (!IsInsideFolder(strImgBase, strImgFolder))
                                                            {
                                                                _filePath = string.Empty;
                                                            }
                                                            else
                                                            {
                                                                // The same create-and-check probe as for note files
                                                                // decides whether the name can be created inside
                                                                // img.
                                                                try
                                                                {
                                                                    using (System.IO.File.Create(strImgFolder))
                                                                    {
                                                                        System.IO.File.Create(strImgFolder).Close();
                                                                    }
                                                                }
                                                                catch
                                                                {
                                                                }
                                                            }

                                                            // The source-url name survives only if the probe
                                                            // file was created: the probe is deleted and the
                                                            // name kept. If no probe file exists, the name is
                                                            // cleared.
                                                            if (_filePath.Length == 0)
                                                            {
                                                            }
                                                            else if (System.IO.File.Exists(strImgFolder))
                                                            {
                                                                System.IO.File.Delete(strImgFolder);
                                                            }
                                                            else
                                                            {
                                                                _filePath = string.Empty;
                                                            }
                                                        }
                                                        catch
                                                        {
                                                        }
                                                    }
                                                }
                                            }

                                            // Resources without a usable name get
                                            // "Temp<iSrNo>_<count>". For example, the second
                                            // unnamed resource with iSrNo 3 becomes "Temp3_2".
                                            // blTempFilePath ends up true only when a real name
                                            // was found.
                                            if (_filePath.Length == 0)
                                            {
                                                unWantedCount = unWantedCount + 1;
                                                _filePath = "Temp" + iSrNo.ToString() + "_" + unWantedCount;
                                            }
                                            else
                                            {
                                                blTempFilePath = true;
                                            }

                                            string _StrOutPath = string.Empty;
                                            string strResourcePath = string.Empty;
                                            string _fileName = string.Empty;

                                            // A resource with an empty payload writes no file and
                                            // leaves _StrOutPath empty, so the hash replacement
                                            // below is skipped, but the element is still removed
                                            // from the note.
                                            if (strDataBuffer.Length > 0)
                                            {
                                                // FromBase64String throws on malformed payload. The
                                                // outer catch then ends the resource loop, and this
                                                // element stays in the note.
                                                byte[] x = System.Convert.FromBase64String(strDataBuffer);
                                                string y = System.Text.Encoding.UTF8.GetString(x);

                                                // Only the part after the last '/' is used as the
                                                // file name. For example, "dir/a.png" gives "a.png",
                                                // and "Temp3_2" is kept whole.
                                                lastColonPos = _filePath.LastIndexOf('/');
                                                if (lastColonPos != -1)
                                                {
                                                    _fileName = _filePath.Substring(lastColonPos + 1, _filePath.Length - (lastColonPos + 1));
                                                }
                                                else
                                                {
                                                    lastColonPos = _filePath.LastIndexOf('/');
                                                    if (lastColonPos != -1)
                                                    {
                                                        _fileName = _filePath.Substring(lastColonPos + 1, _filePath.Length - (lastColonPos + 1));
                                                    }
                                                    else
                                                    {
                                                        _fileName = _filePath;
                                                    }
                                                }

                                                if (_fileName.Length > 0)
                                                {
                                                    string _StrOutPathFolder = string.Empty;
                                                    // The main copy of each resource goes to
                                                    // "<folder>/img/<name>". The folder is created when
                                                    // missing.
                                                    _StrOutPath = strFolderPath + "/img";

                                                    if (!System.IO.Directory.Exists(_StrOutPath))
                                                    {
                                                        System.IO.Directory.CreateDirectory(_StrOutPath);
                                                    }

                                                    _StrOutPathFolder = _StrOutPath;
                                                    _StrOutPath = _StrOutPath + "/" + _fileName;

                                                    // A name that already exists is prefixed with the
                                                    // running resource count. For example, "a.png" with
                                                    // two resources already written becomes "2_a.png".
                                                    // The prefixed name is not checked again, so
                                                    // WriteAllBytes overwrites any file already there.
                                                    if (System.IO.File.Exists(_StrOutPath))
                                                    {
                                                        try
                                                        {
                                                            _fileName = iResourcesInMsg.ToString() + "_" + _fileName;
                                                            _StrOutPath = _StrOutPathFolder + "/" + _fileName;
                                                        }
                                                        catch
                                                        {
                                                        }
                                                    }
                                                    System.IO.File.WriteAllBytes(_StrOutPath, x);
                                                    // The count is raised after each main copy is
                                                    // written. It feeds the limit check below and the
                                                    // collision prefix.
                                                    iResourcesInMsg++;

                                                    #region Free Version Limitations

                                                    // When strProductType is "1" and iExportType is 19,
                                                    // the loop stops after the fifth resource. This
                                                    // happens before the second copy is made and before
                                                    // the element is removed from the note.
                                                    if ((strProductType == "1") && (iExportType == 19))
                                                    {
                                                        if (iResourcesInMsg >= 5)
                                                        {
                                                            break;
                                                        }
                                                    }

                                                    #endregion Free Version Limitations

                                                    // A second copy goes into a subfolder of img named
                                                    // after the note's HTML file, for example
                                                    // "img/Note-1-Trip.html/a.png".
                                                    strResourcePath = strFolderPath + "/img" + "/" + strFileName;
                                                    if (!System.IO.Directory.Exists(strResourcePath))
                                                    {
                                                        System.IO.Directory.CreateDirectory(strResourcePath);
                                                    }

                                                    strResourcePath = strResourcePath + "/" + _fileName;

                                                    try
                                                    {
                                                        using (System.IO.File.Create(strResourcePath))
                                                        {
                                                            System.IO.File.Create(strResourcePath).Close();
                                                        }
                                                    }
                                                    catch
                                                    {
                                                    }

                                                    // If the probe could create the file, the name is
                                                    // kept. Otherwise a numbered name is built from
                                                    // tmpCount and the original extension. For example,
                                                    // tmpCount 0 with "scan.pdf" gives
                                                    // "img/Note-1-Trip.html/0.pdf", and tmpCount then
                                                    // becomes 1.
                                                    if (System.IO.File.Exists(strResourcePath))
                                                    {
                                                        System.IO.File.Delete(strResourcePath);
                                                    }
                                                    else
                                                    {
                                                        string _strFileExt = string.Empty;
                                                        int pos = _filePath.LastIndexOf('.');
                                                        if (pos != -1)
                                                        {
                                                            _strFileExt = _filePath.Substring(pos + 1);
                                                        }

                                                        strResourcePath = strFolderPath + "/img" + "/" + strFileName;
                                                        strResourcePath = strResourcePath + "/" + tmpCount;
                                                        if (_strFileExt.Length > 0)
                                                        {
                                                            strResourcePath = strResourcePath + "." + _strFileExt;
                                                        }
                                                        tmpCount++;
                                                    }

                                                    System.IO.File.WriteAllBytes(strResourcePath, x);
                                                }
                                            }

                                            // The processed resource element is cut from the note
                                            // whether or not a file was written. This is what lets
                                            // the next iteration find the next resource.
                                            strNote = strNote.Remove(Index1, (Index2 - Index1));
                                            if (_StrOutPath.Length > 0)
                                            {
                                                try
                                                {
                                                    byte[] hashBytes;
                                                    // An MD5 hash is computed over the main copy just
                                                    // written and formatted as 32 lowercase hex
                                                    // characters. The note is then searched for that
                                                    // text so that references to the resource can be
                                                    // rewritten.
                                                    using (var md5 = System.Security.Cryptography.MD5.Create())
                                                    {
                                                        using (var stream = System.IO.File.OpenRead(_StrOutPath))
                                                        {
                                                            hashBytes = md5.ComputeHash(stream);
                                                        }
                                                    }

                                                    var sb = new System.Text.StringBuilder();
                                                    for (int j = 0; j < hashBytes.Length; j++)
                                                    {
                                                        sb.Append(hashBytes[j].ToString("X2"));
                                                    }

                                                    string strImgMD5 = sb.ToString().ToLower();

                                                    int ifind = strNote.IndexOf(strImgMD5, 0);
                                                    bool blFound = false;
                                                    // Extension fixing runs only for resources with a
                                                    // fallback name (blTempFilePath false), and only
                                                    // when the hash text occurs in the note.
                                                    if (!blTempFilePath)
                                                    {
                                                        string strOriginalFilePath = string.Empty;
                                                        string strExceptionalFilePath = string.Empty;

                                                        if (ifind != -1)
                                                        {
                                                            // The media type is read from the first "type="
                                                            // attribute anywhere in the remaining note, taking
                                                            // the text between the next pair of double quotes.
                                                            // The 5 added is the length of "type=".
                                                            int pos = strNote.IndexOf("type=", 0);
                                                            if (pos != -1)
                                                            {
                                                                pos = pos + 5;

                                                                pos = strNote.IndexOf('\"', pos);
                                                                if (pos != -1)
                                                                {
                                                                    pos = pos + 1;

                                                                    int pos2 = strNote.IndexOf('\"', pos);
                                                                    if (pos2 != -1)
                                                                    {
                                                                        string strTypeAttri = strNote.Substring(pos, (pos2 - pos));

                                                                        // Five image types get an extension: png, bmp, jpeg
                                                                        // as ".jpg", gif, and tiff as ".tif". Any other type
                                                                        // leaves blFound false, and the names stay as they
                                                                        // are.
                                                                        if (strTypeAttri == "image/png")
                                                                        {
                                                                            blFound = true;
                                                                            _fileName = _fileName + ".png";
                                                                            strOriginalFilePath = _StrOutPath + ".png";
                                                                            strExceptionalFilePath = strResourcePath + ".png";
                                                                        }

                                                                        if (strTypeAttri == "image/bmp")
                                                                        {
                                                                            blFound = true;
                                                                            _fileName = _fileName + ".bmp";
                                                                            strOriginalFilePath = _StrOutPath + ".bmp";
                                                                            strExceptionalFilePath = strResourcePath + ".bmp";
                                                                        }

                                                                        if (strTypeAttri == "image/jpeg")
                                                                        {
                                                                            blFound = true;
                                                                            _fileName = _fileName + ".jpg";
                                                                            strOriginalFilePath = _StrOutPath + ".jpg";
                                                                            strExceptionalFilePath = strResourcePath + ".jpg";
                                                                        }

                                                                        if (strTypeAttri == "image/gif")
                                                                        {
                                                                            blFound = true;
                                                                            _fileName = _fileName + ".gif";
                                                                            strOriginalFilePath = _StrOutPath + ".gif";
                                                                            strExceptionalFilePath = strResourcePath + ".gif";
                                                                        }

                                                                        if (strTypeAttri == "image/tiff")
                                                                        {
                                                                            blFound = true;
                                                                            _fileName = _fileName + ".tif";
                                                                            strOriginalFilePath = _StrOutPath + ".tif";
                                                                            strExceptionalFilePath = strResourcePath + ".tif";
                                                                        }
                                                                    }
                                                                }
                                                            }
                                                        }

                                                        // Both copies are renamed by copy-then-delete, each
                                                        // in its own try, so one failing does not stop the
                                                        // other. File.Copy throws if the target already
                                                        // exists, and the old file is then kept.
                                                        if (blFound)
                                                        {
                                                            try
                                                            {
                                                                System.IO.File.Copy(_StrOutPath, strOriginalFilePath);
                                                                System.IO.File.Delete(_StrOutPath);
                                                            }
                                                            catch
                                                            { }
                                                            try
                                                            {

                                                                System.IO.File.Copy(strResourcePath, strExceptionalFilePath);
                                                                System.IO.File.Delete(strResourcePath);
                                                            }
                                                            catch
                                                            { }
                                                        }
                                                    }
                                                    // Every occurrence of the hash text becomes
                                                    // "img/<name>", with any added extension. For
                                                    // example, a hash attribute on a media tag becomes
                                                    // hash="img/Temp3_2.png", which is later turned into
                                                    // src.
                                                    string StrEmbedRemoveHash = "img/" + _fileName;
                                                    strNote = strNote.Replace(strImgMD5, StrEmbedRemoveHash);
                                                }
                                                catch
                                                {
                                                    // Any failure while hashing or renaming ends the
                                                    // resource loop for this note. Resources not yet
                                                    // processed stay in the note.
                                                    break;
                                                }
                                            }
                                        }
                                    }
                                    else
                                    {
                                        break;
                                    }
                                }
                                catch (Exception)
                                {
                                    break;
                                }
                            }

                            bool blEmbed = false;
                            string StrEmedTag = string.Empty;

                            // For export types other than 5 and 3, every media tag simply becomes
                            // an img tag. For types 5 and 3, each media element is handled on its
                            // own below.
                            if ((iExportType != 5) && (iExportType != 3))
                            {
                                strNote = strNote.Replace("<en-media", "<img");
                            }
                            else
                            {
                                // Splitting on the media tag gives the text before the first media
                                // element as piece 0, which is skipped. Every later piece starts
                                // just after a media tag and runs up to the next one.
                                var arrImgSplits = System.Text.RegularExpressions.Regex.Split(strNote, "<en-media");
                                if (arrImgSplits.Length > 0)
                                {
                                    for (int j = 1; j < arrImgSplits.Length; j++)
                                    {
                                        try
                                        {
                                            string ImgSrc = arrImgSplits[j];
                                            bool blImgFound = false;
                                            // A piece counts as an image if "image/" occurs
                                            // anywhere in it, including in text that follows the
                                            // media element itself.
                                            if (ImgSrc.IndexOf("image/", 0) != -1)
                                            {
                                                blImgFound = true;
                                            }
                                            if (blImgFound)
                                            {
                                                // The original element text is rebuilt so that
                                                // Replace can find it. Replace changes every
                                                // identical occurrence in the note, not only this
                                                // one.
                                                string originalSrc = "<en-media" + ImgSrc;
                                                string strImgSrc = originalSrc.Replace("<en-media", "<img");
                                                strNote = strNote.Replace(originalSrc, strImgSrc);
                                            }
                                            else
                                            {
                                                #region Find Attachment file Name
                                                string _fileAttacmentName = string.Empty;

                                                // After the resource loop, a hash attribute already
                                                // holds the image path. Example: with piece 1
                                                // starting `"img/x.pdf" type=`, StrImgMD5 is
                                                // `"img/x.pdf"` with its quotes, StrImgMD52 skips
                                                // the 5 chars `"img/` to give "x.pdf", and the link
                                                // becomes `<a href="img/x.pdf">x.pdf</a>`. With no
                                                // "hash=" in the piece, index 1 throws and the catch
                                                // skips this media element.
                                                var arrImgMD5Splits = System.Text.RegularExpressions.Regex.Split(ImgSrc, "hash=");
                                                if (arrImgMD5Splits.Length > 0)
                                                {
                                                    string strImgMD5Atr = arrImgMD5Splits[1];
                                                    int iEndPosAtr = strImgMD5Atr.IndexOf('\"', 1);
                                                    if (iEndPosAtr != -1)
                                                    {
                                                        string StrImgMD5 = strImgMD5Atr.Substring(0, iEndPosAtr + 1);
                                                        string StrImgMD52 = StrImgMD5.Substring(5, iEndPosAtr - 5);
                                                        _fileAttacmentName = "<a href=" + StrImgMD5 + ">" + StrImgMD52 + "</a>";
                                                    }
                                                }
                                                #endregion Find Attachment file Name
                                                // Non-image media become embed tags. The link built
                                                // above is inserted at the position where the
                                                // element started, so it appears directly before the
                                                // embed tag.
                                                string originalSrc = "<en-media" + ImgSrc;
                                                string StrEmedTag2 = originalSrc.Replace("<en-media", "<embed");

                                                int iStart = strNote.IndexOf(originalSrc);

                                                strNote = strNote.Replace(originalSrc, StrEmedTag2);

                                                if (iStart != -1)
                                                {
                                                    strNote = strNote.Insert(iStart, _fileAttacmentName);
                                                }
                                            }
                                        }
                                        catch
                                        {
                                        }
                                    }
                                }
                            }

                            // Once the resource loop has put paths into the hash attributes,
                            // turning every "hash=" into "src=" makes the img and embed tags point
                            // at the saved files. This replacement applies to all text in the
                            // note.
                            strNote = strNote.Replace("hash=", "src=");
                            // The XML declaration carried over from the file header is dropped,
                            // since the output is HTML.
                            strNote = strNote.Replace("<?xml version=\"1.0\" encoding=\"UTF-8\"?>", "");

                            try
                            {
                                // The export doctype declaration is removed up to its first '>'.
                                int iStart = strNote.IndexOf("<!DOCTYPE en-export SYSTEM", 0);
                                if (iStart != -1)
                                {
                                    int iEnd = strNote.IndexOf('>', iStart);
                                    if (iEnd != -1)
                                    {
                                        iEnd = iEnd + 1;

                                        strNote = strNote.Remove(iStart, iEnd - iStart);
                                    }
                                }
                            }
                            catch
                            {
                            }

                            try
                            {
                                // The header table, the metadata removal and the task tables are
                                // produced only when the note-level doctype is present. Without
                                // it, none of this happens, and lstTags stays empty, so the note
                                // is not copied into tag folders.
                                int iStart = strNote.IndexOf("<!DOCTYPE en-note SYSTEM", 0);
                                if (iStart != -1)
                                {
                                    int iEnd = strNote.IndexOf('>', iStart);
                                    if (iEnd != -1)
                                    {
                                        // The template closes the head, opens the body and holds a
                                        // heading and four table rows with placeholder text.
                                        // Further down the placeholders are replaced with the
                                        // note's title, created date, updated date, author and
                                        // tags.
                                        string StrHeader = "<meta charset=\"UTF-8\"></head>" +
                                            "\r\n<body>" +
                                            "\r\n<h2>Note Heading :</h2>" +
                                            "\r\n<div>" +
                                            "\r\n<table bgcolor=\"#D4DDE5\" border=\"0\">" +
                                            "\r\n<tr><td><b>Created:</b></td><td><i>12-05-2020 20:05</i></td></tr>" +
                                            "\r\n<tr><td><b>Updated:</b></td><td><i>12-05-2020 20:06</i></td></tr>" +
                                            "\r\n<tr><td><b>Author:</b></td><td><i>LanvoTro Software</i></td></tr>" +
                                            "\r\n<tr><td><b>Tags:</b></td><td><i>Official, Research About EverNote</i></td></tr>" +
                                            "\r\n</table>" +
                                            "\r\n</div><br />";

                                        string strEmlTitle = string.Empty;
                                        string strEmlCreated = string.Empty;
                                        string strEmlModified = string.Empty;
                                        string strEmlTag = string.Empty;
                                        string strEmlFrom = string.Empty;
                                        // d1 and convertedDate1 are reused for each date field and
                                        // for the task dates below.
                                        DateTime d1 = new DateTime();
                                        DateTime convertedDate1 = new DateTime();

                                        #region Get Titile i.e Note Subject
                                        try
                                        {
                                            int iP1 = strNote.IndexOf("<title>", 0);
                                            if (iP1 != -1)
                                            {
                                                int iP2 = strNote.IndexOf("</title>", iP1);
                                                if (iP2 != -1)
                                                {
                                                    iP1 = iP1 + 7;
                                                    strEmlTitle = strNote.Substring(iP1, iP2 - iP1);
                                                }
                                            }
                                        }
                                        catch
                                        {
                                        }
                                        #endregion Get Titile i.e Note Subject

                                        #region Get Created Date
                                        strEmlCreated = string.Empty;
                                        try
                                        {
                                            // The created value (tag length 9) is parsed with the
                                            // exact 16-character pattern "yyyyMMddTHHmmssZ".
                                            // ParseExact returns an unspecified-kind value, which
                                            // ToUniversalTime treats as local time and shifts. If
                                            // parsing throws, strEmlCreated keeps the raw text and
                                            // the element stays in the note, because the removal
                                            // comes after the parse.
                                            int iP1 = strNote.IndexOf("<created>", 0);
                                            if (iP1 != -1)
                                            {
                                                int iP2 = strNote.IndexOf("</created>", iP1);// ({20191003T211816Z})
                                                if (iP2 != -1)
                                                {
                                                    iP1 = iP1 + 9;
                                                    strEmlCreated = strNote.Substring(iP1, iP2 - iP1);// (20191003T211816Z);

                                                    d1 = DateTime.ParseExact(strEmlCreated, "yyyyMMddTHHmmssZ", System.Globalization.CultureInfo.CurrentCulture);
                                                    convertedDate1 = d1.ToUniversalTime();
                                                    strEmlCreated = convertedDate1.ToString();

                                                    // The indexes are moved back over "<created>" and
                                                    // past "</created>" (10 characters) so that the
                                                    // whole element is cut out.
                                                    iP1 = iP1 - 9;
                                                    iP2 = iP2 + 10;
                                                    strNote = strNote.Remove(iP1, iP2 - iP1);
                                                }
                                            }
                                        }
                                        catch
                                        {
                                        }
                                        #endregion Get Created Date

                                        #region Get Modified Date
                                        strEmlModified = string.Empty;
                                        try
                                        {
                                            // The updated value is handled exactly like the
                                            // created one, with the same 9- and 10-character tag
                                            // lengths and the same parse, conversion and removal.
                                            int iP1 = strNote.IndexOf("<updated>", 0);
                                            if (iP1 != -1)
                                            {
                                                int iP2 = strNote.IndexOf("</updated>", iP1);
                                                if (iP2 != -1)
                                                {
                                                    iP1 = iP1 + 9;
                                                    strEmlModified = strNote.Substring(iP1, iP2 - iP1);

                                                    d1 = DateTime.ParseExact(strEmlModified, "yyyyMMddTHHmmssZ", System.Globalization.CultureInfo.CurrentCulture);
                                                    convertedDate1 = d1.ToUniversalTime();
                                                    strEmlModified = convertedDate1.ToString();
                                                    iP1 = iP1 - 9;
                                                    iP2 = iP2 + 10;
                                                    strNote = strNote.Remove(iP1, iP2 - iP1);
                                                }
                                            }
                                        }
                                        catch
                                        {
                                        }
                                        #endregion Get Modified Date

                                        #region Get Tag Name
                                        strEmlTag = string.Empty;
                                        try
                                        {
                                            bool blTagIncomplete = false;
                                            while (true)
                                            {
                                                // Tags are read from the start of the note on every
                                                // pass, because each processed tag element is
                                                // removed below. A "<tag>" with no closing tag ends
                                                // the loop and marks the list as incomplete.
                                                int iP1 = strNote.IndexOf("<tag>", 0);
                                                if (iP1 == -1)
                                                {
                                                    break;
                                                }
                                                int iP2 = strNote.IndexOf("</tag>", iP1);
                                                if (iP2 == -1)
                                                {
                                                    blTagIncomplete = true;
                                                    break;
                                                }
                                                else
                                                {
                                                    iP1 = iP1 + 5;

                                                    string strTempTag = strNote.Substring(iP1, iP2 - iP1);

                                                    string TaxSort = string.Empty;

                                                    // A tag filter applies only when both
                                                    // AdvSetCheck1Flag and AdvSetCheck3Flag are set,
                                                    // using AdvSetCheck3FlagText as the prefix.
                                                    if (AdvSetCheck1Flag && AdvSetCheck3Flag)
                                                    {
                                                        TaxSort = AdvSetCheck3FlagText;
                                                    }

                                                    if (TaxSort != "")
                                                    {
                                                        // With a filter, a tag is kept only if it starts
                                                        // with the prefix, ignoring case, and it is then cut
                                                        // down to the prefix length in its own casing. For
                                                        // example, prefix "proj" and tag "Project-A" give
                                                        // "Proj".
                                                        if (strTempTag.IndexOf(TaxSort, 0, StringComparison.OrdinalIgnoreCase) == 0)
                                                        {
                                                            strTempTag = strTempTag.Substring(0, TaxSort.Length);

                                                            if (strEmlTag.Length == 0)
                                                            {
                                                                strEmlTag = strTempTag;
                                                            }
                                                            else
                                                            {
                                                                strEmlTag = strEmlTag + " " + strTempTag;
                                                            }
                                                        }
                                                        else
                                                        {
                                                            // Tags that do not match the filter are blanked, so
                                                            // they reach neither the header text nor lstTags.
                                                            // They are still removed from the note below.
                                                            strTempTag = "";
                                                        }
                                                    }
                                                    else
                                                    {
                                                        // Without a filter, the header text collects the raw
                                                        // tag text joined by spaces, while lstTags receives
                                                        // the sanitized form used for folder names.
                                                        if (strEmlTag.Length == 0)
                                                        {
                                                            strEmlTag = strNote.Substring(iP1, iP2 - iP1);
                                                        }
                                                        else
                                                        {
                                                            strEmlTag = strEmlTag + " " + strNote.Substring(iP1, iP2 - iP1);
                                                        }
                                                    }

                                                    try
                                                    {
                                                        if (strTempTag.Length > 0)
                                                        {
                                                            // Tags get the same trim and 11-character
                                                            // replacement as note titles, because each entry in
                                                            // lstTags later names a folder.
                                                            strTempTag = strTempTag.Trim();
                                                            strTempTag = strTempTag.Replace(':', '_');
                                                            strTempTag = strTempTag.Replace('*', '_');
                                                            strTempTag = strTempTag.Replace('?', '_');
                                                            strTempTag = strTempTag.Replace('>', '_');
                                                            strTempTag = strTempTag.Replace('<', '_');
                                                            strTempTag = strTempTag.Replace('|', '_');
                                                            strTempTag = strTempTag.Replace('\"', '_');
                                                            strTempTag = strTempTag.Replace('\\', '_');
                                                            strTempTag = strTempTag.Replace('/', '_');
                                                            strTempTag = strTempTag.Replace('\t', '_');
                                                            strTempTag = strTempTag.Replace('\n', '_');
                                                        }
                                                    }
                                                    catch
                                                    {
                                                    }

                                                    if (strTempTag.Length > 0)
                                                    {
                                                        lstTags.Add(strTempTag);
                                                    }

                                                    // Moving back over "<tag>" (5 characters) and past
                                                    // "</tag>" (6 characters) cuts the whole element
                                                    // from the note.
                                                    iP1 = iP1 - 5;
                                                    iP2 = iP2 + 6;
                                                    strNote = strNote.Remove(iP1, iP2 - iP1);
                                                }
                                            }

                                            // When all tags were read and none produced header
                                            // text, the placeholder tag "Tag" is used both for the
                                            // header and as a folder name. This also happens when
                                            // a filter matched nothing.
                                            if (!blTagIncomplete && String.IsNullOrEmpty(strEmlTag))
                                            {
                                                strEmlTag = "Tag";
                                                lstTags.Add(strEmlTag);
                                            }
                                        }
                                        catch
                                        {
                                        }
                                        #endregion Get Tag Name

                                        #region Get Author
                                        strEmlFrom = string.Empty;
                                        try
                                        {
                                            // The author is read from an "<author>" element (8
                                            // characters) and the whole element, including the
                                            // 9-character closing tag, is removed.
                                            int iP1 = strNote.IndexOf("<author>", 0);
                                            if (iP1 != -1)
                                            {
                                                int iP2 = strNote.IndexOf("</author>", iP1);
                                                if (iP2 != -1)
                                                {
                                                    iP1 = iP1 + 8;
                                                    strEmlFrom = strNote.Substring(iP1, iP2 - iP1);

                                                    iP1 = iP1 - 8;
                                                    iP2 = iP2 + 9;
                                                    strNote = strNote.Remove(iP1, iP2 - iP1);
                                                }
                                            }
                                        }
                                        catch
                                        {
                                        }
                                        #endregion Get Author

                                        #region Remove Source
                                        try
                                        {
                                            // Only the first "<source>" element is removed, up to
                                            // and including its 9-character closing tag.
                                            int iP1 = strNote.IndexOf("<source>", 0);
                                            if (iP1 != -1)
                                            {
                                                int iP2 = strNote.IndexOf("</source>", iP1);
                                                if (iP2 != -1)
                                                {
                                                    iP2 = iP2 + 9;
                                                    strNote = strNote.Remove(iP1, iP2 - iP1);
                                                }
                                            }
                                        }
                                        catch
                                        {
                                        }
                                        #endregion Remove Source

                                        #region Remove Source-Application
                                        try
                                        {
                                            // Only the first "<source-application>" element is
                                            // removed, with 21 added for its closing tag.
                                            int iP1 = strNote.IndexOf("<source-application>", 0);
                                            if (iP1 != -1)
                                            {
                                                int iP2 = strNote.IndexOf("</source-application>", iP1);
                                                if (iP2 != -1)
                                                {
                                                    iP2 = iP2 + 21;
                                                    strNote = strNote.Remove(iP1, iP2 - iP1);
                                                }
                                            }
                                        }
                                        catch
                                        {
                                        }
                                        #endregion Remove Source-Application

                                        // The note-level doctype is located again, because the
                                        // earlier removals shifted the text. Once it is removed,
                                        // iStart marks the insertion point for the task tables and
                                        // then the header.
                                        iStart = strNote.IndexOf("<!DOCTYPE en-note SYSTEM", 0);
                                        if (iStart != -1)
                                        {
                                            iEnd = strNote.IndexOf('>', iStart);
                                            if (iEnd != -1)
                                            {
                                                iEnd = iEnd + 1;

                                                strNote = strNote.Remove(iStart, iEnd - iStart);
                                            }
                                        }

                                        // Tasks are inserted in reverse order at the same
                                        // position, so they end up in document order. For example,
                                        // with tasks t1, t2, t3, t3 is inserted first as "Task:3",
                                        // then t2 in front of it as "Task:2", then t1 in front of
                                        // that as "Task:1".
                                        int lTaskCount = lstEvernoteTaskFiles.Count;

                                        lstEvernoteTaskFiles.Reverse();

                                        foreach (string tempHolder in lstEvernoteTaskFiles)
                                        {
                                            try
                                            {
                                                var TaskXelememt = System.Xml.Linq.XElement.Load(tempHolder);

                                                List<string> _headers = new List<string>();
                                                List<string> _Data = new List<string>();

                                                foreach (System.Xml.Linq.XElement element in TaskXelememt.DescendantsAndSelf())
                                                {
                                                    try
                                                    {
                                                        // The task element itself is skipped. Each element
                                                        // below it becomes one table row, labelled with its
                                                        // local name and holding its trimmed text.
                                                        if (element.Name.LocalName.ToLower() == "task")
                                                        {
                                                            continue;
                                                        }
                                                        _headers.Add(element.Name.LocalName);

                                                        // The four date fields are parsed and converted like
                                                        // the note's created and updated values. All other
                                                        // fields are shown as written.
                                                        if (element.Name.LocalName.ToLower() == "created" || element.Name.LocalName.ToLower() == "updated" ||
                                                            element.Name.LocalName.ToLower() == "duedate" || element.Name.LocalName.ToLower() == "statusupdated")
                                                        {
                                                            d1 = DateTime.ParseExact(element.Value.Trim(), "yyyyMMddTHHmmssZ", System.Globalization.CultureInfo.CurrentCulture);
                                                            convertedDate1 = d1.ToUniversalTime();
                                                            _Data.Add(convertedDate1.ToString());
                                                        }
                                                        else
                                                        {
                                                            _Data.Add(element.Value.Trim());
                                                        }
                                                    }
                                                    catch
                                                    {
                                                    }
                                                }

                                                #region Creating Task Table
                                                if (_headers.Count > 0)
                                                {
                                                    string StrTask = "<h4>Task:" + lTaskCount + "</h5>" +
                                                        "\r\n<div>" +
                                                        "\r\n<table bgcolor=\"#D4DDE5\" border=\"0\">" +
                                                        "\r\n";

                                                    int iRow = 0;
                                                    foreach (string strHeaders in _headers)
                                                    {
                                                        StrTask = StrTask + "<tr><td><b>" + strHeaders + "</b></td><td><i>" + _Data[iRow] + "</i></td></tr>" +
                                                            "\r\n";
                                                        iRow++;
                                                    }

                                                    StrTask = StrTask + "</table>" +
                                                        "\r\n</div>\n" +
                                                        "<br/>";

                                                    strNote = strNote.Insert(iStart, StrTask);
                                                }
                                                #endregion Creating Task Table

                                                lTaskCount = lTaskCount - 1;
                                            }
                                            catch (Exception exp)
                                            {
                                                // A failure with one task file is logged and the
                                                // loop moves on to the next task, so one bad file
                                                // does not stop the others.
                                                string strMsg = string.Format("{0} exception caught", exp);
                                                Log.WriteErrorLog(" " + strMsg + " in VC.PEF.099");
                                            }
                                        }

                                        // The temporary task XML files are deleted once their
                                        // tables are in the note, so only the HTML and resource
                                        // files remain.
                                        if (lstEvernoteTaskFiles.Count > 0)
                                        {
                                            foreach (string holder in lstEvernoteTaskFiles)
                                            {
                                                try
                                                {
                                                    if (System.IO.File.Exists(holder))
                                                    {
                                                        System.IO.File.Delete(holder);
                                                    }
                                                }
                                                catch
                                                {
                                                }
                                            }
                                        }

                                        // The placeholders are filled from the values read above.
                                        // Fields that were not found become empty cells.
                                        StrHeader = StrHeader.Replace("Note Heading :", strEmlTitle);
                                        StrHeader = StrHeader.Replace("12-05-2020 20:05", strEmlCreated);
                                        StrHeader = StrHeader.Replace("12-05-2020 20:06", strEmlModified);
                                        StrHeader = StrHeader.Replace("LanvoTro Software", strEmlFrom);
                                        // The placeholder tag "Tag" is shown as an empty tags
                                        // cell, though lstTags still holds it for folder copying.
                                        if (strEmlTag == "Tag")
                                        {
                                            StrHeader = StrHeader.Replace("Official, Research About EverNote", "");
                                        }
                                        else
                                        {
                                            StrHeader = StrHeader.Replace("Official, Research About EverNote", strEmlTag);
                                        }

                                        // The header is inserted last at the same position, so it
                                        // comes before the task tables.
                                        strNote = strNote.Insert(iStart, StrHeader);
                                    }
                                }
                            }
                            catch
                            {
                            }

                            try
                            {
                                // The opening export tag, up to its first '>', is replaced with
                                // "<html><head>". The inserted header's "</head>" then closes that
                                // head.
                                int iStart = strNote.IndexOf("<en-export export-date", 0);
                                if (iStart != -1)
                                {
                                    int iEnd = strNote.IndexOf('>', iStart);
                                    if (iEnd != -1)
                                    {
                                        iEnd = iEnd + 1;
                                        strNote = strNote.Remove(iStart, iEnd - iStart);
                                        strNote = strNote.Insert(iStart, "<html><head>");
                                    }
                                }
                            }
                            catch
                            {
                            }

                            try
                            {
                                // The first "<en-note" (8 characters) becomes a meta tag, a
                                // closing head tag and "<body". The note element's attributes stay
                                // in place and now belong to the body tag.
                                int iEnd = strNote.IndexOf("<en-note", 0);
                                if (iEnd != -1)
                                {
                                    strNote = strNote.Remove(iEnd, 8);
                                    strNote = strNote.Insert(iEnd, "<meta charset=\"UTF-8\"></head><body");
                                }
                            }
                            catch
                            {
                            }

                            // Cleanup for notes that did not take the header path: any remaining
                            // note doctype, "<en-note " tags and closing tags become div markup.
                            strNote = strNote.Replace("<!DOCTYPE en-note SYSTEM \"http://xml.evernote.com/pub/enml2.dtd\">", "");
                            strNote = strNote.Replace("<en-note ", "<div ");
                            strNote = strNote.Replace("</en-note>", "</div>");

                            // The note and content wrappers are removed, the "</en-export>"
                            // appended during extraction becomes "</body></html>", and CDATA
                            // markers are stripped so the embedded markup is read as HTML.
                            strNote = strNote.Replace("<note>", "");
                            strNote = strNote.Replace("</note>", "");

                            strNote = strNote.Replace("</en-export>", "</body></html>");
                            strNote = strNote.Replace("<content>", "");
                            strNote = strNote.Replace("</content>", "");
                            strNote = strNote.Replace("<![CDATA[", "");
                            strNote = strNote.Replace("]]>", "");
                            // The transformed text overwrites the same file that was read at the
                            // start of this iteration.
                            System.IO.File.WriteAllBytes(newFile, System.Text.Encoding.UTF8.GetBytes(strNote));

                            // When AdvSetCheck1Flag is set together with either AdvSetCheck2Flag
                            // or AdvSetCheck3Flag, notes are sorted into folders by tag.
                            if (AdvSetCheck1Flag)
                            {
                                if (AdvSetCheck2Flag == true || AdvSetCheck3Flag == true)
                                {
                                    if (lstTags.Count > 0)
                                    {
                                        // A tagged note's own path is queued for removal from the
                                        // list, and its copies in the tag folders take its place.
                                        exceptionFilePaths.Add(((string)srcResourceFiles[i]).ToString());
                                        for (int j = 0; j < lstTags.Count; j++)
                                        {
                                            try
                                            {
                                                // Each tag becomes a subfolder of the output folder.
                                                // A tag that resolves outside it, such as "..", is
                                                // skipped.
                                                string strNewPath = strFolderPath + "/" + lstTags[j];

                                                if (!IsInsideFolder(strFolderPath, strNewPath))
                                                {
                                                    continue;
                                                }

                                                if (!System.IO.Directory.Exists(strNewPath))
                                                {
                                                    System.IO.Directory.CreateDirectory(strNewPath);
                                                }
                                                int iLastSlash = newFile.LastIndexOf('/');
                                                if (iLastSlash != -1)
                                                {
                                                    string strTempMsg = newFile.Substring(iLastSlash + 1);
                                                    string strTaggedItem = strNewPath + "/" + strTempMsg;

                                                    // The finished HTML is copied into the tag folder
                                                    // under the same file name, overwriting any earlier
                                                    // copy, and the copy's path is recorded. A note with
                                                    // two tags therefore yields two listed copies.
                                                    System.IO.File.Copy(newFile, strTaggedItem, true);
                                                    lstAdvSetFilePaths.Add(strTaggedItem);
                                                    exceptionIndexes.Add(i);
                                                }
                                            }
                                            catch
                                            {
                                            }
                                        }
                                    }
                                    else
                                    {
                                        // With AdvSetCheck3Flag set, a note without tags is
                                        // dropped from the list, while its file stays on disk.
                                        if (AdvSetCheck3Flag)
                                        {
                                            exceptionFilePaths.Add(((string)srcResourceFiles[i]).ToString());
                                        }
                                    }
                                }
                            }
                        }
                        catch
                        {
                        }
                    }


                    // Removals are done only after the loop, so the indexes used while iterating
                    // srcResourceFiles never shift. List.Remove removes the first matching entry.
                    if (exceptionFilePaths.Count > 0)
                    {
                        for (int i = 0; i < exceptionFilePaths.Count; i++)
                        {
                            try
                            {
                                string _filepath = ((string)exceptionFilePaths[i]).ToString();
                                srcResourceFiles.Remove(_filepath);
                            }
                            catch
                            {
                            }
                        }
                    }

                    // The tag-folder copies are added at the end of srcResourceFiles, in the order
                    // they were made.
                    if (lstAdvSetFilePaths.Count > 0)
                    {
                        for (int i = 0; i < lstAdvSetFilePaths.Count; i++)
                        {
                            try
                            {
                                int j = exceptionIndexes[i];
                                srcResourceFiles.Add((string)lstAdvSetFilePaths[i]);
                            }
                            catch
                            {
                            }
                        }
                    }
                }
            }
            catch
            {
            }
        }

        #endregion private methods
    }
}
