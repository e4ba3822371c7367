// Stand-in for the maker's e-mail-management common library (pelveVioEMMCommon): the chosen filing locations and one location's details.
using System;
using System.Collections.Generic;
using System.Linq;
using daldaTia.IWInterfaces;
using daldaTia.iwObjects;

namespace pelveVioEMMCommon
{
    public class LocationInfo : ILocation
    {
        public LocationInfo(WFolder wFolder)
            : this(wFolder, null)
        {
        }

        public LocationInfo(IWFolder oFolder, RESTObjectCache cache)
        {
            Folder = oFolder as WFolder;
            Moniker = oFolder.ID;
            Database = oFolder.Database;
            FolderName = oFolder.Name;
            Workspace = oFolder.Workspace;
            Profile = oFolder.GetProfile();

            string path = oFolder.FullPath;
            if (string.IsNullOrEmpty(path) && cache != null)
            {
                cache.GetFolderPath(ConnectionMgr.GetRestClientByObjectID(oFolder.ID), oFolder, out path, out IWWorkspace workspace);
                if (Workspace == null)
                {
                    Workspace = workspace;
                }
            }
            FolderPath = path ?? FolderName;
            ShortFolderPath = ShortenPath(FolderPath);
            Client = Profile?.GetAttributeValueByID(ConfigFileReader.Custom1)?.ToString();
            Matter = Profile?.GetAttributeValueByID(ConfigFileReader.Custom2)?.ToString();
        }

        public WFolder Folder { get; set; }
        public string Moniker { get; set; }
        public string Database { get; set; }
        public string FolderName { get; set; }
        public string FolderPath { get; set; }
        public string ShortFolderPath { get; set; }
        public IWWorkspace Workspace { get; set; }
        public IWProfile Profile { get; set; }
        public string Client { get; set; }
        public string Matter { get; set; }
        public bool m_bNewLocation { get; set; }
        public LocationsSelectedFrom m_eLocationsSelectedFrom { get; set; } = LocationsSelectedFrom.NOT_SET;

        internal static string ShortenPath(string path)
        {
            if (string.IsNullOrEmpty(path))
            {
                return path ?? string.Empty;
            }
            string[] parts = path.Split(new[] { '\\' }, StringSplitOptions.RemoveEmptyEntries);
            if (parts.Length <= 3)
            {
                return path;
            }
            return "\\" + parts[0] + "\\...\\" + parts[parts.Length - 1];
        }
    }

    public class FilingLocations
    {
        public List<LocationInfo> LocationObjects { get; } = new List<LocationInfo>();

        public RESTObjectCache RESTObjectCache { get; set; }

        public int Count => LocationObjects.Count;

        public bool IsEmpty => LocationObjects.Count == 0;

        public LocationInfo PrimaryLocation => LocationObjects.FirstOrDefault();

        public List<string> MonikersList => LocationObjects.Select(l => l.Moniker).ToList();

        public LocationInfo Add(object location)
        {
            bool duplicate = false;
            return Add(location, ref duplicate);
        }

        public LocationInfo Add(object location, ref bool bDuplicate)
        {
            return Add(location, ref bDuplicate, LocationsSelectedFrom.NOT_SET, false);
        }

        public LocationInfo Add(object location, ref bool bDuplicate, LocationsSelectedFrom selectedFrom, bool bNewLocation)
        {
            LocationInfo info = location as LocationInfo;
            if (info == null)
            {
                var folder = location as IWFolder;
                if (folder == null)
                {
                    return null;
                }
                info = new LocationInfo(folder, RESTObjectCache);
                info.m_eLocationsSelectedFrom = selectedFrom;
                info.m_bNewLocation = bNewLocation;
            }
            bDuplicate = Contains(info.Moniker);
            if (bDuplicate)
            {
                return LocationObjects.First(l => string.Equals(l.Moniker, info.Moniker, StringComparison.OrdinalIgnoreCase));
            }
            LocationObjects.Add(info);
            return info;
        }

        public bool Contains(string sMoniker)
        {
            return LocationObjects.Any(l => string.Equals(l.Moniker, sMoniker, StringComparison.OrdinalIgnoreCase));
        }

        public void Remove(LocationInfo location)
        {
            LocationObjects.Remove(location);
        }

        public void Clear()
        {
            LocationObjects.Clear();
        }

        public List<IWFolder> GetSelectedFolders()
        {
            return LocationObjects.Where(l => l.Folder != null).Select(l => (IWFolder)l.Folder).ToList();
        }
    }
}
