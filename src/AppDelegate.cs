/*
 * An application delegate that overrides nothing, registered with the Objective-C runtime as
 * AppDelegate.
 */
using AppKit;
using Foundation;

namespace EvernoteConverter
{
    [Register("AppDelegate")]
    public class AppDelegate : NSApplicationDelegate
    {
    }
}
