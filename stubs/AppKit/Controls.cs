// Stand-in for Xamarin.Mac's AppKit controls: AppKit and macOS don't run on this machine.
// The controls keep their state in plain properties; Host.cs prints them and drives them from
// commands typed on standard input. Only the types and members that the program calls.
using System;
using System.Collections.Generic;
using Foundation;

namespace AppKit
{
    public enum NSCellStateValue { Mixed = -1, Off = 0, On = 1 }
    public enum NSCellState { Mixed = -1, Off = 0, On = 1 }
    public enum NSAlertStyle { Warning, Informational, Critical }
    public enum NSWindowButton { CloseButton, MiniaturizeButton, ZoomButton }
    public enum NSButtonType { MomentaryPushIn, Switch, Radio }
    public enum NSImageName { Computer, StopProgress, StopProgressTemplate, Caution, Info }

    public class NSColor : NSObject
    {
        NSColor(string name) { Name = name; }
        public string Name { get; }
        public static readonly NSColor White = new NSColor("white");
    }

    public class NSImage : NSObject
    {
        /// <summary>
        /// Every name gives a new, empty image in this stub, while AppKit returns the named system
        /// image.
        /// </summary>
        public static NSImage ImageNamed(NSImageName name) => new NSImage();
    }

    public class NSView : NSObject
    {
        public NSView() { }
        public NSView(IntPtr handle) : base(handle) { }

        /// <summary>The outlet name, else the title: what `show` prints and `click` finds.</summary>
        public string Name { get; set; }
        public bool Hidden { get; set; }
        public NSView Superview { get; internal set; }
        public List<NSView> Subviews { get; } = new List<NSView>();
        internal NSWindow OwnWindow { get; set; }
        public NSWindow Window => OwnWindow ?? Superview?.Window;

        /// <summary>
        /// This stub leaves the view in its former superview's Subviews, unlike AppKit, which
        /// removes a view from its old superview before adding it.
        /// </summary>
        public void AddSubview(NSView view)
        {
            view.Superview = this;
            Subviews.Add(view);
        }
    }

    public class NSControl : NSView
    {
        public bool Enabled { get; set; } = true;
        public virtual string StringValue { get; set; } = "";
        public double DoubleValue
        {
            get { double.TryParse(StringValue, out double d); return d; }
            set { StringValue = value.ToString(); }
        }
        public NSObject Target { get; set; }
        /// <summary>
        /// In this stub, Action holds the selector's name as a string, whereas Xamarin.Mac uses an
        /// ObjCRuntime.Selector.
        /// </summary>
        public string Action { get; set; }

        internal string SegueIdentifier { get; set; }
        internal string SegueDestination { get; set; }
    }

    public class NSButton : NSControl
    {
        public string Title { get; set; } = "";
        public NSCellStateValue State { get; set; }
        public bool IsCheckBox { get; set; }
        public bool AllowsMixedState { get; set; }
        /// <summary>
        /// Only Switch is recorded here: Radio and the other types act as plain push buttons in
        /// this stub, while AppKit gives each type its own look and state behavior.
        /// </summary>
        public void SetButtonType(NSButtonType type) { IsCheckBox = type == NSButtonType.Switch; }
    }

    public class NSTextField : NSControl
    {
        public NSColor TextColor { get; set; }
        public bool Editable { get; set; } = true;
    }

    public class NSSecureTextField : NSTextField { }

    public class NSComboBox : NSTextField { }

    public class NSMenuItem : NSObject
    {
        public NSMenuItem(string title) { Title = title; }
        public string Title { get; set; }
    }

    public class NSPopUpButton : NSControl
    {
        public List<NSMenuItem> Items { get; } = new List<NSMenuItem>();
        public NSMenuItem SelectedItem { get; set; }
    }

    public class NSPopUpButtonCell : NSObject
    {
        public NSPopUpButton Owner { get; internal set; }
    }

    public class NSProgressIndicator : NSControl
    {
        public bool IsAnimating { get; private set; }
        public void StartAnimation(NSObject sender) { IsAnimating = true; }
        public void StopAnimation(NSObject sender) { IsAnimating = false; }
    }

    public class NSBox : NSView
    {
        public string Title { get; set; } = "";
    }

    public class NSTabViewItem : NSObject
    {
        public string Label { get; set; } = "";
        public NSView View { get; set; } = new NSView();
    }

    public class NSTabView : NSView
    {
        public List<NSTabViewItem> Items { get; } = new List<NSTabViewItem>();
        public NSTabViewItem Selected { get; private set; }

        public NSTabViewItem Item(nint index) => Items[(int)index];

        public void Select(NSTabViewItem item) { Selected = item; }

        public void Add(NSTabViewItem item)
        {
            item.View.Superview = this;
            Items.Add(item);
            if (Selected == null)
                Selected = item;
        }
    }

    public class NSTableColumn : NSObject
    {
        public string Identifier { get; set; } = "";
        public string Title { get; set; } = "";
    }

    public class NSTableViewDataSource : NSObject
    {
        public virtual nint GetRowCount(NSTableView tableView) => 0;
    }

    public class NSTableViewDelegate : NSObject
    {
        public virtual NSView GetViewForItem(NSTableView tableView, NSTableColumn tableColumn, nint row) => null;
    }

    public class NSTableView : NSControl
    {
        public List<NSTableColumn> TableColumns { get; } = new List<NSTableColumn>();
        public NSTableViewDataSource DataSource { get; set; }
        public NSTableViewDelegate Delegate { get; set; }
        public NSIndexSet SelectedRows { get; set; } = new NSIndexSet(new int[0]);

        /// <summary>Rows past the end are no longer selected, as in AppKit.</summary>
        public void ReloadData()
        {
            nint count = DataSource?.GetRowCount(this) ?? 0;
            SelectedRows = new NSIndexSet(System.Linq.Enumerable.Where(System.Linq.Enumerable.Select(SelectedRows, r => (int)r), r => r < count));
        }
        /// <summary>
        /// Does nothing in this stub; AppKit scrolls the enclosing scroll view to bring the row
        /// into view.
        /// </summary>
        public void ScrollRowToVisible(nint row) { }
    }

    public class NSOutlineViewDataSource : NSObject
    {
        public virtual nint GetChildrenCount(NSOutlineView outlineView, NSObject item) => 0;
        public virtual NSObject GetChild(NSOutlineView outlineView, nint childIndex, NSObject item) => null;
        public virtual bool ItemExpandable(NSOutlineView outlineView, NSObject item) => false;
        public virtual NSObject GetObjectValue(NSOutlineView outlineView, NSTableColumn tableColumn, NSObject item) => null;
        public virtual void SetObjectValue(NSOutlineView outlineView, NSObject theObject, NSTableColumn tableColumn, NSObject item) { }
    }

    public class NSOutlineViewDelegate : NSObject
    {
        public virtual NSView GetView(NSOutlineView outlineView, NSTableColumn tableColumn, NSObject item) => null;
    }

    public class NSOutlineView : NSTableView
    {
        public new NSOutlineViewDataSource DataSource { get; set; }
        public new NSOutlineViewDelegate Delegate { get; set; }

        /// <summary>Nothing to do: the terminal lists every row (see Rows).</summary>
        public void ExpandItem(NSObject item, bool expandChildren) { }

        /// <summary>Every item of the tree in display order, each with its depth: the terminal has
        /// no disclosure triangles, so all of it is listed.</summary>
        public List<(NSObject Item, int Level)> Rows()
        {
            var rows = new List<(NSObject, int)>();
            if (DataSource != null)
                AddRows(null, 0, rows);
            return rows;
        }

        void AddRows(NSObject parent, int level, List<(NSObject, int)> rows)
        {
            nint count = DataSource.GetChildrenCount(this, parent);
            for (nint i = 0; i < count; i++)
            {
                NSObject child = DataSource.GetChild(this, i, parent);
                rows.Add((child, level));
                if (DataSource.ItemExpandable(this, child))
                    AddRows(child, level + 1, rows);
            }
        }
    }

    public class NSWindow : NSObject
    {
        readonly Dictionary<NSWindowButton, NSButton> buttons = new Dictionary<NSWindowButton, NSButton>();

        public string Title { get; set; } = "";

        /// <summary>
        /// This stub makes any requested button on demand and never returns null, whereas AppKit
        /// returns null when the window's style lacks that button.
        /// </summary>
        public NSButton StandardWindowButton(NSWindowButton kind)
        {
            if (!buttons.TryGetValue(kind, out NSButton button))
                buttons[kind] = button = new NSButton { Title = kind.ToString() };
            return button;
        }
    }

    public class NSStoryboardSegue : NSObject
    {
        public NSStoryboardSegue(string identifier, NSObject source, NSObject destination)
        {
            Identifier = identifier;
            SourceController = source;
            DestinationController = destination;
        }

        public string Identifier { get; }
        public NSObject SourceController { get; }
        public NSObject DestinationController { get; }
    }

    public class NSViewController : NSObject
    {
        public NSViewController() { }
        public NSViewController(IntPtr handle) : base(handle) { }

        public NSView View { get; set; } = new NSView();
        public NSViewController PresentingViewController { get; internal set; }
        internal Storyboard Storyboard { get; set; }

        public virtual void ViewDidLoad() { }
        public virtual void ViewWillAppear() { }
        public virtual void ViewWillDisappear() { }
        public virtual void PrepareForSegue(NSStoryboardSegue segue, NSObject sender) { }

        public void DismissViewController(NSViewController controller) => NSApplication.Dismiss(controller);
    }

    public class NSAlert : NSObject
    {
        readonly List<string> buttons = new List<string>();

        public NSAlertStyle AlertStyle { get; set; }
        public NSImage Icon { get; set; }
        public string MessageText { get; set; } = "";
        public string InformativeText { get; set; } = "";

        public void AddButton(string title) => buttons.Add(title);

        /// <summary>Prints the alert and answers with its first button (1000), as Return would.</summary>
        public nint RunModal()
        {
            string text = "Alert: " + MessageText;
            if (!string.IsNullOrEmpty(InformativeText))
                text += " | " + InformativeText;
            if (buttons.Count > 0)
                text += " [" + string.Join("] [", buttons) + "]";
            NSApplication.Print(text);
            return 1000;
        }
    }

    public class NSOpenPanel : NSObject
    {
        public static NSOpenPanel OpenPanel => new NSOpenPanel();

        public bool CanChooseFiles { get; set; } = true;
        public bool CanChooseDirectories { get; set; }
        public bool AllowsMultipleSelection { get; set; }
        public string[] AllowedFileTypes { get; set; }
        public NSUrl[] Urls { get; private set; } = new NSUrl[0];
        public NSUrl Url => Urls.Length > 0 ? Urls[0] : null;

        /// <summary>Reads the chosen paths from standard input, one a line, up to an empty line;
        /// a path the panel would not offer (a file of another type, a folder where files are
        /// chosen or the other way round) is left out. No path chosen is Cancel (0), else OK (1).</summary>
        public nint RunModal()
        {
            NSApplication.Print("Open panel: type the " + (CanChooseDirectories ? "folder" : "file") + " paths, one a line, then an empty line");
            var paths = new List<NSUrl>();
            string line;
            while (!string.IsNullOrEmpty(line = NSApplication.ReadLine()))
            {
                string path = line.Trim();
                bool offered = System.IO.Directory.Exists(path) ? CanChooseDirectories
                    : CanChooseFiles && (AllowedFileTypes == null || Array.IndexOf(AllowedFileTypes, System.IO.Path.GetExtension(path).TrimStart('.').ToLowerInvariant()) >= 0);
                if (!offered)
                    NSApplication.Print("Not offered by the panel: " + path);
                else if (AllowsMultipleSelection || paths.Count == 0)
                    paths.Add(new NSUrl(path));
            }
            Urls = paths.ToArray();
            return paths.Count > 0 ? 1 : 0;
        }
    }

    public class NSApplicationDelegate : NSObject
    {
        public virtual void DidFinishLaunching(NSNotification notification) { }
        public virtual void WillTerminate(NSNotification notification) { }
    }
}
