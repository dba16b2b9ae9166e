namespace EvernoteConverter
{
	using System;
	using AppKit;
	using CoreGraphics;
	using Foundation;
	using ObjCRuntime;
	
	[Register("ActivateLicDlg")]
	public partial class ActivateLicDlg
	{
		[Outlet]
		AppKit.NSTextField EmailText { get; set; }

		[Outlet]
		AppKit.NSTextField LicText { get; set; }

		[Outlet]
		AppKit.NSTextField ProdNameLabelText { get; set; }

		[Action("ApplyButtonClick:")]
		partial void ApplyButtonClick(Foundation.NSObject sender);

		[Action("OKButtonClick:")]
		partial void OKButtonClick(Foundation.NSObject sender);

		void ReleaseDesignerOutlets()
		{
			if (EmailText != null) {
				EmailText.Dispose();
				EmailText = null;
			}
			if (LicText != null) {
				LicText.Dispose();
				LicText = null;
			}
			if (ProdNameLabelText != null) {
				ProdNameLabelText.Dispose();
				ProdNameLabelText = null;
			}
		}
	}
}
