using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using System.Xml.Linq;
using Microsoft.Office.Core;
using Microsoft.Office.Interop.Outlook;
using Microsoft.Office.Tools;
using daldaTia.iwObjects;
using pelveVioEMMCommon;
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
        private static string s_mailbox;
        private static ApplicationClass s_outlook;
        private static ThisAddIn s_addIn;
        private static SynchronizationContext s_ui;
        private static IRibbonExtensibility s_ribbon;
        // The explorer's and the mail windows' ribbon XML, as the add-in gave it at start-up.
        private static readonly List<XElement> s_customUIs = new List<XElement>();
        // Each dynamic menu's content as last opened (by the menu's id), with the context it was
        // opened in: Outlook replaces a menu's content each time it opens.
        private static readonly Dictionary<string, KeyValuePair<XElement, object>> s_menus = new Dictionary<string, KeyValuePair<XElement, object>>();

        [STAThread]
        public static int Main(string[] args)
        {
            s_mailbox = args.Length > 0 ? args[0] : Path.Combine("host", "mailbox");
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
            LoadMailbox(s_mailbox, (Folder)s_outlook.Session.GetDefaultFolder(OlDefaultFolders.olFolderInbox));

            // As VSTO does: the ribbon and the automation object are asked for, then Startup runs.
            var panes = new CustomTaskPaneCollectionClass(() => s_outlook.ActiveWindow());
            s_addIn = new ThisAddIn(s_outlook, panes);
            s_ribbon = (IRibbonExtensibility)s_addIn.CreateRibbonExtensibilityObject();
            var automation = (MyThisAddIn)s_addIn.RequestComAddInAutomationService();
            // As a calling program that subscribes to the automation object's events sees them.
            foreach (EventInfo e in automation.EMMAutomationObject.GetType().GetEvents())
            {
                e.AddEventHandler(automation.EMMAutomationObject, Delegate.CreateDelegate(e.EventHandlerType, new EventPrinter(e.Name), nameof(EventPrinter.Fired)));
            }
            s_addIn.Startup();
            // Outlook loads the explorer's ribbon and the mail windows' (the same for reading and writing).
            foreach (string ribbonID in new[] { "Microsoft.Outlook.Explorer", "Microsoft.Outlook.Mail.Read" })
            {
                XElement customUI = XElement.Parse(s_ribbon.GetCustomUI(ribbonID));
                s_customUIs.Add(customUI);
                Callback(customUI, "onLoad", new RibbonUI());
            }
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
        /// Each .txt file that no mail names as its attachment is one mail: "From:", "To:",
        /// "Subject:", "Date:" and "Attachment:" header lines (attachments named relative to the
        /// folder), a blank line, then the body. Each subfolder is a subfolder with its own mails.
        /// Folders and mails get the same entry IDs at every start.
        /// </summary>
        private static void LoadMailbox(string folder, Folder outlookFolder)
        {
            string[] files = Directory.GetFiles(folder, "*.txt").Select(Path.GetFullPath).OrderBy(f => f).ToArray();
            var attachments = new HashSet<string>(files.SelectMany(f => Headers(File.ReadAllLines(f)).Where(h => h.Key == "Attachment")
                                                                        .Select(h => Path.GetFullPath(Path.Combine(folder, h.Value)))));
            foreach (string file in files.Where(f => !attachments.Contains(f)))
            {
                MailItemClass mail = (MailItemClass)outlookFolder.Items.Add(OlItemType.olMailItem);
                mail.DeriveEntryID(outlookFolder.EntryID + Path.GetFileName(file));
                string[] lines = File.ReadAllLines(file);
                foreach (KeyValuePair<string, string> header in Headers(lines))
                {
                    string value = header.Value;
                    switch (header.Key)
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
                mail.Body = string.Join(Environment.NewLine, lines.SkipWhile(l => l.Length > 0).Skip(1));
                mail.Sent = true;
                mail.Save();
            }
            foreach (string subfolder in Directory.GetDirectories(folder).OrderBy(d => d))
            {
                LoadMailbox(subfolder, (Folder)outlookFolder.Folders.Add(Path.GetFileName(subfolder)));
            }
        }

        /// <summary>
        /// The header lines of a mail file (up to the first blank line) that have a colon, as names and values.
        /// </summary>
        private static IEnumerable<KeyValuePair<string, string>> Headers(string[] lines)
        {
            return lines.TakeWhile(l => l.Length > 0).Where(l => l.IndexOf(':') > 0)
                        .Select(l => new KeyValuePair<string, string>(l.Substring(0, l.IndexOf(':')), l.Substring(l.IndexOf(':') + 1).Trim()));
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
                    case "folders":
                        PrintFolders(string.Empty, s_outlook.Session.GetDefaultFolder(OlDefaultFolders.olFolderInbox).Parent);
                        break;
                    case "folder":
                        explorer.Activate(); // as clicking the explorer does
                        explorer.CurrentFolder = FindFolder(rest);
                        break;
                    case "select":
                        explorer.Activate();
                        explorer.ClearSelection();
                        foreach (string index in rest.Split(','))
                        {
                            explorer.AddToSelection(explorer.CurrentFolder.Items[int.Parse(index)]);
                        }
                        break;
                    case "open":
                        ((dynamic)explorer.CurrentFolder.Items[int.Parse(rest)]).Display();
                        break;
                    case "compose":
                        NewMail(rest).Display();
                        break;
                    case "send":
                        // With no arguments, Send in the active mail window.
                        MailItem mail = rest.Length == 0 ? (MailItem)((Inspector)s_outlook.ActiveWindow()).CurrentItem : NewMail(rest);
                        mail.Display();
                        mail.Send();
                        break;
                    case "move":
                        string[] move = rest.Split(new[] { ' ' }, 2);
                        ((dynamic)explorer.CurrentFolder.Items[int.Parse(move[0])]).Move(FindFolder(move[1]));
                        break;
                    case "mkfolder":
                        // As Outlook's New Folder dialog: the explorer gives the focus to it and gets it
                        // back when it closes, then the folder is added. A folder below the Inbox is kept
                        // in the mailbox folder, so it is there at the next start.
                        s_outlook.SetActiveWindow(null);
                        explorer.Activate();
                        int slash = rest.LastIndexOf('/');
                        FindFolder(rest.Substring(0, slash)).Folders.Add(rest.Substring(slash + 1));
                        if (rest.StartsWith("Inbox/", StringComparison.Ordinal))
                        {
                            Directory.CreateDirectory(Path.Combine(s_mailbox, rest.Substring("Inbox/".Length)));
                        }
                        break;
                    case "server":
                        // A network change: the server stand-in becomes unreachable or reachable.
                        ((WDaldaTiaServer)ConnectionMgr.CurrentServer).IsReachable = rest == "online";
                        break;
                    case "call":
                        Console.WriteLine("=> " + Call(rest));
                        break;
                    case "ribbon":
                        s_customUIs.ForEach(PrintControls);
                        break;
                    case "click":
                        string[] click = rest.Split(new[] { ' ' }, 2);
                        Click(click[0], click.Length > 1 ? click[1] : null);
                        break;
                    case "quit":
                        s_outlook.Quit();
                        s_addIn.Shutdown();
                        Console.WriteLine("stopped");
                        Application.ExitThread();
                        return;
                    default:
                        Console.WriteLine("commands: list, folders, folder PATH, select N[,N], open N, compose TO|SUBJECT|BODY, send [TO|SUBJECT|BODY], move N PATH, mkfolder PATH/NAME, server offline|online, call OBJECT METHOD [ARG...], ribbon, click ID [PATH], quit");
                        return;
                }
                Console.WriteLine("ok " + words[0]);
            }
            catch (Exception ex)
            {
                Console.WriteLine("error " + words[0] + ": " + (ex.InnerException ?? ex).Message);
            }
        }

        private static MailItem NewMail(string toSubjectBody)
        {
            string[] parts = toSubjectBody.Split('|');
            MailItem mail = (MailItem)s_outlook.CreateItem(OlItemType.olMailItem);
            mail.To = parts[0].Trim();
            mail.Subject = parts.Length > 1 ? parts[1].Trim() : string.Empty;
            mail.Body = parts.Length > 2 ? parts[2].Trim() : string.Empty;
            return mail;
        }

        private static void PrintFolders(string path, MAPIFolder parent)
        {
            foreach (MAPIFolder folder in parent.Folders)
            {
                // As Outlook's folder pane shows it: a folder with a custom icon (a linked folder's) is marked.
                Console.WriteLine(path + folder.Name + "\t" + folder.EntryID + (((FolderClass)folder).GetCustomIcon() != null ? "\ticon" : string.Empty));
                PrintFolders(path + folder.Name + "/", folder);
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
            ParameterInfo[] parameters = method.GetParameters();
            object[] values = parameters.Select((p, i) => Argument(arguments[i], p.ParameterType.IsByRef ? p.ParameterType.GetElementType() : p.ParameterType)).ToArray();
            object result = method.Invoke(target, values);
            foreach (ParameterInfo p in parameters.Where(p => p.ParameterType.IsByRef))
            {
                Console.WriteLine(p.Name + " = " + values[p.Position]);
            }
            return result;
        }

        /// <summary>
        /// A comma-separated argument fills an array parameter.
        /// </summary>
        private static object Argument(string text, Type type)
        {
            if (!type.IsArray)
            {
                return Convert.ChangeType(text, type, CultureInfo.InvariantCulture);
            }
            string[] items = text.Split(',');
            Array array = Array.CreateInstance(type.GetElementType(), items.Length);
            for (int i = 0; i < items.Length; i++)
            {
                array.SetValue(Argument(items[i], type.GetElementType()), i);
            }
            return array;
        }

        /// <summary>
        /// Each control of a ribbon or menu with its label (its own, or what its getLabel gives) and its place.
        /// </summary>
        private static void PrintControls(XElement ribbon)
        {
            foreach (XElement control in ribbon.Descendants().Where(e => e.Attribute("id") != null && e.Name.LocalName != "group"))
            {
                string place = (string)control.Ancestors().Select(a => a.Attribute("idMso")).FirstOrDefault(a => a != null) ?? "menu";
                string label = (string)control.Attribute("label") ?? (string)Callback(control, "getLabel", new RibbonControl(control, null));
                Console.WriteLine(place + "\t" + (string)control.Attribute("id") + "\t" + label);
            }
        }

        /// <summary>
        /// What Outlook does when a control is clicked: its callbacks get a control with its id, tag
        /// and context (the folder at PATH in the folder menu, the selection in the mail menus, the
        /// explorer in its ribbon, the active mail window in the mail windows' ribbon). A hidden or
        /// disabled control can't be clicked; a dynamic menu's content is printed, and its buttons
        /// can then be clicked.
        /// </summary>
        private static void Click(string id, string path)
        {
            XElement control = s_customUIs.Concat(s_menus.Values.Select(m => m.Key)).SelectMany(r => r.Descendants()).First(e => (string)e.Attribute("id") == id);
            XElement root = control.AncestorsAndSelf().Last();
            XElement menu = control.Ancestors().FirstOrDefault(a => a.Name.LocalName == "contextMenu");
            KeyValuePair<XElement, object> opened = s_menus.Values.FirstOrDefault(m => m.Key == root);
            object context = opened.Key != null ? opened.Value
                : menu == null ? (root == s_customUIs[0] ? s_outlook.ActiveExplorer() : (object)(Inspector)s_outlook.ActiveWindow())
                : (string)menu.Attribute("idMso") == "ContextMenuFolder" ? FindFolder(path) : (object)s_outlook.ActiveExplorer().Selection;
            var ribbonControl = new RibbonControl(control, context);
            if (Equals(Callback(control, "getVisible", ribbonControl), false) || Equals(Callback(control, "getEnabled", ribbonControl), false))
            {
                throw new InvalidOperationException(id + " is hidden or disabled here");
            }
            if (control.Name.LocalName == "dynamicMenu")
            {
                XElement content = XElement.Parse((string)Callback(control, "getContent", ribbonControl));
                s_menus[id] = new KeyValuePair<XElement, object>(content, context);
                PrintControls(content);
            }
            else
            {
                Callback(control, "onAction", ribbonControl);
            }
        }

        /// <summary>
        /// Calls the add-in's callback that the attribute names, if it names one.
        /// </summary>
        private static object Callback(XElement control, string attribute, object argument)
        {
            string name = (string)control.Attribute(attribute);
            return name == null ? null : s_ribbon.GetType().GetMethods().First(m => m.Name == name && m.GetParameters().Length == 1).Invoke(s_ribbon, new[] { argument });
        }

        private sealed class RibbonControl : IRibbonControl
        {
            public RibbonControl(XElement control, object context)
            {
                Id = (string)control.Attribute("id");
                Tag = (string)control.Attribute("tag");
                Context = context;
            }

            public string Id { get; }
            public object Context { get; }
            public string Tag { get; }
        }

        // The ribbon object the add-in's onLoad gets: invalidating is printed, as Outlook would then ask the control again.
        private sealed class RibbonUI : IRibbonUI
        {
            public void Invalidate()
            {
                Console.WriteLine("ribbon invalidated");
            }

            public void InvalidateControl(string ControlID)
            {
                Console.WriteLine("ribbon invalidated " + ControlID);
            }
        }

        private sealed class EventPrinter
        {
            private readonly string m_name;

            public EventPrinter(string name)
            {
                m_name = name;
            }

            public void Fired(object sender)
            {
                Console.WriteLine("event " + m_name);
            }
        }
    }
}
