using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

using daldaTia.iwObjects;
using daldaTia.Utilities;
using pelveVioEMMCommon;

namespace teldeRa
{
    /// <summary>
    /// Modal progress window for the one-time suggestion-database work done at start-up. It runs
    /// its action on a worker thread as soon as it is shown, closes itself when the action ends,
    /// and leaves the outcome in MigrationResult. The user cannot close it while the work runs.
    /// </summary>
    public class MigrateSuggestionProgressDialog : Form
    {
        public enum MigrationAction
        {
            // Brings the database file at SourcePath (a legacy suggestion database) up to the
            // newest SQL Server Compact version, in place, so that it can be moved into the work
            // folder.
            MigrateFromAnother,
            // Brings the luggage tags kept in the suggestion database up to the current format.
            LuggageTagUpdate
        }

        /// <summary>
        /// The password of the suggestion database files. The add-in has none of its own to give,
        /// and SuggestionDatabase opens no file without one.
        /// </summary>
        public static string DatabasePassword { get; set; } = string.Empty;

        private readonly MigrationAction m_eAction;
        private Label m_lblMessage;
        private ProgressBar m_progress;
        private BackgroundWorker m_worker;
        private bool m_bDone = false;

        public MigrateSuggestionProgressDialog(MigrationAction action)
        {
            m_eAction = action;
            InitializeComponent();
            m_lblMessage.Text = action == MigrationAction.MigrateFromAnother
                ? "Migrating the filing suggestion database. Please wait..."
                : "Updating the filing suggestion database. Please wait...";
        }

        public string SourcePath { get; set; }

        public bool MigrationResult { get; private set; }

        protected override void OnShown(EventArgs e)
        {
            base.OnShown(e);
            m_worker.RunWorkerAsync();
        }

        /// <summary>
        /// Only the end of the work closes the window.
        /// </summary>
        protected override void OnFormClosing(FormClosingEventArgs e)
        {
            if (!m_bDone && e.CloseReason == CloseReason.UserClosing)
            {
                e.Cancel = true;
            }
            base.OnFormClosing(e);
        }

        private void m_worker_DoWork(object sender, DoWorkEventArgs e)
        {
            Log.TraceEnter();
            switch (m_eAction)
            {
                case MigrationAction.MigrateFromAnother:
                    e.Result = MigrateFromAnother(SourcePath);
                    break;
                case MigrationAction.LuggageTagUpdate:
                    e.Result = UpdateLuggageTags();
                    break;
                default:
                    e.Result = false;
                    break;
            }
            Log.TraceExit();
        }

        private void m_worker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            if (e.Error != null)
            {
                WProdCloudLog.PublishException(ExceptionType.InternalMigrationFailure, e.Error, "MigrateSuggestionProgressDialog " + m_eAction);
                MigrationResult = false;
            }
            else
            {
                MigrationResult = (bool)e.Result;
            }
            Log.Debug("MigrateSuggestionProgressDialog " + m_eAction + " result: " + MigrationResult);
            m_bDone = true;
            DialogResult = MigrationResult ? DialogResult.OK : DialogResult.Abort;
            Close();
        }

        /// <summary>
        /// True when the file opens and is at the newest version afterwards: at once, or after the
        /// upgrade.
        /// </summary>
        private static bool MigrateFromAnother(string sSourcePath)
        {
            if (string.IsNullOrEmpty(sSourcePath) || !System.IO.File.Exists(sSourcePath))
            {
                Log.Debug("MigrateFromAnother - no source database: " + sSourcePath);
                return false;
            }

            Version newest = Version.Get(SDFVersion.V40);
            SuggestionDatabase database = new SuggestionDatabase();
            try
            {
                if (!database.Open(sSourcePath, DatabasePassword))
                {
                    Log.Debug("MigrateFromAnother - could not open " + sSourcePath);
                    return false;
                }
                if (database.Version == newest)
                {
                    Log.Debug("MigrateFromAnother - database is already at version " + newest);
                    return true;
                }
                Log.Debug("MigrateFromAnother - upgrading from version " + database.Version + " to " + newest);
                return database.Upgrade(newest) && database.Version == newest;
            }
            finally
            {
                database.Close();
            }
        }

        /// <summary>
        /// The suggestion-database library rewrites what its current format calls for, luggage tags
        /// included; it is forced, because the lock file says the content is older than the format.
        /// </summary>
        private static bool UpdateLuggageTags()
        {
            return MigrationHelper.MigrateDatabaseIfNeeded(DatabaseType.SuggestionDB, true);
        }

        private void InitializeComponent()
        {
            m_lblMessage = new Label();
            m_progress = new ProgressBar();
            m_worker = new BackgroundWorker();
            SuspendLayout();

            m_lblMessage.Location = new Point(12, 12);
            m_lblMessage.Name = "m_lblMessage";
            m_lblMessage.Size = new Size(356, 36);

            m_progress.Location = new Point(12, 52);
            m_progress.Name = "m_progress";
            m_progress.Size = new Size(356, 20);
            m_progress.Style = ProgressBarStyle.Marquee;
            m_progress.MarqueeAnimationSpeed = 30;

            m_worker.DoWork += m_worker_DoWork;
            m_worker.RunWorkerCompleted += m_worker_RunWorkerCompleted;

            ClientSize = new Size(380, 86);
            Controls.Add(m_lblMessage);
            Controls.Add(m_progress);
            ControlBox = false;
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            Name = "MigrateSuggestionProgressDialog";
            ShowIcon = false;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            Text = "Filing Suggestions";
            ResumeLayout(false);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                m_worker?.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
