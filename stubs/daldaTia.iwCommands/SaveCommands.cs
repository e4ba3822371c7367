// Stand-in for the maker's command library (daldaTia.iwCommands): import, document-import, file-save, remove-smart-tag and save-as-version commands, on the document server stand-in.
using System;
using System.IO;
using System.Linq;
using daldaTia.IWInterfaces;
using daldaTia.iwObjects;
using FakeServer;
using pelveVioEMMCommon;

namespace daldaTia.iwCommands
{
    /// <summary>
    /// Imports the local file (LocalFileFullName) into DestinationObject as a new document and puts
    /// the document into the context as "daldaTia.NewDocument". The file-save command first asks
    /// for the destination, as the real save dialog does.
    /// </summary>
    public class WImportCmd : IWCommand
    {
        protected IWContextItems m_context;

        public virtual string MenuText => "Import";
        public virtual string Screentip => "Import a file into a server folder";

        public void Initialize(IWContextItems contextItems)
        {
            m_context = contextItems;
        }

        public virtual void Execute()
        {
            string file = m_context?.ObjectByName(CONSTANTS.LocalFileFullName) as string;
            var destination = m_context?.ObjectByName("DestinationObject") as IWFolder;
            if (string.IsNullOrEmpty(file) || !File.Exists(file) || destination == null)
                return;
            if (!ConnectionMgr.SnapConnect(destination.ID, true))
                return;
            StoreDocument doc = ServerStore.Instance.AddDocument(destination.ID, file, Path.GetFileNameWithoutExtension(file),
                m_context.ObjectByName("daldaTia.Import.DocClass")?.ToString(), null,
                m_context.ObjectByName("daldaTia.Import.DocDescription")?.ToString());
            m_context.Add("daldaTia.NewDocument", new WDocument(doc));
        }
    }

    public class WDocImportCmd : WImportCmd
    {
        public override string MenuText => "Import document";
    }

    public class WFileSaveCmd : WImportCmd
    {
        public override string MenuText => "Save to server";

        public override void Execute()
        {
            if (m_context == null)
                return;
            IWFolder folder = new CBrowseFolder(m_context.ObjectByName("ActiveWindowHWnd") is IntPtr h ? h : IntPtr.Zero).BrowseLocations("getfolder", false, true);
            if (folder == null)
                return;
            m_context.Add("DestinationObject", folder);
            base.Execute();
        }
    }

    /// <summary>
    /// Strips the server's document ids from a local copy. The stand-in server writes none into
    /// its files, so there is nothing to strip.
    /// </summary>
    public class WRemoveSmartDocumentTagCmd : IWCommand
    {
        public string MenuText => "Remove smart document tag";
        public string Screentip => MenuText;

        public void Initialize(IWContextItems contextItems)
        {
        }

        public void Execute()
        {
        }
    }

    /// <summary>
    /// Saves FileFullName as a new version of a server document: in the folder the user browses
    /// to, the latest document named like the attachment.
    /// </summary>
    public class WSaveAttAsVersionCmd : IWCommand, IWSaveAttAsVersionCmd
    {
        private IWContextItems m_context;

        public string FileFullName { get; set; }
        public string MenuText => "Save as new version";
        public string Screentip => "Save the attachment as a new version of a server document";

        public void Initialize(IWContextItems contextItems)
        {
            m_context = contextItems;
        }

        public void Execute()
        {
            if (string.IsNullOrEmpty(FileFullName) || !File.Exists(FileFullName))
                return;
            WFolder folder = new CBrowseFolder(IntPtr.Zero).BrowseLocations("getfolder", false, true);
            string name = Path.GetFileNameWithoutExtension(m_context?.ObjectByName("daldaTia.Email.AttachmentName") as string ?? string.Empty);
            string id = folder == null ? null : ServerStore.Instance.GetDocuments(folder.ID).Where(d => string.Equals(d.Name, name, StringComparison.OrdinalIgnoreCase))
                .OrderByDescending(d => d.Modified).FirstOrDefault()?.Id;
            if (id != null && ConnectionMgr.SnapConnect(id, true))
                ServerStore.Instance.AddVersion(id, FileFullName);
        }
    }
}
