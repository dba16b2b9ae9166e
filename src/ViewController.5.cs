/*
 * Adds a tilted gray text watermark to every header of a Word document, keeps an encrypted,
 * line-based config file that records the product type, and handles the main view's navigation and
 * button actions. The watermark paragraph is built once, and a deep copy is appended to the
 * primary, first-page and even headers of each section, creating any missing header. Config
 * entries are written one encrypted line at a time and read back by decrypting each line and
 * matching a key such as "PType:". The product type read back decides whether the activate button
 * shows and which window title is set after the license dialog raises HideActButton.
 */
using System;
using System.IO;
using System.Resources;
using System.Timers;
using AppKit;
using Aspose.Words;
using Aspose.Words.Drawing;
using Foundation;
using System.Diagnostics;

namespace EvernoteConverter
{
    public partial class ViewController : NSViewController
    {
        /// <summary>
        /// Builds one watermark shape inside a new paragraph and passes that paragraph to
        /// InsertWatermarkIntoHeader for three header kinds of every section. Any exception is
        /// logged and swallowed, so none reaches the caller and the document keeps whatever headers
        /// were already filled.
        /// </summary>
        private static void InsertWatermarkText(Document doc, string watermarkText)
        {
            try
            {
                // Create a watermark shape. This will be a WordArt shape.
                Shape watermark = new Shape(doc, ShapeType.TextPlainText);

                // Set up the text of the watermark.
                watermark.Name = "WaterMark";
                // TextPlainText draws TextPath.Text as WordArt inside the shape's box, here 500 by
                // 100 points, so the text is sized to that box rather than by a font size.
                watermark.TextPath.Text = watermarkText;
                watermark.TextPath.FontFamily = "Arial";
                watermark.Width = 500;
                watermark.Height = 100;
                // A negative rotation tilts the text by 40 degrees; fill and stroke share the same
                // gray so the letters get no contrasting outline.
                watermark.Rotation = -40;
                watermark.Fill.Color = System.Drawing.Color.Gray;
                watermark.StrokeColor = System.Drawing.Color.Gray;

                // Place the watermark in the page center.
                watermark.RelativeHorizontalPosition = RelativeHorizontalPosition.Page;
                // Position is measured against the page, not the margins or a paragraph, and
                // WrapType.None lets the shape float over body text, so the centre alignments
                // below put it in the middle of each page whose header holds it.
                watermark.RelativeVerticalPosition = RelativeVerticalPosition.Page;
                watermark.WrapType = WrapType.None;
                watermark.VerticalAlignment = VerticalAlignment.Center;
                watermark.HorizontalAlignment = HorizontalAlignment.Center;

                // Create a new paragraph and append the watermark to this paragraph.
                Paragraph watermarkPara = new Paragraph(doc);
                // This paragraph is only a template: it is never inserted itself, only cloned into
                // each header.
                watermarkPara.AppendChild(watermark);

                // Insert the watermark into all headers of each document section.
                foreach (Section sect in doc.Sections)
                {
                    // There could be up to three different headers in each section, since we want
                    // the watermark to appear on all pages, insert into all headers.
                    InsertWatermarkIntoHeader(watermarkPara, sect, HeaderFooterType.HeaderPrimary);
                    // First-page and even headers only appear when the section's page setup uses
                    // them, but filling all three means whichever header a page uses carries the
                    // watermark.
                    InsertWatermarkIntoHeader(watermarkPara, sect, HeaderFooterType.HeaderFirst);
                    InsertWatermarkIntoHeader(watermarkPara, sect, HeaderFooterType.HeaderEven);
                }
            }
            catch (Exception e2)
            {
                string strError = $"{e2} exception caught";
                Log.WriteErrorLog(" " + strError + " in VC.IWMT01");
            }
        }
        /// <summary>
        /// Makes sure the section has a header of the given type and appends a deep copy of the
        /// watermark paragraph after any content already in it. Errors are logged per call, so a
        /// failure for one header type does not stop the caller's loop over the other types and
        /// sections.
        /// </summary>
        private static void InsertWatermarkIntoHeader(Paragraph watermarkPara, Section sect, HeaderFooterType headerType)
        {
            try
            {
                // Indexing by type yields null when the section lacks that header, which is the
                // case handled next.
                HeaderFooter header = sect.HeadersFooters[headerType];

                if (header == null)
                {
                    // There is no header of the specified type in the current section, create it.
                    header = new HeaderFooter(sect.Document, headerType);
                    // The new header starts empty and is attached to the section before the
                    // watermark is appended to it.
                    sect.HeadersFooters.Add(header);
                }

                // Insert a clone of the watermark into the header.
                header.AppendChild(watermarkPara.Clone(true));
            }
            catch (Exception e2)
            {
                string strError = $"{e2} exception caught";
                Log.WriteErrorLog(" " + strError + " in VC.IWMIH01");
            }
        }

        /// <summary>
        /// Creates the config folder if needed, then writes a new file holding one encrypted marker
        /// line built from the product directory name. FileMode.Create truncates an existing file
        /// of the same name, so calling this again erases any entries appended since.
        /// </summary>
        public void CreateConfigFile(string strFileName)
        {
            try
            {
                if (Directory.Exists(CONFIGFILEPATH) == false)
                {
                    Directory.CreateDirectory(CONFIGFILEPATH);
                }

                FileStream fsFileStream = new FileStream(CONFIGFILEPATH + "/" + strFileName, FileMode.Create, FileAccess.ReadWrite);
                StreamWriter swFileWriter = new StreamWriter(fsFileStream);
                string strData = Security.Encrypt(Constants.PRODUCTNAMEDIR + " config File", Constants.SECURITY_KEY);
                swFileWriter.WriteLine(strData);
                // Closing the writer flushes the encrypted line to the stream before the stream
                // itself is closed.
                swFileWriter.Close();
                fsFileStream.Close();
            }
            catch (Exception ex)
            {
                string message = $"{ex} exception caught";
                Log.WriteErrorLog(" " + message + " in CreateConfigFile func");
            }
        }

        /// <summary>
        /// Appends one encrypted line to CONFIGFILENAMEWITHPATH, creating the file if it is absent.
        /// The readers below expect an entry to be a key followed by its value, for example
        /// "PType:2", and match on that key.
        /// </summary>
        public void AddEntryInToConfigFile(string strData)
        {
            try
            {
                FileStream fsFileStream = new FileStream(CONFIGFILENAMEWITHPATH, FileMode.Append, FileAccess.Write);
                StreamWriter swFileWriter = new StreamWriter(fsFileStream);

                // Each entry is encrypted on its own, which lets the readers decrypt the file one
                // line at a time.
                string dataToWrite = Security.Encrypt(strData, Constants.SECURITY_KEY);
                swFileWriter.WriteLine(dataToWrite);

                swFileWriter.Close();
                fsFileStream.Close();
            }
            catch (Exception ex)
            {
                string message = $"{ex} exception caught";
                Log.WriteErrorLog(" " + message + " in AddEntryInToConfigFile func");
            }
        }

        /// <summary>
        /// Looks up a value by key in the named file under CONFIGFILEPATH. Returns the text after
        /// the key from the first decrypted line containing it, "" when no line contains it, and
        /// "1" when the file is missing or reading fails.
        /// </summary>
        public string ReadEntryFromConfigFile(string strFileName, string strDataToRead)
        {
            string strRetFlag = "";
            try
            {
                string filename = CONFIGFILEPATH + "/" + strFileName;
                if (File.Exists(filename))
                {
                    StreamReader swFileReader = new StreamReader(new FileStream(filename, FileMode.Open, FileAccess.Read));
                    string line, decodedData;
                    while ((line = swFileReader.ReadLine()) != null)
                    {
                        decodedData = Security.Decrypt(line, Constants.ENC_DEC_KEY);
                        // Reading stops at the first matching line, so an earlier entry wins over
                        // a later one with the same key.
                        if (decodedData.Contains(strDataToRead))
                        {
                            // Drops as many leading characters as the key has, so "PType:2" with
                            // key "PType:" yields "2"; this expects the key to start the line.
                            strRetFlag = decodedData.Substring(strDataToRead.Length);
                            break;
                        }
                    }
                }
                else
                {
                    // A missing file returns "1" at once, the same value the error path below
                    // gives.
                    return "1";
                }
            }
            catch (Exception ex)
            {
                string message = $"{ex} exception caught";
                Log.WriteErrorLog(" " + message + " in RConfig");
                // The alert is modal, so the caller waits until the user dismisses it before
                // getting "1".
                var alert1 = new NSAlert()
                {
                    AlertStyle = NSAlertStyle.Warning,
                    MessageText = "ErrorCode008: Error in reading product config file. ",
                    Icon = NSImage.ImageNamed(NSImageName.Caution)
                };
                alert1.RunModal();
                strRetFlag = "1";
            }

            return strRetFlag;
        }

        /// <summary>
        /// Reads CONFIGFILENAMEWITHPATH and returns 1 for a "PType:1" entry and 2 for "PType:2". It
        /// returns 0 when no such entry exists or its value is anything else, 3 after reporting a
        /// missing file, and 1 if reading throws.
        /// </summary>
        public int CheckProductType()
        {
            int iRetVal;
            try
            {
                iRetVal = 0;

                if (File.Exists(CONFIGFILENAMEWITHPATH) == false)
                {
                    var alert1 = new NSAlert()
                    {
                        AlertStyle = NSAlertStyle.Warning,
                        MessageText = "Product config file is missing. You have to re-activate your product.",
                        Icon = NSImage.ImageNamed(NSImageName.Caution)
                    };
                    alert1.RunModal();
                    // With the file gone, the activate button is shown and enabled so the user can
                    // activate the product again.
                    ActLic.Hidden = false;
                    ActLic.Enabled = true;
                    return 3;
                }

                StreamReader swFileReader = new StreamReader(new FileStream(CONFIGFILENAMEWITHPATH, FileMode.Open, FileAccess.Read));
                string line, decodedData;
                while ((line = swFileReader.ReadLine()) != null)
                {
                    // Lines are decrypted with Constants.SECURITY_KEY, the key
                    // AddEntryInToConfigFile encrypts with.
                    decodedData = Security.Decrypt(line, Constants.SECURITY_KEY);
                    if (decodedData.Contains("PType:"))
                    {
                        // 6 is the length of "PType:", so "PType:2" gives "2"; any other value
                        // keeps the scan going over later lines.
                        string ProductTypeWithIndex = decodedData.Substring(6);
                        if (ProductTypeWithIndex == "1") // Demo Version
                        {
                            iRetVal = 1;
                            break;
                        }
                        else if (ProductTypeWithIndex == "2") // Full Version
                        {
                            iRetVal = 2;
                            break;
                        }
                    }
                }
                return iRetVal;
            }
            catch (Exception ex)
            {
                string message = $"{ex} exception caught";
                Log.WriteErrorLog(" " + message + " in CheckProductType func");
                // Read errors fall back to 1, the value marked as the demo version above.
                return 1;
            }
        }

        /// <summary>
        /// Sets up the modal dialogs opened by storyboard segues before they appear, matching on
        /// the segue identifier; other identifiers are passed over.
        /// </summary>
        public override void PrepareForSegue(NSStoryboardSegue segue, NSObject sender)
        {
            base.PrepareForSegue(segue, sender);

            switch (segue.Identifier)
            {
                case "LicModalSegue":
                    var dlg2 = segue.DestinationController as ActivateLicDlg;
                    // When the license dialog raises HideActButton, the product type is read again
                    // from the config file and stored both here and in Constants.strProdTypeG,
                    // then the controls are switched to full or demo mode.
                    dlg2.HideActButton += (object s, EventArgs e) =>
                    {
                        ActLic.Hidden = true;

                        strProductType = ReadEntryFromConfigFile(Constants.CONFIGFILE, "PType:");
                        Constants.strProdTypeG = strProductType;
                        // Only "2" counts as full. A result of "1" (missing file or read error),
                        // "" (no entry) or any other value leaves the demo title and a usable
                        // activate button.
                        if (strProductType == "2")
                        {
                            ActLic.Enabled = false;
                            ActLic.Hidden = true;
                            SetWindowTitle(Constants.STANDARD_PRODUCTNAME);

                            SettingsCheck.Enabled = true;
                            SettingsLabel1.Enabled = true;
                            SettingsLabel2.Enabled = true;
                            SettingsText.Enabled = true;
                            SettingsLabel1.Hidden = true;
                        }
                        else
                        {
                            ActLic.Enabled = true;
                            ActLic.Hidden = false;
                            SetWindowTitle(Constants.PRODUCTNAMEDEMO);
                        }
                    };
                    // Presentor gives the dialog a reference back to this controller.
                    dlg2.Presentor = this;
                    break;
                case "AbtModalSegue":
                    var aboutDlg = segue.DestinationController as AboutUsDlg;
                    aboutDlg.Presentor = this;
                    break;
            }
        }

        /// <summary>
        /// Each outlet is connected by name to a control in the storyboard, so renaming a property
        /// needs the same change there.
        /// </summary>
        [Outlet]
        private NSButton ActLic { get; set; }

        [Outlet]
        private NSButton AdvSetCheck1 { get; set; }

        [Outlet]
        private NSButton AdvSetCheck2 { get; set; }

        [Outlet]
        private NSButton AdvSetCheck3 { get; set; }

        [Outlet]
        private NSTextField AdvSetCheck3Label { get; set; }

        [Outlet]
        private NSTextField AdvSetCheck3Text { get; set; }

        [Outlet]
        private NSButton BackButton { get; set; }

        [Outlet]
        private NSButton CheckPST1 { get; set; }

        [Outlet]
        private NSButton CheckPst2 { get; set; }

        [Outlet]
        private NSPopUpButton CheckPST3 { get; set; }

        [Outlet]
        private NSComboBox ComboExportType { get; set; }

        [Outlet]
        private NSComboBox ComboNameCon { get; set; }

        [Outlet]
        private NSTextField DestPathField { get; set; }

        [Outlet]
        private NSProgressIndicator FirstProgressBar { get; set; }

        [Outlet]
        private NSButton NextButton { get; set; }

        [Outlet]
        private NSPopUpButtonCell PopupCellExportType { get; set; }

        [Outlet]
        private NSPopUpButton PopupExportType { get; set; }

        [Outlet]
        private NSPopUpButton PopupNameCon { get; set; }

        [Outlet]
        private NSTextField ProdNameLabelText1 { get; set; }

        [Outlet]
        private NSTextField ProdNameLabelText2 { get; set; }

        [Outlet]
        private NSButton SettingsCheck { get; set; }

        [Outlet]
        private NSTextField SettingsLabel1 { get; set; }

        [Outlet]
        private NSTextField SettingsLabel2 { get; set; }

        [Outlet]
        private NSTextField SettingsText { get; set; }

        [Outlet]
        private NSButton StopButton { get; set; }

        [Outlet]
        private NSTabViewItem Tab1 { get; set; }

        [Outlet]
        private NSButton Tab1AddFiles { get; set; }

        [Outlet]
        private NSButton Tab1AddFolder { get; set; }

        [Outlet]
        private NSProgressIndicator Tab1BusyCursor { get; set; }

        [Outlet]
        private NSButton Tab1Remove { get; set; }

        [Outlet]
        private NSButton Tab1RemoveAll { get; set; }

        [Outlet]
        private NSTableView Tab1Table { get; set; }

        [Outlet]
        private NSTableColumn Tab1TableColumn1 { get; set; }

        [Outlet]
        private NSTabViewItem Tab2 { get; set; }

        [Outlet]
        private NSOutlineView Tab2OutlineView { get; set; }

        [Outlet]
        private NSButton Tab2StopButton { get; set; }

        [Outlet]
        private NSOutlineView Tab2Table { get; set; }

        [Outlet]
        private NSTableColumn Tab2TableColumn1 { get; set; }

        [Outlet]
        private NSProgressIndicator Tab2WaitCursor { get; set; }

        [Outlet]
        private NSTextField Tab2WaitMessage { get; set; }

        [Outlet]
        private NSTextField Tab2WaitMessage2 { get; set; }

        [Outlet]
        private NSTabViewItem Tab3 { get; set; }

        [Outlet]
        private NSBox Tab3Box2 { get; set; }

        [Outlet]
        private NSButton Tab3Box2DestBrowseButton { get; set; }

        [Outlet]
        private NSTextField Tab3Box2DestEdit { get; set; }

        [Outlet]
        private NSTextField Tab3Box2DestText { get; set; }

        [Outlet]
        private NSButton Tab3Box2THelp { get; set; }

        [Outlet]
        private NSBox Tab3Box3 { get; set; }

        [Outlet]
        private NSPopUpButton Tab3Box3C2 { get; set; }

        [Outlet]
        private NSTextField Tab3Box3Text { get; set; }

        [Outlet]
        private NSBox Tab3Box4 { get; set; }

        [Outlet]
        private NSTextField Tab3Box4EditEmail { get; set; }

        [Outlet]
        private NSTextField Tab3Box4EditHost { get; set; }

        [Outlet]
        private NSSecureTextField Tab3Box4EditPassword { get; set; }

        [Outlet]
        private NSTextField Tab3Box4EditPort { get; set; }

        [Outlet]
        private NSTextField Tab3Box4TeaxPass { get; set; }

        [Outlet]
        private NSTextField Tab3Box4Text { get; set; }

        [Outlet]
        private NSTextField Tab3Box4TextEmail { get; set; }

        [Outlet]
        private NSTextField Tab3Box4TextHost { get; set; }

        [Outlet]
        private NSTextField Tab3Box4TextPort { get; set; }

        [Outlet]
        private NSButton Tab3SingleVCF { get; set; }

        [Outlet]
        private NSTabViewItem Tab4 { get; set; }

        [Outlet]
        private NSTextField Tab4FileCount { get; set; }

        [Outlet]
        private NSTextField Tab4FileCountStatusText { get; set; }

        [Outlet]
        private NSTextField Tab4FolderCountStatusText { get; set; }

        [Outlet]
        private NSTextField Tab4ItemCountStatusText { get; set; }

        [Outlet]
        private NSProgressIndicator Tab4ProgressBar { get; set; }

        [Outlet]
        private NSTextField Tab4StatusText { get; set; }

        [Outlet]
        private NSTextField Tab4StatusText2 { get; set; }

        [Outlet]
        private NSTextField Tab4StatusText3 { get; set; }

        [Outlet]
        private NSTableView Tab4Table { get; set; }

        [Outlet]
        private NSTableColumn Tab4TableColumn1 { get; set; }

        [Outlet]
        private NSTableColumn Tab4TableColumn2 { get; set; }

        [Outlet]
        private NSTableColumn Tab4TableColumn3 { get; set; }

        [Outlet]
        private NSTableColumn Tab4TableColumn4 { get; set; }

        [Outlet]
        private NSTabView TabView { get; set; }

        /// <summary>
        /// The Action selector must match the storyboard connection; this handler does no work
        /// itself.
        /// </summary>
        [Action("AboutUsButtonClick:")]
        private void AboutUsButtonClick(NSObject sender)
        {
        }

        /// <summary>
        /// The second and third advanced options, and the third option's text field and label, are
        /// usable only while the first option is checked.
        /// </summary>
        [Action("AdvSetCheck1Click:")]
        private void AdvSetCheck1Click(NSObject sender)
        {
            if (AdvSetCheck1.State == NSCellStateValue.On)
            {
                AdvSetCheck2.Enabled = true;
                AdvSetCheck3.Enabled = true;
                AdvSetCheck3Text.Enabled = true;
                AdvSetCheck3Label.Enabled = true;
            }
            else
            {
                AdvSetCheck2.Enabled = false;
                AdvSetCheck3.Enabled = false;
                AdvSetCheck3Text.Enabled = false;
                AdvSetCheck3Label.Enabled = false;
            }
        }

        /// <summary>
        /// Steps back one tab: from Tab2 to the tab at index 0, from Tab3 to index 1, or from Tab4
        /// to index 2, and sets the navigation buttons for the tab reached. Each step has its own
        /// try block and log tag, and a handled step returns so no later check runs.
        /// </summary>
        [Action("BackButtonClick:")]
        private void BackButtonClick(NSObject sender)
        {
            try
            {
                if (TabView.Selected == Tab2)
                {
                    var item = TabView.Item(0);
                    TabView.Select(item);
                    BackButton.Enabled = false;
                    BackButton.Hidden = true;
                    StopButton.Hidden = true;
                    NextButton.Enabled = true;
                    NextButton.Hidden = false;
                    NextButton.Title = "Next";
                    Tab2StopButton.Enabled = true;
                    // Leaving Tab2 resets its stop flag and re-enables its stop button, so the
                    // next pass starts fresh.
                    Tab2StopFlag = 0;
                    // The list is cleared under a lock on nodeTree so it cannot change while other
                    // code holding that lock uses it; the outline view is then reloaded to show it
                    // empty.
                    lock (nodeTree) nodeTree.NodeList.Clear();
                    Tab2OutlineView.ReloadData();
                    return;
                }
            }
            catch (Exception e2)
            {
                string strError = $"{e2} exception caught";
                Log.WriteErrorLog(" " + strError + " in VC.BackButtonClick01 func");
                var alert1 = new NSAlert()
                {
                    AlertStyle = NSAlertStyle.Warning,
                    Icon = NSImage.ImageNamed(NSImageName.Caution),
                    MessageText = strError
                };
                alert1.RunModal();
                return;
            }
            try
            {
                if (TabView.Selected == Tab3)
                {
                    var item = TabView.Item(1);
                    TabView.Select(item);

                    BackButton.Enabled = true;
                    BackButton.Hidden = false;
                    StopButton.Hidden = true;
                    NextButton.Enabled = true;
                    NextButton.Hidden = false;
                    NextButton.Title = "Next";
                    return;
                }
            }
            catch (Exception e2)
            {
                string strError = $"{e2} exception caught";
                Log.WriteErrorLog(" " + strError + " in VC.BackButtonClick02 func");
                var alert1 = new NSAlert()
                {
                    AlertStyle = NSAlertStyle.Warning,
                    Icon = NSImage.ImageNamed(NSImageName.Caution),
                    MessageText = strError
                };
                alert1.RunModal();
                return;
            }

            try
            {
                if (TabView.Selected == Tab4)
                {
                    var item = TabView.Item(2);
                    TabView.Select(item);

                    // Going back from Tab4 restores the "Export" caption on the next button and
                    // resets the stop button's title to "Stop".
                    NextButton.Title = "Export";
                    BackButton.Enabled = true;
                    BackButton.Hidden = false;
                    StopButton.Hidden = true;
                    StopButton.Title = "Stop";
                    NextButton.Enabled = true;
                    NextButton.Hidden = false;
                }
            }
            catch (Exception e2)
            {
                string strError = $"{e2} exception caught";
                Log.WriteErrorLog(" " + strError + " in VC.BackButtonClick03 func");
                var alert1 = new NSAlert()
                {
                    AlertStyle = NSAlertStyle.Warning,
                    Icon = NSImage.ImageNamed(NSImageName.Caution),
                    MessageText = strError
                };
                alert1.RunModal();
            }
        }

        /// <summary>
        /// Lets the user pick one destination folder and stores its path both in the field and in
        /// strDestFilePathTab3. If anything throws, both are set to the Desktop folder after the
        /// warning.
        /// </summary>
        [Action("BrowseButtonClick:")]
        private void BrowseButtonClick(NSObject sender)
        {
            try
            {
                var myFilePicker = NSOpenPanel.OpenPanel;
                myFilePicker.CanChooseFiles = false;
                myFilePicker.AllowsMultipleSelection = false;
                myFilePicker.CanChooseDirectories = true;
                // A result of 1 is the OK response; cancelling leaves the current destination
                // unchanged.
                if ((int)myFilePicker.RunModal() == 1)
                {
                    // With multiple selection off, Url holds the single chosen folder.
                    var urls = myFilePicker.Url;
                    var path = urls.Path;
                    DestPathField.StringValue = path;
                    strDestFilePathTab3 = path;
                }
            }
            catch (Exception e2)
            {
                string strError = $"{e2} exception caught";
                Log.WriteErrorLog(" " + strError + " in BrowseButtonClick func");
                var alert1 = new NSAlert()
                {
                    AlertStyle = NSAlertStyle.Warning,
                    MessageText = ("Error003: Error occured during destination folder selection. " + strError + " Desktop has been set as a destination folder."),
                    Icon = NSImage.ImageNamed(NSImageName.Caution)
                };
                alert1.RunModal();
                DestPathField.StringValue = Environment.GetFolderPath(Environment.SpecialFolder.Desktop);
                strDestFilePathTab3 = Environment.GetFolderPath(Environment.SpecialFolder.Desktop);
            }
        }

        /// <summary>
        /// Opens Constants.BUYURL through the system; a failure is only logged, and the user sees
        /// no message.
        /// </summary>
        [Action("BuyButtonClick:")]
        private void BuyButtonClick(NSObject sender)
        {
            try
            {
                Process.Start(Constants.BUYURL);
            }
            catch (Exception e2)
            {
                string strError = $"{e2} exception caught";
                Log.WriteErrorLog(" " + strError + " in VC.BuyBottonClick func");
            }
        }

        /// <summary>
        /// Follows the same pattern as BuyButtonClick, for Constants.HELPURL.
        /// </summary>
        [Action("HelpButtonClick:")]
        private void HelpButtonClick(NSObject sender)
        {
            try
            {
                Process.Start(Constants.HELPURL);
            }
            catch (Exception e2)
            {
                string strError = $"{e2} exception caught";
                Log.WriteErrorLog(" " + strError + " in VC.HelpButtonClick func");
            }
        }
    }
}
