// Stand-in for the maker's object-model contract library (daldaTia.IWInterfaces): server object contracts.
using System;
using System.Collections;
using System.Collections.Generic;
using Newtonsoft.Json.Linq;

namespace daldaTia.IWInterfaces
{
    public interface IWObject
    {
        string ID { get; }
        string Database { get; set; }
        WSTypes ObjectType { get; }
    }

    public interface IWObjects : IEnumerable<IWObject>
    {
        int Count { get; }
        IWObject Item(int i);
        void AddItem(IWObject item);
        void AppendWObjects(IWObjects objects);
        IWObjects Filter(WSTypes type);
        void Sort(IComparer comparer);
        void Clear();
    }

    public interface IWProfile
    {
        object GetAttributeValueByID(WSProfileAttributeID attributeID);
    }

    public interface IWFolder : IWObject
    {
        string Name { get; }
        string FullPath { get; }
        string DisplayPath { get; }
        string Folder_Type { get; }
        WSTypes WSType { get; }
        WSAccessRights EffectiveRights { get; }
        string Owner { get; }
        bool Has_SubFolders { get; }
        IWWorkspace Workspace { get; }
        IWDaldaTiaServer Server { get; }
        IWProfile GetProfile();
        object GetAttributeValueByID(WSProfileAttributeID attributeID);
        void SetAttributeByID(WSProfileAttributeID attributeID, object value);
        void CopyMetaDataFrom(IWFolder source);
    }

    public interface IWWorkspace : IWFolder
    {
    }

    public interface IWFolderShortcut
    {
        string Name { get; }
        IWFolder Resolve();
    }

    public interface IWWorkspaceShortcut
    {
    }

    public interface IWDocument : IWObject
    {
        string Description { get; set; }
        JToken Author { get; }
        JToken Class { get; }
        JToken DefaultSecurity { get; }
        JToken Size { get; }
        JToken FileCreateDate { get; }
        object GetAttributeValueByID(WSProfileAttributeID attributeID);
    }

    public interface IWFilingFolder : IWObject
    {
        string folder_entryid { get; set; }
        string store_entryid { get; set; }
        string folder_name { get; set; }
        string folder_id { get; set; }
        int sid { get; set; }
        long filing_option { get; set; }
        string mailbox_owner { get; set; }
        bool enabled { get; }
        IWPropertyList other_properties { get; }
    }

    public interface IWPropertyList : IEnumerable<string>
    {
        void AddItem(string item);
        void Clear();
    }

    public interface IWEMFilingRequest : IWObject
    {
        IWEmailFilingProfile EmailFilingProfile { get; }
        WEMOperation Operation { get; set; }
    }

    public interface IWEmailFilingProfile
    {
        string MailboxID { get; set; }
        string FolderID { get; set; }
        string ProjectID { get; set; }
        int Options { get; set; }
        int Type { get; set; }
        int Status { get; set; }
        DateTime SubmitDate { get; set; }
        string User { get; set; }
        string Operator { get; set; }
    }

    public interface IWEnumerableProfile : IEnumerable<DictionaryEntry>
    {
    }

    public interface IWCustomAttributes
    {
        int Count { get; }
        object ItemByIndex(int i);
    }

    public interface IWUser
    {
        string id { get; }
        string user_id { get; }
        string email { get; }
        string share_jwt { get; }
    }

    public interface IWWorkspaceSearchParameters
    {
    }
}
