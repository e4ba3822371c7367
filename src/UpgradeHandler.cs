using System;
using System.IO;
using daldaTia.Utilities;
using pelveVioEMMCommon;
using daldaTia.iwObjects;
using IMANEFS.Common;
using IMANEFS2;

namespace teldeRa
{
    /// <summary>
    /// Runs the one-time move of the suggestion database from the legacy location into the system
    /// work folder, and marks the result with a lock file.
    /// </summary>
    public static class UpgradeHandler
    {
        /// <summary>
        ///  Check if upgrade has to be done.  
        /// </summary>
        private static bool ShouldDoUpgrade()
        {
            // An upgrade is attempted only while no database file exists at the path the
            // suggestion database now uses.
            bool bRet = !File.Exists((new SuggestionDatabase()).DBFilePath);
            return bRet;
        }

        /// <summary>
        /// Migrates the suggestion database to a central location from the legacy location
        /// </summary>
        public static void MigrateSuggestionDatabase()
        {
            // Migration failures are logged without an alert, so the add-in carries on starting
            // up.
            try
            {
                if ( ShouldDoUpgrade() )
                {
                    DoMigration();
                }
            }
            catch ( Exception ex )
            {
                daldaTia.iwObjects.WProdCloudLog.PublishException(daldaTia.Utilities.ExceptionType.eNoAlert, ex, ex.Message);
            }
        }

        /// <summary>
        /// Precedence: a missing legacy file or an existing lock file means nothing is migrated;
        /// only a legacy file without a lock file triggers backup, migration and move.
        /// </summary>
        private static void DoMigration()
        {
            try
            {
                Log.TraceEnter();

                //
                // 1. Gather path informaiton
                // 2. Check for lock file
                //      Exists
                //          Replace luggage tags if needed
                //
                // 3. Check for new suggestion database
                //      Exists
                //          Rename existing backup
                // 4. Check for legacy suggestion database
                //      Exists
                //          Rename existing backup
                //          Migrate 
                //              Successful
                //                  Move file to new location
                //                  Create lock file
                // 


                //
                // Variable initialization
                //
                string sNewDirPath = SysWorkFolder.Root;
                string sNewFilePath = DBFile.FilePath;
                string sLockFilePath = DBLockFile.FilePath;

                string sLegacyFilePath = DBFile.LegacyDBFilePath;

                // Taken once here so the migration and tag-update dialogs are owned by the active
                // explorer window.
                IntPtr hActiveWindow = ActiveExplorers.GetActiveExplorerWindowHandle();

                //
                // First make the new destination directory
                //
                Directory.CreateDirectory( sNewDirPath );

                //
                // Check to see if legacy suggestion database exists.
                // If it doesn't, then create the lockfile
                //
                if ( false == File.Exists( sLegacyFilePath ) )
                {
                    Log.Debug( "Legacy suggestion database " + sLegacyFilePath + " does not exist" );
                    // With no legacy database, an existing lock file may still carry an older
                    // version string, so the tags are checked instead of the file being recreated.
                    if ( false == File.Exists( sLockFilePath ) )
                    {
                        Log.Debug( "Creating lock file" );
                        DBLockFile.Create();
                    }
                    else
                    {
                        // Reached on later startups once a lock file exists; the tag update runs
                        // again only when the lock file's version differs.
                        ReplaceLuggageTags( sNewFilePath, hActiveWindow );
                    }
                    // Nothing to migrate
                }
                else if ( File.Exists( sLockFilePath ) )
                {
                    Log.Debug( "Lock file already created" );
                    ReplaceLuggageTags( sNewFilePath, hActiveWindow );
                    // Nothing to migrate
                }
                else
                {
                    // Set when a ".sdf.backup" file is already in the work folder; the legacy
                    // database is then left untouched and no lock file is written.
                    bool bBackupAlreadyTaken = false;

                    // Take a backup of the existing/already-migrated database if one exists already
                    if ( File.Exists( sNewFilePath ) )
                    {
                        Log.Debug( "New suggestion database already exists" );
                        // Checks only the fixed name, not the unique names made below, so a backup
                        // taken under a suffixed name does not stop the migration.
                        if ( File.Exists( Path.Combine( sNewDirPath, "imanEFSDB.sdf.backup" ) ) )
                        {
                            Log.Debug( "New suggestion database backup already exists, stop" );
                            // Another user has already made the backup, stop the migration
                            bBackupAlreadyTaken = true;
                        }
                        else
                        {
                            string sDestinationPath = EMMUtilities.GetUniqueFilePath( sNewDirPath, "imanEFSDB", "sdf.backup" );
                            Log.Debug( "Taking backup of new suggestion database " + sNewFilePath + " to " + sDestinationPath );
                            // Move, not copy, so the path is free for the migrated legacy file to
                            // be moved into.
                            File.Move( sNewFilePath, sDestinationPath );
                        }
                    }

                    if ( !bBackupAlreadyTaken )
                    {
                        // Take a backup of the existing legacy database
                        string sLegacyDirPath = Path.GetDirectoryName( sLegacyFilePath );
                        string sLegacyDestinationPath = EMMUtilities.GetUniqueFilePath( sLegacyDirPath, "imanEFSDB", "sdf.backup" );
                        Log.Debug( "Taking backup of legacy suggestion database " + sLegacyFilePath + " to " + sLegacyDestinationPath );
                        // Copy keeps the legacy file in place for the migration step, which works
                        // on it where it is.
                        File.Copy( sLegacyFilePath, sLegacyDestinationPath );

                        // Migrate the legacy suggestion database
                        Log.Debug( "Beginning migration of suggestion database" );
                        // On failure nothing is moved and no lock file is created, so the next
                        // startup tries the migration again.
                        if ( DBMigrationUtility.Migrate( sLegacyFilePath, new WindowWrapper( hActiveWindow ) ) )
                        {
                            Log.Debug( "Successfully migrated suggestion database. Moving file to new folder." );
                            File.Move( sLegacyFilePath, sNewFilePath );
                            Log.Debug( "Creating lock file" );
                            DBLockFile.Create();
                        }
                    }
                }

                // Runs on every path through the branches above, including when nothing was
                // migrated.
                MigrationHelper.MigrateDatabaseIfNeeded(DatabaseType.SuggestionDB, false);

            }
            catch ( Exception ex )
            {
                // Unlike the outer handler, this one raises an alert.
                WProdCloudLog.PublishException( ExceptionType.eAlert, ex, ex.ToString() );
            }

            Log.TraceExit();
        }

        private static void ReplaceLuggageTags( string newDbFilePath, IntPtr hActiveWindow )
        {
            Log.TraceEnter();

            try
            {
                string sVersionInfo = DBLockFile.VersionInfo;

                // Any content other than "version=1.0" after trimming, including an empty file,
                // counts as outdated.
                if ( string.IsNullOrEmpty( sVersionInfo ) || string.Compare( sVersionInfo.Trim(), "version=1.0", StringComparison.InvariantCulture ) != 0 )
                {
                    if ( DBMigrationUtility.UpdateLuggageTag( newDbFilePath, new WindowWrapper( hActiveWindow ) ) )
                    {
                        // The lock file is rewritten only after the tag update succeeds, so a
                        // failed update is retried next time.
                        DBLockFile.Create( true );
                    }
                }
            }
            catch ( Exception ex )
            {
                WProdCloudLog.PublishException( ExceptionType.eAlert, ex, ex.ToString() );
            }

            Log.TraceExit();
        }
    }

    /// <summary>
    /// The lock file's one line holds the version string written by Create; its presence means
    /// migration is done.
    /// </summary>
    public static class DBLockFile
    {
        public static string FilePath { get; private set; } = Path.Combine( SysWorkFolder.Root, "imanEFSDB.sdf.lock" );

        public static void Create( bool bDeleteExisting )
        {
            // When deletion is requested but fails, the existing file is kept as it is and no new
            // one is written.
            if ( false == File.Exists( FilePath ) || ( bDeleteExisting && DeleteFile() ) )
            {
                // lockfile's DNE - File was deleted
                // lockfile's delete flag is set, and we've deleted the file.
                //create one now
                Create();
            }
        }

        public static void Create()
        {
            // OpenOrCreate does not truncate, so an older, longer file would keep its trailing
            // bytes after the version text.
            using ( Stream stream = FileIOFactory.CreateFileStream( FilePath, FileMode.OpenOrCreate, FileAccess.ReadWrite ) )
            {
                using ( StreamWriter writer = FileIOFactory.CreateStreamWriter( stream, System.Text.Encoding.ASCII ) )
                {
                    writer.Write( "version=1.0" );
                    writer.Close(); // force write to file out
                }
            }
            // Replaces all other attributes with Hidden only.
            File.SetAttributes( FilePath, System.IO.FileAttributes.Hidden );
        }

        private static bool DeleteFile()
        {
            bool bRet = false;

            try
            {
                File.Delete( FilePath );
                // Success is judged by the file being gone afterwards, since any exception is
                // swallowed and reported as false.
                bRet = ( !File.Exists( FilePath ) );
            }
            catch
            {
                // Sink
            }

            return bRet;
        }

        public static string VersionInfo
        {
            get
            {
                return GetVersionInfo();
            }
        }

        private static string GetVersionInfo()
        {
            string sLine = null;
            // Opening with FileMode.Open throws when the lock file is missing; ReplaceLuggageTags
            // catches that.
            using ( Stream fileStream = FileIOFactory.CreateFileStream( FilePath, FileMode.Open, FileAccess.ReadWrite ) )
            {
                using ( StreamReader reader = FileIOFactory.CreateStreamReader( fileStream, System.Text.Encoding.ASCII ) )
                {
                    // Only the first line is read; an empty file gives null.
                    sLine = reader.ReadLine();
                }
            }
            return sLine;
        }
    }

    /// <summary>
    /// Welp...this is for unit testing.  I can't create a FileStream because of a dependency.  So I need to move that dependency out to another location
    /// Part of that dependency hijacking is being done here.  For now hey, this works Yo.
    /// </summary>
    public static class FileIOFactory
    {

        public static Stream CreateFileStream( string sPath, FileMode mode, FileAccess access )
        {
            return new FileStream( sPath, mode, access );
        }

        public static StreamReader CreateStreamReader( Stream fileStream, System.Text.Encoding encoding )
        {
            return new StreamReader( fileStream, encoding );
        }

        public static StreamWriter CreateStreamWriter( Stream fileStream, System.Text.Encoding encoding )
        {
            return new StreamWriter( fileStream, encoding );
        }
    }

    public static class DBFile
    {

        public static string LegacyDBFilePath
        {
            get
            {
                // Performing the following:
                //1) Uses the configured legacy suggestion database folder, if one is set.
                //2) Otherwise, uses the hard coded path: %appdata%\Interwoven\WorkSite\imanEFSDB.sdf"

                string sFolderPath = ConfigFileReader.LegacySuggestionDBFilePath;
                // An empty configured value counts as unset, as does null.
                if ( string.IsNullOrEmpty( sFolderPath ) )
                {
                    sFolderPath = Path.Combine( Environment.GetFolderPath( Environment.SpecialFolder.ApplicationData), "Jaldenex", "WorkSite");
                    }
                return Path.Combine( sFolderPath, "imanEFSDB.sdf" );
            }
        }

        public static string FilePath
        {
            get
            {
                return Path.Combine(SysWorkFolder.Root, "imanEFSDB.sdf");
            }
        }
    }
}
