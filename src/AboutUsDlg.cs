using System;
using AppKit;
using Foundation;

namespace EvernoteConverter
{
    public partial class AboutUsDlg : NSViewController
    {
        /// <summary>
        /// Backing store for Presentor; stays null until the presenting controller assigns it.
        /// </summary>
        NSViewController _presentor;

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
        public AboutUsDlg(IntPtr handle) : base(handle)
        {
        }

        #endregion

        /// <summary>
        /// Runs each time the view is about to show, so the labels reflect the product type held in
        /// Constants at that moment.
        /// </summary>
        public override void ViewWillAppear()
        {
            base.ViewWillAppear();

            // Any failure here, such as View.Window still being null, is swallowed, and the labels
            // keep their nib text.
            try
            {
                ProdNameLabelText.StringValue = Constants.PRODUCTNAMEFORIMAGE1;
                View.Window.StandardWindowButton(NSWindowButton.ZoomButton).Hidden = true;

                // The demo name is the default: strProdTypeG "2" selects the standard name, "3"
                // the pro name, and "1" or any other value keeps the demo name.
                String strAboutText = Constants.PRODUCTNAMEDEMO;
                if (Constants.strProdTypeG == "1")
                {
                    strAboutText = Constants.PRODUCTNAMEDEMO;
                }
                if (Constants.strProdTypeG == "2")
                {
                    strAboutText = Constants.STANDARD_PRODUCTNAME;
                }
                if (Constants.strProdTypeG == "3")
                {
                    strAboutText = Constants.PRO_PRODUCTNAME;
                }

                Text1.StringValue = strAboutText;
                Text2.StringValue = Constants.ABOUTUS_COPYRIGHT;
            }
            catch
            {
            }
        }

        public override void ViewWillDisappear()
        {
            base.ViewWillDisappear();
        }

        public override void AwakeFromNib()
        {
            base.AwakeFromNib();

            try
            {
                // Only mode 2 recolours the label; any other value keeps the nib colour, and an
                // exception from a missing outlet is ignored.
                if (Constants.iBKModeG == 2)
                {
                    ProdNameLabelText.TextColor = NSColor.White;
                }
            }
            catch
            {
            }
        }

        partial void AboutBoxURL1(NSObject sender)
        {
            try
            {
                // Exceptions are logged, not shown, and the dialog stays open; all three link
                // handlers log under the same tag, so only the exception text tells them apart.
                System.Diagnostics.Process.Start(Constants.WEBSITE);
            }
            catch (Exception ex)
            {
                string x = string.Format("{0} exception caught", ex);
                Log.WriteErrorLog(" " + x + " in AUD.001 func");
            }
        }

        partial void AboutBoxURL2(NSObject sender)
        {
            try
            {
                System.Diagnostics.Process.Start(Constants.SUPPORTURL);
            }
            catch (Exception ex)
            {
                string x = string.Format("{0} exception caught", ex);
                Log.WriteErrorLog(" " + x + " in AUD.001 func");
            }
        }

        partial void AboutBoxURL3(NSObject sender)
        {
            try
            {
                System.Diagnostics.Process.Start(Constants.BUYURL);
            }
            catch (Exception ex)
            {
                string x = string.Format("{0} exception caught", ex);
                Log.WriteErrorLog(" " + x + " in AUD.001 func");
            }
        }

        partial void OkButtonClick(NSObject sender)
        {
            // Presentor is used without a null check, so it must be assigned before this button
            // can be clicked.
            Presentor.DismissViewController(this);
        }
    }
}
