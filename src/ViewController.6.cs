/*
 * Handles the button clicks of a four-tab wizard that collects input files and folders, lets the
 * user pick items and an export format, and then starts an export. NextButtonClick moves forward
 * one tab per click. It checks the current tab's input and starts BackgroundWorker jobs:
 * bkThreadTab1Next_DoWork runs after tab 1 and bkThreadTab4Next_DoWork after tab 3. The tab 1
 * handlers keep inputList and Tab1DataSourceObj.Tab1TableList in step index for index, so every
 * add and remove changes both lists together. The stop handlers never halt a worker themselves;
 * after a confirmation alert they only set StopFlag or Tab2StopFlag. Each handler catches its own
 * errors and logs them through Log.WriteErrorLog with a tag naming the handler; most also show the
 * message in an alert.
 */
using System;
using AppKit;
using Foundation;
using System.IO;
using System.ComponentModel;
using System.Diagnostics;

namespace EvernoteConverter
{
	public partial class ViewController : NSViewController
	{
        //-----Next button events
		partial void NextButtonClick(NSObject sender)
		{
            // Each tab's branch sits in its own try block and ends in a return, so one click
            // advances exactly one tab. Without the return, selecting tab 2 here would let the tab
            // 2 check below run in the same click.
            try
            {
                if (TabView.Selected == Tab1)
                {
                    // An empty tab 1 list means nothing was added, so the alert returns before any
                    // button, cursor or worker state is touched.
                    if (Tab1DataSourceObj.Tab1TableList.Count == 0)
                    {
                        var alert = new NSAlert() { MessageText = "You have not selected any files or folders.", AlertStyle = NSAlertStyle.Warning, Icon = NSImage.ImageNamed(NSImageName.Computer) };
                        alert.RunModal();
                        return;
                    }
                    // Next stays disabled on tab 2 while the scan runs. The busy cursor and wait
                    // messages are set before the worker starts.
                    NextButton.Enabled = false;
                    Tab2WaitCursor.Hidden = false;
                    Tab2ShowBusyCursor();
                    NSTabViewItem tab2 = TabView.Item(1);
                    TabView.Select(tab2);
                    BackButton.Enabled = true;
                    BackButton.Hidden = false;
                    StopButton.Enabled = true;
                    StopButton.Hidden = true;
                    NextButton.Enabled = false;
                    NextButton.Hidden = false;
                    NextButton.Title = "Next";
                    Tab2WaitMessage2.StringValue = "File(s) scanning is in progress";
                    Tab2WaitMessage.StringValue = " ";

                    // A new worker is created on each click and only DoWork is attached here, so
                    // the scan runs off the UI thread and this handler returns at once.
                    BackgroundWorker bkThreadTab1Next = new BackgroundWorker();
                    bkThreadTab1Next.DoWork += new DoWorkEventHandler(bkThreadTab1Next_DoWork);
                    bkThreadTab1Next.RunWorkerAsync();
                    return;
                }
            }
            catch (Exception caughtEx)
            {
                // On failure the busy cursor stops and Next is re-enabled so the user can try
                // again from tab 1. The message holds the whole formatted exception, stack trace
                // included.
                Tab2StopBusyCursor();
                NextButton.Enabled = true;
                string errorMsg = String.Format("{0} exception caught", caughtEx);
                Log.WriteErrorLog(" " + errorMsg + " in VC.NextButtonClick01 func");
                var alert = new NSAlert() { AlertStyle = NSAlertStyle.Warning, Icon = NSImage.ImageNamed(NSImageName.Computer), MessageText = errorMsg };
                alert.RunModal();
                return;
            }

            try
            {
                if (TabView.Selected == Tab2)
                {
                    // The three lists are emptied before GetSelectedItems(nodeTree) runs, so a
                    // repeat visit to this tab starts from empty lists. The count check below
                    // reads inputListFin only after that call.
                    inputListFin.Clear();
                    inputListFinRoot.Clear();
                    inputListType.Clear();
                    GetSelectedItems(nodeTree);
                    // If inputListFin is empty, the click stops here and tab 3 is not selected.
                    if (inputListFin.Count <= 0)
                    {
                        var alert = new NSAlert() { AlertStyle = NSAlertStyle.Warning, Icon = NSImage.ImageNamed(NSImageName.Computer), MessageText = "You have not selected any files or folders." };
                        alert.RunModal();
                        return;
                    }
                    NSTabViewItem tab3 = TabView.Item(2);
                    TabView.Select(tab3);
                    BackButton.Enabled = true;
                    BackButton.Hidden = false;
                    StopButton.Hidden = true;
                    NextButton.Enabled = true;
                    NextButton.Hidden = false;
                    // On tab 3 the Next button is retitled Export, and its next click takes the
                    // tab 3 branch below.
                    NextButton.Title = "Export";
                    return;
                }
            }
            catch (Exception caughtEx)
            {
                string errorMsg = String.Format("{0} exception caught", caughtEx);
                Log.WriteErrorLog(" " + errorMsg + " in VC.NextButtonClick02 func");
                var alert = new NSAlert() { AlertStyle = NSAlertStyle.Warning, Icon = NSImage.ImageNamed(NSImageName.Computer), MessageText = errorMsg };
                alert.RunModal();
                return;
            }

            try{
                if (TabView.Selected == Tab3)
                {
                    // The tab 4 table is emptied and rebound before any check, so it is already
                    // empty even when a check below returns early and the user stays on tab 3.
                    Tab4DataSourceObj.Tab4TableList.Clear();
                    this.Tab4Table.DataSource = Tab4DataSourceObj;
                    this.Tab4Table.Delegate = new Tab4TableDelegate(Tab4DataSourceObj);
                    this.Tab4Table.ReloadData();

                    // An empty destination field stops the export before the email, flag or path
                    // state below is changed.
                    if (DestPathField.StringValue.Length == 0)
                    {
                        var alert = new NSAlert() { AlertStyle = NSAlertStyle.Warning, Icon = NSImage.ImageNamed(NSImageName.Computer), MessageText = "Detail Missing", InformativeText = "You have not selected destination path." };
                        alert.RunModal();
                        return;
                    }

                    // Product type "1" always uses the fixed sender address, whatever the settings
                    // box holds. PopupExportTypeClick disables those controls for the same case,
                    // and for the formats that send no mail, whose box is then not read.
                    if (strProductType == "1")
                    {
                        strEmail = "noreply@mailsender.example";
                    }
                    else if (SettingsCheck.Enabled && SettingsCheck.State == NSCellStateValue.On)
                    {
                        // With the box enabled and ticked, the text must be non-empty and contain
                        // an @. For example "user@host" passes and "userhost" is rejected; no
                        // other check is made.
                        if (SettingsText.StringValue.Length > 0)
                        {
                            strEmail = SettingsText.StringValue;
                            if (strEmail.IndexOf("@") == -1)
                            {
                                var alert = new NSAlert() { AlertStyle = NSAlertStyle.Warning, Icon = NSImage.ImageNamed(NSImageName.Computer), MessageText = "Wrong Data", InformativeText = "Please enter a valid email address." };
                                alert.RunModal();
                                return;
                            }
                        }
                        else
                        {
                            var alert = new NSAlert() { AlertStyle = NSAlertStyle.Warning, Icon = NSImage.ImageNamed(NSImageName.Computer), MessageText = "Detail Missing", InformativeText = "You have not entered an email address." };
                            alert.RunModal();
                            return;
                        }
                    }
                    else
                    {
                        // A box that is unticked or disabled falls back to the fixed sender
                        // address.
                        strEmail = "noreply@mailsender.example";
                    }
                    // Final guard so that strEmail is non-empty when the export starts.
                    if (strEmail.Length <= 0)
                        strEmail = "noreply@mailsender.example";
                    
                    // Checks 2 and 3 and the check 3 text are read only when check 1 is on. When
                    // check 1 is off, only AdvSetCheck1Flag is written and the other flags keep
                    // their earlier values.
                    if (AdvSetCheck1.State == NSCellStateValue.On)
                    {
                        AdvSetCheck1Flag = true;
                        if (AdvSetCheck2.State == NSCellStateValue.On)
                        {
                            AdvSetCheck2Flag = true;
                        }
                        else
                        {
                            AdvSetCheck2Flag = false;
                        }
                        if (AdvSetCheck3.State == NSCellStateValue.On)
                        {
                            AdvSetCheck3Flag = true;
                            AdvSetCheck3FlagText = AdvSetCheck3Text.StringValue;
                        }
                        else
                        {
                            AdvSetCheck3Flag = false;
                            AdvSetCheck3FlagText = "";
                        }
                    }
                    else
                    {
                        AdvSetCheck1Flag = false;
                    }

                    // Tab 4 shows progress: Back is disabled, Next is hidden, and Stop is shown
                    // and enabled. The counters and the progress bar are set to 0 so each export
                    // starts from zero.
                    NSTabViewItem tab4 = TabView.Item(3);
                    TabView.Select(tab4);
                    FirstProgressBar.Hidden = false;
                    FirstProgressBar.StartAnimation(this);
                    BackButton.Enabled = false;
                    BackButton.Hidden = false;
                    StopButton.Hidden = false;
                    StopButton.Enabled = true;
                    NextButton.Enabled = false;
                    NextButton.Hidden = true;
                    iFileCount = 0;
                    Tab4ProgressBar.DoubleValue = 0; 
                    Tab4FileCount.DoubleValue = 0;
                    Tab4StatusText.StringValue = "";
                    IntermediateProgress = 0;
                    // GetSelectedExportType runs before the worker starts. StopFlag is reset to
                    // false here; StopButtonClick is what sets it to true.
                    GetSelectedExportType(); 
                    StopFlag = false;

                    // The export goes into a new subfolder named from the current time. The name
                    // uses the entry at position 15 of GetDateTimeFormats, and that list depends
                    // on the current culture, so the folder name does too.
                    DateTime myDate = DateTime.Now;
                    var dateformats = myDate.GetDateTimeFormats();
                    string strDate = dateformats[15];
                    strDestFilePath = strDestFilePathTab3 + "/" + strDate;
                    // If the subfolder cannot be created, the error is only logged and the export
                    // writes directly into strDestFilePathTab3.
                    try
                    {
                        Directory.CreateDirectory(strDestFilePath);
                    }
                    catch (Exception caughtEx)
                    {
                        string errorMsg = String.Format("{0} exception caught", caughtEx);
                        Log.WriteErrorLog(" " + errorMsg + " in VC.NextButtonClick03 func");
                        strDestFilePath = strDestFilePathTab3;
                    }
                    // strDestFilePathForDisplay takes whichever path is actually used, the
                    // subfolder or the fallback.
                    strDestFilePathForDisplay = strDestFilePath;

                    HideXButton();

                    // The export runs in bkThreadTab4Next_DoWork on a worker thread, and this
                    // handler returns right after starting it.
                    BackgroundWorker bkThreadTab4Next = new BackgroundWorker();
                    bkThreadTab4Next.DoWork += new DoWorkEventHandler(bkThreadTab4Next_DoWork);
                    bkThreadTab4Next.RunWorkerAsync();
                }
            }
            catch (Exception caughtEx)
            {
                // On failure, HideFirstProgressBar undoes the progress bar shown above before the
                // error is logged and shown.
                HideFirstProgressBar();
                string errorMsg = String.Format("{0} exception caught", caughtEx);
                Log.WriteErrorLog(" " + errorMsg + " in VC.NextButtonClick04 func");
                var alert = new NSAlert() { AlertStyle = NSAlertStyle.Warning, Icon = NSImage.ImageNamed(NSImageName.Computer), MessageText = errorMsg };
                alert.RunModal();
            }
		}

        //-----Tab3

        partial void PopupExportTypeClick(NSObject sender)
        {
            try
            {
                // Sender settings apply only to the PST, EML and MSG exports, matched by exact
                // item title. Any other title disables all four settings controls.
                if (PopupExportType.SelectedItem.Title == "PST" || PopupExportType.SelectedItem.Title == "EML" || PopupExportType.SelectedItem.Title == "MSG")
                {
                    // For product type "1", the settings stay disabled even for these formats,
                    // which matches the fixed address NextButtonClick uses for that product.
                    if (strProductType == "1")
                    {
                        SettingsCheck.Enabled = false;
                        SettingsLabel1.Enabled = false;
                        SettingsLabel2.Enabled = false;
                        SettingsText.Enabled = false;
                    }
                    else
                    {
                        SettingsCheck.Enabled = true;
                        // When the controls are enabled, the two labels and the text box follow
                        // the checkbox's current state, so a tick made earlier is honoured after
                        // the format is chosen again.
                        if (SettingsCheck.State == NSCellStateValue.On)
                        {
                            SettingsLabel1.Enabled = true;
                            SettingsLabel2.Enabled = true;
                            SettingsText.Enabled = true;
                        }
                        else
                        {
                            SettingsLabel1.Enabled = false;
                            SettingsLabel2.Enabled = false;
                            SettingsText.Enabled = false;
                        }
                    }
                }
                else
                {
                    SettingsCheck.Enabled = false;
                    SettingsLabel1.Enabled = false;
                    SettingsLabel2.Enabled = false;
                    SettingsText.Enabled = false;
                }
            }
            catch (Exception caughtEx)
            {
                // Errors here are only logged; no alert is shown.
                string errorMsg = String.Format("{0} exception caught", caughtEx);
                Log.WriteErrorLog(" " + errorMsg + " in PopupExportTypeClick func");
            }
        }

		partial void SettingsCheckClick(NSObject sender)
		{
            // Only SettingsLabel2 and SettingsText follow the checkbox. SettingsLabel1 keeps the
            // state PopupExportTypeClick gave it.
            if (SettingsCheck.State == NSCellStateValue.On)
            {
                SettingsLabel2.Enabled = true;
                SettingsText.Enabled = true;
            }
            else
            {
                SettingsLabel2.Enabled = false;
                SettingsText.Enabled = false;
            }
            
		}

		partial void StopButtonClick(NSObject sender)
		{
            //-----Status = iFileParseFlag, Depending on Status Message will be changed
            try
            {
                // One button serves two roles, chosen by its title: "Stop" and "Show Report". Any
                // other title does nothing.
                if (StopButton.Title == "Stop")
                {
                    var alert = new NSAlert() { AlertStyle = NSAlertStyle.Informational, InformativeText = "Are you sure, you want to stop ?", Icon = NSImage.ImageNamed(NSImageName.Computer), MessageText = "Aborted" };
                    alert.AddButton("Ok");
                    alert.AddButton("Cancel");
                    // 1000 is the AppKit return code for the first added button, here Ok. Cancel
                    // leaves both flags unchanged.
                    if (alert.RunModal() == 1000)
                    {
                        // iStopFlagKey is 0 when iFileParseFlag is 0 and 1 for any other value;
                        // for example, 2 gives 1. StopFlag is set only after that.
                        if (iFileParseFlag == 0)
                        {
                            iStopFlagKey = 0;
                        }
                        else
                        {
                            iStopFlagKey = 1;
                        }
                        StopFlag = true;
                    }
                }
                else if (StopButton.Title == "Show Report")
                {
                    // GetFolderPath gives the current user's Desktop folder. If opening the log
                    // fails, the exception is only logged below.
                    string strDestFileDir = System.Environment.GetFolderPath(System.Environment.SpecialFolder.Desktop);
                    // The log path is built from the user's Desktop, the "TalsaTix" folder and the
                    // product directory. It must match where the log is written.
                    Process.Start(strDestFileDir + "/TalsaTix/" + Constants.PRODUCTNAMEDIR + "/SavingLog.txt");
                }
            }
            catch (Exception caughtEx)
            {
                string errorMsg = String.Format("{0} exception caught", caughtEx);
                Log.WriteErrorLog(" " + errorMsg + " in VC.T4StopButtonClick func");
            }
		}

        //-----Help option in right corner
        partial void SuportBottonClick(NSObject sender)
        {
            try
            {
                // Opens Constants.SUPPORTURL through Process.Start; a failure is logged and no
                // alert is shown.
                Process.Start(Constants.SUPPORTURL);
            }
            catch (Exception caughtEx)
            {
                string errorMsg = String.Format("{0} exception caught", caughtEx);
                Log.WriteErrorLog(" " + errorMsg + " in VC.SuportBottonClick func");
            }
        }

        //-----Tab1 Buttons
		partial void Tab1AddFilesClick(NSObject sender)
		{
            try
            {
                // Only .enex, .html, .mht and .mhtml files can be picked, several at once. A
                // return of 1 is the panel's OK response, so Cancel adds nothing.
                NSOpenPanel panel = NSOpenPanel.OpenPanel;
                panel.CanChooseFiles = true;
                panel.AllowsMultipleSelection = true;
                panel.CanChooseDirectories = false;
                panel.AllowedFileTypes = new string[] { "enex","html","mht","mhtml" };
                if (panel.RunModal() == 1)
                {
                    var strFileNames = panel.Urls;
                    foreach (var strFileLoc in strFileNames)
                    {
                        string fileName = strFileLoc.Path;
                        // A path that FindFileInInputList reports is skipped, so the same file
                        // picked twice gives one row. Otherwise the path and its table row are
                        // added together to keep both lists aligned.
                        if (FindFileInInputList(fileName))
                        {
                            //do nothing
                        }
                        else
                        {
                            inputList.Add(fileName);
                            Tab1DataSourceObj.Tab1TableList.Add(new Tab1Table(fileName));
                        }
                    }
                    // The data source and a new delegate are bound again and the table is reloaded
                    // so the new rows appear.
                    this.Tab1Table.DataSource = Tab1DataSourceObj;
                    this.Tab1Table.Delegate = new Tab1TableDelegate(Tab1DataSourceObj);
                    this.Tab1Table.ReloadData();
                   
                } 
            }
            catch (NullReferenceException caughtEx)
            {
                // Null-reference, null-argument and other errors are handled the same way apart
                // from the log tag suffix 01, 02 or 03.
                string errorMsg = String.Format("{0} exception caught", caughtEx);
                Log.WriteErrorLog(" " + errorMsg + " in VC.Tab1AddFilesClick01 func");
                var alert = new NSAlert() { AlertStyle = NSAlertStyle.Warning, Icon = NSImage.ImageNamed(NSImageName.Computer), MessageText = errorMsg };
                alert.RunModal();
            }
            catch (ArgumentNullException caughtEx)
            {
                string errorMsg = String.Format("{0} exception caught", caughtEx);
                Log.WriteErrorLog(" " + errorMsg + " in VC.Tab1AddFilesClick02 func");
                var alert = new NSAlert() { AlertStyle = NSAlertStyle.Warning, Icon = NSImage.ImageNamed(NSImageName.Computer), MessageText = errorMsg };
                alert.RunModal();
            }
            catch (Exception caughtEx)
            {
                string errorMsg = String.Format("{0} exception caught", caughtEx);
                Log.WriteErrorLog(" " + errorMsg + " in VC.Tab1AddFilesClick03 func");
                var alert = new NSAlert() { AlertStyle = NSAlertStyle.Warning, Icon = NSImage.ImageNamed(NSImageName.Computer), MessageText = errorMsg };
                alert.RunModal();
            }
		}

		partial void Tab1AddFolderClick(NSObject sender)
		{
            try
            {
                NSOpenPanel panel = NSOpenPanel.OpenPanel;
                panel.CanChooseFiles = false;
                panel.AllowsMultipleSelection = true;
                panel.CanChooseDirectories = true;
                // Only folders can be picked, several at once, and a return of 1 is the OK
                // response.
                if (panel.RunModal() == 1)
                {
                    var strFolderNames = panel.Urls;
                    foreach (var strFileLoc in strFolderNames)
                    {
                        string fileName = strFileLoc.Path;
                        string strFile = fileName;
                        // Folders go into inputList with a "_D" suffix, while the table row shows
                        // the plain path. The duplicate check is made on the suffixed form.
                        fileName += "_D";
                        if (FindFileInInputList(fileName))
                        {
                            //do nothing
                        }
                        else
                        {
                            inputList.Add(fileName);
                            Tab1DataSourceObj.Tab1TableList.Add(new Tab1Table(strFile));
                        }
                    }
                    this.Tab1Table.DataSource = Tab1DataSourceObj;
                    this.Tab1Table.Delegate = new Tab1TableDelegate(Tab1DataSourceObj);
                    this.Tab1Table.ReloadData();
                } 
            }
            catch (NullReferenceException caughtEx)
            {
                string errorMsg = String.Format("{0} exception caught", caughtEx);
                Log.WriteErrorLog(" " + errorMsg + " in VC.Tab1AddFolderClick01 func");
                var alert = new NSAlert() { AlertStyle = NSAlertStyle.Warning, MessageText = errorMsg, Icon = NSImage.ImageNamed(NSImageName.Computer) };
                alert.RunModal();
            }
            catch (ArgumentNullException caughtEx)
            {
                string errorMsg = String.Format("{0} exception caught", caughtEx);
                Log.WriteErrorLog(" " + errorMsg + " in VC.Tab1AddFolderClick02 func");
                var alert = new NSAlert() { AlertStyle = NSAlertStyle.Warning, MessageText = errorMsg, Icon = NSImage.ImageNamed(NSImageName.Computer) };
                alert.RunModal();
            }
            catch (Exception caughtEx)
            {
                string errorMsg = String.Format("{0} exception caught", caughtEx);
                Log.WriteErrorLog(" " + errorMsg + " in VC.Tab1AddFolderClick03 func");
                var alert = new NSAlert() { AlertStyle = NSAlertStyle.Warning, MessageText = errorMsg, Icon = NSImage.ImageNamed(NSImageName.Computer) };
                alert.RunModal();
            }
		}

        partial void Tab1RemoveAllClick(NSObject sender)
        {
            try
            {
                // Both parallel lists are cleared. Clearing only one would break the index match
                // that Tab1RemoveClick relies on.
                Tab1DataSourceObj.Tab1TableList.Clear();
                this.Tab1Table.DataSource = Tab1DataSourceObj;
                this.Tab1Table.Delegate = new Tab1TableDelegate(Tab1DataSourceObj);
                this.Tab1Table.ReloadData();
                inputList.Clear();
            }
            catch (Exception caughtEx)
            {
                String errorMsg = String.Format("{0} exception caught", caughtEx);
                Log.WriteErrorLog(" " + errorMsg + " in VC.Tab1RemoveAllClick func");
                var alert = new NSAlert() { AlertStyle = NSAlertStyle.Warning, MessageText = errorMsg, Icon = NSImage.ImageNamed(NSImageName.Computer) };
                alert.RunModal();
            }
        }

		partial void Tab1RemoveClick(NSObject sender)
		{
            try
            {
                // If no row is selected, the alert returns and nothing is removed.
                NSIndexSet selectedRows = this.Tab1Table.SelectedRows;
                if (selectedRows.Count == 0)
                {
                    var alert = new NSAlert() { AlertStyle = NSAlertStyle.Warning, MessageText = "You have not selected any files or folders.", Icon = NSImage.ImageNamed(NSImageName.Computer) };
                    alert.RunModal();
                    return;
                }
                // NSIndexSet gives the rows in ascending order, and each removal shifts later
                // items down by one, so iAdjust subtracts the count already removed. For example,
                // selecting rows 2 and 5 removes index 2 and then index 4. Both lists are cut at
                // the same index so they stay aligned.
                int iAdjust = 0;
                foreach (int Row in selectedRows)
                {
                    inputList.RemoveAt(Row - iAdjust);
                    Tab1DataSourceObj.Tab1TableList.RemoveAt(Row - iAdjust);
                    iAdjust++;
                }
                this.Tab1Table.DataSource = Tab1DataSourceObj;
                this.Tab1Table.Delegate = new Tab1TableDelegate(Tab1DataSourceObj);
                this.Tab1Table.ReloadData();
            }
            catch (Exception caughtEx)
            {
                string errorMsg = String.Format("{0} exception caught", caughtEx);
                Log.WriteErrorLog(" " + errorMsg + " in VC.Tab1RemoveClick func");
                var alert = new NSAlert() { AlertStyle = NSAlertStyle.Warning, MessageText = errorMsg, Icon = NSImage.ImageNamed(NSImageName.Computer) };
                alert.RunModal();
            }
		}

        //-----Tab2 Button
        partial void Tab2StopButtonClick(NSObject sender)
        {
            // Confirming with Ok (return 1000) sets Tab2StopFlag to 1, and Cancel leaves it
            // unchanged. This handler has no try block and shows no error alert.
            var alert = new NSAlert() { AlertStyle = NSAlertStyle.Informational, InformativeText = "Are you sure, you want to stop ?", Icon = NSImage.ImageNamed(NSImageName.Computer), MessageText = "Aborted" };
            alert.AddButton("Ok");
            alert.AddButton("Cancel");
            if (alert.RunModal() == 1000)
            {
                Tab2StopFlag = 1;
            }
        }


    }

}
