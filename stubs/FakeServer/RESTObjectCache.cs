// Stand-in for the maker's e-mail-management common library (pelveVioEMMCommon): client-side cache of server folders.
using System;
using System.Collections.Generic;
using daldaTia.IWInterfaces;
using daldaTia.iwObjects;

namespace pelveVioEMMCommon
{
    public class RESTObjectCache
    {
        private readonly object m_lock = new object();
        private readonly Dictionary<string, IWFolder> m_folders = new Dictionary<string, IWFolder>(StringComparer.OrdinalIgnoreCase);

        public bool TryGetCached(string id, out IWFolder folder)
        {
            folder = null;
            if (string.IsNullOrEmpty(id)) return false;
            lock (m_lock) return m_folders.TryGetValue(id, out folder);
        }

        public void GetFolder(IiClientV2 client, string id, out IWFolder folder)
        {
            if (TryGetCached(id, out folder)) return;
            folder = null;
            if (client == null || string.IsNullOrEmpty(id)) return;
            string error = string.Empty;
            if (client.GetFolder(new WObject(null, id), out folder, ref error) == 0 && folder != null)
            {
                AddFolder(id, folder);
            }
        }

        public void GetWorkspace(IiClientV2 client, string id, out IWFolder workspace)
        {
            workspace = null;
            IWFolder cached;
            if (TryGetCached(id, out cached) && cached is IWWorkspace)
            {
                workspace = cached;
                return;
            }
            if (client == null || string.IsNullOrEmpty(id)) return;
            string error = string.Empty;
            IWWorkspace ws;
            if (client.GetWorkspace(new WObject(null, id), out ws, ref error) == 0 && ws != null)
            {
                AddFolder(ws.ID, ws);
                workspace = ws;
            }
        }

        public int GetFolderPath(IiClientV2 client, IWObject folder, out string path, out IWWorkspace workspace)
        {
            path = null;
            workspace = null;
            if (client == null || folder == null) return -1;
            string error = string.Empty;
            client.GetFolderPath(folder, out path, ref error);
            if (path == null) return client.LastHttpStatusCode == 0 ? -1 : client.LastHttpStatusCode;
            int rc = client.GetWorkspace(folder, out workspace, ref error);
            if (workspace != null) AddFolder(workspace.ID, workspace);
            return rc;
        }

        public void AddFolder(string id, IWFolder folder)
        {
            if (string.IsNullOrEmpty(id) || folder == null) return;
            lock (m_lock) m_folders[id] = folder;
        }

        public void AddFolders(IWObjects objects)
        {
            if (objects == null) return;
            foreach (var o in objects)
            {
                var folder = o as IWFolder;
                if (folder != null) AddFolder(folder.ID, folder);
            }
        }

        // Nothing reads client/matters back from the cache.
        public void AddClientMatter(string id, IWProfile profile)
        {
        }

        public void AddClientMatter(IWWorkspace workspace)
        {
            if (workspace == null) return;
            AddFolder(workspace.ID, workspace);
            AddClientMatter(workspace.ID, workspace.GetProfile());
        }
    }
}
