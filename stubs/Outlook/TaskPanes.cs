// Stand-in for the VSTO custom task panes (Microsoft.Office.Tools): a pane shows its control in a plain form.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Windows.Forms;
using Microsoft.Office.Core;

namespace Microsoft.Office.Tools
{
    public interface CustomTaskPane : IDisposable
    {
        UserControl Control { get; }
        string Title { get; }
        object Window { get; }
        MsoCTPDockPosition DockPosition { get; set; }
        MsoCTPDockPositionRestrict DockPositionRestrict { get; set; }
        int Height { get; set; }
        int Width { get; set; }
        bool Visible { get; set; }
        event EventHandler VisibleChanged;
    }

    public interface CustomTaskPaneCollection : IEnumerable<CustomTaskPane>, IDisposable
    {
        int Count { get; }
        CustomTaskPane this[int index] { get; }
        CustomTaskPane Add(UserControl control, string title);
        CustomTaskPane Add(UserControl control, string title, object window);
        bool Remove(CustomTaskPane customTaskPane);
        void RemoveAt(int index);
    }

    public class CustomTaskPaneClass : CustomTaskPane
    {
        private Form m_form;
        private bool m_visible;
        private int m_width = 300;
        private int m_height = 400;

        public CustomTaskPaneClass(UserControl control, string title, object window)
        {
            Control = control;
            Title = title;
            Window = window;
            DockPosition = MsoCTPDockPosition.msoCTPDockPositionRight;
        }

        public UserControl Control { get; private set; }
        public string Title { get; private set; }
        public object Window { get; private set; }
        /// <summary>
        /// DockPosition is only stored in this stub and never moves the form, unlike VSTO, where it
        /// docks the pane to a side of the Office window.
        /// </summary>
        public MsoCTPDockPosition DockPosition { get; set; }
        public MsoCTPDockPositionRestrict DockPositionRestrict { get; set; }
        public event EventHandler VisibleChanged;

        public int Width
        {
            get { return m_width; }
            // Setting Width here never throws, and the form can come out wider than the value, up
            // to the control's preferred width; VSTO instead throws InvalidOperationException when
            // the pane is docked at the top or bottom.
            set
            {
                m_width = value;
                Fit();
            }
        }

        public int Height
        {
            get { return m_height; }
            // Setting Height here never throws either, while VSTO throws InvalidOperationException
            // when the pane is docked on the left or right.
            set
            {
                m_height = value;
                Fit();
            }
        }

        public bool Visible
        {
            get { return m_visible; }
            set
            {
                if (m_visible == value)
                    return;
                m_visible = value;
                if (value)
                {
                    if (m_form == null)
                    {
                        m_form = new Form { Text = Title, ShowInTaskbar = false };
                        Control.Dock = DockStyle.Fill;
                        m_form.Controls.Add(Control);
                        m_form.FormClosing += Form_FormClosing;
                        // The form keeps its default place below the panes opened before it, but at
                        // the left edge of the screen, so that the whole toolbar shows.
                        m_form.Load += (sender, e) => m_form.Left = 0;
                        Fit();
                    }
                    m_form.Show();
                }
                else if (m_form != null)
                {
                    m_form.Hide();
                }
                VisibleChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        // The form's client area is the pane's size, never smaller than the control wants: the whole control shows.
        private void Fit()
        {
            if (m_form != null)
                m_form.ClientSize = new System.Drawing.Size(Math.Max(m_width, Control.PreferredSize.Width), Math.Max(m_height, Control.PreferredSize.Height));
        }

        // Closing the form by the user hides the pane, as the close button of a task pane does.
        private void Form_FormClosing(object sender, FormClosingEventArgs e)
        {
            if (e.CloseReason == CloseReason.UserClosing)
            {
                e.Cancel = true;
                Visible = false;
            }
        }

        public void Dispose()
        {
            if (m_form != null)
            {
                m_form.FormClosing -= Form_FormClosing;
                m_form.Controls.Remove(Control);
                m_form.Dispose();
                m_form = null;
            }
            m_visible = false;
        }
    }

    public class CustomTaskPaneCollectionClass : CustomTaskPaneCollection
    {
        private readonly List<CustomTaskPane> m_panes = new List<CustomTaskPane>();
        private readonly Func<object> m_activeWindow;

        // activeWindow gives the window a pane added without one belongs to (VSTO takes the active window).
        public CustomTaskPaneCollectionClass(Func<object> activeWindow = null)
        {
            m_activeWindow = activeWindow;
        }

        public int Count => m_panes.Count;

        public CustomTaskPane this[int index] => m_panes[index];

        public CustomTaskPane Add(UserControl control, string title)
        {
            return Add(control, title, m_activeWindow?.Invoke());
        }

        public CustomTaskPane Add(UserControl control, string title, object window)
        {
            var pane = new CustomTaskPaneClass(control, title, window);
            m_panes.Add(pane);
            return pane;
        }

        public bool Remove(CustomTaskPane customTaskPane)
        {
            if (!m_panes.Remove(customTaskPane))
                return false;
            customTaskPane.Dispose();
            return true;
        }

        public void RemoveAt(int index)
        {
            Remove(m_panes[index]);
        }

        public IEnumerator<CustomTaskPane> GetEnumerator()
        {
            return m_panes.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        public void Dispose()
        {
            foreach (var pane in m_panes.ToArray())
                Remove(pane);
        }
    }
}
