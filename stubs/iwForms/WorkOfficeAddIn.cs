// Stand-in for the maker's Office add-in library (Com.daldaTia.WorkOfficeAddIn): the document-properties pane (shows the address it was given), locale set-up and Office settings.
using System;
using System.Drawing;
using System.Globalization;
using System.Windows.Forms;
using daldaTia.IWInterfaces;
using Microsoft.Win32;

namespace Com.daldaTia.WorkOfficeAddIn
{
    public class DocWebControl : UserControl, IWDocWebControl
    {
        private readonly TextBox addressBox;
        private readonly TextBox contentBox;

        protected DocWebControl(object actionHandler)
        {
            ActionHandler = actionHandler;
            addressBox = new TextBox { Dock = DockStyle.Top, ReadOnly = true, Name = "addressBox" };
            contentBox = new TextBox { Dock = DockStyle.Fill, ReadOnly = true, Multiline = true, ScrollBars = ScrollBars.Vertical, Name = "contentBox" };
            Controls.Add(contentBox);
            Controls.Add(addressBox);
            Size = new Size(300, 400);
        }

        public static IWDocWebControl CreateInstance(object actionHandler)
        {
            return new DocWebControl(actionHandler);
        }

        public object ActionHandler { get; }

        public bool PatchKeyboardFocus { get; set; }

        public string LoginUserId { get; set; }

        public string CustomerId { get; set; }

        public string Url { get; private set; }

        public string Html { get; private set; }

        public void InitDocumentUrl(string baseUrl, string docUrl, string token)
        {
            Url = (baseUrl ?? string.Empty).TrimEnd('/') + "/" + (docUrl ?? string.Empty).TrimStart('/');
            Html = null;
            addressBox.Text = Url;
            contentBox.Text = string.Empty;
        }

        public void NavigateToString(string html)
        {
            Url = "about:blank";
            Html = html;
            addressBox.Text = Url;
            contentBox.Text = html;
        }
    }

    public static class ResourceInitializer
    {
        public static CultureInfo Culture { get; private set; }

        public static void InitializeLocale()
        {
            Culture = CultureInfo.CurrentUICulture;
        }
    }

    public class OfficeVendor
    {
        public bool IsMicrosoft365 { get; set; }

        public static OfficeVendor FromRegistry()
        {
            string releaseIds = null;
            try
            {
                using (RegistryKey key = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Microsoft\Office\ClickToRun\Configuration"))
                {
                    releaseIds = key?.GetValue("ProductReleaseIds") as string;
                }
            }
            catch (Exception)
            {
            }
            return new OfficeVendor { IsMicrosoft365 = releaseIds != null && releaseIds.IndexOf("O365", StringComparison.OrdinalIgnoreCase) >= 0 };
        }
    }

    public static class WOfficeSettings
    {
        private static OfficeVendor vendor;

        public static OfficeVendor Vendor
        {
            get => vendor ?? (vendor = OfficeVendor.FromRegistry());
            set => vendor = value;
        }
    }
}
