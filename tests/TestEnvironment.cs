using System;
using System.IO;
using Xunit;

// The add-in keeps its state in statics, so the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace teldeRa.Tests
{
    /// <summary>
    /// Points the server, suggestion database and log stand-ins at a new temporary folder, once per
    /// test run, before any of them is first used.
    /// </summary>
    public static class TestEnvironment
    {
        public static readonly string Folder = Path.Combine(Path.GetTempPath(), "teldeRa-tests-" + Guid.NewGuid().ToString("N"));

        static TestEnvironment()
        {
            Environment.SetEnvironmentVariable("TELDERA_SERVER_DIR", Path.Combine(Folder, "server"));
            Environment.SetEnvironmentVariable("TELDERA_SUGGESTIONDB_DIR", Path.Combine(Folder, "suggestions"));
            Environment.SetEnvironmentVariable("DALDATIA_LOG_DIR", Path.Combine(Folder, "logs"));
        }

        public static void Ensure()
        {
        }
    }
}
