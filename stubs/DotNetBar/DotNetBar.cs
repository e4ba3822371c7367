// Stand-in for DevComponents DotNetBar (DevComponents.DotNetBar): menu items and a drop-down button as plain WinForms.
using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace DevComponents.DotNetBar
{
    public enum eHotTrackingStyle
    {
        Default = 0,
        None = 1
    }

    public class BaseItem : Component
    {
        public BaseItem()
        {
            SubItems = new SubItemsCollection(this);
        }

        public string Name { get; set; }

        public string Text { get; set; }

        public object Tag { get; set; }

        public string Tooltip { get; set; }

        public BaseItem Parent { get; internal set; }

        public SubItemsCollection SubItems { get; }

        public event EventHandler Click;

        public void RaiseClick()
        {
            OnClick(EventArgs.Empty);
        }

        protected virtual void OnClick(EventArgs e)
        {
            Click?.Invoke(this, e);
        }
    }

    public class ButtonItem : BaseItem
    {
        public bool Checked { get; set; }

        /// <summary>
        /// The value is stored but never read by anything in this stub, so setting it does not
        /// change how the item or its menu entry looks.
        /// </summary>
        public eHotTrackingStyle HotTrackingStyle { get; set; }
    }

    public class SubItemsCollection : CollectionBase
    {
        private readonly BaseItem owner;

        public SubItemsCollection(BaseItem owner)
        {
            this.owner = owner;
        }

        public BaseItem this[int index] => (BaseItem)List[index];

        public int Add(BaseItem item)
        {
            return List.Add(item);
        }

        public void Insert(int index, BaseItem item)
        {
            List.Insert(index, item);
        }

        public void Remove(BaseItem item)
        {
            List.Remove(item);
        }

        public bool Contains(BaseItem item)
        {
            return List.Contains(item);
        }

        public int IndexOf(BaseItem item)
        {
            return List.IndexOf(item);
        }

        protected override void OnValidate(object value)
        {
            if (!(value is BaseItem))
            {
                throw new ArgumentException("Only BaseItem objects can be added.", nameof(value));
            }
        }

        protected override void OnInsertComplete(int index, object value)
        {
            ((BaseItem)value).Parent = owner;
        }

        protected override void OnRemoveComplete(int index, object value)
        {
            ((BaseItem)value).Parent = null;
        }

        protected override void OnClear()
        {
            foreach (BaseItem item in InnerList)
            {
                item.Parent = null;
            }
        }
    }

    internal static class SubItemsMenu
    {
        public static ContextMenuStrip Create(SubItemsCollection items)
        {
            ContextMenuStrip menu = new ContextMenuStrip { ShowCheckMargin = true, ShowItemToolTips = true };
            foreach (BaseItem item in items)
            {
                menu.Items.Add(CreateEntry(item));
            }
            return menu;
        }

        private static ToolStripMenuItem CreateEntry(BaseItem item)
        {
            ToolStripMenuItem entry = new ToolStripMenuItem(item.Text)
            {
                Name = item.Name,
                ToolTipText = item.Tooltip,
                Checked = (item as ButtonItem)?.Checked ?? false
            };
            foreach (BaseItem child in item.SubItems)
            {
                entry.DropDownItems.Add(CreateEntry(child));
            }
            if (item.SubItems.Count == 0)
            {
                entry.Click += (sender, e) => item.RaiseClick();
            }
            return entry;
        }
    }

    /// <summary>
    /// PopupItemControl has an empty body in this stub, unlike DotNetBar's class of that name,
    /// which carries members of its own; here ButtonX adds its drawing, its sub-item menu and its
    /// click handling itself.
    /// </summary>
    public class PopupItemControl : Control
    {
    }

    public class ButtonX : PopupItemControl
    {
        private Image image;
        private bool showSubItems = true;

        public ButtonX()
        {
            SubItems = new SubItemsCollection(null);
            SetStyle(ControlStyles.Selectable | ControlStyles.UserPaint | ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer, true);
            TabStop = true;
        }

        public SubItemsCollection SubItems { get; }

        public bool ShowSubItems
        {
            get => showSubItems;
            set
            {
                showSubItems = value;
                Invalidate();
            }
        }

        public Image Image
        {
            get => image;
            set
            {
                image = value;
                Invalidate();
            }
        }

        public void PerformClick()
        {
            OnClick(EventArgs.Empty);
        }

        protected override void OnClick(EventArgs e)
        {
            base.OnClick(e);
            if (SubItems.Count > 0)
            {
                ContextMenuStrip menu = SubItemsMenu.Create(SubItems);
                menu.Closed += (sender, args) => BeginInvoke(new Action(menu.Dispose));
                menu.Show(this, new Point(0, Height));
            }
        }

        protected override void OnKeyDown(KeyEventArgs e)
        {
            base.OnKeyDown(e);
            if (e.KeyCode == Keys.Space || e.KeyCode == Keys.Enter)
            {
                PerformClick();
                e.Handled = true;
            }
        }

        protected override void OnGotFocus(EventArgs e)
        {
            base.OnGotFocus(e);
            Invalidate();
        }

        protected override void OnLostFocus(EventArgs e)
        {
            base.OnLostFocus(e);
            Invalidate();
        }

        protected override void OnTextChanged(EventArgs e)
        {
            base.OnTextChanged(e);
            Invalidate();
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            Rectangle bounds = ClientRectangle;
            ButtonRenderer.DrawButton(e.Graphics, bounds, Focused, Enabled ? System.Windows.Forms.VisualStyles.PushButtonState.Normal : System.Windows.Forms.VisualStyles.PushButtonState.Disabled);
            int left = 4;
            if (image != null)
            {
                e.Graphics.DrawImage(image, left, (Height - image.Height) / 2, image.Width, image.Height);
                left += image.Width + 2;
            }
            bool arrow = ShowSubItems && SubItems.Count > 0;
            int arrowWidth = arrow ? 10 : 0;
            Rectangle textBounds = new Rectangle(left, 0, Math.Max(0, Width - left - arrowWidth - 4), Height);
            TextRenderer.DrawText(e.Graphics, Text, Font, textBounds, Enabled ? ForeColor : SystemColors.GrayText,
                TextFormatFlags.VerticalCenter | TextFormatFlags.HorizontalCenter | TextFormatFlags.EndEllipsis);
            if (arrow)
            {
                int x = Width - arrowWidth - 2;
                int y = Height / 2 - 2;
                e.Graphics.FillPolygon(SystemBrushes.ControlText, new[] { new Point(x, y), new Point(x + 7, y), new Point(x + 3, y + 4) });
            }
        }
    }
}
