/*
 * Dialog for choosing the server folder an Outlook folder files into, with options to map
 * subfolders, file messages as private and leave messages in Outlook after filing. Before showing
 * the form, the caller sets either Folder, for a new link to a known server folder, or MAPIFolder.
 * Initialize runs on Load and fills the path and options from whichever was set. If only the
 * Outlook folder is given and it already has a filing-folder record, the dialog enters edit mode,
 * loads the stored settings and keeps OK disabled until something changes. After closing, the
 * caller reads Folder and the option properties, which read the checkboxes live.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using daldaTia.IWInterfaces;
using daldaTia.iwObjects;
using daldaTia.Utilities;
using pelveVioEMMCommon;

namespace teldeRa
{
    public class EMMFilingFolderDialog : LocalizableEMMFilingFolderDialog, daldaTia.IWInterfaces.IfiwEMMFilingFolderForm, daldaTia.IWInterfaces.IfiwForm
    {
        /// <summary>
        /// Chosen server folder. The caller sets it, Initialize replaces it in edit mode with the
        /// folder loaded from the server, and a successful browse replaces it again.
        /// </summary>
        public IWFolder Folder { get; set; }
        Microsoft.Office.Interop.Outlook.MAPIFolder m_mapiFolder = null;
        bool m_editMode = false;

        /// <summary>
        /// Accepts any object but keeps it only if it is an Outlook MAPIFolder; anything else is
        /// stored as null. Initialize reads its Name when Folder is null, so one of the two must be
        /// set before the form loads.
        /// </summary>
        public object MAPIFolder
        {
            get
            {
                return m_mapiFolder;
            }
            set
            {
                m_mapiFolder = value as Microsoft.Office.Interop.Outlook.MAPIFolder;
            }
        }

        /// <summary>
        /// True only after Initialize found an existing filing-folder record for the Outlook
        /// folder; while true, browsing leaves the subfolder option hidden.
        /// </summary>
        public bool EditMode { get { return m_editMode; } }

        public bool MapAllSubfolders { get { return chkMapSubFolders.Checked; } }

        public bool FileMessagesAsPrivate { get { return chkPrivate.Checked; } }

        public bool LeaveMessagesInOutlookAfterFiling { get { return chkMove.Checked; } }

        public string FilingLocationFolderAsJson
        {
            get
            {
                if (Folder == null)
                    return null;
                var restClient = ConnectionMgr.GetRestClientByObjectID(Folder.ID);
                string sErrmsg = "";
                restClient.GetFolder(Folder, out IWFolder folder, ref sErrmsg);
                return sErrmsg;
            }
        }

        /// <summary>
        /// Wires the button and checkbox handlers, defers loading to the Load event and applies the
        /// FileMessageAsPrivate setting. A value of 3 checks and locks the private box, 2 locks it
        /// in its default state, 1 checks it but leaves it editable, and any other value unchecks
        /// it. In edit mode Initialize later overwrites the checked state with the stored setting,
        /// but the enabled state set here stays.
        /// </summary>
        public EMMFilingFolderDialog()
        {
            pictureBox1.Image = new System.Drawing.Icon(Properties.Resources.Folder, System.Windows.Forms.SystemInformation.SmallIconSize).ToBitmap();
            this.Icon = Properties.Resources.daldaTia;

            this.btnBrowse.Click += new EventHandler(btnBrowse_Click);
            this.btnOK.Click += new EventHandler(btnOk_Click);
            this.btnCancel.Click += new EventHandler(btnCancel_Click);
            this.chkMove.CheckedChanged += new EventHandler(chkMove_CheckedChanged);
            this.chkPrivate.CheckedChanged += new EventHandler(chkPrivate_CheckedChanged);

            this.Load += new System.EventHandler(Initialize);
            if (ConfigFileReader.FileMessageAsPrivate == 3)
            {
                this.chkPrivate.Checked = true;
                this.chkPrivate.Enabled = false;
            }
            else if (ConfigFileReader.FileMessageAsPrivate == 2)
            {
                this.chkPrivate.Enabled = false;
            }
            else if (ConfigFileReader.FileMessageAsPrivate == 1)
            {
                this.chkPrivate.Checked = true;
            }
            else
            {
                this.chkPrivate.Checked = false;
            }
        }

        /// <summary>
        /// Decides whether mapping of subfolders may be offered for Folder, which must be set. With
        /// the setting off, the answer is false. Otherwise the folder agent's answer about adding
        /// custom folders wins. If that answer is null, the folder's name-value pairs decide:
        /// mapping is enabled only if they were returned and lack the FolderTemplateId key.
        /// </summary>
        private bool EnableMapSubfolders(daldaTia.IWInterfaces.IiClientV2 client)
        {
            bool bEnable = false;
            if (ConfigFileReader.EnableMapSubfolders)
            {
                var canDragDrop = WRestAgency.CreateInstance(client).FolderAgent.CanAddCustomFolders(Folder.Database, Folder.ID, ServerSettings.IsFlexibleFoldersEnabled());
                if (canDragDrop != null)
                {
                    bEnable = (bool)canDragDrop;
                }
                else
                {
                    string errMsg = string.Empty;
                    Dictionary<string, string> nameValPairs;
                    client.GetFolderNameValuePairs(new WObject(Folder.Database, Folder.ID), out nameValPairs, ref errMsg);
                    if (nameValPairs != null)
                    {
                        if (nameValPairs.ContainsKey(CONSTANTS.FolderTemplateId)) bEnable = false;
                        else bEnable = true;
                    }
                    else bEnable = false;
                }
            }

            return bEnable;
        }

        /// <summary>
        /// Runs on Load. Any exception is logged under this method's name, and the dialog opens
        /// with whatever was filled in so far.
        /// </summary>
        protected void Initialize(object sender, EventArgs e)
        {
            try
            {
                IiClientV2 restClient = null;

                // Visibility starts from the setting and is refined below once a server client for
                // the folder is known.
                this.chkMapSubFolders.Visible = ConfigFileReader.EnableMapSubfolders;
                if (Folder != null)
                {
                    string folderPath = "";
                    string sMsg = "";

                    restClient = ConnectionMgr.GetRestClientByObjectID(Folder.ID);
                    if (restClient != null)
                    {
                        restClient.GetFolderPath(new WObject(Folder.Database, Folder.ID), out folderPath, ref sMsg);
                        chkMapSubFolders.Visible = EnableMapSubfolders(restClient);
                    }
                    // A missing client or an empty path leaves the path box unchanged.
                    if (folderPath != null && folderPath.Length > 0)
                        this.txtPath.Text = folderPath;
                }
                else
                {
                    IWFilingFolder folder = null;

                    // Only Outlook folders whose name contains the trimmed configured suffix,
                    // matched case-sensitively, are looked up as existing links. Other folders
                    // leave the dialog empty for a new link.
                    if (m_mapiFolder.Name.IndexOf(ConfigFileReader.FolderSuffix.Trim(), StringComparison.Ordinal) >= 0)
                    {
                        restClient = GlobalFunctions.GetServerUsingFolderID(GlobalFunctions.GetFolderEntryId(m_mapiFolder));
                        if (restClient != null)
                            folder = GlobalFunctions.GetFilingFolder(m_mapiFolder);

                        if (folder != null)
                        {
                            m_editMode = true;
                            var otherProperties = folder.other_properties;
                            bool isPrivate = false;
                            foreach (string prop in otherProperties)
                            {
                                // Private is detected only by this exact string among the stored
                                // properties.
                                if (prop == "profile-shareaccess=private") isPrivate = true;
                            }
                            this.chkPrivate.Checked = isPrivate;

                            // Filing option 1 checks the leave-in-Outlook box; any other value
                            // unchecks it.
                            if (folder.filing_option == 1)
                                this.chkMove.Checked = true;
                            else this.chkMove.Checked = false;

                            string folderPath = "";
                            string sErr = "";
                            if (restClient != null)
                            {
                                // The server object ID is built as database, then the Bang
                                // separator, then folder_id. For example, database "DB" and
                                // folder_id "42" give "DB" + Bang + "42".
                                restClient.GetFolderPath(new WObject(folder.Database, folder.Database + CONSTANTS.Bang + folder.folder_id), out folderPath, ref sErr);

                                sErr = string.Empty;
                                restClient.GetFolder(new WObject(folder.Database, folder.Database + CONSTANTS.Bang + folder.folder_id), out IWFolder wFolder, ref sErr);
                                // An empty path means the linked folder was not found: the user is
                                // told and the form closes.
                                if (string.IsNullOrEmpty(folderPath))
                                {
                                    iwMessageBox.Show(daldaTia.Common.Properties.LocalizableResources.LabelUnableToFindTargetFolder,
                                    daldaTia.Common.Properties.LocalizableResources.labeldaldaTiaConfirmation, MessageBoxButtons.OK);
                                    CloseForm();
                                }
                                else if (wFolder != null)
                                {
                                    // Read-only or no-access rights lock browsing and both filing
                                    // options, so the link can be viewed but not changed.
                                    if (wFolder.EffectiveRights == WSAccessRights.wsarReadOnly ||
                                        wFolder.EffectiveRights == WSAccessRights.wsarNoAccess)
                                    {
                                        btnBrowse.Enabled = false;
                                        chkMove.Enabled = false;
                                        chkPrivate.Enabled = false;
                                    }

                                    Folder = wFolder;
                                }
                            }

                            this.txtPath.Text = folderPath;
                            this.chkMapSubFolders.Visible = false;
                            // Setting chkPrivate and chkMove above raised their CheckedChanged
                            // handlers, which enable OK. Disabling OK last restores the unchanged
                            // state. The subfolder option is hidden for an existing link.
                            this.btnOK.Enabled = false;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                WProdCloudLog.PublishException(ExceptionType.exc, ex, nameof(Initialize));
            }
        }
        void btnCancel_Click(object sender, EventArgs e)
        {
            Close();
        }

        void btnOk_Click(object sender, EventArgs e)
        {
            Close();
        }

        void btnBrowse_Click(object sender, EventArgs e)
        {
            var cBrowser = new CBrowseFolder(IntPtr.Zero);
            // Cancelling the browse keeps the earlier choice and its path text.
            var browsedFolder = cBrowser.BrowseLocations("getfolder", false, false);
            if (browsedFolder == null)
                return;
            Folder = browsedFolder;
            string folderPath = "";
            string sMsg = "";
            IiClientV2 restClient = ConnectionMgr.GetRestClientByObjectID(Folder.ID);
            if (restClient != null)
            {
                // OK becomes available only when a server client was found for the browsed folder.
                btnOK.Enabled = true;
                restClient.GetFolderPath(new WObject(Folder.Database, Folder.ID), out folderPath, ref sMsg);
                // In edit mode the subfolder option stays hidden, as Initialize left it.
                if (!m_editMode)
                    chkMapSubFolders.Visible = EnableMapSubfolders(restClient);
            }
            if (folderPath != null && folderPath.Length > 0)
                this.txtPath.Text = folderPath;
        }

        /// <summary>
        /// Any change to either option enables OK, including changes made by code, such as those in
        /// Initialize.
        /// </summary>
        void chkMove_CheckedChanged(object sender, EventArgs e)
        {
            this.btnOK.Enabled = true;
        }

        void chkPrivate_CheckedChanged(object sender, EventArgs e)
        {
            this.btnOK.Enabled = true;
        }

        #region IfiwEMMFilingFolderForm implementation

        public DialogResult ShowForm()
        {
            return this.ShowDialog();
        }

        public DialogResult ShowForm(IWin32Window owner)
        {
            return this.ShowDialog(owner);
        }

        public void CloseForm()
        {
            this.Close();
        }

        public void DisposeForm()
        {
            this.Dispose();
        }
		
        #endregion IfiwEMMFilingFolderForm implementation

        /// <summary>
        /// Factory: uses a plugin-supplied form when the loader returns one, and this dialog
        /// otherwise.
        /// </summary>
        public static readonly Func<IfiwEMMFilingFolderForm> CreateInstance =
                             () => WUIPluginLoader.Load<IfiwEMMFilingFolderForm>() ?? new EMMFilingFolderDialog();

        #region IDisposable
        /// <summary>
        /// Guards this class's cleanup so repeated Dispose calls detach the handlers and release
        /// the image only once; base.Dispose still runs each time.
        /// </summary>
        bool bDisposedThisLayer = false;
        protected override void Dispose(bool disposing)
        {
            if (disposing && !this.bDisposedThisLayer)
            {
                this.SafeDispose(pictureBox1.Image);
                // Removing with a new delegate works because delegates compare equal by target and
                // method.
                this.btnBrowse.Click -= new EventHandler(btnBrowse_Click);
                this.btnOK.Click -= new EventHandler(btnOk_Click);
                this.btnCancel.Click -= new EventHandler(btnCancel_Click);
                this.chkMove.CheckedChanged -= new EventHandler(chkMove_CheckedChanged);
                this.chkPrivate.CheckedChanged -= new EventHandler(chkPrivate_CheckedChanged);

                this.Load -= new EventHandler(Initialize);
                bDisposedThisLayer = true;
            }
            base.Dispose(disposing);
        }
        #endregion
    }
}
