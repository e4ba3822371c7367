// Stand-in for the maker's object-model contract library (daldaTia.IWInterfaces): form, view and presenter contracts.
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace daldaTia.IWInterfaces
{
    public interface IFilingLocationsDialogAutomation
    {
        bool IsOffSite { get; }
        bool AlwaysEnableFileButton { get; set; }
        bool IsSearchInProgress { get; }
        pelveVioEMMCommon.FilingLocations PreSelectedFilingLocations { get; set; }
        teldeRa.SelectedFilingOptions PreSelectedFilingOptions { get; set; }
        void SetFilingOptions();
        void GetSelectedFilingOptions(ref bool Delete, ref bool Private, ref bool Print, ref bool Approve, ref bool Docket, ref bool Rename);
        void SendFile();
        void SendOnly();
        void Cancel();
        void ClickOnBrowse();
        void AddToOfflineLocations(pelveVioEMMCommon.TagItems oTagItem);
        void AddPreSelectedLocations(bool bShowLowerPane = false);
        void DeleteSelectedLocations(List<string> locationIds);
        Hashtable[] GetFilingSuggestions();
        void RunWorkspaceSearch(string workspaceName);
        void RunFolderSearch(string folderName);
        List<string> GetTreeItemsList();
        string GetTreeContentsAsXML();
        void AddColumn(int attributeID);
        void RemoveColumn(int index);
        void MoveColumn(int originalIndex, int newIndex);
        string GetDlgCaption();
        int GetButtonState(string id);
    }

    public interface IFilingLocationsDialogHostCallback
    {
    }

    public interface IfiwForm
    {
    }

    public interface IfiwErrorBox2
    {
        DialogResult ShowForm(IWin32Window window, string message, string details);
    }

    public interface IfiwEMMFilingFolderForm
    {
        IWFolder Folder { get; set; }
        object MAPIFolder { get; set; }
        bool EditMode { get; }
        bool MapAllSubfolders { get; }
        bool FileMessagesAsPrivate { get; }
        bool LeaveMessagesInOutlookAfterFiling { get; }
        DialogResult ShowForm();
    }

    public interface IfiwWorkPaneDialog
    {
        Point Location { get; set; }
        int Width { get; set; }
        int Height { get; set; }
        bool Visible { get; set; }
        IntPtr Handle { get; }
        bool IsClosed { get; }
        bool ClosedOnWindowsShutdown { get; }
        object RectTaskPane { get; set; }
        void Show();
        void Display(bool bVisible, bool bOpenStatus, string strURL = null);
        void SetVisible();
        void HookRepairControl();
        void PushBrowser(object oBrowser);
        Control PopBrowser();
        void ResetDockMenu();
        string GetURL();
        void RefreshPage(string strURL);
        void RefreshFolderContent(string folderId);
        void NavigateToFolder(string strFolderId);
        void NavigateToStartLocation(object start_object);
        void OnRefreshToken();
        void ReturnFilePickerResponse(string sOutputParamsAsJson);
        void CloseForm();
        void DisposeForm();
    }

    public interface IfSaveAllAttachmentsForm
    {
        event EventHandler SelectionChanged;
        List<string> SelectedItems { get; }
        bool SaveAsDocument { get; }
        bool UseSameDestination { get; }
        bool UserCancelled { get; }
        void Initialize(List<string> attachmentList);
        void EnableNewVersion(bool enable);
        void ShowForm(IWin32Window owner);
        void DisposeForm();
    }

    public interface ITreeListViewItem
    {
        string Value { get; }
        object Context { get; }
        int Index { get; }
        string FullPath { get; }
        Font Font { get; set; }
        ITreeListViewItem Parent { get; }
        ITreeListViewItem[] Items { get; }
        ITreeListViewItem AddItem(string text);
        ITreeListViewItem AddItem(string text, int imageIndex, object context);
        void Remove(ITreeListViewItem item);
        void AddSubItem(string text);
        void RemoveSubItem(int index);
        void Clear();
        void Expand();
    }

    public interface IWWorkspaceSearchView
    {
        event EventHandler SearchTextChanged;
        event EventHandler ItemSelected;
        event EventHandler Expand;
        event EventHandler HideRequest;
        string SearchText { get; set; }
        ITreeListViewItem[] Items { get; }
        ITreeListViewItem SelectedItem { get; }
        ListView.ColumnHeaderCollection Columns { get; }
        void Sort(int columnIndex, SortOrder order);
        void Clear();
        void AccessibilityNotifyClients(AccessibleEvents accEvent, int childID);
        void SetListTreeViewAccessName(string name);
    }

    public interface IfiwWorkspaceSearchForm
    {
        event EventHandler<CancelEventArgs> ContextMenuOpening;
        event EventHandler<MouseEventArgs> ColumnHeaderRightClick;
        event EventHandler<ColumnReorderedEventArgs> ColumnReordered;
        event EventHandler<ColumnWidthChangedEventArgs> ColumnWidthChanged;
        event EventHandler<ColumnClickEventArgs> ColumnClick;
        event EventHandler GearClick;
        bool Active { get; }
        bool Visible { get; set; }
        Size Size { get; set; }
        Point Location { get; set; }
        Font Font { get; set; }
        IComparer Comparer { get; set; }
        ImageList ImageList { get; }
        ITreeListViewItem AddItem(string text, int imageIndex);
        ITreeListViewItem AddItem(string text, int imageIndex, object context);
        void BeginUpdate();
        void EndUpdate();
        void Clear();
        void ShowProgress(bool show, string message);
        void ShowForm(IWin32Window owner);
        void SetFocus();
        void CloseForm();
        void DisposeForm();
    }

    public interface IWWorkspaceSearchPresenter
    {
    }

    public interface IWFilingSuggestionPresenter
    {
    }

    public interface IWPropertiesChooser
    {
        event EventHandler<WPropertiesSelectionChangedEventArgs> PropertyAdded;
        event EventHandler<WPropertiesSelectionChangedEventArgs> PropertyRemoved;
        event EventHandler<WPropertySortingEventArgs> Sorting;
        WSProfileAttributeID[] SelectedProperties { get; set; }
        WSProfileAttributeID SortBy { get; set; }
        SortOrder SortOrder { get; set; }
        void Show(Control control, Point location);
    }

    public interface IWDocWebControl : IDisposable
    {
        bool PatchKeyboardFocus { get; set; }
        string LoginUserId { get; set; }
        string CustomerId { get; set; }
        void InitDocumentUrl(string baseUrl, string docUrl, string token);
        void NavigateToString(string html);
    }

    public interface IWBrowserPreloader
    {
        event EventHandler<string> PreloadingComplete;
    }

    public interface IWUpdatesInfoControl
    {
        UserControl AsControl();
    }

    public class WPropertiesSelectionChangedEventArgs : EventArgs
    {
        public WSProfileAttributeID AttributeID { get; set; }
    }

    public class WPropertySortingEventArgs : EventArgs
    {
        public WSProfileAttributeID AttributeID { get; set; }
        public SortOrder SortOrder { get; set; }
    }

    public class WSColumnClickEventArgs : ColumnClickEventArgs
    {
        public WSColumnClickEventArgs(int column) : base(column)
        {
        }

        public bool Sortable { get; set; }
        public SortOrder SortOrder { get; set; }
    }
}
