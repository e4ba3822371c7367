using System;
using System.Diagnostics;
using System.IO;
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
                    if (command.StartsWith("press ") || command.StartsWith("keys "))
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
            }
            return run;
        }

        /// <summary>
        /// What the user does in a window the host shows, such as a dialog: "press TEXT" clicks the
        /// newest control of that text, "keys KEY..." types keys (xdotool, on the tests' display).
        /// </summary>
        private static void User(string action)
        {
            string[] words = action.Split(new[] { ' ' }, 2);
            if (words[0] == "keys")
            {
                XDoTool("key " + words[1]);
                return;
            }
            string[] windows = XDoTool("search --onlyvisible --name \"^" + words[1] + "$\"").Split(new[] { '\n' }, StringSplitOptions.RemoveEmptyEntries);
            if (windows.Length > 0)
            {
                XDoTool("mousemove --window " + windows[windows.Length - 1] + " 4 4 click 1");
            }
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
