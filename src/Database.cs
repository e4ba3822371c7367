/*
 * Opens a password-protected SQL Server Compact file without a compile-time reference to any one
 * SqlServerCe runtime. SuggestionDatabase reads a version code from the file header and maps it to
 * an entry of the Version table. It then loads the matching System.Data.SqlServerCe assembly by
 * reflection and creates that assembly's SqlCeConnection as a DbConnection. When the header code
 * matches no entry, Open tries each known runtime from newest to oldest. The loaded assembly stays
 * in a field so Upgrade can build that runtime's SqlCeEngine, and Upgrade relies on the path and
 * password stored by an earlier Open.
 */
using System;
using System.Data.Common;
using System.Reflection;
using System.IO;
using System.Linq;

using daldaTia.Utilities;
using daldaTia.iwObjects;

namespace teldeRa {
    class SuggestionDatabase {
        public DbConnection Connection { get; private set; }
        public Version Version { get; private set; }
        public string DBFilePath => DBFile.FilePath;

        string databaseFile = string.Empty;
        string password = string.Empty;

        Assembly assembly;

        /// <summary>
        /// Returns false without storing anything when either argument is empty or the file is
        /// read-only. Reading FileInfo.Attributes throws if the file does not exist. On any false
        /// result, Close leaves Connection and Version null.
        /// </summary>
        public bool Open(string databaseFile, string password) {
            bool result = false;

            if (String.IsNullOrEmpty(databaseFile) || String.IsNullOrEmpty(password)) {
                Log.Debug("Invalid params");
            }
            else {
                FileInfo dbFileInfo = new FileInfo(databaseFile);
                if ((dbFileInfo.Attributes & FileAttributes.ReadOnly) != 0) {
                    Log.Debug("File is read only");
                }
                else {
                    this.databaseFile = databaseFile;
                    this.password = password;

                    Log.Debug("Getting SDF file version");
                    Version version = GetSdfVersion(databaseFile);

                    if (version == null) {
                        Log.Debug("Could not find version information from SDF File.");

                        // Reverse yields 4.0, then 3.5, then 3.1 without changing the shared
                        // array, and the loop stops at the first runtime that opens the file. An
                        // error that OpenConnection does not recognise is rethrown and leaves Open
                        // without reaching Close.
                        foreach (var v in teldeRa.Version.AvailableVersions.Reverse()) {
                            Log.Debug("Trying to open SDF with " + v + " runtime library.");

                            result = OpenConnection(v);

                            if (result) {
                                Log.Debug("Successfully opened database");
                                break;
                            }
                        }
                    }
                    else {
                        Log.Debug("SDF File Version: " + version);
                        // try to connect (load assembly and open connection) to the DB with the version we are expecting 
                        result = OpenConnection(version);
                        if (result) {
                            Log.Debug("Successfully opened database");
                        }
                    }
                }
            }
           
            
            if (!result) {
                Log.Debug("Failed to open database");
                Close();
            }

            return result;
        }

        /// <summary>
        /// Requires an earlier Open to have stored the path and password. The Close,
        /// OpenConnection, Close sequence loads the newVersion assembly into the field, and the
        /// connection it opens is closed again before the engine touches the file.
        /// </summary>
        public bool Upgrade(Version newVersion) {
            try {
                Close();                 
                OpenConnection(newVersion); // this will load the assembly for the new version
                Close();

                Log.Debug("Upgrading database to version " + newVersion);

                string dataSourceInCommandLine = null;

                string connectionString = GetConnectionString(databaseFile, password);

                object sqlCeEngine = assembly.CreateInstance("System.Data.SqlServerCe.SqlCeEngine", false,
                                                             BindingFlags.CreateInstance, null, new object[] { connectionString },
                                                             null, null);
                // Calls SqlCeEngine.Upgrade with a null destination connection string, which
                // upgrades the file in place.
                sqlCeEngine.GetType().InvokeMember(
                    "Upgrade",
                    BindingFlags.InvokeMethod,
                    null,
                    sqlCeEngine,
                    new object[] { (object)dataSourceInCommandLine }
                );

                // Open reads the header again and so picks the upgraded runtime. Its result is not
                // returned, so callers check IsOpen to learn whether the reopen worked.
                Open(); // open with the new version dll

                return true;
            }
            catch (Exception ex) {
                Log.Debug("Failed to upgrade database. " + ex.ToString());
                return false;
            }
        }

        /// <summary>
        /// Can be called on an instance that is already closed: it only closes a connection whose
        /// state is not Closed, and then clears both properties.
        /// </summary>
        public void Close() {
            if (Connection != null && Connection.State != System.Data.ConnectionState.Closed) {
                Connection.Close();
            }
            Connection = null;
            Version = null;
        }

        public bool IsOpen {
            get {
                return Connection != null && Connection.State == System.Data.ConnectionState.Open;
            }
        }

        private void Open() {
            Open(databaseFile, password);
        }

        /// <summary>
        /// Requires an open Connection; when Connection is null this throws NullReferenceException.
        /// The caller owns the returned reader.
        /// </summary>
        public DbDataReader ExecuteReader(string sql) {
            var command = Connection.CreateCommand();
            command.CommandText = sql;
            return command.ExecuteReader();
        }

        /// <summary>
        /// Reads the little-endian 32-bit value at byte offset 16 and returns the Version whose
        /// SdfCodeVersion equals it, or null when no entry does. FileShare.ReadWrite does not block
        /// other handles already open on the file.
        /// </summary>
        private Version GetSdfVersion(string filePath) {
            uint sdfCodeVersion;
            using (BinaryReader reader = new BinaryReader(File.Open(filePath, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))) {
                reader.BaseStream.Seek(16, SeekOrigin.Begin);
                sdfCodeVersion = reader.ReadUInt32();
                reader.Close();
            }

            return Version.AvailableVersions.FirstOrDefault(version => version.SdfCodeVersion == sdfCodeVersion);
        }


        /// <summary>
        /// Clears Connection and Version first, so every false return leaves them null. Version is
        /// set only after Connection.Open succeeds.
        /// </summary>
        private bool OpenConnection(Version version) {
            Connection = null;
            Version = null;

            var sqlceVersion = version.SqlceVersion.Split(new[] { '.' });
            string connectionString = GetConnectionString(databaseFile, password);
             
            // check if the dll is available in GAC
            try {
                Log.Debug("Loading System.Data.SqlServerCe.dll version: " + version + " from GAC");
                assembly = Assembly.Load("System.Data.SqlServerCe, Version=" + version.AssemblyVersion +
                                                   ", Culture=neutral, PublicKeyToken=89845dcd8080cc91");
            }

            // if not then, load from hard coded path for xp issues
            catch {
                try {
                    Log.Debug("Loading System.Data.SqlServerCe.dll version: " + version + " from install path");

                    // Fallback path under Program Files. For the 3.5 entry it gives Microsoft SQL
                    // Server Compact Edition\v3.5\Desktop\System.Data.SqlServerCe.dll, while 3.1
                    // has no Desktop subfolder. A 32-bit process (IntPtr.Size 4) looks in the x86
                    // Program Files folder.
                    var desktopString = version.SqlceVersion == "3.1" ? "" : "\\Desktop";
                    var dllLocation = String.Format("Microsoft SQL Server Compact Edition\\v{0}.{1}{2}\\System.Data.SqlServerCe.dll",
                                                    sqlceVersion[0], sqlceVersion[1], desktopString);
                    var programsFolder = Environment.GetFolderPath(IntPtr.Size == 4 ? Environment.SpecialFolder.ProgramFilesX86 :
                                                                                      Environment.SpecialFolder.ProgramFiles);
                    assembly = Assembly.LoadFrom(Path.Combine(programsFolder, dllLocation));
                }
                    /* Failed to load DLL in custom path as well */
                catch (Exception ex) {
                    WProdCloudLog.PublishException(ExceptionType.SQLCEError, ex, "Databse.OpenConnection: Failed to load System.Data.SqlServerCe.dll version: " + version);
                    return false;
                }
            }

            if (assembly == null) {
                Log.Debug("Could not load System.Data.SqlServerCe.dll version " + version);
                return false;
            }

            // Create connection
            try {
                // Casting to DbConnection works because SqlCeConnection derives from it, which
                // keeps the rest of the class independent of the runtime version.
                Connection = (DbConnection)assembly.CreateInstance("System.Data.SqlServerCe.SqlCeConnection",
                                                                   false, BindingFlags.CreateInstance, null,
                                                                   new object[] { connectionString }, null,
                                                                   null);
                if (Connection == null) {
                    Log.Debug("Could not create SqlCeConnection");
                    return false;
                }

                Connection.Open();

                Version = version;

                return true;
            }
            catch (Exception ex) {
                int nativeError;
                try {
                    // NativeError is read by reflection because the exception type comes from the
                    // dynamically loaded assembly. If the read fails, Int32.MinValue sends the
                    // error to the default branch.
                    Exception exception = ex.GetBaseException();

                    nativeError = (int)exception.GetType().InvokeMember("NativeError", BindingFlags.GetProperty,
                                                                        null, exception, null);
                }
                catch {
                    // Could not get NativeError value
                    nativeError = Int32.MinValue;
                }
                // Only the two native errors below become a false return, which lets Open try
                // another runtime or report failure. Any other error is rethrown.
                switch (nativeError) {
                    case 25138:
                        Log.Debug("Old database version that needs to be upgraded");
                        break;

                    case 28609: /* SSCERBase::ThrowSqlException( nativeError = 28609 )
                                     SSCERBase_Str::SQLCEE_AUTOUPGRADE_CANCELLED
                                     28609 = <0x80>File version (<1>) predates lowest upgradeable version.  Recompact the source database file to upgrade.
                                     https://support.microsoft.com/en-us/kb/2690848
                                     The error that you have received can indicate one of the following conditions:
                                     - The version-specific SQL Server Compact assembly that you reference cannot upgrade the source database file.
                                     - The source database file has not been compacted after a table was removed.
                                 */
                        Log.Debug("Incorrect version of database, more recent than expected");
                        break;

                    default:
                        // we don't know how to deal with this error 
                        throw;
                }
                return false;
            }
        }

        /// <summary>
        /// Quotes the path and password and sets Max Database Size to 4091, which SQL Server
        /// Compact counts in megabytes. The password part is left out when the password is empty.
        /// </summary>
        string GetConnectionString(string databaseFile, string password) {
            string connectionString = "Data Source=\"" + databaseFile + "\"; Max Database Size=4091";
            if (!String.IsNullOrEmpty(password)) {
                connectionString += "; Password=\"" + password + "\"";
            }

            return connectionString;
        }

    }

    /// <summary>
    /// Lists the supported runtimes, each with a label, an assembly version and the header code
    /// that GetSdfVersion matches. Order matters: Get indexes the array by SDFVersion, and Open
    /// walks it backwards to try the newest runtime first.
    /// </summary>
    public class Version {
        private static readonly Version[] _availabeVersions = new Version[] {
        new Version("3.1", "9.0.242.0", 3004180),
        new Version("3.5", "3.5.0.0", 3505053),
        new Version("4.0", "4.0.0.0", 4000000),
    };

        /// <summary>
        /// Returns the shared array itself rather than a copy.
        /// </summary>
        public static Version[] AvailableVersions {
            get {
                return _availabeVersions;
            }
        }

        public string SqlceVersion { get; private set; }
        public string AssemblyVersion { get; private set; }
        public uint SdfCodeVersion { get; private set; }

        public Version(string sqlceVersion, string assemblyVersion, uint sdfCodeVersion) {
            SqlceVersion = sqlceVersion;
            AssemblyVersion = assemblyVersion;
            SdfCodeVersion = sdfCodeVersion;
        }

        /// <summary>
        /// The enum value is used as an index, so SDFVersion values must match positions 0 to 2;
        /// any other value throws IndexOutOfRangeException.
        /// </summary>
        public static Version Get(SDFVersion version) {
            return AvailableVersions[(int)version];
        }

        public override string ToString() {
            return SqlceVersion;
        }
    }
}
