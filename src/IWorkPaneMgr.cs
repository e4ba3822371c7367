/*
 * Contract for one object that reports whether the work pane and the filing-details pane are open
 * and whether the work pane is docked, shows, refreshes and navigates them, and switches the pane
 * between docked and dialog form. Because it extends IDisposable, whoever holds it must call
 * Dispose when done.
 */
using System;

namespace teldeRa
{
    /// <summary>
    /// An explorer's work pane (docked or as a dialog) and its filing-details pane.
    /// </summary>
    public interface IWorkPaneMgr : IDisposable
    {
        bool IsWorkPaneOpen();

        bool IsWorkPaneDocked();

        bool IsFilingDetailsPaneOpen();

        IFilingDetailsPane FilingDetailsPane { get; }

        void SetBrowserFocus(bool bFocus);

        WorkPane WorkPaneForm { get; }

        bool RefreshWorkPaneAndWorkDialog();

        void OnRefreshToken();

        void ShowWorkPane(string start_location);

        string ShowFilingDetailsPane(string sDocID);

        void RefreshWorkPaneFolderContent(string folderId);

        void ToggleWorkPaneDockedState();

        string GetWorkPaneUrl();

        void RepairControl();

        /// <summary>
        /// Unlike ShowWorkPane, which takes a plain string, this takes a StartObject defined inside
        /// TaskPanelActionHandler.
        /// </summary>
        void NavigateToStartLocation(TaskPanelActionHandler.StartObject start_object);
    }
}
