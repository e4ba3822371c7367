// Stand-in for the maker's e-mail-management common library (pelveVioEMMCommon): the tag of a location tree node, the data resolved from it, and the suggestion-hashtable reader.
using System;
using System.Collections;
using System.Collections.Generic;
using daldaTia.IWInterfaces;
using daldaTia.Utilities;

namespace pelveVioEMMCommon
{
    public class HashTableParser
    {
        private readonly Hashtable m_suggestion;

        public HashTableParser(Hashtable suggestion)
        {
            m_suggestion = suggestion ?? new Hashtable();
        }

        public string Moniker => Value(CONSTANTS.Moniker);
        public string Database
        {
            get
            {
                string database = Value(CONSTANTS.Database);
                if (string.IsNullOrEmpty(database) && Moniker.IndexOf('!') > 0)
                {
                    database = Moniker.Substring(0, Moniker.IndexOf('!'));
                }
                return database;
            }
        }
        public string FolderName => Value(CONSTANTS.FolderName);
        public string FolderPath => Value(CONSTANTS.FolderPath);
        public string WorkspaceName => Value(CONSTANTS.WorkspaceName);
        public IWProfile Profile => m_suggestion[CONSTANTS.Profile] as IWProfile ?? new HashtableProfile(m_suggestion);

        public IWFolder ToWFolder()
        {
            return string.IsNullOrEmpty(Moniker) ? null : EMMUtilities.GetFolderFromMoniker(Moniker);
        }

        private string Value(string key)
        {
            return m_suggestion[key]?.ToString() ?? string.Empty;
        }

        private class HashtableProfile : IWProfile
        {
            private readonly Hashtable m_values;

            public HashtableProfile(Hashtable values)
            {
                m_values = values;
            }

            public object GetAttributeValueByID(WSProfileAttributeID attributeID)
            {
                if (m_values.ContainsKey(attributeID.ToString()))
                {
                    return m_values[attributeID.ToString()];
                }
                if (attributeID == ConfigFileReader.Custom1)
                {
                    return m_values[CONSTANTS.Client];
                }
                if (attributeID == ConfigFileReader.Custom2)
                {
                    return m_values[CONSTANTS.Matter];
                }
                return null;
            }
        }
    }

    public class TagData
    {
        public IWObject WorkObject { get; set; }
        public IWWorkspace RootWorkspace { get; set; }
        public IWObject RootFolder { get; set; }
        public List<IWObject> FolderPath { get; set; }
        public string FolderID { get; set; }
        public string Moniker { get; set; }
        public string Database { get; set; }
        public string FilingPath { get; set; }
    }

    public class TagItems : ILocation
    {
        private IWObject m_workObject;

        public TagItems(object source)
        {
            if (source is HashTableParser parser)
            {
                ObjID = parser.Moniker;
                Database = parser.Database;
                WorkspaceName = parser.WorkspaceName;
                FolderName = parser.FolderName;
                FullFolderPath = parser.FolderPath;
                Profile = parser.Profile;
            }
            else if (source is IWObject workObject)
            {
                m_workObject = workObject;
                ObjID = workObject.ID;
                Database = workObject.Database;
                if (workObject is IWFolder folder)
                {
                    FolderName = folder.Name;
                    WorkspaceName = folder.Workspace?.Name;
                    FullFolderPath = folder.FullPath;
                    Profile = folder.GetProfile();
                }
            }
        }

        public string ObjID { get; set; }
        public string Database { get; set; }
        public string WorkspaceName { get; set; }
        public string FolderName { get; set; }
        public string FullFolderPath { get; set; }
        public IWProfile Profile { get; set; }
        public LocationsSelectedFrom SELECTED_FROM { get; set; } = LocationsSelectedFrom.NOT_SET;
        public object NodeToHighlightOnExpand { get; set; }

        public TagData GetTagData(bool bOffSite, RESTObjectCache cache)
        {
            IWObject workObject = m_workObject;
            // Off-site, a location that isn't resolved yet has no data: the caller adds it from its tag.
            if (workObject == null && (string.IsNullOrEmpty(ObjID) || bOffSite))
            {
                return null;
            }
            if (workObject == null && cache != null)
            {
                IiClientV2 client = ConnectionMgr.GetRestClientByObjectID(ObjID);
                if (client == null)
                {
                    Log.Debug("No server connection for " + ObjID);
                    return null;
                }
                cache.GetFolder(client, ObjID, out IWFolder folder);
                if (folder == null)
                {
                    Log.Debug("Could not resolve " + ObjID);
                    return null;
                }
                m_workObject = workObject = folder;
            }

            var data = new TagData
            {
                WorkObject = workObject,
                Moniker = ObjID,
                FolderID = ObjID,
                Database = Database,
                FilingPath = FullFolderPath
            };
            if (workObject is IWFolder resolved)
            {
                data.RootWorkspace = resolved as IWWorkspace ?? resolved.Workspace;
                data.RootFolder = data.RootWorkspace;
                data.FolderPath = new List<IWObject>();
                if (data.RootWorkspace != null)
                {
                    data.FolderPath.Add(data.RootWorkspace);
                }
                if (data.RootWorkspace == null || !string.Equals(data.RootWorkspace.ID, resolved.ID, StringComparison.OrdinalIgnoreCase))
                {
                    data.FolderPath.Add(resolved);
                }
                if (!string.IsNullOrEmpty(resolved.FullPath))
                {
                    data.FilingPath = resolved.FullPath;
                }
            }
            return data;
        }

        public override string ToString()
        {
            return ObjID + " " + FullFolderPath;
        }
    }
}
