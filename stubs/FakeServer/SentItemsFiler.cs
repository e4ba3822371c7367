// Stand-in for the document-management server: its sent-items filer, which files the user's sent mail that carries a folder address or the add-in's sent-items filing mark.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Interop.IMANMAPI;
using Microsoft.Office.Interop.Outlook;

namespace FakeServer
{
    internal static class SentItemsFiler
    {
        private const string PublicStrings = "http://schemas.microsoft.com/mapi/string/{00020329-0000-0000-C000-000000000046}/";
        private const string InternetHeaders = "http://schemas.microsoft.com/mapi/string/{00020386-0000-0000-C000-000000000046}/";
        private const string FiledClass = "IPM.Note.WorkSite.Ems.Filed";
        private const string ErrorClass = "IPM.Note.WorkSite.Ems.Error";

        // Reads the mailbox of the running Outlook: Sent Items, and Deleted Items, where a sent copy
        // goes when the user asked for it to be deleted after filing.
        public static void Run()
        {
            NameSpace session = NameSpaceClass.Current;
            if (session == null)
            {
                return;
            }
            foreach (OlDefaultFolders kind in new[] { OlDefaultFolders.olFolderSentMail, OlDefaultFolders.olFolderDeletedItems })
            {
                foreach (MailItem mail in session.GetDefaultFolder(kind).Items.OfType<MailItem>().ToList())
                {
                    FileMail(mail);
                }
            }
        }

        // A mail not filed yet (or failed and marked for retry by the add-in) is filed into each
        // folder it is addressed to and each folder its filing mark names.
        private static void FileMail(MailItem mail)
        {
            PropertyAccessor props = mail.PropertyAccessor;
            string messageClass = mail.MessageClass ?? string.Empty;
            if (messageClass.StartsWith(FiledClass, StringComparison.OrdinalIgnoreCase)
                || (messageClass.StartsWith(ErrorClass, StringComparison.OrdinalIgnoreCase) && !IsTrue(Read(props, PublicStrings + "RetryFiling"))))
            {
                return;
            }
            bool isPrivate = IsTrue(Read(props, PublicStrings + "FileAsPrivate"));
            var folders = new List<string>();
            for (int i = 1; i <= mail.Recipients.Count; i++)
            {
                folders.Add(FolderOfAddress(mail.Recipients[i].Address, ref isPrivate));
            }
            if (IsTrue(Read(props, PublicStrings + "ProcessSentFiler")))
            {
                string marked = Read(props, InternetHeaders + "daldaTia.SendAndFile.FilingLocations") ?? Read(props, PublicStrings + "FilingLocation");
                folders.AddRange((marked ?? string.Empty).Split(';', ','));
            }
            folders = folders.Where(f => !string.IsNullOrWhiteSpace(f)).Select(f => f.Trim()).Distinct(StringComparer.OrdinalIgnoreCase).ToList();
            if (folders.Count == 0)
            {
                return;
            }

            ServerStore store = ServerStore.Instance;
            var attributes = new Dictionary<string, string>
            {
                { "EmailFrom", mail.SenderEmailAddress },
                { "EmailTo", mail.To },
                { "EmailCc", mail.CC },
                { "EmailSubject", mail.Subject },
                { "EmailSentDate", mail.SentOn.ToString("o") },
                { "FileAsPrivate", isPrivate.ToString() }
            };
            var documents = new List<StoreDocument>();
            var errors = new List<string>();
            string file = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".msg");
            mail.SaveAs(file, OlSaveAsType.olMSG);
            foreach (string folder in folders)
            {
                if (store.GetFolder(folder) == null)
                {
                    errors.Add(folder + ": the folder was not found.");
                    continue;
                }
                documents.Add(store.AddDocument(folder, file, mail.Subject, null, null, mail.Subject, attributes));
            }
            File.Delete(file);

            // The mail in the mailbox shows the outcome, as the add-in reads it.
            var message = new MAPIExMessage { MAPIOBJECT = mail.MAPIOBJECT };
            message.MessageClass = errors.Count == 0 ? FiledClass : ErrorClass;
            message.FilingStatusCode = errors.Count == 0 ? 0 : 1;
            message.FilingStatus = errors.Count == 0 ? null : string.Join(" ", errors);
            message.SetCustomProp("RetryFiling", PropertySetId.MAPIEXCustomPropPS_Public_Strings, null);
            if (documents.Count > 0)
            {
                message.FilingDocumentID = documents[0].Id;
                message.FilingFolder = store.GetFolderPath(documents[0].FolderId);
                message.FilingLocations = string.Join(",", documents.Select(d => d.FolderId));
                message.FilingDate = DateTime.Now;
            }
            message.SaveChanges();
        }

        // The folder of a folder address: a folder's own address, or
        // "<database>-<folder number>[-p]@<the server's e-mail domain>" ("-p": file as private).
        private static string FolderOfAddress(string address, ref bool isPrivate)
        {
            ServerStore store = ServerStore.Instance;
            StoreFolder folder = store.FindFolderByEmail(address);
            if (folder != null)
            {
                return folder.Id;
            }
            string domain = store.GetSetting("im.email.domain") ?? store.GetSetting("Email Domain");
            int at = address?.LastIndexOf('@') ?? -1;
            if (string.IsNullOrEmpty(domain) || at <= 0 || !string.Equals(address.Substring(at + 1), domain, StringComparison.OrdinalIgnoreCase))
            {
                return null;
            }
            string local = address.Substring(0, at);
            if (local.EndsWith("-p", StringComparison.OrdinalIgnoreCase))
            {
                isPrivate = true;
                local = local.Substring(0, local.Length - 2);
            }
            int dash = local.LastIndexOf('-');
            return dash > 0 ? store.GetFolder(local.Substring(0, dash), local.Substring(dash + 1))?.Id : null;
        }

        private static string Read(PropertyAccessor props, string name)
        {
            try
            {
                return Convert.ToString(props.GetProperty(name));
            }
            catch (System.Runtime.InteropServices.COMException)
            {
                return null;
            }
        }

        private static bool IsTrue(string value)
        {
            return string.Equals(value, "TRUE", StringComparison.OrdinalIgnoreCase);
        }
    }
}
