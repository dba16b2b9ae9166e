/*
 * Activates a licence from an email and key the user types in. ApplyButtonClick upper-cases the
 * key and compares it with an MD5 hex string derived from the email; on a match, ActivateLic
 * writes an encrypted config file in a product folder under the user's home directory.
 * ViewWillAppear has to run first because it builds the config paths that every file helper uses.
 * After a successful write the dialog shows an alert, raises HideActButton and dismisses itself
 * through Presentor. The file helpers return 0 for success and 1 for failure, and they show
 * numbered alerts or write to the log along the way.
 */
using System;
using AppKit;
using Foundation;
using System.Text;

namespace EvernoteConverter
{
    public partial class ActivateLicDlg : NSViewController
    {
        NSViewController _presentor;
        /// <summary>
        /// These three paths stay null until ViewWillAppear builds them, and every config read or
        /// write depends on them.
        /// </summary>
        String strConfigBasePath;
        String CONFIGFILEPATH;
        String CONFIGFILENAMEWITHPATH;

        /// <summary>
        /// Raised only after a successful activation, so the owning view can react, for example by
        /// hiding its own activate control.
        /// </summary>
        public EventHandler HideActButton;

        public NSViewController Presentor
        {
            set
            {
                _presentor = value;
            }

            get
            {
                return _presentor;
            }
        }

        #region Constructors

        // Called when created from unmanaged code
        public ActivateLicDlg(IntPtr handle) : base(handle)
        {
        }

        #endregion

        public override void AwakeFromNib()
        {
            base.AwakeFromNib();

            try
            {
                // Only mode 2 recolours the label; exceptions from a missing outlet are ignored.
                if (Constants.iBKModeG == 2)
                {
                    ProdNameLabelText.TextColor = NSColor.White;
                }
            }
            catch
            {
            }
        }

        public override void ViewWillAppear()
        {
            base.ViewWillAppear();

            try
            {
                ProdNameLabelText.StringValue = Constants.PRODUCTNAMEFORIMAGE1;
                View.Window.StandardWindowButton(NSWindowButton.ZoomButton).Hidden = true;

                // For a home folder "/Users/u", the paths become "/Users/u/<PRODUCTNAMEDIR>" and
                // "/Users/u/<PRODUCTNAMEDIR>/Config.plist".
                strConfigBasePath = System.Environment.GetFolderPath(Environment.SpecialFolder.UserProfile);
                CONFIGFILEPATH = strConfigBasePath + "/" + Constants.PRODUCTNAMEDIR;
                CONFIGFILENAMEWITHPATH = CONFIGFILEPATH + "/" + Constants.CONFIGFILE;
            }
            catch (Exception ex)
            {
                string x = string.Format("{0} exception caught", ex);
                Log.WriteErrorLog(" " + x + " in ActivateLicDlg.ViewWillAppear");
            }
        }

        internal void RaiseHideActButton()
        {
            // The handler is copied to a local first, so a subscriber removed between the null
            // check and the call cannot cause a null invocation.
            EventHandler handler = HideActButton;

            if (handler != null)
            {
                handler(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Hashes the raw bytes with MD5 and writes the 16-byte digest as 32 upper-case hex digits,
        /// because "X2" pads each byte to two digits (10 becomes "0A"). On any exception it logs
        /// and returns "", which callers treat as failure.
        /// </summary>
        public String GetMD5Hash(byte[] byteInput)
        {
            try
            {
                System.Security.Cryptography.MD5CryptoServiceProvider x = new System.Security.Cryptography.MD5CryptoServiceProvider();
                byte[] bs = x.ComputeHash(byteInput);
                StringBuilder s = new StringBuilder();
                foreach (byte b in bs)
                {
                    s.Append(b.ToString("X2"));
                }

                return s.ToString();
            }
            catch (Exception ex)
            {
                string strErr = string.Format("{0} exception caught", ex);
                Log.WriteErrorLog(" " + strErr + " in ActivateLicDlg.GetHashByte");
                return "";
            }
        }

        public String GetMD5Hash(String strInput)
        {
            try
            {
                // ASCII encoding turns each non-ASCII character into '?', so inputs that differ
                // only in such characters hash the same.
                byte[] inputBytes = System.Text.Encoding.ASCII.GetBytes(strInput);
                System.Security.Cryptography.MD5 x = System.Security.Cryptography.MD5.Create();
                byte[] bs = x.ComputeHash(inputBytes);
                StringBuilder s = new StringBuilder();
                foreach (byte b in bs)
                {
                    s.Append(b.ToString("X2"));
                }

                return s.ToString();
            }
            catch (Exception ex)
            {
                string strErr = string.Format("{0} exception caught", ex);
                Log.WriteErrorLog(" " + strErr + " in ActivateLicDlg.GetHashStr");
                return "";
            }
        }

        /// <summary>
        /// Builds the expected licence key for an email. Each character is XORed with the character
        /// whose code is iHashCode; with iHashCode 3, for example, 'a' (97) becomes 'b' (98). The
        /// result is then UTF-8 encoded and hashed by the byte overload. Characters above 127
        /// encode to several UTF-8 bytes, so changing the encoding would change every key.
        /// </summary>
        public String GetEncryptedEmail(String strEmailAdd, int iHashCode)
        {
            // Convert.ToChar throws OverflowException for values outside 0 to 65535, and a null
            // email throws on Length; both exceptions reach the caller, which logs them.
            char cHCode = Convert.ToChar(iHashCode);
            int iLen = strEmailAdd.Length;
            char[] cEmail = new char[iLen];
            for (int i = 0; i < iLen; i++)
            {
                cEmail[i] = (char)(strEmailAdd[i] ^ cHCode);
            }

            byte[] bEmail = Encoding.UTF8.GetBytes(cEmail);
            String strAfterHashEmail = GetMD5Hash(bEmail);
            // An empty string means GetMD5Hash caught an exception, so the user gets an alert
            // instead of a key to compare against.
            if (strAfterHashEmail.Length <= 0)
            {
                NSAlert al = new NSAlert()
                {
                    AlertStyle = NSAlertStyle.Warning,
                    Icon = NSImage.ImageNamed(NSImageName.StopProgress),
                    MessageText = "ErrorCode003: Error in product activation."
                };
                al.RunModal();
                return "";
            }
            else
            {
                return strAfterHashEmail;
            }
        }

        /// <summary>
        /// Writes the licence type into the config file. If no config file exists, it writes one
        /// directly. If one exists, it writes a side file, renames the old file with a ".bkp"
        /// suffix and moves the side file into its place. Each helper shows its own alert when it
        /// fails.
        /// </summary>
        public void ActivateLic(int iLicType)
        {
            if (!System.IO.File.Exists(CONFIGFILENAMEWITHPATH))
            {
                if (CreateNewConfigFileWithLicKey(Constants.CONFIGFILE, iLicType) == 1)
                {
                    // A failed first-time write has already shown its alert, so the method leaves
                    // without the success alert or dismissal.
                    return;
                }
            }
            else
            {
                // The new content goes to a side file first, so the current config stays untouched
                // if building it fails.
                if (CreateNewConfigFileWithLicKey("Config1.plist", iLicType) == 0)
                {
                    try
                    {
                        // File.Move throws when the destination exists, so an older backup is
                        // deleted before the current file is renamed.
                        if (System.IO.File.Exists(CONFIGFILENAMEWITHPATH + ".bkp"))
                        {
                            System.IO.File.Delete(CONFIGFILENAMEWITHPATH + ".bkp");
                        }
                    }
                    catch (Exception ex)
                    {
                        string x = string.Format("{0} exception caught", ex);
                        Log.WriteErrorLog(" " + x + " in ActivateLicDlg.Apply");
                        // If the old backup cannot be removed, the method stops before touching
                        // the live config.
                        return;
                    }

                    System.IO.File.Move(CONFIGFILENAMEWITHPATH, CONFIGFILENAMEWITHPATH + ".bkp");

                    // The rename normally frees the original name, so the side file can be moved
                    // in; the else branch covers the case where the name is still occupied.
                    if (!System.IO.File.Exists(CONFIGFILENAMEWITHPATH))
                    {
                        System.IO.File.Move(CONFIGFILEPATH + "/Config1.plist", CONFIGFILENAMEWITHPATH);
                    }
                    else
                    {
                        try
                        {
                            // If the occupying file cannot be deleted, the user sees ErrorCode011
                            // and activation stops.
                            System.IO.File.Delete(CONFIGFILENAMEWITHPATH);
                        }
                        catch (Exception)
                        {
                            NSAlert al1 = new NSAlert
                            {
                                AlertStyle = NSAlertStyle.Warning,
                                Icon = NSImage.ImageNamed(NSImageName.StopProgress),
                                MessageText = "ErrorCode011: Error in product activation."
                            };
                            al1.RunModal();
                            return;
                        }

                        // With the name cleared, the config is written directly under its final
                        // name instead of using the side file.
                        if (CreateNewConfigFileWithLicKey(Constants.CONFIGFILE, iLicType) != 0)
                        {
                            NSAlert al2 = new NSAlert
                            {
                                AlertStyle = NSAlertStyle.Warning,
                                Icon = NSImage.ImageNamed(NSImageName.StopProgress),
                                MessageText = "ErrorCode007: Error in product activation."
                            };
                            al2.RunModal();
                            return;
                        }
                    }
                }
            }

            // Reached after a successful write on either path; it confirms, notifies subscribers
            // through HideActButton and closes the dialog through Presentor.
            NSAlert al = new NSAlert()
            {
                AlertStyle = NSAlertStyle.Informational,
                InformativeText = "Your product activation is successful.",
                MessageText = "Success",
                Icon = NSImage.ImageNamed(NSImageName.Info)
            };

            al.RunModal();
            RaiseHideActButton();
            Presentor.DismissViewController(this);
        }

        /// <summary>
        /// Creates the named file with its encrypted header line and then appends one encrypted
        /// "PType:n" line. It returns 0 on success and 1 after an alert or a logged exception.
        /// </summary>
        public int CreateNewConfigFileWithLicKey(String strFile, int iLicType)
        {
            try
            {
                if (CreateConfigFile(strFile) == 1)
                {
                    NSAlert al1 = new NSAlert()
                    {
                        AlertStyle = NSAlertStyle.Warning,
                        Icon = NSImage.ImageNamed(NSImageName.StopProgress),
                        MessageText = "ErrorCode005: Error in product activation."
                    };
                    al1.RunModal();
                    return 1;
                }

                string strDataToInsert = "";
                // Types 1, 2 and 3 map to "PType:1" through "PType:3", and at most one assignment
                // runs; any other type leaves the text empty, and that empty text is still
                // encrypted and appended.
                if (iLicType == 1)
                {
                    strDataToInsert = "PType:1";
                }

                if (iLicType == 2)
                {
                    strDataToInsert = "PType:2";
                }
                else if (iLicType == 3)
                {
                    strDataToInsert = "PType:3";
                }

                if (AddEntryInToConfigFile(strFile, strDataToInsert) == 1)
                {
                    NSAlert al2 = new NSAlert()
                    {
                        AlertStyle = NSAlertStyle.Warning,
                        Icon = NSImage.ImageNamed(NSImageName.StopProgress),
                        MessageText = "ErrorCode006: Error in product activation."
                    };

                    al2.RunModal();
                    return 1;
                }

                return 0;
            }
            catch (Exception ex)
            {
                string x = string.Format("{0} exception caught", ex);
                Log.WriteErrorLog(" " + x + " in ActivateLicDlg.CreateNewConfigFileWithLicKey");
                return 1;
            }
        }

        /// <summary>
        /// Ensures the config folder exists, then writes one encrypted header line. FileMode.Create
        /// truncates any existing file of that name, so the header is always the first line.
        /// Returns 0 on success and 1 after logging an exception.
        /// </summary>
        public int CreateConfigFile(String strFileName)
        {
            try
            {
                if (!System.IO.Directory.Exists(CONFIGFILEPATH))
                {
                    System.IO.Directory.CreateDirectory(CONFIGFILEPATH);
                }

                System.IO.FileStream fs = new System.IO.FileStream(CONFIGFILEPATH + "/" + strFileName, System.IO.FileMode.Create, System.IO.FileAccess.ReadWrite);
                System.IO.StreamWriter sw = new System.IO.StreamWriter(fs);
                string strEnc = Security.Encrypt(Constants.PRODUCTNAMEDIR + " config File", Constants.ENC_DEC_KEY);

                //Write a line of text
                sw.WriteLine(strEnc);

                //Close the file
                sw.Close();
                // Closing the writer already flushed and closed the stream, so this call has no
                // further effect.
                fs.Close();
            }
            catch (Exception ex)
            {
                string x = string.Format("{0} exception caught", ex);
                Log.WriteErrorLog(" " + x + " in ActivateLicDlg.CConfig");
                return 1;
            }

            return 0;
        }

        /// <summary>
        /// Append mode creates the file if it is missing and adds one encrypted line at the end, so
        /// after CreateConfigFile the PType line comes second. Returns 0 on success and 1 after
        /// logging an exception.
        /// </summary>
        public int AddEntryInToConfigFile(String strFileName, String strData)
        {
            try
            {
                System.IO.FileStream fs = new System.IO.FileStream(CONFIGFILEPATH + "/" + strFileName, System.IO.FileMode.Append, System.IO.FileAccess.Write);
                System.IO.StreamWriter sw = new System.IO.StreamWriter(fs);
                string strEnc = Security.Encrypt(strData, Constants.ENC_DEC_KEY);

                //Write a line of text
                sw.WriteLine(strEnc);

                //Close the file
                sw.Close();
                fs.Close();
            }
            catch (Exception ex)
            {
                string x = string.Format("{0} exception caught", ex);
                Log.WriteErrorLog(" " + x + " in ActivateLicDlg.AConfig");
                return 1;
            }

            return 0;
        }

        /// <summary>
        /// Decrypts each line in turn and returns the remainder of the first line that contains
        /// strDataToRead. It returns "" when no line matches. After any exception, such as a
        /// missing file, it shows an alert and returns "1".
        /// </summary>
        public String ReadEntryFromConfigFile(String strFileName, String strDataToRead)
        {
            String strOut = "";

            try
            {
                System.IO.FileStream fs = new System.IO.FileStream(CONFIGFILEPATH + "/" + strFileName, System.IO.FileMode.Open, System.IO.FileAccess.Read);
                System.IO.StreamReader sr = new System.IO.StreamReader(fs);
                String line;
                while ((line = sr.ReadLine()) != null)
                {
                    string strDec = Security.Decrypt(line, Constants.ENC_DEC_KEY);
                    if (strDec.Contains(strDataToRead))
                    {
                        // Drops as many leading characters as the search text has: "PType:2"
                        // searched with "PType:" (6 characters) gives "2".
                        strOut = strDec.Substring(strDataToRead.Length);
                        break;
                    }
                }
            }
            catch (Exception ex)
            {
                string x = string.Format("{0} exception caught", ex);
                Log.WriteErrorLog(" " + x + " in ActivateLicDlg.RConfig");

                NSAlert al1 = new NSAlert()
                {
                    AlertStyle = NSAlertStyle.Warning,
                    Icon = NSImage.ImageNamed(NSImageName.StopProgress),
                    MessageText = "Product config file is missing. " + x
                };

                al1.RunModal();
                strOut = "1";
            }

            return strOut;
        }

        partial void ApplyButtonClick(NSObject sender)
        {
            try
            {
                String strEmailId = EmailText.StringValue;
                // An empty email stops here, before any hashing; spaces alone still count as
                // input.
                if (strEmailId.Length <= 0)
                {
                    NSAlert al0 = new NSAlert()
                    {
                        AlertStyle = NSAlertStyle.Warning,
                        Icon = NSImage.ImageNamed(NSImageName.StopProgress),
                        InformativeText = "Email id is missing. Please enter Email id",
                        MessageText = "Details Missing"
                    };
                    al0.RunModal();
                    return;
                }

                String strLicense = LicText.StringValue;
                if (strLicense.Length <= 0)
                {
                    NSAlert al1 = new NSAlert()
                    {
                        AlertStyle = NSAlertStyle.Warning,
                        Icon = NSImage.ImageNamed(NSImageName.StopProgress),
                        InformativeText = "License key is missing. Please enter License key.",
                        MessageText = "Details Missing"
                    };
                    al1.RunModal();
                    return;
                }

                // Upper-casing lets lower-case hex input match, because GetMD5Hash emits
                // upper-case digits; surrounding spaces are not trimmed and cause a mismatch.
                String sencryptemail1 = strLicense.ToUpper();
                String sencryptemail2 = GetEncryptedEmail(strEmailId, Constants.HASHCODE1);
                if (sencryptemail2 == sencryptemail1)
                {
                    // A matching key activates type 2, which is passed as a literal.
                    ActivateLic(2);
                }
                else
                {
                    NSAlert al2 = new NSAlert()
                    {
                        AlertStyle = NSAlertStyle.Warning,
                        Icon = NSImage.ImageNamed(NSImageName.StopProgress),
                        InformativeText = "Wrong Email id or License key. Please enter the correct details.",
                        MessageText = "Wrong Details"
                    };
                    al2.RunModal();
                }
            }
            catch (Exception ex)
            {
                // Exceptions such as an out-of-range hash code or a null Presentor are logged, and
                // the dialog stays open.
                string x = string.Format("{0} exception caught", ex);
                Log.WriteErrorLog(" " + x + " in ActivateLicDlg.Apply1");
            }
        }

        partial void OKButtonClick(NSObject sender)
        {
            // Presentor must already be assigned, or this call throws.
            Presentor.DismissViewController(this);
        }
    }
}
