// Stand-in for the maker's object library (daldaTia.iwObjects): drop-down for choosing the shown and sorted properties of a result list.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using daldaTia.IWInterfaces;

namespace daldaTia.iwObjects
{
    public class WPropertiesChooser : IWPropertiesChooser
    {
        private readonly List<WSProfileAttributeID> m_selected = new List<WSProfileAttributeID>();
        private readonly ContextMenuStrip m_menu = new ContextMenuStrip();

        public event EventHandler<WPropertiesSelectionChangedEventArgs> PropertyAdded;
        public event EventHandler<WPropertiesSelectionChangedEventArgs> PropertyRemoved;
        public event EventHandler<WPropertySortingEventArgs> Sorting;

        private WPropertiesChooser()
        {
        }

        public static IWPropertiesChooser CreateInstance()
        {
            return new WPropertiesChooser();
        }

        public WSProfileAttributeID[] SelectedProperties
        {
            get { return m_selected.ToArray(); }
            set
            {
                m_selected.Clear();
                if (value != null)
                    m_selected.AddRange(value);
            }
        }

        public WSProfileAttributeID SortBy { get; set; }

        public SortOrder SortOrder { get; set; }

        public void Show(Control control, Point location)
        {
            BuildMenu();
            if (control != null)
                m_menu.Show(control, location);
            else
                m_menu.Show(Cursor.Position);
        }

        private void BuildMenu()
        {
            m_menu.Items.Clear();
            var seen = new HashSet<WSProfileAttributeID>();
            foreach (WSProfileAttributeID id in Enum.GetValues(typeof(WSProfileAttributeID)))
            {
                if (!seen.Add(id))
                    continue;
                var item = new ToolStripMenuItem(Enum.GetName(typeof(WSProfileAttributeID), id))
                {
                    Tag = id,
                    Checked = m_selected.Contains(id),
                    CheckOnClick = false
                };
                item.Click += (s, e) => Toggle((WSProfileAttributeID)((ToolStripMenuItem)s).Tag);
                m_menu.Items.Add(item);
            }

            m_menu.Items.Add(new ToolStripSeparator());
            AddSortItem("Sort ascending", SortOrder.Ascending);
            AddSortItem("Sort descending", SortOrder.Descending);
            AddSortItem("No sorting", SortOrder.None);
        }

        private void AddSortItem(string text, SortOrder order)
        {
            var item = new ToolStripMenuItem(text) { Checked = SortOrder == order };
            item.Click += (s, e) =>
            {
                SortOrder = order;
                Sorting?.Invoke(this, new WPropertySortingEventArgs { AttributeID = SortBy, SortOrder = order });
            };
            m_menu.Items.Add(item);
        }

        private void Toggle(WSProfileAttributeID id)
        {
            if (m_selected.Remove(id))
            {
                PropertyRemoved?.Invoke(this, new WPropertiesSelectionChangedEventArgs { AttributeID = id });
            }
            else
            {
                m_selected.Add(id);
                PropertyAdded?.Invoke(this, new WPropertiesSelectionChangedEventArgs { AttributeID = id });
            }
        }
    }
}
