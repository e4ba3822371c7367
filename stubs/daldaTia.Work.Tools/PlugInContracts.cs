// Stand-in for the maker's Work tools library (daldaTia.Work.Tools): plug-in button and filing contracts.
using System;
using System.Collections.Generic;
using System.Drawing;

namespace daldaTia.Work.Tools
{
    [Flags]
    public enum OutlookUIButtonContext
    {
        None = 0,
        Explorer = 1,
        Inspector = 2,
        MessageContextMenu = 4,
        MessageContextMenuMultiselect = 8
    }

    public enum OutlookUIButtonType
    {
        Button = 0,
        MenuItem = 1
    }

    public interface IOutlookUIContext
    {
    }

    public interface IWFilingLocation
    {
    }

    public interface IWFilingProfile
    {
    }

    public interface IWFilingOptions
    {
        bool Print { get; }
        bool Delete { get; }
        bool Private { get; }
        bool Rename { get; }
    }

    public interface IOutlookActionResponse
    {
        bool Cancel { get; }
        List<string> FilingDestinationIDs { get; }
        IWFilingProfile FilingProfile { get; }
        IWFilingOptions FilingOptions { get; }
    }

    public interface IOutlookUIButton
    {
        string Name { get; }
        string Tooltip { get; }
        Icon Icon { get; }
        OutlookUIButtonType ButtonType { get; }
        OutlookUIButtonContext ButtonContext { get; }
        string InsertBeforeOnMessageContextMenu { get; }
        List<IOutlookUIButton> Buttons { get; }
        bool GetEnabled(IOutlookUIContext context);
        IOutlookActionResponse Execute(IOutlookUIContext context);
    }

    public interface IOutlookUIButton2 : IOutlookUIButton
    {
        string TopMenuName { get; }
    }

    public interface IOutlookPlugIn
    {
        List<IOutlookUIButton> Buttons { get; }
        void OnStartup(object application);
        void OnAction(OutlookPlugInHost.SupportedActions action, daldaTia.iwObjects.WFormEventArgs e);
        void OnShutdown();
    }
}
