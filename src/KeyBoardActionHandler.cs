/*
 * Routes keyboard shortcuts to the add-in's pane in the active Outlook window. Each public method
 * passes one KeyboardActions value to DoAction, which picks the active explorer or inspector and
 * hands the action on to DoExplorerAction or DoInspectorAction. Those look up the window's wrapper
 * and its UserControl, then call the matching pane method, flip a boolean option or invoke a click
 * handler with null sender and arguments. The static flag s_bAccelerateorKeydown is shared by all
 * calls and keeps one action from starting while another is running.
 */
using System;
using Microsoft.Office.Interop.Outlook;
using System.Windows.Forms;
using daldaTia;
using daldaTia.iwObjects;
using daldaTia.IWInterfaces;
using daldaTia.Utilities;
using pelveVioEMMCommon;

namespace teldeRa
{
    public static class KeyboardActionHandler
    {
        /// <summary>
        /// True while an action is running; DoAction checks and sets it, and its finally block
        /// clears it.
        /// </summary>
        private static bool s_bAccelerateorKeydown = false;
        /// <summary>
        /// Each public method is a one-line entry point for one action; ShowSearchOptions maps to
        /// KeyboardActions.SearchOptions, the only pair whose names differ.
        /// </summary>
        public static void SaveAttachments()
        {
            DoAction(KeyboardActions.SaveAttachments);
        }
        public static void QuickFile()
        {
            DoAction(KeyboardActions.QuickFile);
        }
        public static void BrowseFolder()
        {
            DoAction(KeyboardActions.BrowseFolder);
        }
        public static void ToggleOptionPrint()
        {
            DoAction(KeyboardActions.ToggleOptionPrint);
        }
        public static void ToggleOptionFileAsPrivate()
        {
            DoAction(KeyboardActions.ToggleOptionFileAsPrivate);
        }
        public static void ToggleOptionDelete()
        {
            DoAction(KeyboardActions.ToggleOptionDelete);
        }
        public static void ShowSuggestions()
        {
            DoAction(KeyboardActions.ShowSuggestions);
        }
        public static void ShowLanguage()
        {
            DoAction(KeyboardActions.ShowLanguage);
        }
        public static void ShowSearchOptions()
        {
            DoAction(KeyboardActions.SearchOptions);
        }
        public static void FocusLocation()
        {
            DoAction(KeyboardActions.FocusLocation);
        }
        public static void SecureSend()
        {
            DoAction(KeyboardActions.SecureSend);
        }
        public static void ShowRecentSearchs()
        {
            DoAction(KeyboardActions.ShowRecentSearchs);
        }
        /// <summary>
        /// The explorer takes priority; the inspector is tried only when the active window is not
        /// an explorer. The guard is cleared even if the action throws.
        /// </summary>
        private static void DoAction(KeyboardActions action)
        {
            // A call that arrives while the flag is set, such as one triggered from inside a
            // running action, is dropped rather than queued.
            if (!s_bAccelerateorKeydown)
            {
                s_bAccelerateorKeydown = true;
                try
                {
                    Explorer explorer = ActiveWindow.GetActiveWindow() as Explorer;
                    if (explorer != null)
                    {
                        DoExplorerAction(action, explorer);
                    }
                    else
                    {
                        Inspector inspector = ActiveWindow.GetActiveInspector() as Inspector;
                        if (inspector != null)
                        {
                            DoInspectorAction(action, inspector);
                        }
                    }
                }
                finally
                {
                    s_bAccelerateorKeydown = false;
                }
            }
        }

        /// <summary>
        /// A missing link in the chain (not an Explorer, no wrapper or no UserControl) ends the
        /// call silently, and enum values without a case do nothing.
        /// </summary>
        private static void DoExplorerAction(KeyboardActions action, object OutlookExplorer)
        {
            Explorer oExplorer = OutlookExplorer as Explorer;
            if (oExplorer != null)
            {
                ExplorerWrapper oEW = ActiveExplorers.GetExplorerWrapper(oExplorer);

                if (oEW != null)
                {
                    var oEmmPane = oEW.UserControl;
                    if (oEmmPane != null)
                    {
                        switch (action)
                        {
                            case KeyboardActions.BrowseFolder:
                                oEmmPane.BrowseSelectOrFile();
                                break;
                            case KeyboardActions.QuickFile:
                                oEmmPane.idQuickFile_Click(null, null);
                                break;
                            case KeyboardActions.SaveAttachments:
                                oEmmPane.ShowSaveAttachmentMenu();
                                break;
                            case KeyboardActions.ShowSuggestions:
                                oEmmPane.ShowSuggestionAndRecentLocations();
                                break;
                            case KeyboardActions.ShowRecentSearchs:
                                oEmmPane.ShowRecentSearchs();
                                break;
                            case KeyboardActions.ToggleOptionDelete:
                                // Each toggle reads the current value through oEW.UserControl, the
                                // same object as oEmmPane, and writes back its negation.
                                oEmmPane.Delete = !oEW.UserControl.Delete;
                                break;
                            case KeyboardActions.ToggleOptionFileAsPrivate:
                                oEmmPane.Private = !oEW.UserControl.Private;
                                break;
                            case KeyboardActions.ToggleOptionPrint:
                                oEmmPane.Print = !oEW.UserControl.Print;
                                break;
                            case KeyboardActions.ShowLanguage:
                                oEmmPane.ShowLanguage();
                                break;
                            case KeyboardActions.SearchOptions:
                                oEmmPane.ShowSearchOptions();
                                break;
                            case KeyboardActions.FocusLocation:
                                oEmmPane.FocusLocation();
                                break;
                            case KeyboardActions.SecureSend:
                                oEmmPane.M_idSecureSend_Click(null, null);
                                break;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Only mail items are handled; an inspector showing any other item type does nothing.
        /// </summary>
        private static void DoInspectorAction(KeyboardActions action, object OutlookInspector)
        {
            Inspector oInspector = OutlookInspector as Inspector;
            if (oInspector != null)
            {
                MailItem oMailItem = oInspector.CurrentItem as MailItem;
                if (oMailItem != null)
                {
                    MailItemWrapper oMIW = InspectorManager.GetMailItemWrapper(oMailItem);
                    if (oMIW != null)
                    {
                        if (oMIW.UserControl != null)
                        {
                            switch (action)
                            {
                                case KeyboardActions.BrowseFolder:
                                    // Browsing and suggestions are shown only when this
                                    // inspector's window is the foreground window; the other
                                    // actions run without that check.
                                    if (IsForegroundWindow(oInspector))
                                        oMIW.UserControl.BrowseSelectOrFile();
                                    break;
                                case KeyboardActions.QuickFile:
                                    oMIW.UserControl.idQuickFile_Click(null, null);
                                    break;
                                case KeyboardActions.SaveAttachments:
                                    oMIW.UserControl.ShowSaveAttachmentMenu();
                                    break;
                                case KeyboardActions.ShowSuggestions:
                                    if (IsForegroundWindow(oInspector))
                                        oMIW.UserControl.ShowSuggestionAndRecentLocations();
                                    break;
                                case KeyboardActions.ShowRecentSearchs:
                                    oMIW.UserControl.ShowRecentSearchs();
                                    break;
                                case KeyboardActions.ToggleOptionDelete:
                                    oMIW.UserControl.Delete = !oMIW.UserControl.Delete;
                                    break;
                                case KeyboardActions.ToggleOptionFileAsPrivate:
                                    oMIW.UserControl.Private = !oMIW.UserControl.Private;
                                    break;
                                case KeyboardActions.ToggleOptionPrint:
                                    oMIW.UserControl.Print = !oMIW.UserControl.Print;
                                    break;
                                case KeyboardActions.ShowLanguage:
                                    oMIW.UserControl.ShowLanguage();
                                    break;
                                case KeyboardActions.SearchOptions:
                                    oMIW.UserControl.ShowSearchOptions();
                                    break;
                                case KeyboardActions.FocusLocation:
                                    oMIW.UserControl.FocusLocation();
                                    break;
                                case KeyboardActions.SecureSend:
                                    oMIW.UserControl.M_idSecureSend_Click(null, null);
                                    break;
                            }
                        }
                    }
                }
            }
        }
        
        /// <summary>
        /// Gets the inspector's window handle through IOleWindow and compares it with the system
        /// foreground window; an object that does not implement IOleWindow counts as not in the
        /// foreground.
        /// </summary>
        private static bool IsForegroundWindow(object OutlookInspector)
        {
            IOleWindow ioleW = OutlookInspector as IOleWindow;
            if (ioleW != null)
            {
                IntPtr handle;
                ioleW.GetWindow(out handle);
                return (handle == UnManagedMethods_GetForegroundWindow());
            }
            return false;
        }
        
        /// <summary>
        /// Passes straight through to the native GetForegroundWindow declared in UnManagedMethods.
        /// </summary>
        private static IntPtr UnManagedMethods_GetForegroundWindow()
        {
            return UnManagedMethods.GetForegroundWindow();
        }
    }
            
}
