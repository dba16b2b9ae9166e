using System;
using Aspose.Words.Loading;

namespace EvernoteConverter
{
    /// <summary>
    /// Asked about each resource of an HTML note before it is loaded. The notes are converted
    /// offline: a resource on the web is skipped, one on this machine is loaded.
    /// </summary>
    public class HTMLCallBack : IResourceLoadingCallback
    {
        public ResourceLoadingAction ResourceLoading(ResourceLoadingArgs args)
        {
            if (args.Uri.StartsWith("http:", StringComparison.OrdinalIgnoreCase) || args.Uri.StartsWith("https:", StringComparison.OrdinalIgnoreCase)
                || args.Uri.StartsWith("ftp:", StringComparison.OrdinalIgnoreCase))
            {
                return ResourceLoadingAction.Skip;
            }
            return ResourceLoadingAction.Default;
        }
    }
}
