// Stand-in for the maker's server object model (daldaTia.iwObjects): form event args, rename data, help command, option settings.
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using daldaTia.IWInterfaces;
using daldaTia.Work.Tools;
using FakeServer;

namespace daldaTia.iwObjects
{
    public class WFormEventArgs : CancelEventArgs
    {
        public WFormEventArgs(WPropertySet originalPropertySet, WPropertySet propertyChangeSet)
        {
            OriginalPropertySet = originalPropertySet;
            PropertyChangeSet = propertyChangeSet;
        }

        public WPropertySet OriginalPropertySet { get; set; }
        public WPropertySet PropertyChangeSet { get; set; }
    }

    public class WEmailRenameData
    {
        public WEmailRenameData(string key, string originalValue)
        {
            Key = key;
            OriginalValue = originalValue;
            CurrentValue = originalValue;
        }

        public string Key { get; }
        public string OriginalValue { get; }
        public string CurrentValue { get; set; }
    }

    public class WEmailRenameDataSource : IEnumerable<WEmailRenameData>
    {
        private readonly List<WEmailRenameData> m_items = new List<WEmailRenameData>();

        public void Add(WEmailRenameData item)
        {
            m_items.Add(item);
        }

        public int Count => m_items.Count;

        public WEmailRenameData this[int index] => m_items[index];

        public IEnumerator<WEmailRenameData> GetEnumerator() => m_items.GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public class WHelpCmd : IWCommand
    {
        private IWContextItems m_context;

        public string MenuText => "Help";
        public string Screentip => "Open help";

        public void Initialize(IWContextItems contextItems)
        {
            m_context = contextItems;
        }

        public void Execute()
        {
            string page = m_context?.ObjectByName("daldaTia.HelpFileName")?.ToString() ?? string.Empty;
            var server = WServerMgr.Instance.PreferredServer;
            string root = ServerStore.Instance.GetSetting("help.baseUrl") ?? (server?.Url?.TrimEnd('/') + "/help/");
            // No browser here: the address the help would open is printed.
            Console.WriteLine("help: " + root + page);
        }
    }

    public static class WOptionsSettings
    {
        public static WAccessibilitySettings Accessibility { get; set; } = new WAccessibilitySettings();
    }

    public class WAccessibilitySettings
    {
        public bool Enhanced { get; set; } = SystemInformation.HighContrast;
    }

    public class WorkspaceSearchViewCheckpointResult
    {
        public WorkspaceSearchViewCheckpointResult(IfiwWorkspaceSearchForm view, IWPropertiesChooser fieldChooser)
        {
            Visible = view?.Visible ?? false;
            Columns = fieldChooser?.SelectedProperties;
        }

        public bool Visible { get; }
        public object Columns { get; }

        public override string ToString()
        {
            return "visible=" + Visible + " columns=" + Columns;
        }
    }
}
