// Stand-in for the maker's e-mail-management common library (pelveVioEMMCommon): reads the fields of an Outlook item that filing and suggestions use.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using Microsoft.Office.Interop.Outlook;

namespace pelveVioEMMCommon
{
    internal class MailFields
    {
        private const string SearchKeyProperty = "http://schemas.microsoft.com/mapi/proptag/0x300B0102";
        private static readonly Regex s_prefix = new Regex(@"^\s*(re|fw|fwd|aw|wg)\s*:\s*", RegexOptions.IgnoreCase);

        public object Item { get; private set; }
        public string Subject { get; private set; } = string.Empty;
        public string From { get; private set; } = string.Empty;
        public string To { get; private set; } = string.Empty;
        public string Cc { get; private set; } = string.Empty;
        public List<string> Recipients { get; } = new List<string>();
        public string ConversationIndex { get; private set; } = string.Empty;
        public string EntryID { get; private set; } = string.Empty;
        public string StoreID { get; private set; } = string.Empty;
        public string SearchKey { get; private set; } = string.Empty;
        public string MessageClass { get; private set; } = string.Empty;
        public string Body { get; private set; } = string.Empty;
        public bool Sent { get; private set; }
        public DateTime SentOn { get; private set; }
        public DateTime ReceivedTime { get; private set; }

        public List<string> Actors
        {
            get
            {
                var actors = new List<string>();
                if (!string.IsNullOrEmpty(From))
                {
                    actors.Add(NormalizeAddress(From));
                }
                actors.AddRange(Recipients.Select(NormalizeAddress));
                return actors.Where(a => a.Length > 0).Distinct().ToList();
            }
        }

        public static MailFields Read(object item)
        {
            var fields = new MailFields { Item = item };
            if (item is MailItem mail)
            {
                fields.Subject = mail.Subject ?? string.Empty;
                fields.From = mail.SenderEmailAddress ?? string.Empty;
                fields.To = mail.To ?? string.Empty;
                fields.Cc = mail.CC ?? string.Empty;
                fields.ConversationIndex = mail.ConversationIndex ?? string.Empty;
                fields.EntryID = mail.EntryID ?? string.Empty;
                fields.MessageClass = mail.MessageClass ?? string.Empty;
                fields.Body = mail.Body ?? string.Empty;
                fields.Sent = mail.Sent;
                fields.SentOn = mail.SentOn;
                fields.ReceivedTime = mail.ReceivedTime;
                Recipients recipients = mail.Recipients;
                for (int i = 1; recipients != null && i <= recipients.Count; i++)
                {
                    fields.Recipients.Add(recipients[i].Address ?? string.Empty);
                }
                fields.StoreID = (mail.Parent as MAPIFolder)?.StoreID ?? string.Empty;
                fields.SearchKey = ReadSearchKey(mail.PropertyAccessor);
            }
            else if (item != null)
            {
                dynamic d = item;
                fields.Subject = Try(() => (string)d.Subject) ?? string.Empty;
                fields.From = Try(() => (string)d.SenderEmailAddress) ?? string.Empty;
                fields.To = Try(() => (string)d.To) ?? string.Empty;
                fields.Cc = Try(() => (string)d.CC) ?? string.Empty;
                fields.ConversationIndex = Try(() => (string)d.ConversationIndex) ?? string.Empty;
                fields.EntryID = Try(() => (string)d.EntryID) ?? string.Empty;
                fields.MessageClass = Try(() => (string)d.MessageClass) ?? string.Empty;
                fields.Body = Try(() => (string)d.Body) ?? string.Empty;
                fields.Sent = Try(() => (bool?)d.Sent) ?? false;
                fields.SentOn = Try(() => (DateTime?)d.SentOn) ?? DateTime.MinValue;
                fields.ReceivedTime = Try(() => (DateTime?)d.ReceivedTime) ?? DateTime.MinValue;
                fields.StoreID = Try(() => (string)((MAPIFolder)d.Parent).StoreID) ?? string.Empty;
                int count = Try(() => (int?)d.Recipients.Count) ?? 0;
                for (int i = 1; i <= count; i++)
                {
                    int index = i;
                    fields.Recipients.Add(Try(() => (string)d.Recipients[index].Address) ?? string.Empty);
                }
                fields.SearchKey = ReadSearchKey(Try(() => (PropertyAccessor)d.PropertyAccessor));
            }
            return fields;
        }

        public static string NormalizeSubject(string subject)
        {
            string s = subject ?? string.Empty;
            string previous;
            do
            {
                previous = s;
                s = s_prefix.Replace(s, string.Empty);
            }
            while (s != previous);
            return Regex.Replace(s, @"\s+", " ").Trim().ToLowerInvariant();
        }

        public static string ConversationKey(string conversationIndex)
        {
            string s = (conversationIndex ?? string.Empty).Trim().ToLowerInvariant();
            return s.Length > 44 ? s.Substring(0, 44) : s;
        }

        public static string NormalizeAddress(string address)
        {
            return (address ?? string.Empty).Trim().Trim('<', '>', '"', '\'').ToLowerInvariant();
        }

        public static List<string> ParseActors(object actors)
        {
            string text = actors as string ?? Convert.ToString(actors) ?? string.Empty;
            return text.Split(new[] { ';', ',' }, StringSplitOptions.RemoveEmptyEntries)
                .Select(NormalizeAddress).Where(a => a.Length > 0).Distinct().ToList();
        }

        private static string ReadSearchKey(PropertyAccessor accessor)
        {
            object value = Try(() => accessor?.GetProperty(SearchKeyProperty));
            if (value is byte[] bytes)
            {
                return BitConverter.ToString(bytes).Replace("-", string.Empty);
            }
            return value as string ?? string.Empty;
        }

        private static T Try<T>(Func<T> read)
        {
            try
            {
                return read();
            }
            catch (System.Exception)
            {
                return default(T);
            }
        }
    }
}
