/*
 * Feeds the page 4 results table. Each row holds four strings, and the data source reports the
 * count of its public list. The delegate returns a read-only text field whose text is picked by
 * the column's identifier.
 */
using System;
using System.Collections.Generic;
using AppKit;
using Foundation;

namespace EvernoteConverter
{
    /// <summary>One row of the page 4 table: an exported file, its notes and attachments counts
    /// and its status.</summary>
    public class Tab4Table
    {
        public Tab4Table(string strFileName, string strNotes, string strAttachments, string strStatus)
        {
            FileName = strFileName;
            Notes = strNotes;
            Attachments = strAttachments;
            Status = strStatus;
        }

        public string FileName { get; set; }
        public string Notes { get; set; }
        public string Attachments { get; set; }
        public string Status { get; set; }
    }

    public class Tab4DataSource : NSTableViewDataSource
    {
        public List<Tab4Table> Tab4TableList = new List<Tab4Table>();

        public override nint GetRowCount(NSTableView tableView)
        {
            return Tab4TableList.Count;
        }
    }

    public class Tab4TableDelegate : NSTableViewDelegate
    {
        private Tab4DataSource DataSource;

        public Tab4TableDelegate(Tab4DataSource datasource)
        {
            DataSource = datasource;
        }

        // The columns are told apart by their identifiers in Main.storyboard.
        public override NSView GetViewForItem(NSTableView tableView, NSTableColumn tableColumn, nint row)
        {
            // row must be below the list's count, or indexing throws.
            Tab4Table item = DataSource.Tab4TableList[(int)row];
            string strValue = item.FileName;
            // Matching is case-sensitive, and any other identifier, including the file name
            // column's, falls back to the file name.
            switch (tableColumn.Identifier)
            {
                case "Notes":
                    strValue = item.Notes;
                    break;
                case "Attachments":
                    strValue = item.Attachments;
                    break;
                case "Status":
                    strValue = item.Status;
                    break;
            }
            return new NSTextField() { StringValue = strValue, Editable = false };
        }
    }
}
