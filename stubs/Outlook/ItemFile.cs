// Stand-in for the Outlook object model (Microsoft.Office.Interop.Outlook): the item file SaveAs writes and OpenSharedItem reads (JSON).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using Newtonsoft.Json.Linq;

namespace Microsoft.Office.Interop.Outlook
{
    // An item file holds the item's properties (each with its type), recipients and attachments:
    // { "Properties": [ { "Name", "Type", "Value" } ], "UserProperties": [ names ],
    //   "Recipients": [ { "Name", "Address", "Type" } ],
    //   "Attachments": [ { "FileName", "DisplayName", "Type", "Data" (base64), "Properties" } ] }
    internal static class ItemFile
    {
        public static void Write(ItemClassBase item, string path)
        {
            File.WriteAllBytes(path, ToBytes(item));
        }

        /// <summary>
        /// Outlook's SaveAs with olMSG writes a binary message file, but this stub writes the item
        /// as UTF-8 JSON. A file from either one can't be read by the other.
        /// </summary>
        public static byte[] ToBytes(ItemClassBase item)
        {
            var json = new JObject
            {
                ["Properties"] = PropertiesToJson(item.Props),
                ["UserProperties"] = new JArray(item.UserPropertyNames.ToArray()),
                ["Recipients"] = new JArray(item.RecipientList.List.Select(r => new JObject { ["Name"] = r.Name, ["Address"] = r.Address, ["Type"] = r.Type })),
                ["Attachments"] = new JArray(item.AttachmentList.List.Select(a => new JObject
                {
                    ["FileName"] = a.FileName,
                    ["DisplayName"] = a.DisplayName,
                    ["Type"] = (int)a.Type,
                    ["Data"] = Convert.ToBase64String(a.Data),
                    ["Properties"] = PropertiesToJson(a.Props)
                }))
            };
            return Encoding.UTF8.GetBytes(json.ToString());
        }

        /// <summary>
        /// Outlook's OpenSharedItem reads .msg, vCard and iCalendar files; this stub reads only the
        /// JSON written by ToBytes.
        /// </summary>
        public static ItemClassBase Read(NameSpaceClass ns, string path)
        {
            JObject json = JObject.Parse(File.ReadAllText(path, Encoding.UTF8));
            var props = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
            PropertiesFromJson((JArray)json["Properties"], props);
            object messageClass;
            props.TryGetValue(ItemClassBase.PR_MESSAGE_CLASS, out messageClass);
            ItemClassBase item = ItemClassBase.Create(ns, messageClass as string);
            foreach (var pair in props)
                item.Props[pair.Key] = pair.Value;
            foreach (JToken name in (JArray)json["UserProperties"] ?? new JArray())
                item.UserPropertyNames.Add((string)name);
            foreach (JToken r in (JArray)json["Recipients"] ?? new JArray())
                item.RecipientList.AddRecipient((string)r["Name"], (string)r["Address"], (int)r["Type"]);
            foreach (JToken a in (JArray)json["Attachments"] ?? new JArray())
            {
                AttachmentClass attachment = item.AttachmentList.AddData((string)a["FileName"], (string)a["DisplayName"], Convert.FromBase64String((string)a["Data"]), (OlAttachmentType)(int)a["Type"]);
                PropertiesFromJson((JArray)a["Properties"], attachment.Props);
            }
            return item;
        }

        // The properties of a message file as a message in no store (extended MAPI opening a file).
        public static PropertyHolder ReadLoose(string path)
        {
            JObject json = JObject.Parse(File.ReadAllText(path, Encoding.UTF8));
            var message = new LooseMessage();
            PropertiesFromJson((JArray)json["Properties"], message.Props);
            var recipients = ((JArray)json["Recipients"] ?? new JArray()).ToList();
            string Display(OlMailRecipientType type) => string.Join("; ", recipients.Where(r => (int)r["Type"] == (int)type).Select(r => (string)r["Name"]));
            message.Props["0x0E04001F"] = Display(OlMailRecipientType.olTo);
            message.Props["0x0E03001F"] = Display(OlMailRecipientType.olCC);
            message.Props["0x0E02001F"] = Display(OlMailRecipientType.olBCC);
            message.Props[ItemClassBase.PR_HASATTACH] = ((JArray)json["Attachments"] ?? new JArray()).Count > 0;
            if (!message.Props.ContainsKey(ItemClassBase.PR_SENDER_SMTP_ADDRESS)
                && string.Equals(message.Props.TryGetValue(ItemClassBase.PR_SENDER_ADDRTYPE, out object type) ? type as string : null, "SMTP", StringComparison.OrdinalIgnoreCase)
                && message.Props.TryGetValue(ItemClassBase.PR_SENDER_EMAIL_ADDRESS, out object address))
                message.Props[ItemClassBase.PR_SENDER_SMTP_ADDRESS] = address;
            return message;
        }

        private sealed class LooseMessage : PropertyHolder
        {
        }

        /// <summary>
        /// SaveAs uses this for olTXT, olRTF, olDoc and olHTML alike, so none of them gives RTF,
        /// Word or HTML output as Outlook does; the result is always plain header lines and the
        /// body.
        /// </summary>
        public static string ToText(ItemClassBase item)
        {
            var text = new StringBuilder();
            text.AppendLine("From:\t" + item.SenderName);
            text.AppendLine("Sent:\t" + item.SentOn.ToString(CultureInfo.InvariantCulture));
            text.AppendLine("To:\t" + item.To);
            if (item.CC.Length > 0)
                text.AppendLine("Cc:\t" + item.CC);
            text.AppendLine("Subject:\t" + item.Subject);
            if (item.AttachmentList.List.Count > 0)
                text.AppendLine("Attachments:\t" + string.Join("; ", item.AttachmentList.List.Select(a => a.DisplayName)));
            text.AppendLine();
            text.Append(item.Body);
            return text.ToString();
        }

        private static JArray PropertiesToJson(Dictionary<string, object> props)
        {
            var array = new JArray();
            foreach (var pair in props)
            {
                object v = pair.Value;
                string type;
                string value;
                if (v is byte[] bytes) { type = "binary"; value = Convert.ToBase64String(bytes); }
                else if (v is int) { type = "int"; value = Convert.ToString(v, CultureInfo.InvariantCulture); }
                else if (v is long) { type = "long"; value = Convert.ToString(v, CultureInfo.InvariantCulture); }
                else if (v is double) { type = "double"; value = Convert.ToString(v, CultureInfo.InvariantCulture); }
                else if (v is bool) { type = "bool"; value = Convert.ToString(v, CultureInfo.InvariantCulture); }
                else if (v is DateTime d) { type = "date"; value = d.ToString("o", CultureInfo.InvariantCulture); }
                else if (v is string[] strings) { type = "strings"; value = string.Join("\n", strings); }
                else { type = "string"; value = Convert.ToString(v, CultureInfo.InvariantCulture); }
                array.Add(new JObject { ["Name"] = pair.Key, ["Type"] = type, ["Value"] = value });
            }
            return array;
        }

        private static void PropertiesFromJson(JArray array, Dictionary<string, object> props)
        {
            if (array == null)
                return;
            foreach (JToken p in array)
            {
                string value = (string)p["Value"];
                object v;
                switch ((string)p["Type"])
                {
                    case "binary": v = Convert.FromBase64String(value); break;
                    case "int": v = int.Parse(value, CultureInfo.InvariantCulture); break;
                    case "long": v = long.Parse(value, CultureInfo.InvariantCulture); break;
                    case "double": v = double.Parse(value, CultureInfo.InvariantCulture); break;
                    case "bool": v = bool.Parse(value); break;
                    case "date": v = DateTime.Parse(value, CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind); break;
                    case "strings": v = value.Split('\n'); break;
                    default: v = value; break;
                }
                props[PropertyHolder.Key((string)p["Name"])] = v;
            }
        }
    }
}
