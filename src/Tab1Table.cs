/*
 * Feeds the page 1 list to an NSTableView. The data source reports the row count from its public
 * list, and the delegate, built with that same data source, turns each row's file name into a
 * read-only text field.
 */
using System;
using System.Collections.Generic;
using AppKit;
using Foundation;

namespace EvernoteConverter
{
    /// <summary>One row of the page 1 list: a file or folder the user added.</summary>
    public class Tab1Table
    {
        public Tab1Table(string strFileName)
        {
            FileName = strFileName;
        }

        public string FileName { get; set; }
    }

    public class Tab1DataSource : NSTableViewDataSource
    {
        public List<Tab1Table> Tab1TableList = new List<Tab1Table>();

        public override nint GetRowCount(NSTableView tableView)
        {
            return Tab1TableList.Count;
        }
    }

    public class Tab1TableDelegate : NSTableViewDelegate
    {
        private Tab1DataSource DataSource;

        public Tab1TableDelegate(Tab1DataSource datasource)
        {
            DataSource = datasource;
        }

        public override NSView GetViewForItem(NSTableView tableView, NSTableColumn tableColumn, nint row)
        {
            // A new field is made on each call; row must be below the list's count, or indexing
            // throws.
            return new NSTextField() { StringValue = DataSource.Tab1TableList[(int)row].FileName, Editable = false };
        }
    }
}
