// Stand-in for the maker's command library (daldaTia.iwCommands): logout, insert-document, online-object and Graph commands.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using daldaTia.IWInterfaces;
using daldaTia.iwObjects;
using FakeServer;
using pelveVioEMMCommon;

namespace daldaTia.iwCommands
{
    public static class ResourceInitializer
    {
        public static CultureInfo Culture { get; private set; }

        public static void InitializeLocale()
        {
            Culture = CultureInfo.CurrentUICulture;
        }
    }

    public class WLogoutCmd
    {
        public void Execute()
        {
            ConnectionMgr.Logout();
        }
    }

    public class WInsertDocumentCmd : IWCommand
    {
        public const string DocumentIdsItem = "daldaTia.DocumentIDs";

        private IWContextItems m_context;

        public string MenuText => "Insert document";
        public string Screentip => "Insert a document from the server";

        public void Initialize(IWContextItems contextItems)
        {
            m_context = contextItems;
        }

        private static bool Flag(IWContextItems context, string name)
        {
            object v = context?.ObjectByName(name);
            return v is bool ? (bool)v : string.Equals(v?.ToString(), "true", StringComparison.OrdinalIgnoreCase);
        }

        private IEnumerable<string> ChosenIds()
        {
            object ids = m_context?.ObjectByName(DocumentIdsItem);
            if (ids is string) return ((string)ids).Split(new[] { ',', ';' }, StringSplitOptions.RemoveEmptyEntries).Select(s => s.Trim());
            if (ids is IEnumerable<string>) return (IEnumerable<string>)ids;
            object hWnd = m_context?.ObjectByName("ActiveWindowHWnd");
            return InsertDocumentDialog.ChooseDocuments(hWnd is IntPtr ? (IntPtr)hWnd : IntPtr.Zero);
        }

        public void Execute()
        {
            dynamic item = m_context?.ObjectByName("CurrentItem");
            if (item == null) return;
            var server = ConnectionMgr.CurrentServer;
            if (server == null || !ConnectionMgr.SnapConnectToServer(server, true)) return;

            bool linksOnly = Flag(m_context, "daldaTia.Emm_Config.InsertLinkAsAttachmentOnly");
            bool secureSend = Flag(m_context, "IsSecureSendEnabled");
            long largeLimit;
            long.TryParse(ServerStore.Instance.GetSetting("share.largeFileBytes") ?? string.Empty, out largeLimit);
            var largeFiles = new List<string>();

            foreach (string id in ChosenIds().ToList())
            {
                var doc = ServerStore.Instance.GetDocument(id);
                if (doc == null) continue;
                if (secureSend && !linksOnly && doc.Size > largeLimit)
                {
                    // Shared instead of attached: the add-in puts the share link into the message.
                    largeFiles.Add(new Uri(new Uri(ServerStore.Instance.GetSetting("im.share.baseUrl")), "/s/" + doc.Id).ToString());
                    continue;
                }
                string tempFolder = Path.Combine(Path.GetTempPath(), "InsertDocument", Guid.NewGuid().ToString("N"));
                Directory.CreateDirectory(tempFolder);
                string safeName = string.Join("_", (doc.Name ?? doc.Id).Split(Path.GetInvalidFileNameChars()));
                string file;
                if (linksOnly)
                {
                    file = Path.Combine(tempFolder, safeName + ".nrl");
                    File.WriteAllText(file, server.RestHostUrl + "/work/link/d/" + doc.Id + Environment.NewLine);
                }
                else
                {
                    file = Path.Combine(tempFolder, safeName + (string.IsNullOrEmpty(doc.Extension) || safeName.EndsWith("." + doc.Extension, StringComparison.OrdinalIgnoreCase) ? string.Empty : "." + doc.Extension));
                    string stored = ServerStore.Instance.GetDocumentFile(doc);
                    if (stored == null || !File.Exists(stored)) continue;
                    File.Copy(stored, file, true);
                }
                item.Attachments.Add(file);
            }
            if (secureSend)
            {
                m_context.Add("AttachLargeFiles", largeFiles.ToArray());
            }
        }
    }

    public class WRequestOnlineObjectsCmd
    {
        public IWEnumBrowseObjectType BrowseObjectType { get; set; }
        public IWObject SelectedDoc { get; set; }
        public IWDaldaTiaServer daldaTiaServer { get; set; }
        public WContextItems ContextItems { get; set; }
        public IWObjects ReturnedObjects { get; set; }

        public void Execute()
        {
            var result = new WObjects();
            var server = daldaTiaServer ?? ConnectionMgr.CurrentServer;
            if (server != null && ConnectionMgr.SnapConnectToServer(server, true))
            {
                var wanted = SelectedDoc ?? ContextItems?.OfType<IWContextItem>().Select(i => i.Object).OfType<IWObject>().FirstOrDefault();
                if (wanted != null)
                {
                    IWObject found = null;
                    if (BrowseObjectType == IWEnumBrowseObjectType.BE_DOCUMENT)
                    {
                        var d = ServerStore.Instance.GetDocument(wanted.ID);
                        found = d == null ? null : (IWObject)new WDocument(d);
                    }
                    else
                    {
                        found = WObjectFactory.FromStore(ServerStore.Instance.GetFolder(wanted.Database, wanted.ID));
                    }
                    if (found != null) result.AddItem(found);
                }
            }
            ReturnedObjects = result;
        }
    }

    public class WOutlookGraphConnectorCmd : IWCommand
    {
        private IWContextItems m_context;

        public string MenuText => "Graph connector";
        public string Screentip => "Connect to the mailbox through Graph";

        public void Initialize(IWContextItems contextItems)
        {
            m_context = contextItems;
        }

        public void Execute()
        {
            if (m_context == null) return;
            string entryId = m_context.ObjectByName("daldaTia.MAPIEntryID")?.ToString();
            string token = ConnectionMgr.GetToken();
            if (!string.IsNullOrEmpty(entryId) && !string.IsNullOrEmpty(token))
            {
                string graphId = entryId.TrimEnd('=').Replace('+', '-').Replace('/', '_');
                m_context.Add("daldaTia.MailGraphID", graphId);
            }
            m_context.Add("daldaTia.GraphAuthToken", token);
        }
    }
}
