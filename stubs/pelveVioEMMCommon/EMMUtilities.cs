// Stand-in for the maker's e-mail-management common library (pelveVioEMMCommon): helpers for values, images, subjects and folder addresses; the replaceable ones are settable delegates.
using System;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using daldaTia.IWInterfaces;
using daldaTia.iwObjects;
using daldaTia.Utilities;
using Newtonsoft.Json.Linq;

namespace pelveVioEMMCommon
{
    public static class EMMUtilities
    {
        public const int MaxChildren = 1000;
        private const string PrivateAddressMarker = "-p";

        public static Func<string, IWFolder> GetFolderFromMoniker { get; set; } = ResolveFolder;

        public static Func<IWObject, WObjects> GetChildren { get; set; } = ListChildren;

        public static Func<string, LocationInfo, bool, string> GetTaggedSubject { get; set; } =
            (subject, location, isPrivate) => TagSubject(subject, location?.Moniker, isPrivate);

        public static Func<string, TagItems, bool, string> GetTaggedSubjectFromMoniker { get; set; } =
            (subject, tag, isPrivate) => TagSubject(subject, tag?.ObjID, isPrivate);

        public static Func<WFolder, bool, bool, string> GetFolderEmailAddress { get; set; } =
            (folder, isPrivate, folderOnly) => FolderEmailAddress(folder?.ID, isPrivate, folderOnly);

        public static Func<TagItems, bool, bool, string> GetFolderEmailAddressFromTag { get; set; } =
            (tag, isPrivate, folderOnly) => FolderEmailAddress(tag?.ObjID, isPrivate, folderOnly);

        public static Func<string, LuggageTag, bool, string> GetSubjectMaxLength { get; set; } = ShortenDescription;

        public static Func<char, Keys> GetKeyCodeFromCharacter { get; set; } = KeyFromCharacter;

        private static IWFolder ResolveFolder(string moniker)
        {
            if (string.IsNullOrEmpty(moniker))
            {
                return null;
            }
            IiClientV2 client = ConnectionMgr.GetRestClientByObjectID(moniker);
            if (client == null)
            {
                Log.Debug("No server connection to resolve " + moniker);
                return null;
            }
            string error = string.Empty;
            client.GetFolder(new WObject(DatabaseOf(moniker), moniker), out IWFolder folder, ref error);
            if (folder == null)
            {
                Log.Debug("Could not resolve " + moniker + ": " + error);
            }
            return folder;
        }

        private static WObjects ListChildren(IWObject parent)
        {
            if (parent == null)
            {
                return null;
            }
            IiClientV2 client = ConnectionMgr.GetRestClientByObjectID(parent.ID);
            if (client == null)
            {
                return null;
            }
            string error = string.Empty;
            IWObjects children;
            if (parent is IWWorkspace || parent.ObjectType == WSTypes.wsTypeWorkspace)
            {
                client.GetWorkspaceChildren(parent, MaxChildren, out children, ref error);
            }
            else
            {
                client.GetFolderChildren(parent, MaxChildren, out children, ref error);
            }
            if (children == null)
            {
                Log.Debug("No children for " + parent.ID + ": " + error);
                return null;
            }
            return children as WObjects ?? new WObjects(children);
        }

        private static string DatabaseOf(string moniker)
        {
            int bang = moniker.IndexOf('!');
            return bang > 0 ? moniker.Substring(0, bang) : null;
        }

        private static string TagSubject(string subject, string moniker, bool isPrivate)
        {
            if (string.IsNullOrEmpty(moniker))
            {
                return subject;
            }
            string tag = LuggageTag.Format(ConfigFileReader.FirmID, moniker, isPrivate);
            return tag + " " + (LuggageTag.RemoveTags(subject) ?? string.Empty);
        }

        private static string ShortenDescription(string description, LuggageTag tag, bool keepWords)
        {
            if (description == null || tag == null)
            {
                return description;
            }
            int room = LuggageTag.MaxSubjectLength - tag.Text.Length - 1;
            if (description.Length <= room)
            {
                return description;
            }
            string cut = description.Substring(0, Math.Max(0, room - 3));
            if (keepWords && cut.LastIndexOf(' ') > 0)
            {
                cut = cut.Substring(0, cut.LastIndexOf(' '));
            }
            return cut + "...";
        }

        private static string FolderEmailAddress(string objectID, bool isPrivate, bool folderOnly)
        {
            string domain = ServerSettings.AllEmailDomains.FirstOrDefault();
            int bang = objectID?.IndexOf('!') ?? -1;
            if (string.IsNullOrEmpty(domain) || bang <= 0)
            {
                return null;
            }
            string local = objectID.Substring(0, bang) + "-" + objectID.Substring(bang + 1);
            if (isPrivate && !folderOnly)
            {
                local += PrivateAddressMarker;
            }
            return local + "@" + domain;
        }

        public static bool GetFolderIdFromEmailAddress(string emailAddress, ref string databaseId, ref int folderId)
        {
            if (string.IsNullOrEmpty(emailAddress))
            {
                return false;
            }
            string address = emailAddress.Trim().Trim('<', '>');
            int at = address.IndexOf('@');
            if (at <= 0)
            {
                return false;
            }
            string domain = address.Substring(at + 1);
            if (!ServerSettings.AllEmailDomains.Any(d => string.Equals(d, domain, StringComparison.OrdinalIgnoreCase)))
            {
                return false;
            }
            string local = address.Substring(0, at);
            if (local.EndsWith(PrivateAddressMarker, StringComparison.OrdinalIgnoreCase))
            {
                local = local.Substring(0, local.Length - PrivateAddressMarker.Length);
            }
            int dash = local.LastIndexOf('-');
            if (dash <= 0 || !int.TryParse(local.Substring(dash + 1), NumberStyles.Integer, CultureInfo.InvariantCulture, out int id))
            {
                return false;
            }
            databaseId = local.Substring(0, dash);
            folderId = id;
            return true;
        }

        private static Keys KeyFromCharacter(char c)
        {
            char upper = char.ToUpperInvariant(c);
            if ((upper >= 'A' && upper <= 'Z') || (upper >= '0' && upper <= '9'))
            {
                return (Keys)upper;
            }
            return Keys.None;
        }

        public static string FormatValue(object value)
        {
            return FormatValue(value, null);
        }

        public static string FormatValue(object value, string format)
        {
            if (value is JValue jvalue)
            {
                value = jvalue.Value;
            }
            if (value == null)
            {
                return string.Empty;
            }
            if (value is DateTime date)
            {
                return date.ToLocalTime().ToString(format ?? "g", CultureInfo.CurrentCulture);
            }
            if (value is DateTimeOffset offset)
            {
                return offset.LocalDateTime.ToString(format ?? "g", CultureInfo.CurrentCulture);
            }
            if (format != null && value is string text && DateTime.TryParse(text, CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind, out DateTime parsed))
            {
                return parsed.ToLocalTime().ToString(format, CultureInfo.CurrentCulture);
            }
            return Convert.ToString(value, CultureInfo.CurrentCulture);
        }

        public static string GetLocalizedDefaultSecurityString(string security)
        {
            return string.IsNullOrEmpty(security) ? string.Empty : "DefaultSecurity_" + security;
        }

        public static string GetCaption(WSProfileAttributeID attributeID)
        {
            return attributeID.ToString();
        }

        public static bool IsMessageClassSupported(object messageClass)
        {
            string text = messageClass?.ToString();
            if (string.IsNullOrEmpty(text) || text.StartsWith("IPM.Note.imFolderLinkInfo", StringComparison.OrdinalIgnoreCase))
            {
                return false;
            }
            return text.StartsWith("IPM.Note", StringComparison.OrdinalIgnoreCase)
                || text.StartsWith("IPM.Schedule.Meeting", StringComparison.OrdinalIgnoreCase)
                || text.StartsWith("IPM.Appointment", StringComparison.OrdinalIgnoreCase);
        }

        public static string GetUniqueFilePath(string directory, string fileName, string extension)
        {
            string path = Path.Combine(directory, fileName + "." + extension);
            for (int n = 1; File.Exists(path); n++)
            {
                path = Path.Combine(directory, fileName + "(" + n + ")." + extension);
            }
            return path;
        }

        public static int GetImageIndexFromFolder(IWObject item)
        {
            if (item is IWFolderShortcut || item is IWWorkspaceShortcut)
            {
                return (int)IconsBitmapIndex.Shortcut;
            }
            if (item is IWWorkspace)
            {
                return (int)IconsBitmapIndex.Workspace;
            }
            if (item is IWDocument)
            {
                return (int)IconsBitmapIndex.Document;
            }
            switch ((item as IWFolder)?.WSType ?? item?.ObjectType)
            {
                case WSTypes.wsTypeWorkspace:
                    return (int)IconsBitmapIndex.Workspace;
                case WSTypes.WST_SEARCH_FOLDER:
                    return (int)IconsBitmapIndex.SearchFolder;
                case WSTypes.WST_TAB_FOLDER:
                    return (int)IconsBitmapIndex.TabFolder;
                case WSTypes.WST_FLDRSHURL:
                    return (int)IconsBitmapIndex.Shortcut;
                default:
                    return (int)IconsBitmapIndex.Folder;
            }
        }

        public static void LoadTreeListImages(ref ImageList imageList)
        {
            if (imageList == null)
            {
                imageList = new ImageList();
            }
            imageList.ImageSize = new Size(16, 16);
            imageList.ColorDepth = ColorDepth.Depth32Bit;
            imageList.Images.Clear();
            foreach (IconsBitmapIndex index in Enum.GetValues(typeof(IconsBitmapIndex)))
            {
                imageList.Images.Add(index.ToString(), DrawIcon(index));
            }
        }

        private static Bitmap DrawIcon(IconsBitmapIndex index)
        {
            var bitmap = new Bitmap(16, 16);
            using (Graphics g = Graphics.FromImage(bitmap))
            {
                g.Clear(Color.Transparent);
                switch (index)
                {
                    case IconsBitmapIndex.Database:
                        g.FillEllipse(Brushes.SteelBlue, 2, 1, 12, 14);
                        break;
                    case IconsBitmapIndex.Workspace:
                        g.FillRectangle(Brushes.SaddleBrown, 1, 3, 14, 11);
                        break;
                    case IconsBitmapIndex.Document:
                        g.FillRectangle(Brushes.White, 3, 1, 10, 14);
                        g.DrawRectangle(Pens.Gray, 3, 1, 10, 14);
                        break;
                    default:
                        g.FillRectangle(Brushes.Goldenrod, 1, 4, 14, 10);
                        g.FillRectangle(Brushes.Goldenrod, 1, 2, 6, 3);
                        if (index != IconsBitmapIndex.Folder)
                        {
                            g.DrawString(index.ToString().Substring(0, 1), SystemFonts.DefaultFont, Brushes.Black, 3, 2);
                        }
                        break;
                }
            }
            return bitmap;
        }
    }
}
