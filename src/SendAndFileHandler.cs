/*
 * Hooks Outlook's ItemSend event and decides, for each outgoing mail item, whether and how to file
 * it into folders as it is sent. Initialize stores the Application in a static field and
 * subscribes Application_ItemSend. The handler skips non-mail items and task responses, and can
 * also skip sends with no window. It checks recipient addresses against the server's email domains
 * and finds the task pane control of the item's inspector or inline reply. It then files silently
 * with the pane's folders, raises a send event without a dialog, shows the filing dialog, or
 * clears filing markers. If the filing step returns Cancel, the send is cancelled; otherwise the
 * conversation index is recorded and the item may be turned into a secure message.
 */
using Microsoft.Office.Interop.Outlook;
using System;
using System.Collections.Generic;
using daldaTia.iwObjects;
using daldaTia.IWInterfaces;
using daldaTia.Utilities;
using pelveVioEMMCommon;
namespace teldeRa
{
    public static class SendAndFileHandler
    {
        /// <summary>
        /// Shared Outlook application set by Initialize; IsActiveInlineResponse reads it, and a
        /// null value there simply yields false.
        /// </summary>
        static Application m_oApplication;

        /// <summary>
        /// Automatic send-and-file needs all three switches: the user's ForceFileOnSend preference
        /// and the config ForceFileOnSend must both be nonzero, and EMM must be enabled.
        /// </summary>
        private static bool GetSendAndFilePreference()
        {
            return Preferences.FilingOptions.ForceFileOnSend != 0 && ConfigFileReader.ForceFileOnSend != 0 && ConfigFileReader.EnableEMM;
        }

        /// <summary>
        /// A folder address among the recipients forces send-and-file regardless of the preference
        /// switches.
        /// </summary>
        private static bool ShouldDoSendAndFile(bool bEmailHasFolderAddress)
        {
            return bEmailHasFolderAddress || GetSendAndFilePreference();
        }

        // Determines whether the actual item has task response in the subject.
        private static bool IsTaskResponse(object mailItem)
        {
            // Stays false for non-mail items, an empty subject, or when either localized marker
            // string is empty; both markers must be non-empty before either is searched.
            bool isTaskResponse = false;

            MailItem actualItem = mailItem as MailItem;
            if (actualItem != null)
            {
                string subject = actualItem.Subject;
                if (!string.IsNullOrEmpty(subject))
                {
                    string taskCompletedString = Mui.Instance.TaskCompleted;
                    string taskUpdatedString = Mui.Instance.TaskUpdated;
                    if (!string.IsNullOrEmpty(taskCompletedString) && !string.IsNullOrEmpty(taskUpdatedString))
                    {
                        // Ordinal-style invariant search anywhere in the subject, so a marker at
                        // index 0 or mid-subject both count, while -1 means not found.
                        int taskStatementIndex = subject.IndexOf(taskCompletedString, StringComparison.InvariantCulture);
                        int taskUpdatedIndex = subject.IndexOf(taskUpdatedString, StringComparison.InvariantCulture);
                        if (0 <= taskStatementIndex || 0 <= taskUpdatedIndex)
                        {
                            isTaskResponse = true;
                        }
                    }
                }
            }
            return isTaskResponse;
        }

        private static bool EmailHasFolderAddress(object mailItem)
        {
            Log.TraceEnter();

            // Stays false for non-mail items and when reading recipients throws, since the
            // exception is published and swallowed.
            bool bMaybeEmailHasFolderAddress = false;
            MailItem item = mailItem as MailItem;
            if (item != null)
            {
                try
                {
                    int recipientCount = item.Recipients.Count;
                    if (recipientCount > 0)
                    {
                        // Outlook's Recipients collection is 1-based, so the loop walks from Count
                        // down to 1; the scan stops at the first address that matches.
                        for (int i = recipientCount; i >= 1; --i)
                        {
                            Recipient recipient = item.Recipients[i];
                            // Only recipients with a non-empty address count, and those whose Type
                            // is 1 or the originator type are skipped.
                            if (recipient != null && (!string.IsNullOrEmpty(recipient.Address)) && (1 != recipient.Type && (int)OlMailRecipientType.olOriginator != recipient.Type))
                            {
                                foreach (string emailDom in ServerSettings.AllEmailDomains)
                                {
                                    if (recipient.Address.ToLowerInvariant().EndsWith(emailDom))
                                    {
                                        bMaybeEmailHasFolderAddress = true;
                                        break;
                                    }
                                }
                                // The inner break only leaves the domain loop; this second break
                                // also ends the recipient loop once a match is found.
                                if (bMaybeEmailHasFolderAddress)
                                {
                                    break;
                                }
                            }
                        }
                    }
                }
                catch (System.Exception ex)
                {
                    WProdCloudLog.PublishException(ExceptionType.eException, ex, "MyThisAddIn.EmailHasFolderAddress");
                }
            }

            Log.TraceExit();
            return bMaybeEmailHasFolderAddress;
        }

        /// <summary>
        /// Any failure, including a null MessageClass, is published and swallowed, so the send
        /// continues unchanged.
        /// </summary>
        private static void RemoveFilingProperties(object OutlookMailItem)
        {
            try
            {
                MailItem OMailItem = OutlookMailItem as MailItem;
                // Only items whose class starts with the filing prefix are touched; any other
                // message class is left as is, properties included.
                if (OMailItem != null && OMailItem.MessageClass.StartsWith("IPM.Note.WorkSite.Ems"))
                {
                    // The item goes back to the plain note class, and the five filing properties
                    // are deleted through the wrapper's SafeDeleteProperty.
                    OMailItem.MessageClass = "IPM.Note";

                    IPropertyAccessorWrapper oPropertyAccessorWrapper = PropertyAccessorWrapper.Create(OMailItem.PropertyAccessor);
                    oPropertyAccessorWrapper.SafeDeleteProperty(Constants.sfilingStatus);
                    oPropertyAccessorWrapper.SafeDeleteProperty(Constants.filingStatusCode);
                    oPropertyAccessorWrapper.SafeDeleteProperty(Constants.filingDocumentID);
                    oPropertyAccessorWrapper.SafeDeleteProperty(Constants.filingFolder);
                    oPropertyAccessorWrapper.SafeDeleteProperty(Constants.filingLocation);
                }
            }
            catch (System.Exception ex)
            {
                WProdCloudLog.PublishException(ExceptionType.eException, ex, ex.Message);
            }
        }

        /// <summary>
        /// True only for a MailItem whose inspector yields no window handle; a null or non-mail
        /// item gives false.
        /// </summary>
        private static bool IsNoUISend(object MailItem)
        {
            bool noUIInspector = false;
            IntPtr inspectorRef = IntPtr.Zero;
            if (MailItem is MailItem && !TryGetWindowHandle(MailItem, out inspectorRef))
            {
                noUIInspector = true;
            }
            return noUIInspector;
        }

        // Gets the window handle from the oleWindow.
        private static bool TryGetWindowHandle(object MailItem, out IntPtr oIntPtr)
        {
            // Returns true only when the inspector exposes IOleWindow and GetWindow gives a
            // non-zero handle; on any exception the handle stays IntPtr.Zero and the result is
            // false.
            bool bRetVal = false;
            oIntPtr = IntPtr.Zero;
            try
            {
                MailItem item = MailItem as MailItem;
                if (item != null)
                {
                    IOleWindow oleWindow = item.GetInspector as IOleWindow;
                    if (oleWindow != null)
                    {
                        oleWindow.GetWindow(out oIntPtr);
                        bRetVal = (!(oIntPtr.Equals(IntPtr.Zero)));
                    }
                    else
                    {
                        Log.Debug("ERROR: OleWindow is NULL");
                    }
                }
            }
            catch (System.Exception ex)
            {
                WProdCloudLog.PublishException(ExceptionType.eException, ex, ex.ToString());
            }
            return bRetVal;
        }

    /// <summary>
    /// Inline replies are only checked from Outlook major version 15 on; earlier versions always
    /// report false.
    /// </summary>
    private static bool IsActiveInlineResponse()
        {
            bool isInlineResponse = false;
            if (OutlookSettings.Version.Major >= 15)
            {
                try
                {
                    Explorer activeExplorer = m_oApplication?.ActiveExplorer();
                    var response = activeExplorer?.ActiveInlineResponse;
                    // The active explorer's ActiveInlineResponse being non-null is what marks the
                    // send as coming from a reading-pane reply.
                    isInlineResponse = (response != null);
                }
                catch (System.Exception ex)
                {
                    WProdCloudLog.PublishException(ExceptionType.eException, ex, ex.ToString());
                }
            }
            return isInlineResponse;
        }

        /// <summary>
        /// Must run before any send is handled, because the handler and IsActiveInlineResponse
        /// depend on m_oApplication.
        /// </summary>
        public static void Initialize(Application application)
        {
            m_oApplication = application;
            m_oApplication.ItemSend += Application_ItemSend;
        }

        /// <summary>   
        /// Event handler when an email is sent.
        /// </summary>
        private static void Application_ItemSend(object Item, ref bool Cancel)
        {
            Log.TraceEnter();
            MailItem mailItem = null;
            string strConversationIndex = null;
            try
            {
                Log.Info("Application_ItemSend - Begin");
                // Cancel is reset first, so it only becomes true when a filing step returns Cancel
                // or CreateSecureMessage sets it.
                Cancel = false;
                mailItem = Item as MailItem;
                // A send with no window is skipped only when the config flag
                // SuppressSendAndFileOnNoUI is also set; otherwise it is processed like any other.
                bool bSuppressedNoUISend = IsNoUISend(mailItem) && ConfigFileReader.SuppressSendAndFileOnNoUI;
                if (!bSuppressedNoUISend && mailItem != null && !IsTaskResponse(mailItem))
                {
                    // Without a current server REST service, all filing work is skipped, but the
                    // capture and secure-message steps after this block still run.
                    if (ConnectionMgr.CurrentServer?.RestService != null)
                    {
                        // Old filing markers are stripped before the new decision, so an item
                        // reused from a filed message does not carry stale status into this send.
                        RemoveFilingProperties(mailItem);

                        // Use, Save on Send Email setting for preference settings from server and from option dialog.
                        if (ConfigFileReader.SaveEmailOnSend == 1 && !MAPISession.IsExchangeOnlineMode)
                        {
                            Log.Debug("Saving email");
                            mailItem.Save();
                        }

                        FilingLocations locations = new FilingLocations();

                        Log.Info("Check for folder email address");
                        bool bEmailHasFolderAddress = EmailHasFolderAddress(mailItem);
                        // This flag is only consulted in the no-folder-address branch below; when
                        // a folder address exists, that branch runs regardless.
                        bool bShouldDoSendAndFile = ShouldDoSendAndFile(bEmailHasFolderAddress);

                        EmmTaskPaneUserControl userControl = GetUserControl(mailItem);
                        // With no inline reply and no task pane control, send-and-file also needs
                        // EnableSendAndFileOnSendToRecipient; for example, a send from code with
                        // no open window and that setting off never shows the dialog.
                        if (!IsActiveInlineResponse() && (userControl == null))
                        {
                            Log.Debug("SMTP ItemSend without new_inspector");

                            bShouldDoSendAndFile = bShouldDoSendAndFile && ConfigFileReader.EnableSendAndFileOnSendToRecipient;
                        }

                        //call filing dialog if folder address exists(specific case send and file) or send and file enabled.
                        if (bEmailHasFolderAddress)
                        {
                            FilingLocations additionalLocations = null;
                            if (userControl != null)
                            {
                                additionalLocations = userControl.SelectedFolders;
                                // Silent filing runs only when the pane has selected folders and
                                // FileTo is checked; folders selected with FileTo unchecked lead
                                // only to tracking and no filing here.
                                if ((additionalLocations != null) && !additionalLocations.IsEmpty && userControl.FileToChecked)
                                {
                                    // locations starts empty, so after this call it holds just the
                                    // pane's selected folders.
                                    AddSelectedLocationsToRecipients(locations, userControl);

                                    FilingHelper filingHelper = new FilingHelper(null, FilingDialogModes.TaskPaneNoUI, mailItem, userControl, false);
                                    filingHelper.FilingLocationsObject = locations;

                                    strConversationIndex = mailItem.ConversationIndex;

                                    // note we will not check IsInvokeRequired here. If the filing dialog shows up, it needs to be on the UI thread (it can be
                                    // because the dialog will wait for the filing suggestion background threads to return.
                                    FilingEvents filingEvent = filingHelper.Execute();
                                    // A Cancel result from filing cancels the whole send.
                                    Cancel = (FilingEvents.Cancel == filingEvent);
                                    Log.Debug("FilingEvent = " + filingEvent.ToString());

                                    if (!Cancel)
                                    {
                                        userControl?.m_oSegmentLogging.Track("Email Send and File Triggered - FileTo Checked and Folder Address added");
                                    }
                                    else
                                    {
                                        userControl?.m_oSegmentLogging.TrackCancelledEvent("Email Send and File Triggered - FileTo Checked and Folder Address added");
                                    }
                                }
                                else
                                {
                                    userControl?.m_oSegmentLogging.Track("Email Send and File Triggered - Folder Address added");
                                }
                            }

                            // With no pane folders at all, the send event is raised without a
                            // dialog; eventArg.SelectedLocations is the same locations object,
                            // which is why its Count is checked after Fire_OnSend.
                            if ((additionalLocations == null) || additionalLocations.IsEmpty)
                            {
                                FilingDialogEventArgs eventArg = new FilingDialogEventArgs();
                                OutlookItem oMsgAsListItem = new OutlookItem(mailItem);
                                eventArg.MailItemObject = oMsgAsListItem;
                                eventArg.CurrentFilingAction = FilingLocationsDialog.enumFilingOptions.SendAndFile;
                                eventArg.SelectedLocations = locations;
                                FilingHelper.Fire_OnSend(ref eventArg, false);     // Doing a NoUI on the above fields. Will not give an option for multi email send.
                                if (locations.Count > 0)
                                    Globals.SuggestionDB.AddToFilingSuggestions(eventArg.SelectedLocations.LocationObjects, mailItem);
                            }
                        }
                        else
                        {
                            // Folder address was not specified in the email address.
                            // Use filing setting from server and launch the filing dialog if necessary
                            if (userControl != null)
                            {
                                // In this branch the pane's own collection replaces the empty
                                // local one, so the checks below look at the pane's folders.
                                locations = userControl.SelectedFolders;
                            }

                            // Silent filing also starts when the only selection is offline
                            // folders, for example zero online locations and one offline folder.
                            if (userControl != null && userControl.FileToChecked && (locations.Count > 0 || userControl.m_oSelectedOfflineFolders.Count > 0))
                            {
                                FilingHelper filingHelper = new FilingHelper(null, FilingDialogModes.TaskPaneNoUI, mailItem, userControl, false);
                                filingHelper.FilingLocationsObject = locations;

                                strConversationIndex = mailItem.ConversationIndex;

                                // note we will not check IsInvokeRequired here. If the filing dialog shows up, it needs to be on the UI thread (it can be
                                // because the dialog will wait for the filing suggestion background threads to return.
                                FilingEvents filingEvent = filingHelper.Execute();
                                Cancel = (FilingEvents.Cancel == filingEvent);
                                Log.Debug("FilingEvent = " + filingEvent.ToString());

                                if (!Cancel)
                                {
                                    userControl?.m_oSegmentLogging.Track("Email Send and File Triggered - FileTo Checked");
                                }
                                else
                                {
                                    userControl?.m_oSegmentLogging.TrackCancelledEvent("Email Send and File Triggered - FileTo Checked");
                                }
                            }
                            else if (bShouldDoSendAndFile)
                            {
                                using (FilingLocationsDialog filingLocationsDialog = new FilingLocationsDialog(new OutlookItem(mailItem), false, 1))
                                {
                                    // Set the subject of the email in the Filing Message box for context.
                                    filingLocationsDialog.SetEmailDescription(mailItem.Subject);

                                    FilingHelper filingHelper = new FilingHelper(filingLocationsDialog, FilingDialogModes.SendAndFileDialog, mailItem, userControl, false);

                                    using (new EnableThemingInScope(true))
                                    {
                                        IntPtr emailWindowHandle;
                                        TryGetWindowHandle(mailItem, out emailWindowHandle);
                                        // A conversation index recorded for this window's handle
                                        // takes priority over the item's own index; the map lookup
                                        // needs a non-zero handle.
                                        if (emailWindowHandle != IntPtr.Zero && MailItemWrapper.GetWindowHandConversationIndexMap().ContainsKey(emailWindowHandle))
                                        {
                                            strConversationIndex = MailItemWrapper.GetWindowHandConversationIndexMap()[emailWindowHandle].strConversationIndex;
                                        }
                                        else
                                        {
                                            strConversationIndex = mailItem.ConversationIndex;
                                        }

                                        FilingEvents filingEvent = filingHelper.Execute();
                                        Cancel = (FilingEvents.Cancel == filingEvent);
                                        Log.Debug("FilingEvent = " + filingEvent.ToString());
                                        if (!Cancel)
                                        {
                                            // Choosing send-only is not a cancel, so the mail goes
                                            // out, but it is tracked as a cancelled filing event
                                            // with the dialog's selections.
                                            if (FilingEvents.SendOnly == filingEvent)
                                            {
                                                userControl?.m_oSegmentLogging.TrackCancelledEvent("Email Send Only Triggered", filingLocationsDialog.GetSelectedLocations());
                                            }
                                            else
                                            {
                                                userControl?.m_oSegmentLogging.Track("Email Send and File Triggered", filingLocationsDialog.GetSelectedLocations());
                                            }
                                        }
                                    }
                                }
                            }
                            else if (0 == ConfigFileReader.ForceFileOnSend)
                            {
                                FilingHelper.ResetProcessInboxFiler(mailItem);
                                if (ConfigFileReader.RemoveLuggageTagForSendOnly)
                                {
                                    FilingHelper.RemoveLuggageTagForSendOnly(mailItem);
                                }
                            }

                        }
                    }
                }
                // This block runs for every non-cancelled send, including suppressed,
                // task-response and no-server cases, but only when Item is a MailItem does it
                // capture actions.
                if (!Cancel)
                {
                    if (mailItem != null)
                    {
                        if (!string.IsNullOrEmpty(strConversationIndex))
                        {
                            // The index set by a filing path is preferred; otherwise the item's
                            // own index is used and kept for the tracker step below.
                            MailItemWrapper.CaptureUserActions(mailItem, strConversationIndex);
                        }
                        else
                        {
                            strConversationIndex = mailItem.ConversationIndex;
                            MailItemWrapper.CaptureUserActions(mailItem, mailItem.ConversationIndex);
                        }
                    }
                    //clean filing locations of current Inline response from inline tracker if already filed on send.
                    if (!string.IsNullOrEmpty(strConversationIndex))
                    {
                        string filingConversationIndex = strConversationIndex;
                        // Tracker keys are at most 32 characters, so a 44-character index is cut
                        // to its first 32 before lookup.
                        if (filingConversationIndex.Length > 32)
                        {
                            filingConversationIndex = filingConversationIndex.Substring(0, 32);
                        }
                        if (InlineResponseTracker.InlineResponseSelectedLocations.ContainsKey(filingConversationIndex))
                        {
                            InlineResponseTracker.InlineResponseSelectedLocations.Remove(filingConversationIndex);
                        }
                    }
                    if (mailItem != null)
                    {
                        var mailItemWrapper = InspectorManager.GetMailItemWrapper(mailItem);
                        // The wrapper may set Cancel, which can still block a send that filing
                        // allowed; no wrapper means no secure-message step.
                        mailItemWrapper?.CreateSecureMessage(ref Cancel);
                    }
                }
            }
            catch (System.Exception ex)
            {
                // Exceptions are published and swallowed, so Cancel keeps whatever value it had
                // when the failure occurred.
                WProdCloudLog.PublishException(ExceptionType.eException, ex, "MyThisAddIn.ItemSend");
            }
            Log.Info("Application_ItemSend - End");
            Log.TraceExit();
        }

        /// <summary>
        /// Returns null for non-mail items; an inline reply takes its control from the current
        /// explorer, any other send from the item's inspector wrapper.
        /// </summary>
        private static EmmTaskPaneUserControl GetUserControl(object message)
        {
            EmmTaskPaneUserControl userControl = null;
            MailItem oMailItem = message as MailItem;
            if (oMailItem != null)
            {
                if (IsActiveInlineResponse())
                {
                    userControl = ActiveExplorers.CurrentExplorerWrapper?.UserControl;
                }
                else
                {
                    userControl = InspectorManager.GetMailItemWrapper(oMailItem)?.UserControl;
                }
            }
            return userControl;
        }

        /// <summary>
        /// Folders are added only under the same condition the caller checks: non-empty pane
        /// folders with FileTo checked; failures are published as faults and leave
        /// existingLocations as it was.
        /// </summary>
        private static void AddSelectedLocationsToRecipients(FilingLocations existingLocations, EmmTaskPaneUserControl oUserControl)
        {
            try
            {
                FilingLocations additionalLocations = oUserControl.SelectedFolders;
                if ((additionalLocations != null) && !additionalLocations.IsEmpty && oUserControl.FileToChecked)
                {
                    existingLocations.Add(additionalLocations);
                }
            }
            catch (System.Exception ex)
            {
                WProdCloudLog.PublishException(ExceptionType.eFault, ex, ex.ToString());
            }
        }
    }
}
