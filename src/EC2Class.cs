/*
 * Holds the application's shared settings as public static fields on Constants: display names,
 * link targets, the config folder and file names, the hash code and key used by the licence code,
 * and the global product-type and background-mode flags that the dialogs read. ContactsClass is a
 * plain record of string properties for one contact entry.
 */
using System;
using AppKit;

namespace EvernoteConverter
{
    /// <summary>
    /// None of the fields is readonly, so any code can change them at run time; the dialogs read
    /// strProdTypeG and iBKModeG each time they set up.
    /// </summary>
    public class Constants
    {
        public Constants()
        {
        }

        public static string PRODUCTNAME = "TalsaTix Evernote Converter v25.12.1";
        public static string PRODUCTNAMEDEMO = "TalsaTix Evernote Converter v25.12.1 (Demo)";
        public static string PRODUCTNAMEDIR = "EvernoteConverter";
        public static string PRODUCTNAMEFORIMAGE1 = "TalsaTix Evernote Converter";
        public static string PRODUCTNAMEFORIMAGE2 = "CONVERTS enex AND html FILES";
        public static string FILEEXT = "enex";
        public static string CONFIGFILE = "Config.plist";
        public static string WEBSITE = "https://www.talsatix.com";
        public static string HELPURL = "https://www.talsatix.com/evernote/converter/";
        public static string SUPPORTURL = "https://www.talsatix.com/support.html";
        public static string BUYURL = "https://www.talsatix.com/evernote/converter/";
        public static string ABOUTUS_VERSION = "TalsaTix Evernote Converter Version 25.12.1";
        public static string ABOUTUS_COPYRIGHT = "Copyright (C) 2025 TalsaTix";
        public static string ABOUTUS_TEXT3 = "";
        public static string SECURITY_KEY = "EvernoteConverter";
        /// <summary>
        /// Converted to a character and XORed with each email character when the expected licence
        /// key is computed, so changing it changes the key for every email.
        /// </summary>
        public static int HASHCODE1 = 865;
        public static string STANDARD_PRODUCTNAME = "TalsaTix Evernote Converter v25.12.1";
        public static string PRO_PRODUCTNAME = "TalsaTix Evernote Converter v25.12.1 (PRO)";
        /// <summary>
        /// Passed to Security.Encrypt and Security.Decrypt for every config line the activation
        /// dialog writes or reads.
        /// </summary>
        public static string ENC_DEC_KEY = "EvernoteConverter";
        /// <summary>
        /// The About dialog shows the standard name for "2", the pro name for "3", and the demo
        /// name for "1" or any other value.
        /// </summary>
        public static string strProdTypeG = "1";
        /// <summary>
        /// The value 2 makes the product-name labels white; any other value leaves the nib colours.
        /// </summary>
        public static int iBKModeG = 1;
        public static int iECCheck = 1;
    }

    /// <summary>
    /// Every property is an unvalidated string, SNo included, and each defaults to null until it is
    /// set.
    /// </summary>
    public class ContactsClass
    {
        public ContactsClass()
        {
        }

        public string SNo { get; set; }
        public string FullName { get; set; }
        public string Company { get; set; }
        public string Email { get; set; }
        public string JobTitle { get; set; }
        public string WebPageAddress { get; set; }
        public string BusinessAddress { get; set; }
        public string BusinessPhoneNo { get; set; }
        public string HomePhoneNo { get; set; }
        public string BusinessFaxNo { get; set; }
        public string MobilePhoneNo { get; set; }
        public string HomeAddress { get; set; }
    }
}
