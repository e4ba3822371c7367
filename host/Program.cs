using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Microsoft.Office.Interop.Outlook;
using Microsoft.Office.Tools;
using teldeRa;
using Application = System.Windows.Forms.Application;
using Exception = System.Exception;

namespace teldeRa.Host
{
    /// <summary>
    /// Does Outlook's part and no more: builds the stand-in Outlook with a mailbox read from a
    /// folder of mail files, starts the add-in as Outlook would, runs the message loop, and reads
    /// commands from standard input, posting each to the UI thread without waiting.
    /// </summary>
    public static class Program
    {
        private static ApplicationClass s_outlook;
        private static ThisAddIn s_addIn;
        private static SynchronizationContext s_ui;

        [STAThread]
        public static int Main(string[] args)
        {
            string mailbox = args.Length > 0 ? args[0] : Path.Combine("host", "mailbox");
            string work = Environment.GetEnvironmentVariable("TELDERA_HOST_DIR") ?? Path.Combine(Path.GetTempPath(), "teldeRa-host-" + DateTime.Now.ToString("yyyyMMdd-HHmmss", CultureInfo.InvariantCulture));
            SetDefault("TELDERA_SERVER_DIR", Path.Combine(work, "server"));
            SetDefault("TELDERA_SUGGESTIONDB_DIR", Path.Combine(work, "suggestions"));
            SetDefault("DALDATIA_LOG_DIR", Path.Combine(work, "logs"));
            Console.WriteLine("work folder: " + work);

            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            SynchronizationContext.SetSynchronizationContext(new WindowsFormsSynchronizationContext());
            s_ui = SynchronizationContext.Current;

            s_outlook = new ApplicationClass("Jane Smith", "jsmith@example.com", "Jane Smith");
            LoadMailbox(mailbox, (Folder)s_outlook.Session.GetDefaultFolder(OlDefaultFolders.olFolderInbox));

            // As VSTO does: the ribbon and the automation object are asked for, then Startup runs.
            var panes = new CustomTaskPaneCollectionClass(() => s_outlook.ActiveWindow());
            s_addIn = new ThisAddIn(s_outlook, panes);
            s_addIn.CreateRibbonExtensibilityObject();
            s_addIn.RequestComAddInAutomationService();
            s_addIn.Startup();
            s_outlook.ActiveExplorer().Display(); // Outlook shows its window once the add-ins have started
            Console.WriteLine("started");

            new Thread(ReadCommands) { IsBackground = true }.Start();
            Application.Run();
            return 0;
        }

        private static void SetDefault(string name, string value)
        {
            if (string.IsNullOrEmpty(Environment.GetEnvironmentVariable(name)))
            {
                Environment.SetEnvironmentVariable(name, value);
            }
        }

        /// <summary>
        /// Each .txt file is one mail: "From:", "To:", "Subject:", "Date:" and "Attachment:" header
        /// lines (attachments named relative to the folder), a blank line, then the body.
        /// </summary>
        private static void LoadMailbox(string folder, Folder inbox)
        {
            foreach (string file in Directory.GetFiles(folder, "*.txt").OrderBy(f => f))
            {
                MailItemClass mail = (MailItemClass)inbox.Items.Add(OlItemType.olMailItem);
                string[] lines = File.ReadAllLines(file);
                int i = 0;
                for (; i < lines.Length && lines[i].Length > 0; i++)
                {
                    int colon = lines[i].IndexOf(':');
                    string value = lines[i].Substring(colon + 1).Trim();
                    switch (lines[i].Substring(0, colon))
                    {
                        case "From":
                            int open = value.IndexOf('<');
                            mail.SenderName = open > 0 ? value.Substring(0, open).Trim() : value;
                            mail.SenderEmailAddress = open > 0 ? value.Substring(open + 1).TrimEnd('>') : value;
                            mail.SenderEmailType = "SMTP";
                            break;
                        case "To":
                            mail.Recipients.Add(value);
                            break;
                        case "Subject":
                            mail.Subject = value;
                            break;
                        case "Date":
                            mail.SentOn = mail.ReceivedTime = DateTime.Parse(value, CultureInfo.InvariantCulture);
                            break;
                        case "Attachment":
                            mail.Attachments.Add(Path.Combine(folder, value));
                            break;
                    }
                }
                mail.Body = string.Join(Environment.NewLine, lines.Skip(i + 1));
                mail.Sent = true;
                mail.Save();
            }
        }

        private static void ReadCommands()
        {
            string line;
            while ((line = Console.ReadLine()) != null)
            {
                string command = line.Trim();
                if (command.Length > 0)
                {
                    s_ui.Post(_ => Run(command), null);
                }
            }
        }

        private static void Run(string line)
        {
            string[] words = line.Split(new[] { ' ' }, 2);
            string rest = words.Length > 1 ? words[1].Trim() : string.Empty;
            try
            {
                Explorer explorer = s_outlook.ActiveExplorer();
                switch (words[0])
                {
                    case "list":
                        int n = 1;
                        foreach (object item in explorer.CurrentFolder.Items)
                        {
                            Console.WriteLine($"{n++}\t{((dynamic)item).MessageClass}\t{((dynamic)item).Subject}");
                        }
                        break;
                    case "folder":
                        explorer.CurrentFolder = FindFolder(rest);
                        break;
                    case "select":
                        explorer.ClearSelection();
                        foreach (string index in rest.Split(','))
                        {
                            explorer.AddToSelection(explorer.CurrentFolder.Items[int.Parse(index)]);
                        }
                        break;
                    case "open":
                        ((dynamic)explorer.CurrentFolder.Items[int.Parse(rest)]).Display();
                        break;
                    case "send":
                        string[] parts = rest.Split('|');
                        MailItem mail = (MailItem)s_outlook.CreateItem(OlItemType.olMailItem);
                        mail.To = parts[0].Trim();
                        mail.Subject = parts.Length > 1 ? parts[1].Trim() : string.Empty;
                        mail.Body = parts.Length > 2 ? parts[2].Trim() : string.Empty;
                        mail.Display();
                        mail.Send();
                        break;
                    case "move":
                        string[] move = rest.Split(new[] { ' ' }, 2);
                        ((dynamic)explorer.CurrentFolder.Items[int.Parse(move[0])]).Move(FindFolder(move[1]));
                        break;
                    case "mkfolder":
                        int slash = rest.LastIndexOf('/');
                        FindFolder(rest.Substring(0, slash)).Folders.Add(rest.Substring(slash + 1));
                        break;
                    case "call":
                        Console.WriteLine("=> " + Call(rest));
                        break;
                    case "quit":
                        s_outlook.Quit();
                        s_addIn.Shutdown();
                        Console.WriteLine("stopped");
                        Application.ExitThread();
                        return;
                    default:
                        Console.WriteLine("commands: list, folder PATH, select N[,N], open N, send TO|SUBJECT|BODY, move N PATH, mkfolder PATH/NAME, call OBJECT METHOD [ARG...], quit");
                        return;
                }
                Console.WriteLine("ok " + words[0]);
            }
            catch (Exception ex)
            {
                Console.WriteLine("error " + words[0] + ": " + (ex.InnerException ?? ex).Message);
            }
        }

        /// <summary>
        /// A folder path below the mailbox root, e.g. "Inbox/Cases".
        /// </summary>
        private static MAPIFolder FindFolder(string path)
        {
            MAPIFolder folder = s_outlook.Session.GetDefaultFolder(OlDefaultFolders.olFolderInbox).Parent;
            foreach (string name in path.Split('/'))
            {
                folder = folder.Folders.Cast<MAPIFolder>().First(f => f.Name == name);
            }
            return folder;
        }

        /// <summary>
        /// "EMMAutomation GetRecentLocations" or "EMMUIAutomation Method arg ...": calls the
        /// automation object by method name, as another program would through COM.
        /// </summary>
        private static object Call(string text)
        {
            string[] words = text.Split(' ');
            var automation = (MyThisAddIn)s_addIn.RequestComAddInAutomationService();
            object target = words[0] == "EMMUIAutomation" ? automation.EMMUIAutomationObject : automation.EMMAutomationObject;
            string[] arguments = words.Skip(2).ToArray();
            MethodInfo method = target.GetType().GetMethods().First(m => m.Name == words[1] && m.GetParameters().Length == arguments.Length);
            object[] values = method.GetParameters().Select((p, i) => Convert.ChangeType(arguments[i], p.ParameterType, CultureInfo.InvariantCulture)).ToArray();
            return method.Invoke(target, values);
        }
    }
}
