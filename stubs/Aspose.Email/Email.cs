// Stand-in for Aspose.Email, which is not served here: only the types and members that the
// program calls. EML and MHT files are read and EML written through MimeKit; MSG files are
// read through MsgReader and written through MsgKit. The PST store is in Pst.cs.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;

namespace Aspose.Email
{
    public class SaveOptions
    {
        SaveOptions(bool msg) { Msg = msg; }

        internal bool Msg { get; }

        public static SaveOptions DefaultEml => new SaveOptions(false);
        public static SaveOptions DefaultMsgUnicode => new SaveOptions(true);
    }

    public class Attachment
    {
        public Attachment(string fileName) : this(Path.GetFileName(fileName), File.ReadAllBytes(fileName)) { }

        internal Attachment(string name, byte[] data)
        {
            Name = name;
            Data = data;
        }

        internal string Name { get; }
        internal byte[] Data { get; }
    }

    public class MailAddress
    {
        /// <summary>Throws FormatException when the text is no e-mail address.</summary>
        public MailAddress(string address)
        {
            var parsed = new System.Net.Mail.MailAddress(address);
            Address = parsed.Address;
            DisplayName = parsed.DisplayName;
        }

        internal string Address { get; }
        internal string DisplayName { get; }

        public static implicit operator MailAddress(string address) => new MailAddress(address);

        public override string ToString() => Address;
    }

    public class MailMessage
    {
        public DateTime Date { get; set; } = DateTime.Now;
        public string Subject { get; set; } = "";
        public MailAddress From { get; set; }
        internal string Body { get; set; } = "";
        internal string HtmlBody { get; set; }
        internal string BodyRtf { get; set; }
        internal List<Attachment> Attachments { get; } = new List<Attachment>();

        /// <summary>Reads an MSG (MsgReader); any other file is read as EML or MHT (MimeKit).</summary>
        public static MailMessage Load(string fileName)
        {
            byte[] bytes = File.ReadAllBytes(fileName);
            if (Mapi.MapiMessage.IsMsg(bytes))
                return Mapi.MapiMessage.Load(fileName).ToMailMessage();
            var message = new MailMessage();
            MimeKit.MimeMessage mime = MimeKit.MimeMessage.Load(new MemoryStream(bytes));
            message.Subject = mime.Subject ?? "";
            message.Date = mime.Date.LocalDateTime;
            MimeKit.MailboxAddress from = mime.From.Mailboxes.FirstOrDefault();
            if (from != null && from.Address.Contains("@"))
                message.From = from.Address;
            message.HtmlBody = mime.HtmlBody;
            message.Body = mime.TextBody ?? (mime.HtmlBody != null ? Mapi.MapiMessage.HtmlToText(mime.HtmlBody) : "");
            foreach (MimeKit.MimePart part in mime.Attachments.OfType<MimeKit.MimePart>())
            {
                var data = new MemoryStream();
                part.Content.DecodeTo(data);
                message.Attachments.Add(new Attachment(part.FileName ?? "attachment", data.ToArray()));
            }
            return message;
        }

        public void AddAttachment(Attachment attachment) => Attachments.Add(attachment);

        public void Save(string fileName, SaveOptions options)
        {
            if (options.Msg)
            {
                Mapi.MapiMessage.FromMailMessage(this).Save(fileName);
                return;
            }
            var mime = new MimeKit.MimeMessage { Subject = Subject, Date = Date };
            if (From != null)
                mime.From.Add(new MimeKit.MailboxAddress(From.DisplayName, From.Address));
            var builder = new MimeKit.BodyBuilder { TextBody = Body, HtmlBody = HtmlBody };
            foreach (Attachment attachment in Attachments)
                builder.Attachments.Add(attachment.Name, attachment.Data);
            mime.Body = builder.ToMessageBody();
            mime.WriteTo(fileName);
        }
    }
}

namespace Aspose.Email.Mapi
{
    [Flags]
    public enum MapiMessageFlags { MSGFLAG_READ = 1, MSGFLAG_UNMODIFIED = 2, MSGFLAG_SUBMIT = 4, MSGFLAG_UNSENT = 8 }

    public class MapiMessage
    {
        string bodyRtf;

        // MsgReader reads RTF bodies in Windows code pages.
        static MapiMessage() => Encoding.RegisterProvider(CodePagesEncodingProvider.Instance);

        public string Subject { get; set; } = "";
        internal string Body { get; set; } = "";
        internal string BodyHtml { get; set; }
        internal string SenderEmailAddress { get; set; } = "";
        internal string SenderName { get; set; } = "";
        internal DateTime? ClientSubmitTime { get; set; }
        internal MapiMessageFlags Flags { get; private set; } = MapiMessageFlags.MSGFLAG_UNSENT;
        internal List<Attachment> Attachments { get; } = new List<Attachment>();

        /// <summary>The RTF body; setting it sets the plain text body from it too.</summary>
        public string BodyRtf
        {
            get => bodyRtf;
            set
            {
                bodyRtf = value;
                Body = RtfToText(value ?? "");
            }
        }

        internal static bool IsMsg(byte[] bytes) =>
            bytes.Length > 8 && bytes[0] == 0xD0 && bytes[1] == 0xCF && bytes[2] == 0x11 && bytes[3] == 0xE0;

        public static MapiMessage Load(string fileName)
        {
            using (var msg = new MsgReader.Outlook.Storage.Message(fileName, FileAccess.Read))
            {
                var message = new MapiMessage
                {
                    Subject = msg.Subject ?? "",
                    BodyHtml = msg.BodyHtml,
                    SenderEmailAddress = msg.Sender?.Email ?? "",
                    SenderName = msg.Sender?.DisplayName ?? "",
                    ClientSubmitTime = msg.SentOn?.LocalDateTime
                };
                if (!string.IsNullOrEmpty(msg.BodyRtf))
                    message.bodyRtf = msg.BodyRtf;
                message.Body = msg.BodyText ?? "";
                foreach (MsgReader.Outlook.Storage.Attachment attachment in msg.Attachments.OfType<MsgReader.Outlook.Storage.Attachment>())
                    message.Attachments.Add(new Attachment(attachment.FileName, attachment.Data));
                return message;
            }
        }

        public static MapiMessage FromMailMessage(MailMessage message)
        {
            var mapi = new MapiMessage
            {
                Subject = message.Subject,
                BodyHtml = message.HtmlBody,
                SenderEmailAddress = message.From?.Address ?? "",
                SenderName = message.From?.DisplayName ?? "",
                ClientSubmitTime = message.Date,
                Flags = 0
            };
            mapi.bodyRtf = message.BodyRtf;
            mapi.Body = message.Body;
            mapi.Attachments.AddRange(message.Attachments);
            return mapi;
        }

        internal MailMessage ToMailMessage()
        {
            var message = new MailMessage { Subject = Subject, Body = Body, HtmlBody = BodyHtml, BodyRtf = bodyRtf };
            if (SenderEmailAddress.Contains("@"))
                message.From = SenderEmailAddress;
            if (ClientSubmitTime.HasValue)
                message.Date = ClientSubmitTime.Value;
            message.Attachments.AddRange(Attachments);
            return message;
        }

        public void SetMessageFlags(MapiMessageFlags flags) => Flags = flags;

        /// <summary>Writes the message as an Outlook MSG file (MsgKit).</summary>
        public void Save(string fileName)
        {
            File.Delete(fileName);
            using (var stream = File.Create(fileName))
                Save(stream);
        }

        internal void Save(Stream stream)
        {
            bool draft = (Flags & (MapiMessageFlags.MSGFLAG_SUBMIT | MapiMessageFlags.MSGFLAG_UNSENT)) == MapiMessageFlags.MSGFLAG_UNSENT;
            using (var email = new MsgKit.Email(new MsgKit.Sender(SenderEmailAddress, SenderName), Subject, draft))
            {
                email.BodyText = Body;
                if (!string.IsNullOrEmpty(BodyHtml))
                    email.BodyHtml = BodyHtml;
                if (!string.IsNullOrEmpty(bodyRtf))
                    email.BodyRtf = bodyRtf;
                if (ClientSubmitTime.HasValue)
                    email.SentOn = ClientSubmitTime.Value.ToUniversalTime();
                foreach (Attachment attachment in Attachments)
                    email.Attachments.Add(new MemoryStream(attachment.Data), attachment.Name);
                email.Save(stream);
            }
        }

        internal static string HtmlToText(string html)
        {
            var doc = new HtmlAgilityPack.HtmlDocument();
            doc.LoadHtml(html);
            foreach (HtmlAgilityPack.HtmlNode node in doc.DocumentNode.SelectNodes("//script|//style|//head") ?? Enumerable.Empty<HtmlAgilityPack.HtmlNode>())
                node.Remove();
            string text = Regex.Replace(doc.DocumentNode.InnerHtml, @"<(br|/p|/div|/h\d|/li|/tr)[^>]*>", "\n", RegexOptions.IgnoreCase);
            text = System.Net.WebUtility.HtmlDecode(Regex.Replace(text, "<[^>]+>", ""));
            return string.Join("\n", text.Split('\n').Select(l => Regex.Replace(l, @"\s+", " ").Trim()).Where(l => l.Length > 0));
        }

        /// <summary>The text of an RTF document: control words dropped, \par as line breaks, the
        /// font and colour tables, pictures and other destinations left out.</summary>
        internal static string RtfToText(string rtf)
        {
            var text = new StringBuilder();
            var skip = new Stack<bool>();
            bool skipping = false;
            for (int i = 0; i < rtf.Length; i++)
            {
                char c = rtf[i];
                if (c == '{')
                {
                    skip.Push(skipping);
                    Match word = Regex.Match(rtf.Substring(i + 1, Math.Min(12, rtf.Length - i - 1)), @"^\\(\*|fonttbl|colortbl|stylesheet|pict|info|header|footer)");
                    if (word.Success)
                        skipping = true;
                }
                else if (c == '}')
                    skipping = skip.Count > 0 && skip.Pop();
                else if (c == '\\')
                {
                    Match control = Regex.Match(rtf.Substring(i), @"^\\([a-z]+)(-?\d+)? ?|^\\'([0-9a-fA-F]{2})|^\\(.)");
                    i += control.Length - 1;
                    if (skipping)
                        continue;
                    if (control.Groups[1].Value == "par" || control.Groups[1].Value == "line")
                        text.Append('\n');
                    else if (control.Groups[1].Value == "tab")
                        text.Append('\t');
                    else if (control.Groups[1].Value == "u")
                    {
                        text.Append((char)(short)int.Parse(control.Groups[2].Value));
                        if (i + 1 < rtf.Length && rtf[i + 1] == '?')
                            i++;
                    }
                    else if (control.Groups[3].Success)
                        text.Append(Encoding.Latin1.GetString(new[] { Convert.ToByte(control.Groups[3].Value, 16) }));
                    else if (control.Groups[4].Success)
                        text.Append(control.Groups[4].Value);
                }
                else if (!skipping && c != '\r' && c != '\n')
                    text.Append(c);
            }
            return text.ToString().Trim();
        }
    }
}
