/*
 * Captures a filing location as a fixed snapshot of profile, folder name, ID, workspace name and
 * database, built from a parsed Hashtable, a TagItems record or a live folder. Each constructor
 * wraps the source profile in a new WFilingProfile, so later reads never go back to the source.
 */
using daldaTia.iwObjects;

namespace teldeRa
{
    public class WFilingLocation : daldaTia.Work.Tools.IWFilingLocation
    {
        private readonly daldaTia.Work.Tools.IWFilingProfile m_oProfile;
        private readonly string m_sFolderName;
        private readonly string m_sID;
        private readonly string m_sWorkspaceName;
        private readonly string m_sDatabase;

        public WFilingLocation(System.Collections.Hashtable ht)
        {
            pelveVioEMMCommon.HashTableParser parser = new pelveVioEMMCommon.HashTableParser(ht);

            // A null parser.Profile gives an empty WFilingProfile rather than an exception.
            m_oProfile = new WFilingProfile(parser.Profile);
            m_sFolderName = parser.FolderName;
            m_sDatabase = parser.Database;
            m_sWorkspaceName = parser.WorkspaceName;
            // Hashtable rows carry the moniker as their ID, while TagItems use ObjID and folders
            // use folder.ID.
            m_sID = parser.Moniker;
        }

        public WFilingLocation(pelveVioEMMCommon.TagItems tagItems)
        {
            m_oProfile = new WFilingProfile(tagItems.Profile);
            m_sFolderName = tagItems.FolderName;
            m_sDatabase = tagItems.Database;
            m_sWorkspaceName = tagItems.WorkspaceName;
            m_sID = tagItems.ObjID;
        }

        public WFilingLocation(daldaTia.IWInterfaces.IWFolder folder)
        {
            m_oProfile = new WFilingProfile(folder.GetProfile());
            m_sFolderName = folder.Name;
            m_sDatabase = folder.Database;

            // Only a WFolder exposes a workspace name; any other folder leaves it null.
            if (folder is WFolder iwFolder)
            {
                m_sWorkspaceName = iwFolder.Workspace_Name;
            }

            m_sID = folder.ID;
        }

        public daldaTia.Work.Tools.IWFilingProfile Profile
        {
            get { return m_oProfile; }
        }

        public string FolderName
        {
            get { return m_sFolderName; }
        }

        public string ID
        {
            get { return m_sID; }
        }

        public string WorkspaceName
        {
            get { return m_sWorkspaceName; }
        }

        public string Database
        {
            get { return m_sDatabase; }
        }
    }    
}
