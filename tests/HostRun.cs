using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;

namespace teldeRa.Tests
{
    /// <summary>
    /// Runs the host example in its own process, as a user would: a copy of the sample mailbox, the
    /// commands given, one at a time with a pause after each, then quit. The output and the work
    /// folder (server store, suggestion database, log) are left for the test to read; Again starts
    /// the host once more on the same mailbox and work folder.
    /// </summary>
    public sealed class HostRun
    {
        public string Folder { get; } = Path.Combine(TestEnvironment.Folder, "host-" + Guid.NewGuid().ToString("N"));
        public string Mailbox => Path.Combine(Folder, "mailbox");
        public string Output { get; private set; }
        public string Log => File.ReadAllText(Path.Combine(Folder, "logs", "EMM.log"));
        public string ServerStore => File.ReadAllText(Path.Combine(Folder, "server", "store.json"));
        public string SuggestionDb => File.ReadAllText(Path.Combine(Folder, "suggestions", "SuggestionDB.json"));
        private string SettingsFile => Path.Combine(Folder, "emm.settings");

        /// <summary>
        /// A run with its own copy of the sample mailbox.
        /// </summary>
        public HostRun()
        {
            string sample = Path.Combine(Path.GetDirectoryName(typeof(HostRun).Assembly.Location), "mailbox");
            foreach (string file in Directory.GetFiles(sample, "*", SearchOption.AllDirectories))
            {
                string copy = Path.Combine(Mailbox, file.Substring(sample.Length + 1));
                Directory.CreateDirectory(Path.GetDirectoryName(copy));
                File.Copy(file, copy);
            }
        }

        /// <summary>
        /// The host reads these settings too, as an administrator sets them.
        /// </summary>
        public HostRun With(params string[] settings)
        {
            string bin = Path.GetDirectoryName(typeof(HostRun).Assembly.Location);
            File.WriteAllText(SettingsFile, File.ReadAllText(Path.Combine(bin, pelveVioEMMCommon.ConfigFileReader.SettingsFileName)) + "\n" + string.Join("\n", settings) + "\n");
            return this;
        }

        /// <summary>
        /// True when the server holds a document of that name in that folder.
        /// </summary>
        public bool HasDocument(string folderId, string name)
        {
            return Newtonsoft.Json.Linq.JObject.Parse(ServerStore)["Documents"].Any(d => (string)d["FolderId"] == folderId && (string)d["Name"] == name);
        }

        /// <summary>
        /// A folder's EntryID, as the folders command printed it (path as "Inbox/Cases").
        /// </summary>
        public string EntryIdOf(string path)
        {
            return Output.Split('\n').First(l => l.StartsWith(path + "\t")).Split('\t')[1].Trim();
        }

        public static HostRun Start(params string[] commands)
        {
            return new HostRun().Again(commands);
        }

        public HostRun Again(params string[] commands)
        {
            HostRun run = this;
            string bin = Path.GetDirectoryName(typeof(HostRun).Assembly.Location);
            var info = new ProcessStartInfo("mono", "\"" + Path.Combine(bin, "host.exe") + "\" \"" + Mailbox + "\"")
            {
                UseShellExecute = false,
                RedirectStandardInput = true,
                RedirectStandardOutput = true
            };
            info.EnvironmentVariables["TELDERA_HOST_DIR"] = run.Folder;
            if (File.Exists(SettingsFile))
            {
                info.EnvironmentVariables[pelveVioEMMCommon.ConfigFileReader.SettingsFileVariable] = SettingsFile;
            }
            foreach (string name in new[] { "TELDERA_SERVER_DIR", "TELDERA_SUGGESTIONDB_DIR", "DALDATIA_LOG_DIR" })
            {
                info.EnvironmentVariables.Remove(name);
            }
            using (Process process = Process.Start(info))
            {
                var output = new System.Text.StringBuilder();
                process.OutputDataReceived += (s, e) => { lock (output) { output.AppendLine(e.Data); } };
                process.BeginOutputReadLine();
                for (int waited = 0; waited < 60000 && !process.HasExited; waited += 100)
                {
                    lock (output)
                    {
                        if (output.ToString().Contains("started"))
                        {
                            break;
                        }
                    }
                    Thread.Sleep(100);
                }
                foreach (string command in commands)
                {
                    if (command.StartsWith("wait "))
                    {
                        // Time for the add-in's own timers and background work (seconds).
                        Thread.Sleep(int.Parse(command.Substring(5)) * 1000);
                    }
                    else if (command.StartsWith("press ") || command.StartsWith("arrow ") || command.StartsWith("keys "))
                    {
                        User(command);
                    }
                    else
                    {
                        process.StandardInput.WriteLine(command);
                    }
                    Thread.Sleep(1500);
                }
                process.StandardInput.WriteLine("quit");
                if (!process.WaitForExit(60000))
                {
                    process.Kill();
                }
                process.WaitForExit();
                lock (output) { run.Output = output.ToString(); }
                File.AppendAllText(Path.Combine(Folder, "output.txt"), run.Output);
            }
            return run;
        }

        /// <summary>
        /// What the user does in a window the host shows, such as a dialog: "press TEXT" clicks the
        /// newest control of that text, "arrow TEXT" its right end (a split button's drop-down
        /// arrow), "keys WINDOW: KEY..." types keys into that window (xdotool, on the tests'
        /// display).
        /// </summary>
        private static void User(string action)
        {
            string[] words = action.Split(new[] { ' ' }, 2);
            if (words[0] == "keys")
            {
                // Keys go to the window under the pointer (there is no window manager).
                string[] windowAndKeys = words[1].Split(new[] { ": " }, 2, StringSplitOptions.None);
                string window = Window(windowAndKeys[0]);
                if (window != null)
                {
                    XDoTool("mousemove --window " + window + " 1 1");
                    XDoTool("key " + windowAndKeys[1]);
                }
                return;
            }
            string control = Window(words[1]);
            if (control != null)
            {
                // getwindowgeometry prints "Geometry: WIDTHxHEIGHT".
                int x = words[0] == "arrow" ? int.Parse(XDoTool("getwindowgeometry " + control).Split(new[] { "Geometry: " }, StringSplitOptions.None)[1].Split('x')[0]) - 4 : 4;
                XDoTool("mousemove --window " + control + " " + x + " 4 click 1");
            }
        }

        /// <summary>
        /// The newest window (or control) of that text; it may take a moment to show: up to 20 s
        /// (null when it does not).
        /// </summary>
        private static string Window(string text)
        {
            for (int waited = 0; waited < 20000; waited += 250)
            {
                string[] windows = XDoTool("search --onlyvisible --name \"^" + text + "$\"").Split(new[] { '\n' }, StringSplitOptions.RemoveEmptyEntries);
                if (windows.Length > 0)
                {
                    return windows[windows.Length - 1];
                }
                Thread.Sleep(250);
            }
            return null;
        }

        private static string XDoTool(string arguments)
        {
            var info = new ProcessStartInfo("xdotool", arguments) { UseShellExecute = false, RedirectStandardOutput = true };
            using (Process process = Process.Start(info))
            {
                string output = process.StandardOutput.ReadToEnd();
                process.WaitForExit();
                return output;
            }
        }
    }
}
