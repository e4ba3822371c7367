/*
 * A split button whose drop-down lists plugin buttons from PluginLoader.Buttons, keeping only
 * those whose context flags match the host window, Explorer or Inspector, and nesting drop-downs
 * for buttons that are not leaf items. PopulateCustomActions must run first because it stores the
 * wrapper in m_parent. Each later click uses m_parent to build an application context of
 * suggestions, selected location and filing options, then hands the button's response back through
 * ProcessAction. Clicking the main part runs the first listed item, and Dispose unhooks handlers
 * and releases the strip and the scaled icon.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using pelveVioEMMCommon;
using daldaTia.IWInterfaces;
using System.Drawing;
using daldaTia.Work.Tools;
using daldaTia.iwObjects;
using daldaTia.Utilities;

namespace teldeRa
{
    /// <summary>
    /// Custom Action SplitButton for EMM Toolbar
    /// </summary>
    public class CustomActionMenu : SplitButton
    {
        /// <summary>
        /// Get the tooltip text of the first action item
        /// </summary>
        /// <returns></returns>
        public string GetTooltip()
        {
            string toolTip = string.Empty;
            // Returns an empty string when no items passed the context filter.
            if (m_oContextMenuStrip != null && m_oContextMenuStrip.Items.Count > 0)
            {
                toolTip = m_oContextMenuStrip.Items[0].ToolTipText;
            }

            return toolTip;
        }

        /// <summary>
        /// Populate Custom action items
        /// </summary>
        /// <param name="oParentControl"></param>
        public void PopulateCustomActions(IEmmToolbarAccessor oParentControl)
        {
            m_parent = new EmmTaskPaneWrapper(oParentControl);
            // m_parent has just been assigned, so the context always comes from the wrapper, whose
            // Context falls back to Explorer when it has no control.
            this.m_Context = (ControlContext)(m_parent != null ? (int)m_parent.Context : 0);
            // Cleared so that a repeat call rebuilds the list instead of appending duplicates.
            m_oContextMenuStrip.Items.Clear();
            var controls = PluginLoader.Buttons;
            if (controls != null)
            {
                PopulateMenu(m_oContextMenuStrip.Items, controls);
            }

            if (m_oContextMenuStrip.Items.Count > 0)
            {
                ToolStripItem item = m_oContextMenuStrip.Items[0];
                Image = GetButtonIconAsImage(item);
                var buttons = PluginLoader.Buttons;
                // A non-empty TopMenuName on an IOutlookUIButton2 first plugin overrides the first
                // item's text as the caption.
                if (buttons != null && buttons[0] is IOutlookUIButton2 btn2)
                {
                    Text = !string.IsNullOrEmpty(btn2.TopMenuName) ? btn2.TopMenuName : item.Text;
                }
                else
                {
                    Text = item.Text;
                }
                AccessibleName = Text;

                // Any earlier Click subscription is removed first, so calling this method again
                // still runs the first action once per click.
                Click -= new EventHandler(OnClick);
                Click += new EventHandler(OnClick);

                // A single leaf action hides the split arrow, since the main click already runs
                // it; a single submenu keeps the arrow so its children stay reachable.
                if (m_oContextMenuStrip.Items.Count == 1)
                {
                    var button = GetButtonFromItem(m_oContextMenuStrip.Items[0]);
                    if (button?.ButtonType == OutlookUIButtonType.MenuItem)
                    {
                        ShowSplit = false;
                    }
                }
            }

            // With no matching buttons the control is hidden.
            Visible = (m_oContextMenuStrip.Items.Count > 0);
        }

        /// <summary>
        /// Returns the IOutlookUIButton from ToolStripItem. Could be null
        /// </summary>
        /// <param name="item">ToolStripItem</param>
        /// <returns>IOutlookUIButton correspoding to the item. Could be null</returns>
        private IOutlookUIButton GetButtonFromItem(ToolStripItem item)
        {
            return item.Tag as IOutlookUIButton;
        }

        /// <summary>
        /// Returns the Image from IOutlookUIButton from ToolStripItem. Could be null
        /// </summary>
        /// <param name="item">ToolStripItem</param>
        /// <returns>Image of the corresponding item. Could be null</returns>
        private Image GetButtonIconAsImage(ToolStripItem item)
        {
            Image icon = null;
            if (item.Tag is IOutlookUIButton button && button.Icon != null)
            {
                // Creates a new bitmap scaled to SystemInformation.SmallIconSize; it becomes
                // this.Image and is disposed in Dispose.
                icon = new Bitmap(button.Icon.ToBitmap(), SystemInformation.SmallIconSize);
            }
            return icon;
        }
        /// <summary>
        /// Event handler for left button click. Invokes the click handler of the first item.
        /// </summary>
        /// <param name="sender">Caller which clicked</param>
        /// <param name="e">Event parameter</param>
        private void OnClick(object sender, EventArgs e)
        {
            // OnClick is subscribed only after the list had at least one item; ButtonClick then
            // acts as if this item had been clicked.
            ToolStripItem item = m_oContextMenuStrip.Items[0];
            if (item != null)
            {
                ButtonClick(item, e);
            }
        }

        private bool ButtonContextMatches(IOutlookUIButton button)
        {
            // Bitwise flag test: a button whose ButtonContext is Explorer|Inspector matches in
            // both windows, and one with only Explorer is left out in an Inspector.
            return (m_Context == ControlContext.Explorer && (button.ButtonContext & OutlookUIButtonContext.Explorer) > 0 ||
                m_Context == ControlContext.Inspector && (button.ButtonContext & OutlookUIButtonContext.Inspector) > 0);
        }

        private IOutlookUIContext GetCurrentApplicationContext()
        {
            // Builds a fresh context on each call, so suggestions (capped at
            // ConfigFileReader.MaxSuggestedLocations by the wrapper), location and options are
            // read at that moment. Any context other than Explorer is reported as Inspector.
            return OutlookUIApplicationContext.GetInstance(
                m_Context == ControlContext.Explorer ? OutlookUIButtonContext.Explorer : OutlookUIButtonContext.Inspector,
                m_parent.GetSuggestions(),
                m_parent.GetSelectedLocation(),
                m_parent.GetSelectedFilingOptions(),
                m_parent.ParentWindow, 
                m_parent.IsUnsentMessage);
        }
        private ToolStripMenuItem GetMenuItem(IOutlookUIButton button)
        {
            // Enabled is computed once while the menu is built and is not refreshed until
            // PopulateCustomActions runs again.
            ToolStripMenuItem item = new ToolStripMenuItem
            {
                Tag = button,
                Text = button.Name ?? string.Empty,
                ToolTipText = button.Tooltip ?? string.Empty,
                Image = button.Icon?.ToBitmap(),
                Enabled = button.GetEnabled(GetCurrentApplicationContext()),
                AccessibleName = button.Name ?? string.Empty
            };
            // Leaf items get ButtonClick; any other button type becomes a submenu filled
            // recursively from its Buttons under the same context filter.
            if (button.ButtonType == OutlookUIButtonType.MenuItem)
            {
                item.Click += new EventHandler(ButtonClick);
            }
            else
            {
                PopulateMenu(item.DropDownItems, button.Buttons);
            }
            return item;
        }

        private void PopulateMenu(ToolStripItemCollection items, List<IOutlookUIButton> buttons)
        {
            // Null lists and null entries are skipped.
            if (buttons != null)
            {
                foreach (var button in buttons)
                {
                    if (button != null && ButtonContextMatches(button))
                    {
                        items.Add(GetMenuItem(button));
                    }
                }
            }
        }

        protected void ButtonClick(object sender, EventArgs e)
        {
            // Only menu items tagged with an IOutlookUIButton act; the response goes to the
            // wrapper, which forwards it to the toolbar control.
            if (sender is ToolStripMenuItem item)
            {
                var button = item.Tag as IOutlookUIButton;
                if (button != null)
                {
                    var response = button.Execute(GetCurrentApplicationContext());
                    m_parent.ProcessAction(response);
                }
            }
        }

        protected override void Dispose(bool disposing)
        {
            // Handlers are removed from the items before the strip that owns them is disposed;
            // this cleanup runs whether or not disposing is true.
            UnsubscribeButtons(m_oContextMenuStrip?.Items);
            SafeDispose(m_oContextMenuStrip);
            SafeDispose(this.Image);
            try
            {
                this.Click -= OnClick;
            }
            catch { }
            this.m_parent = null;
            base.Dispose(disposing);
        }

        private void SafeDispose(IDisposable obj)
        {
            try
            {
                obj?.Dispose();
            }
            catch { } // Don't worry about exceptions. Just dispose as much as possible
        }
        private void UnsubscribeButtons(ToolStripItemCollection items)
        {
            try
            {
                if (items != null)
                {
                    // Walks the item tree recursively and removes OnClick only from items with no
                    // drop-down children; a failure on one item is logged and the loop continues.
                    foreach (ToolStripMenuItem item in items)
                    {
                        if (item.DropDownItems.Count > 0)
                        {
                            UnsubscribeButtons(item.DropDownItems);
                        }
                        else
                        {
                            try
                            {
                                item.Click -= OnClick;
                            }
                            catch (Exception e)
                            {
                                WProdCloudLog.PublishException(ExceptionType.Unhandled, e, "UnregisterButtons: Unregister OnClick: " + e.Message);
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                WProdCloudLog.PublishException(ExceptionType.Unhandled, ex, "UnregisterButtons: " + ex.Message);
            }
        }

        public CustomActionMenu()
        {
            // Attaching the strip here lets the split part of the button open it.
            ContextMenuStrip = m_oContextMenuStrip;
            AutoSize = true;
        }

        private ControlContext m_Context;
        protected IFilingOptionsInternal m_parent;
        protected readonly ContextMenuStrip m_oContextMenuStrip = new ContextMenuStrip();
    }
}
