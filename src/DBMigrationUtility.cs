/*
 * Runs a suggestion-database migration in a modal dialog: each public method builds a
 * MigrateSuggestionProgressDialog for one MigrationAction, gives it the source path, shows it over
 * the given parent window and returns the dialog's MigrationResult once it closes. Any exception
 * from creating or showing the dialog is published to WProdCloudLog and reported as false.
 */
using System;
using daldaTia.Utilities;
using System.Windows.Forms;
using daldaTia.iwObjects;

namespace teldeRa
{
    public static class DBMigrationUtility
    {
        public static bool Migrate(string sourcePath, IWin32Window hParentWnd)
        {
            bool result = false;

            try
            {
                using (MigrateSuggestionProgressDialog oMigrationDialog =
                    new MigrateSuggestionProgressDialog(MigrateSuggestionProgressDialog.MigrationAction.MigrateFromAnother))
                {
                    oMigrationDialog.SourcePath = sourcePath;
                    // ShowDialog blocks until the dialog closes, so MigrationResult is read only
                    // after the dialog has finished; the using block disposes the dialog
                    // afterwards.
                    oMigrationDialog.ShowDialog(hParentWnd);
                   
                    result = oMigrationDialog.MigrationResult;
                }
            }
            catch (Exception ex)
            {
                result = false;
               WProdCloudLog.PublishException(ExceptionType.InternalMigrationFailure, ex, ex.ToString());
            }

            Log.TraceExit();
            return result;
        }

        public static bool UpdateLuggageTag(string sourcePath, IWin32Window hParentWnd)

        {
            bool result = false;

            try
            {
                // Same flow as Migrate, except that the dialog is created with the
                // LuggageTagUpdate action.
                using (MigrateSuggestionProgressDialog oMigrationDialog =
                    new MigrateSuggestionProgressDialog(MigrateSuggestionProgressDialog.MigrationAction.LuggageTagUpdate))
                {
                    oMigrationDialog.SourcePath = sourcePath;
                    oMigrationDialog.ShowDialog(hParentWnd);
                    
                    result = oMigrationDialog.MigrationResult;
                }
            }
            catch (Exception ex)
            {
                result = false;
                WProdCloudLog.PublishException(ExceptionType.InternalMigrationFailure, ex, ex.ToString());
            }

            Log.TraceExit();
            return result;
        }
    }
}
