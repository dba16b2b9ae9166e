using System;
using Aspose.Words.Loading;

namespace EvernoteConverter
{
    /// <summary>
    /// Asked about each resource of an HTML note before it is loaded. Resources are loaded as they
    /// are; one that is missing on disk is skipped, so a broken link does not stop the note.
    /// </summary>
    public class HTMLCallBack : IResourceLoadingCallback
    {
        public ResourceLoadingAction ResourceLoading(ResourceLoadingArgs args)
        {
            if (args.OriginalUri.StartsWith("file:", StringComparison.OrdinalIgnoreCase) || args.OriginalUri.StartsWith("/", StringComparison.Ordinal))
            {
                string strPath = args.OriginalUri.StartsWith("file:", StringComparison.OrdinalIgnoreCase) ? new Uri(args.OriginalUri).LocalPath : args.OriginalUri;
                if (!System.IO.File.Exists(strPath))
                {
                    return ResourceLoadingAction.Skip;
                }
            }
            return ResourceLoadingAction.Default;
        }
    }
}
