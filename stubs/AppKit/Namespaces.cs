// Stand-in for Xamarin.Mac's namespaces that the program imports and never uses: AppKit and macOS
// don't run on this machine.
namespace ObjCRuntime { }
namespace CoreGraphics { }
namespace CoreImage { }
namespace CoreFoundation { }
namespace ImageIO { }
