// Stand-in for AppKit's NSApplication: AppKit and macOS don't run on this machine.
// It loads Main.storyboard, starts the application delegate and the initial controller, and runs
// a main loop that takes the work posted with BeginInvokeOnMainThread and the commands typed on
// standard input (show, click, type, pick, select, toggle, wait, quit), in order.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using Foundation;

namespace AppKit
{
    public class NSApplication : NSObject
    {
        static readonly BlockingCollection<Action> posted = new BlockingCollection<Action>();
        static BlockingCollection<string> input;
        static TextWriter output = Console.Out;
        static readonly List<NSViewController> windows = new List<NSViewController>();

        /// <summary>How long `wait` runs posted work before it gives up.</summary>
        public static TimeSpan WaitTimeout { get; set; } = TimeSpan.FromMinutes(5);

        /// <summary>The controllers whose windows are open, the front one last.</summary>
        public static IReadOnlyList<NSViewController> Windows => windows;

        /// <summary>The controller whose window is in front.</summary>
        public static NSViewController FrontController => windows.LastOrDefault();

        /// <summary>
        /// Does nothing in this stub; Xamarin.Mac's Init sets up the native runtime and must run
        /// before other AppKit calls.
        /// </summary>
        public static void Init() { }

        /// <summary>
        /// The arguments are ignored here, whereas AppKit's Main passes them to NSApplicationMain
        /// and runs the Cocoa event loop.
        /// </summary>
        public static void Main(string[] args) => Run(Console.In, Console.Out);

        /// <summary>Starts the program from Main.storyboard beside it and runs the main loop until
        /// `quit` or the end of the input.</summary>
        public static void Run(TextReader reader, TextWriter writer)
        {
            output = writer;
            input = new BlockingCollection<string>();
            windows.Clear();
            while (posted.TryTake(out _)) { }
            var thread = new Thread(() =>
            {
                string line;
                while ((line = reader.ReadLine()) != null)
                    input.Add(line);
                input.CompleteAdding();
            }) { IsBackground = true };
            thread.Start();

            var storyboard = new Storyboard(Path.Combine(AppContext.BaseDirectory, "Main.storyboard"));
            var delegates = storyboard.CustomObjects().OfType<NSApplicationDelegate>().ToList();
            foreach (NSApplicationDelegate d in delegates)
                d.DidFinishLaunching(new NSNotification());
            Show(storyboard.Instantiate(storyboard.InitialControllerId), null);
            Print("Commands: show, click NAME, type NAME TEXT, pick NAME TITLE, select NAME ROWS, toggle NAME ROW, wait NAME, quit");

            while (true)
            {
                if (posted.TryTake(out Action work))
                {
                    work();
                    continue;
                }
                if (input.TryTake(out string command, 20))
                {
                    if (!Execute(command))
                        break;
                }
                else if (input.IsCompleted && posted.Count == 0)
                    break;
            }
            foreach (NSApplicationDelegate d in delegates)
                d.WillTerminate(new NSNotification());
        }

        internal static void Post(Action action) => posted.Add(action);

        internal static void Print(string text)
        {
            lock (posted)
                output.WriteLine(text);
        }

        /// <summary>The next line of standard input, or null at its end.</summary>
        internal static string ReadLine()
        {
            if (input == null)
                return null;
            return input.TryTake(out string line, Timeout.Infinite) ? line : null;
        }

        static void Show(NSViewController controller, NSViewController presenter)
        {
            controller.PresentingViewController = presenter;
            controller.View.OwnWindow = new NSWindow();
            windows.Add(controller);
            // Only ViewDidLoad and ViewWillAppear are sent here; AppKit also sends ViewDidAppear
            // once the window is on screen.
            controller.ViewDidLoad();
            controller.ViewWillAppear();
        }

        internal static void Dismiss(NSViewController controller)
        {
            // Only ViewWillDisappear is sent here; AppKit also sends ViewDidDisappear once the
            // presented view is gone.
            controller.ViewWillDisappear();
            windows.Remove(controller);
        }

        static void Segue(NSViewController source, NSControl control)
        {
            NSViewController destination = source.Storyboard.Instantiate(control.SegueDestination);
            destination.Storyboard = source.Storyboard;
            source.PrepareForSegue(new NSStoryboardSegue(control.SegueIdentifier, source, destination), control);
            Show(destination, source);
        }

        /// <summary>Runs one command line; false ends the main loop.</summary>
        static bool Execute(string line)
        {
            string[] words = line.Trim().Split(new[] { ' ' }, 2, StringSplitOptions.RemoveEmptyEntries);
            if (words.Length == 0)
                return true;
            string rest = words.Length > 1 ? words[1] : "";
            try
            {
                switch (words[0])
                {
                    case "quit":
                        return false;
                    case "show":
                        ShowFront();
                        break;
                    case "click":
                        Click(Find(rest));
                        break;
                    case "type":
                        string[] typed = rest.Split(new[] { ' ' }, 2);
                        Find(typed[0]).StringValue = typed.Length > 1 ? typed[1] : "";
                        break;
                    case "pick":
                        string[] picked = rest.Split(new[] { ' ' }, 2);
                        var popup = (NSPopUpButton)Find(picked[0]);
                        NSMenuItem item = popup.Items.FirstOrDefault(i => i.Title == picked[1])
                            ?? throw new InvalidOperationException("No item " + picked[1]);
                        popup.SelectedItem = item;
                        SendAction(popup);
                        break;
                    case "select":
                        string[] rows = rest.Split(new[] { ' ' }, 2);
                        ((NSTableView)Find(rows[0])).SelectedRows = new NSIndexSet(
                            (rows.Length > 1 ? rows[1] : "").Split(',', StringSplitOptions.RemoveEmptyEntries).Select(int.Parse));
                        break;
                    case "toggle":
                        string[] toggled = rest.Split(' ');
                        Toggle((NSOutlineView)Find(toggled[0]), int.Parse(toggled[1]));
                        break;
                    case "wait":
                        Wait((NSControl)Find(rest));
                        break;
                    default:
                        Print("Unknown command: " + words[0] + " (show, click, type, pick, select, toggle, wait, quit)");
                        break;
                }
            }
            catch (Exception e)
            {
                Print(line + ": " + (e is TargetInvocationException t ? t.InnerException : e).Message);
            }
            return true;
        }

        static NSControl Find(string name)
        {
            NSViewController front = FrontController;
            List<NSControl> all = AllControls(front.View).ToList();
            List<NSControl> visible = all.Where(c => IsVisible(c, front.View)).ToList();
            return visible.FirstOrDefault(c => c.Name == name)
                ?? visible.OfType<NSButton>().FirstOrDefault(b => b.Title == name)
                ?? all.FirstOrDefault(c => c.Name == name)
                ?? all.OfType<NSButton>().FirstOrDefault(b => b.Title == name)
                ?? throw new InvalidOperationException("No control " + name);
        }

        static IEnumerable<NSControl> AllControls(NSView view)
        {
            if (view is NSControl control)
                yield return control;
            IEnumerable<NSView> children = view is NSTabView tabs ? tabs.Items.Select(i => i.View) : view.Subviews;
            foreach (NSView child in children)
                foreach (NSControl c in AllControls(child))
                    yield return c;
        }

        static bool IsVisible(NSView view, NSView root)
        {
            for (NSView v = view; v != null && v != root; v = v.Superview)
            {
                if (v.Hidden)
                    return false;
                if (v.Superview is NSTabView tabs && tabs.Selected?.View != v)
                    return false;
            }
            return true;
        }

        static void Click(NSControl control)
        {
            if (!control.Enabled)
                throw new InvalidOperationException((control.Name ?? "control") + " is disabled");
            if (control is NSButton button && button.IsCheckBox)
                button.State = button.State == NSCellStateValue.On ? NSCellStateValue.Off : NSCellStateValue.On;
            SendAction(control);
            if (control.SegueIdentifier != null)
                Segue(FrontController, control);
        }

        static void SendAction(NSControl control)
        {
            // In this stub, a null target sends nothing, while AppKit sends the action up the
            // responder chain when no target is set.
            if (control.Action == null || control.Target == null)
                return;
            for (Type type = control.Target.GetType(); type != null; type = type.BaseType)
            {
                foreach (MethodInfo method in type.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (method.GetCustomAttribute<ActionAttribute>()?.Selector == control.Action)
                    {
                        method.Invoke(control.Target, new object[] { control });
                        return;
                    }
                }
            }
            throw new InvalidOperationException("No action " + control.Action);
        }

        /// <summary>Flips a row's check box through the data source, as a click on it would.</summary>
        static void Toggle(NSOutlineView outline, int row)
        {
            NSObject item = outline.Rows()[row].Item;
            NSTableColumn column = outline.TableColumns.FirstOrDefault();
            var state = outline.DataSource.GetObjectValue(outline, column, item) as NSNumber;
            long next = state != null && state.Value == (long)NSCellStateValue.On ? (long)NSCellStateValue.Off : (long)NSCellStateValue.On;
            outline.DataSource.SetObjectValue(outline, new NSNumber(next), column, item);
            outline.ReloadData();
        }

        static void Wait(NSControl control)
        {
            DateTime end = DateTime.Now + WaitTimeout;
            while (!control.Enabled)
            {
                TimeSpan left = end - DateTime.Now;
                if (left <= TimeSpan.Zero || !posted.TryTake(out Action work, left))
                {
                    Print("wait " + control.Name + ": timed out");
                    return;
                }
                work();
            }
            Print(control.Name + " is enabled");
        }

        static void ShowFront()
        {
            NSViewController front = FrontController;
            Print("Window: " + front.View.Window.Title + " (" + front.GetType().Name + ")");
            ShowView(front.View, front.View, "  ");
        }

        static void ShowView(NSView view, NSView root, string indent)
        {
            if (view.Hidden)
                return;
            if (view is NSTabView tabs)
            {
                Print(indent + "Tabs: " + tabs.Selected?.Label + " (" + (tabs.Items.IndexOf(tabs.Selected) + 1) + " of " + tabs.Items.Count + ")");
                if (tabs.Selected != null)
                    ShowView(tabs.Selected.View, root, indent + "  ");
                return;
            }
            if (view is NSControl control)
                Print(indent + Describe(control) + (control.Enabled ? "" : " (disabled)"));
            if (view is NSTableView table)
                foreach (string row in TableRows(table))
                    Print(indent + "    " + row);
            foreach (NSView child in view.Subviews)
                ShowView(child, root, view is NSBox box && box.Title.Length > 0 ? indent + "  " : indent);
        }

        static string Describe(NSControl control)
        {
            switch (control)
            {
                case NSButton b when b.IsCheckBox:
                    return "[" + Mark(b.State) + "] " + b.Title + (b.Name != null && b.Name != b.Title ? " (" + b.Name + ")" : "");
                case NSButton b:
                    return "<" + b.Title + ">" + (b.Name != null && b.Name != b.Title ? " (" + b.Name + ")" : "");
                case NSPopUpButton p:
                    return p.Name + ": " + p.SelectedItem?.Title + " {" + string.Join(", ", p.Items.Select(i => i.Title)) + "}";
                case NSProgressIndicator p:
                    return p.Name + ": " + p.DoubleValue + "%" + (p.IsAnimating ? " (busy)" : "");
                case NSTableView t:
                    return t.Name + ": " + string.Join(" | ", t.TableColumns.Select(c => c.Title))
                        + (t.SelectedRows.Count > 0 ? " (selected " + string.Join(",", t.SelectedRows) + ")" : "");
                default:
                    return control.Name + ": \"" + control.StringValue + "\"";
            }
        }

        static string Mark(NSCellStateValue state) => state == NSCellStateValue.On ? "x" : state == NSCellStateValue.Mixed ? "-" : " ";

        static IEnumerable<string> TableRows(NSTableView table)
        {
            if (table is NSOutlineView outline)
            {
                List<(NSObject Item, int Level)> rows = outline.Rows();
                for (int i = 0; i < rows.Count; i++)
                {
                    NSView cell = outline.Delegate?.GetView(outline, outline.TableColumns.FirstOrDefault(), rows[i].Item);
                    yield return i + ": " + new string(' ', 2 * rows[i].Level) + CellText(cell);
                }
                yield break;
            }
            nint count = table.DataSource?.GetRowCount(table) ?? 0;
            for (nint row = 0; row < count; row++)
                yield return row + ": " + string.Join(" | ", table.TableColumns.Select(c => CellText(table.Delegate?.GetViewForItem(table, c, row))));
        }

        static string CellText(NSView cell)
        {
            switch (cell)
            {
                case NSButton b when b.IsCheckBox:
                    return "[" + Mark(b.State) + "] " + b.Title;
                case NSButton b:
                    return b.Title;
                case NSControl c:
                    return c.StringValue;
                default:
                    return "";
            }
        }
    }
}
