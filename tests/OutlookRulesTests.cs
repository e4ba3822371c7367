/*
 * Checks how MyMailHanlder lists attachments from one mail or an explorer selection, and how
 * IsLinkedFolder decides from ConfigFileReader.FolderSuffix, using mails and folders added to the
 * Inbox of a session built from ApplicationClass. The tests change static ConfigFileReader
 * settings, so each instance saves them in its fields and Dispose puts them back. Because xUnit
 * builds a new instance for each test and disposes it afterwards, each test starts from the values
 * the one before found.
 */
using System;
using System.IO;
using System.Linq;
using Microsoft.Office.Interop.Outlook;
using pelveVioEMMCommon;
using teldeRa;
using Xunit;

namespace teldeRa.Tests
{
    /// <summary>Rules on Outlook items and folders: attachment listing, linked folders, locations.</summary>
    public class OutlookRulesTests : IDisposable
    {
        private readonly ApplicationClass m_app = new ApplicationClass("John Smith", "jsmith@work.example", "John Smith");
        private readonly string m_dir = Path.Combine(TestEnvironment.Folder, "attachments-" + Guid.NewGuid().ToString("N"));
        /// <summary>
        /// Saved before any test changes them; Dispose restores these three.
        /// </summary>
        private readonly int m_maxAttachments = ConfigFileReader.MaxAttachmentsToSave;
        private readonly int m_maxEmails = ConfigFileReader.MaxEMailsForSaveAttachments;
        private readonly string m_suffix = ConfigFileReader.FolderSuffix;

        public OutlookRulesTests()
        {
            TestEnvironment.Ensure();
            // Attachment sources go here, under TestEnvironment.Folder, unique per instance.
            Directory.CreateDirectory(m_dir);
        }

        public void Dispose()
        {
            // Without this, a limit such as 2 would carry into later tests reading the same static
            // settings.
            ConfigFileReader.MaxAttachmentsToSave = m_maxAttachments;
            ConfigFileReader.MaxEMailsForSaveAttachments = m_maxEmails;
            ConfigFileReader.FolderSuffix = m_suffix;
        }

        private MAPIFolder Inbox => m_app.Session.GetDefaultFolder(OlDefaultFolders.olFolderInbox);

        // A mail in the Inbox with one attachment per name (the same name may come twice).
        private MailItem Mail(params string[] names)
        {
            MailItem mail = Inbox.Items.Add(OlItemType.olMailItem);
            mail.Subject = "Mail " + Guid.NewGuid().ToString("N");
            foreach (string name in names)
            {
                // Each file gets its own GUID subfolder, so the same name twice never overwrites
                // the earlier file.
                string sub = Path.Combine(m_dir, Guid.NewGuid().ToString("N"));
                Directory.CreateDirectory(sub);
                File.WriteAllText(Path.Combine(sub, name), name);
                mail.Attachments.Add(Path.Combine(sub, name));
            }
            mail.Save();
            return mail;
        }

        [Fact]
        public void AttachmentListSkipsSecuredFilesAndNumbersDuplicateNames()
        {
            MailItem mail = Mail("report.pdf", "secret.nrl", "report.pdf", "locked.nxl", "notes.txt");
            MailHandler handler = MyMailHanlder.Create(mail);
            // Files ending .nrl and .nxl are dropped, and the second report.pdf becomes
            // report_1.pdf; the count and lookups follow the listed names.
            Assert.Equal(new[] { "report.pdf", "report_1.pdf", "notes.txt" }, handler.Attachments());
            Assert.Equal(3, handler.AttachmentsCount);
            Assert.NotNull(handler.GetMailItem("report_1.pdf"));
            Assert.Null(handler.GetMailItem("secret.nrl"));

            // A renamed duplicate may not take a name already listed, nor cost a later attachment.
            var names = MyMailHanlder.Create(Mail("ab.pdf", "ab_1.pdf", "ab.pdf", "z.txt")).Attachments();
            // Here the second ab.pdf cannot become ab_1.pdf, which is taken, yet all four
            // attachments must still be listed under distinct names.
            Assert.True(names.Distinct().Count() == 4 && names.Contains("z.txt"), "listed: " + string.Join(" | ", names));
        }

        [Fact]
        public void AttachmentListStopsAtTheAttachmentAndEmailLimits()
        {
            ConfigFileReader.MaxAttachmentsToSave = 2;
            Assert.Equal(new[] { "a.txt", "b.txt" }, MyMailHanlder.Create(Mail("a.txt", "b.txt", "c.txt")).Attachments());

            // Raised so the attachment limit cannot be what cuts the three-mail selection to two.
            ConfigFileReader.MaxAttachmentsToSave = 100;
            ConfigFileReader.MaxEMailsForSaveAttachments = 2;
            Explorer explorer = m_app.ActiveExplorer();
            foreach (string name in new[] { "m1.txt", "m2.txt", "m3.txt" })
                explorer.AddToSelection(Mail(name));
            // Three mails with one attachment each, limit 2: only the first two mails' files are
            // listed.
            Assert.Equal(new[] { "m1.txt", "m2.txt" }, MyMailHanlder.Create(explorer.Selection).Attachments());
        }

        [Fact]
        public void FolderIsLinkedWhenItsNameHasTheConfiguredSuffix()
        {
            Folder Named(string name) => (Folder)Inbox.Folders.Add(name);

            Assert.True(Named("Cases [Work]").IsLinkedFolder());
            Assert.True(Named("Letters[Work]").IsLinkedFolder());       // suffix compared without its spaces
            Assert.False(Named("Memos [work]").IsLinkedFolder());       // case matters
            Assert.False(Named("Notes").IsLinkedFolder());

            // The changed suffix replaces " [Work]", so only names ending in the new one count as
            // linked.
            ConfigFileReader.FolderSuffix = " [DMS]";                   // the server may change it
            Assert.True(Named("Drafts [DMS]").IsLinkedFolder());
            Assert.False(Named("Bills [Work]").IsLinkedFolder());
        }
    }
}
