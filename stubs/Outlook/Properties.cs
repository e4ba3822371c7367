// Stand-in for the Outlook object model (Microsoft.Office.Interop.Outlook): the MAPI property bag behind PropertyAccessor and UserProperties.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace Microsoft.Office.Interop.Outlook
{
    // Holds the MAPI properties of an item, folder, attachment or address entry, keyed by schema name.
    // Proptag names are keyed by tag (string8 and unicode as one); named properties by their full name.
    public abstract class PropertyHolder
    {
        internal const string ProptagPrefix = "http://schemas.microsoft.com/mapi/proptag/";
        internal const string PublicStrings = "http://schemas.microsoft.com/mapi/string/{00020329-0000-0000-C000-000000000046}/";
        internal const string InternetHeaders = "http://schemas.microsoft.com/mapi/string/{00020386-0000-0000-C000-000000000046}/";
        internal const int MAPI_E_NOT_FOUND = unchecked((int)0x8004010F);

        internal readonly Dictionary<string, object> Props = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);

        internal static string Key(string schemaName)
        {
            if (schemaName == null)
                throw new ArgumentNullException(nameof(schemaName));
            if (schemaName.StartsWith(ProptagPrefix, StringComparison.OrdinalIgnoreCase))
                schemaName = schemaName.Substring(ProptagPrefix.Length);
            if (schemaName.Length == 10 && schemaName.StartsWith("0x", StringComparison.OrdinalIgnoreCase))
            {
                string tag = "0x" + schemaName.Substring(2).ToUpperInvariant();
                return tag.EndsWith("001E", StringComparison.Ordinal) ? tag.Substring(0, 6) + "001F" : tag;
            }
            return schemaName;
        }

        internal static object Coerce(string key, object value)
        {
            if (value == null || key.Length != 10 || !key.StartsWith("0x", StringComparison.Ordinal))
                return value;
            switch (key.Substring(6))
            {
                case "0003": return Convert.ToInt32(value);
                case "0014": return Convert.ToInt64(value);
                case "000B": return Convert.ToBoolean(value);
                case "0040": return Convert.ToDateTime(value);
                case "001F": return Convert.ToString(value);
                case "0102": return value is string s ? HexToBytes(s) : value;
                default: return value;
            }
        }

        internal static byte[] HexToBytes(string hex)
        {
            var bytes = new byte[hex.Length / 2];
            for (int i = 0; i < bytes.Length; i++)
                bytes[i] = Convert.ToByte(hex.Substring(i * 2, 2), 16);
            return bytes;
        }

        internal static string BytesToHex(byte[] bytes)
        {
            return bytes == null ? null : BitConverter.ToString(bytes).Replace("-", string.Empty);
        }

        internal static byte[] NewSearchKey()
        {
            return Guid.NewGuid().ToByteArray();
        }

        // Properties computed from the object's state rather than kept in the bag.
        internal virtual bool TryGetComputed(string key, out object value)
        {
            value = null;
            return false;
        }

        internal bool TryGetProp(string key, out object value)
        {
            return TryGetComputed(key, out value) || Props.TryGetValue(key, out value);
        }

        internal object GetProp(string key)
        {
            object value;
            return TryGetProp(key, out value) ? value : null;
        }

        internal T Get<T>(string key, T defaultValue = default(T))
        {
            object value;
            return Props.TryGetValue(key, out value) && value is T ? (T)value : defaultValue;
        }

        internal virtual void SetProp(string key, object value)
        {
            Props[key] = Coerce(key, value);
        }

        internal virtual void DeleteProp(string key)
        {
            Props.Remove(key);
        }

        internal static COMException NotFound(string schemaName)
        {
            return new COMException("The property \"" + schemaName + "\" is unknown or cannot be found.", MAPI_E_NOT_FOUND);
        }
    }

    internal sealed class PropertyAccessorClass : PropertyAccessor
    {
        private readonly PropertyHolder m_owner;

        public PropertyAccessorClass(PropertyHolder owner)
        {
            m_owner = owner;
        }

        public dynamic GetProperty(string SchemaName)
        {
            object value;
            if (!m_owner.TryGetProp(PropertyHolder.Key(SchemaName), out value))
                throw PropertyHolder.NotFound(SchemaName);
            return value;
        }

        public void SetProperty(string SchemaName, dynamic Value)
        {
            m_owner.SetProp(PropertyHolder.Key(SchemaName), (object)Value);
        }

        public void DeleteProperty(string SchemaName)
        {
            m_owner.DeleteProp(PropertyHolder.Key(SchemaName));
        }
    }

    // User properties are named properties in the public-strings set, so MAPI readers see them too.
    internal sealed class UserPropertiesClass : UserProperties
    {
        private readonly ItemClassBase m_item;

        public UserPropertiesClass(ItemClassBase item)
        {
            m_item = item;
        }

        public int Count => m_item.UserPropertyNames.Count;

        public UserProperty this[dynamic Index]
        {
            get
            {
                object index = Index;
                if (index is string name)
                    return Find(name);
                return new UserPropertyClass(m_item, m_item.UserPropertyNames[Convert.ToInt32(index) - 1]);
            }
        }

        /// <summary>
        /// AddToFolderFields and DisplayFormat are ignored in this stub, so nothing is added to the
        /// folder's fields and no display format is kept. Outlook, by default, also adds the new
        /// property as a custom field of the item's folder and applies the display format it is
        /// given.
        /// </summary>
        public UserProperty Add(string Name, OlUserPropertyType Type, dynamic AddToFolderFields = null, dynamic DisplayFormat = null)
        {
            if (!m_item.UserPropertyNames.Contains(Name))
            {
                m_item.UserPropertyNames.Add(Name);
                m_item.Props[PropertyHolder.PublicStrings + Name] = DefaultValue(Type);
            }
            return new UserPropertyClass(m_item, Name);
        }

        public UserProperty Find(string Name, dynamic Custom = null)
        {
            return m_item.UserPropertyNames.Contains(Name) ? new UserPropertyClass(m_item, Name) : null;
        }

        public IEnumerator GetEnumerator()
        {
            foreach (string name in m_item.UserPropertyNames.ToArray())
                yield return new UserPropertyClass(m_item, name);
        }

        private static object DefaultValue(OlUserPropertyType type)
        {
            switch (type)
            {
                case OlUserPropertyType.olNumber: return 0d;
                case OlUserPropertyType.olInteger: return 0;
                case OlUserPropertyType.olYesNo: return false;
                case OlUserPropertyType.olDateTime: return new DateTime(4501, 1, 1);
                default: return string.Empty;
            }
        }
    }

    internal sealed class UserPropertyClass : UserProperty
    {
        private readonly ItemClassBase m_item;

        public UserPropertyClass(ItemClassBase item, string name)
        {
            m_item = item;
            Name = name;
        }

        public string Name { get; private set; }

        public dynamic Value
        {
            get { return m_item.GetProp(PropertyHolder.PublicStrings + Name); }
            set { m_item.SetProp(PropertyHolder.PublicStrings + Name, (object)value); }
        }
    }
}
