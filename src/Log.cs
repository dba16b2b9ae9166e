/*
 * Appends lines to two text files in a folder on the user's desktop, creating the folder on each
 * write, and prefixes error lines with the current local time. A single lock serializes the
 * writes, and any failure while creating or appending is swallowed, so a failed log line is lost.
 */
using System;
using System.IO;

namespace EvernoteConverter
{
    /// <summary>
    /// The saving log (SavingLog.txt) and the error log (ErrorLog.txt) under
    /// ~/Desktop/TalsaTix/EvernoteConverter/, the folder that StopButtonClick and
    /// OnExportComplete open.
    /// </summary>
    public static class Log
    {
        /// <summary>
        /// Shared by both files, so lines written from different threads are appended one at a
        /// time.
        /// </summary>
        static readonly object lockObj = new object();

        public static string LogFolder
        {
            get
            {
                return Environment.GetFolderPath(Environment.SpecialFolder.Desktop) + "/TalsaTix/" + Constants.PRODUCTNAMEDIR;
            }
        }

        public static void WriteLog(string strText)
        {
            Write("SavingLog.txt", strText);
        }

        public static void WriteErrorLog(string strText)
        {
            Write("ErrorLog.txt", DateTime.Now.ToString() + strText);
        }

        static void Write(string strFileName, string strText)
        {
            try
            {
                lock (lockObj)
                {
                    Directory.CreateDirectory(LogFolder);
                    File.AppendAllText(LogFolder + "/" + strFileName, strText + Environment.NewLine);
                }
            }
            catch
            {
            }
        }
    }
}
