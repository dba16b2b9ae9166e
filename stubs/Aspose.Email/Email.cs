// Stand-in for Aspose.Email, which is not served here: only the types and members that the
// program calls. Their work is the issue "Aspose.Email replacement and the PST stand-in: PST, MSG
// and EML export"; until then they throw NotSupportedException naming it.
using System;

namespace Aspose.Email
{
    internal static class Pending
    {
        public static NotSupportedException Error() =>
            new NotSupportedException("Not written yet: the issue \"Aspose.Email replacement and the PST stand-in: PST, MSG and EML export\"");
    }

    public class SaveOptions
    {
        public static SaveOptions DefaultEml => throw Pending.Error();
        public static SaveOptions DefaultMsgUnicode => throw Pending.Error();
    }

    public class Attachment
    {
        public Attachment(string fileName) => throw Pending.Error();
    }

    public class MailAddress
    {
        public static implicit operator MailAddress(string address) => throw Pending.Error();
    }

    public class MailMessage
    {
        public static MailMessage Load(string fileName) => throw Pending.Error();

        public DateTime Date { get; set; }
        public string Subject { get; set; }
        public MailAddress From { get; set; }

        public void AddAttachment(Attachment attachment) => throw Pending.Error();
        public void Save(string fileName, SaveOptions options) => throw Pending.Error();
    }
}

namespace Aspose.Email.Mapi
{
    public enum MapiMessageFlags { MSGFLAG_SUBMIT = 4 }

    public class MapiMessage
    {
        public static MapiMessage Load(string fileName) => throw Pending.Error();
        public static MapiMessage FromMailMessage(MailMessage message) => throw Pending.Error();

        public string BodyRtf { get; set; }
        public string Subject { get; set; }

        public void SetMessageFlags(MapiMessageFlags flags) => throw Pending.Error();
        public void Save(string fileName) => throw Pending.Error();
    }
}

namespace Aspose.Email.Storage.Pst
{
    using Aspose.Email.Mapi;

    public enum FileFormatVersion { Unicode }

    public class PersonalStorage
    {
        public static PersonalStorage Create(string path, FileFormatVersion version) => throw Pending.Error();

        public FolderInfo RootFolder => throw Pending.Error();
        public MessageStore Store => throw Pending.Error();
    }

    public class MessageStore
    {
        public void ChangeDisplayName(string displayName) => throw Pending.Error();
    }

    public class FolderInfo
    {
        public FolderInfo GetSubFolder(string name, bool ignoreCase) => throw Pending.Error();
        public FolderInfo AddSubFolder(string name) => throw Pending.Error();
        public void AddMessage(MapiMessage message) => throw Pending.Error();
    }
}
