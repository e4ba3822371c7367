using Com.daldaTia;
using Com.daldaTia.WorkOfficeAddIn;
using daldaTia.Common.Properties;
using daldaTia.IWInterfaces;
using daldaTia.iwObjects;
using daldaTia.Utilities;
using pelveVioEMMCommon;
using ManageAddIn_Outlook;
using Microsoft.Office.Core;
using Microsoft.Office.Tools;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

namespace teldeRa
{
    /// <summary>
    /// Filing Details pane which shows the web view with Work properties
    /// </summary>
    public class FilingDetailsPane : BaseDisposable, IFilingDetailsPane
    {
        /// <summary>
        /// Filing Details pane relies on object of type CustomTaskPane and DocWebControl.
        /// </summary>
        private readonly CustomTaskPane m_oTaskPane;
        private static string documentText = "<html lang = \"en\"><head><title>daldaTia Work</title><meta charset=\"utf-8\"></title><style>p {font-family: \"Arial\",Helvetica,sans-serif }</style></head><body><img src=\"data:image/png;base64,iVBORw0KGgoAAAANSUhEUgAAACAAAAAaCAYAAADWm14/AAAABGdBTUEAALGPC/xhBQAAAkhJREFUSA1j7Fz64/+WY78Z/v37z4APMDIyMqjJMjFUxHAwqMow4VNKkhzTnjOELQeZ+P//f4abj/4yFE3+zvDjF0l24FXM9O0Hfp+j637/+R/D6v3UcwGjdeYn0lwAdBEoOpgpjAUxQUaGWHc2BrIcgB4q5PI52RkZKPQHuVZD9IHS0oA6AOQMFlL9AIr7UEdWBhdTVgY5MSaGD1/+M1x78Jdh3tZfDI9e/iPJOGBSIs0BIMsnF3Iy6Ckj3M3FwcggJcLE4GDIwlA27TvDqet/iXYE0H7SoiDKlQ1u+ap9vxiy+74x1M35DvY5CzMjQ10iBwMbK9H2gxUivEKEPms9iPITV/8wTFrzE67j1Yd/DDNKuBkEeJgY1GWZGS7fIz4USHIAKI5fv//HsP/cH7jlIMb7z4iiRIgPFLDEA5Ic0LboB1aTvS0h4Q6qT24Ai2tSAMXZMMaNDVyigSxdd/A3w8t3iNAgxiEkhQC6gfmh7MAsyQYW3nnyN0q6QFeLi0+2A6x1meGWL931k2H6BvIqKLKjwMkIEu/XgYUQuZaDQoVsB0gIQ1L7VaADKAFkR0ErMEeASsF3pNfmKO4lKwQ42RmApR4nw7wKLoYkb0giRDGVBA5ZDrDVZ2HQUWRmYGJiZAiwZWMQFyKt8EF2H1kOePD8H7iNCDII1ERDLgmRDSeGTVYauPX4H0P+xO/AiomZYe/Z3wy/fhNjFXY1ZDkAZNS5W3/BGLuxxIsysbKQH3/EW4NdJQvQ+0yRLmwMA+EIkJ2RzmwMAOBvpvJUDXYWAAAAAElFTkSuQmCC\">"
            + "<p>{0}</p><p>{1}</p></body ></html>".Replace("{0}", LocalizableResources.FilingDetailsNotAvailable);
        protected IWDocWebControl m_PropertiesControl;

        /// <summary>
        /// static factory method to create an instance of FilingDetailsPane
        /// </summary>
        /// <returns>An instance of FilingDetailsPane</returns>
        public static IFilingDetailsPane CreateInstance(ExplorerWrapper oExpWrapper)
        {
            return new FilingDetailsPane(oExpWrapper, null);
        }

        protected FilingDetailsPane(ExplorerWrapper oExpWrapper, CustomTaskPane oTaskPane)
        {
            IWDocWebControl oDocWebControl = CreateDocWebControl(oExpWrapper);
            if (oTaskPane == null)
            {
                // With no pane supplied, a new pane is attached to this explorer window and titled
                // with the properties label.
                oTaskPane = CustomTaskPanes.Instance.Add(oDocWebControl as System.Windows.Forms.UserControl,
                  LocalizableResources.labelProperties, oExpWrapper.Explorer);
            }

            if (oTaskPane != null)
            {
                oTaskPane.DockPosition = MsoCTPDockPosition.msoCTPDockPositionRight;
                // The initial width is one fifth of the window width, with a minimum of 100
                // pixels.
                oTaskPane.Width = GetWidthFromWindow(oExpWrapper.Handle);
                oTaskPane.DockPositionRestrict = MsoCTPDockPositionRestrict.msoCTPDockPositionRestrictNoHorizontal;

                oDocWebControl.PatchKeyboardFocus = true;

                m_oTaskPane = oTaskPane;
                m_PropertiesControl = oDocWebControl;

                // Hiding the pane asks the owner to dispose this instance, so a closed pane is
                // torn down rather than reused.
                m_oTaskPane.VisibleChanged += new EventHandler((sender, e) =>
                {
                    if (m_oTaskPane != null && m_oTaskPane.Visible == false)
                    {
                        // inform the other interested parties that this instance of the FilingDetailsPane
                        // is no longer needed.
                        DisposeRequested?.Invoke(this, EventArgs.Empty);
                    }
                });
            }
        }

        /// <summary>
        /// Event for requesting dispose so that objects present can be released
        /// </summary>
        public event EventHandler DisposeRequested;

        /// <summary>
        /// Indicates whether the Filing Details pane is visible or not.
        /// </summary>
        public bool Visible
        {
            get
            {
                return m_oTaskPane?.Visible ?? false;
            }
            set
            {
                if (m_oTaskPane != null)
                {
                    m_oTaskPane.Visible = value;
                }
            }
        }

        /// <summary>
        /// Show the web view with document's/email's properties
        /// </summary>
        /// <param name="strDocId">DmsIdInfo of the document or email</param>
        /// <returns>Converted value</returns>
        public string Show(string strDocId)
        {
            if (m_PropertiesControl != null && m_oTaskPane != null)
            {

                // An empty ID shows the placeholder page, and the method then returns the ID
                // unchanged.
                if (String.IsNullOrEmpty(strDocId))
                {
                    ShowBlankPage();
                }
                else
                {
                    // Convert to global ID
                    strDocId = GlobalFunctions.ConvertDocId(strDocId);
                    var connector = ConnectionMgr.GetRestClientByObjectID(strDocId);
                    // When no connector matches the ID, nothing is shown, but the converted ID is
                    // still returned.
                    if (connector != null)
                    {
                        string strToken = connector.Token?.ToString();
                        string strBaseUrl = connector.RestHostUrl;
                        string docURL = String.Format(Constants.DIALOGS_EMAIL_PROPERTIES_URL, strDocId);

                        // This is required for MSA Login Indicator in Outlook. To know whether a customer is on cloud or not
                        m_PropertiesControl.LoginUserId = connector?.LoginUser?.id;
                        m_PropertiesControl.CustomerId = connector?.CustomerID;
                        NavigateToUrl(strBaseUrl, docURL, strToken);
                        m_oTaskPane.Visible = true;
                    }
                }
            }

            return strDocId;
        }

        /// <summary>
        /// Display a blank page when only browsing of locations is done
        /// </summary>
        public void ShowBlankPage()
        {
            try
            {
                if (m_oTaskPane != null && m_PropertiesControl != null)
                {
                    string strDocUrl = "";
                    // An empty document URL always leads to the placeholder page without a message
                    // line.
                    string strToken = ConnectionMgr.GetToken(false);
                    IWDaldaTiaServer oServer = ConnectionMgr.CurrentServer;
                    string strBaseUrl = oServer?.RestHostUrl ?? "";

                    // This is required for MSA Login Indicator in Outlook. To know whether a customer is on cloud or not
                    m_PropertiesControl.LoginUserId = oServer?.LoginUserID;
                    m_PropertiesControl.CustomerId = oServer?.CustomerID;
                    NavigateToUrl(strBaseUrl, strDocUrl, strToken);
                    m_oTaskPane.Visible = true;
                }
            }
            catch (Exception ex)
            {
                WProdCloudLog.PublishException(ExceptionType.Unhandled, ex, "SetFilingDetailsPane");
            }
        }

        /// <summary>
        /// Helper function to navigate to html page with associated content loaded
        /// </summary>
        /// <param name="baseUrl">WORK server url</param>
        /// <param name="docURL">URL to retrieve the document properties from web view</param>
        /// <param name="strToken">OAuth token to pass for authentication of web view</param>
        protected virtual void NavigateToUrl(string baseUrl, string docURL, string strToken)
        {
            // Checked in order: no document means the blank placeholder, and no token means the
            // server-unavailable placeholder.
            if (string.IsNullOrEmpty(docURL))
            {
                m_PropertiesControl?.NavigateToString(documentText.Replace("{1}", ""));
            }
            else if (String.IsNullOrEmpty(strToken))
            {
                m_PropertiesControl?.NavigateToString(documentText.Replace("{1}", LocalizableResources.FilingDetailsServerNotAvailable));
            }
            else
            {

                m_PropertiesControl?.InitDocumentUrl(baseUrl, docURL, strToken);
            }
        }

        /// <summary>
        /// Instantiate an instance of DocWebControl
        /// </summary>
        /// <param name="oExpWrapper">An instance of the current window</param>
        /// <returns>An instance of IWDocWebControl</returns>
        private IWDocWebControl CreateDocWebControl(ExplorerWrapper oExpWrapper)
        {
            return DocWebControl.CreateInstance(new TaskPanelActionHandler(oExpWrapper));
        }

        /// <summary>
        /// This is function to get width of task pane on launch before it is stored in cache.
        /// </summary>
        /// <param name="hWindow">Handle to the Explorer/inspector to identify current monitor width.</param>
        /// <returns>an integer of width </returns>
        private static int GetWidthFromWindow(IntPtr hWindow)
        {
            RECT rc;
            rc = new RECT();
            UnManagedMethods.GetWindowRect(hWindow, ref rc);
            // For example, a 1600-pixel-wide window gives 320; a window rectangle of zero or
            // negative width falls back to one fifth of the working area.
            int width = rc.Right - rc.Left;
            if (width > 0)
            {
                width /= 5;
            }
            else
            {
                width = SystemInformation.WorkingArea.Width / 5;
            }

            if (width < 100)
            {
                width = 100;
            }

            return width;
        }

        /// <summary>
        /// Override function to Dispose additional resources held by instance of the object
        /// </summary>
        /// <param name="disposing">Whether to dispose the objects created</param>
        protected override void Dispose(bool disposing)
        {
            // The bDisposed check makes repeated Dispose calls harmless; the pane is removed from
            // the collection before the objects are disposed.
            if (disposing && bDisposed == false)
            {
                try
                {
                    // We don't expect this to be null. At the most gracefully skip removing it!
                    if (null != m_oTaskPane)
                    {
                        CustomTaskPanes.Instance?.Remove(m_oTaskPane);
                    }
                }
                catch { } // if it is not able to remove, do nothing.

                SafeDispose(m_oTaskPane);
                SafeDispose(m_PropertiesControl);
                bDisposed = true;
            }
        }

    }
}
