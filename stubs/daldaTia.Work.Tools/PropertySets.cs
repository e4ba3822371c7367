// Stand-in for the maker's Work tools library (daldaTia.Work.Tools): property sets exchanged with plug-in forms.
using System;
using System.Collections;
using System.Collections.Generic;

namespace daldaTia.Work.Tools
{
    public abstract class WPropertyValue
    {
    }

    public class WBooleanProperty : WPropertyValue
    {
        public WBooleanProperty()
        {
        }

        public WBooleanProperty(bool value)
        {
            Value = value;
        }

        public bool Value { get; set; }
    }

    public class WStringProperty : WPropertyValue
    {
        public WStringProperty(string value)
        {
            Value = value;
        }

        public string Value { get; set; }
    }

    public static class WPropertyName
    {
        public class PropertyNameBase
        {
            public PropertyNameBase(string name, Type valueType)
            {
                Name = name;
                ValueType = valueType;
            }

            public string Name { get; }

            public Type ValueType { get; }

            public override string ToString()
            {
                return Name;
            }
        }

        public static class SendAndFileForm
        {
            public static readonly PropertyNameBase OptionDelete = new PropertyNameBase("SendAndFileForm.OptionDelete", typeof(WBooleanProperty));
            public static readonly PropertyNameBase OptionFileAsPrivate = new PropertyNameBase("SendAndFileForm.OptionFileAsPrivate", typeof(WBooleanProperty));
            public static readonly PropertyNameBase OptionPrint = new PropertyNameBase("SendAndFileForm.OptionPrint", typeof(WBooleanProperty));
            public static readonly PropertyNameBase OptionCustomOption = new PropertyNameBase("SendAndFileForm.OptionCustomOption", typeof(WBooleanProperty));
            public static readonly PropertyNameBase OptionDocket = new PropertyNameBase("SendAndFileForm.OptionDocket", typeof(WBooleanProperty));
            public static readonly PropertyNameBase OptionRename = new PropertyNameBase("SendAndFileForm.OptionRename", typeof(WBooleanProperty));
            public static readonly PropertyNameBase OptionSendFile = new PropertyNameBase("SendAndFileForm.OptionSendFile", typeof(WBooleanProperty));
            public static readonly PropertyNameBase RecentLocations = new PropertyNameBase("SendAndFileForm.RecentLocations", typeof(WStringProperty));
            public static readonly PropertyNameBase SuggestedLocations = new PropertyNameBase("SendAndFileForm.SuggestedLocations", typeof(WStringProperty));
            public static readonly PropertyNameBase FilingDestination = new PropertyNameBase("SendAndFileForm.FilingDestination", typeof(WStringProperty));
            public static readonly PropertyNameBase NewFilingDestination = new PropertyNameBase("SendAndFileForm.NewFilingDestination", typeof(WStringProperty));
        }
    }

    public class WPropertySetContract
    {
        public class SendAndFileFormOnInitialize : WPropertySetContract
        {
        }

        public class SendAndFileFormOnOK : WPropertySetContract
        {
        }
    }

    public class WPropertySet : IEnumerable<KeyValuePair<WPropertyName.PropertyNameBase, WPropertyValue>>
    {
        private readonly List<KeyValuePair<WPropertyName.PropertyNameBase, WPropertyValue>> items =
            new List<KeyValuePair<WPropertyName.PropertyNameBase, WPropertyValue>>();

        public WPropertySetContract Contract { get; set; }

        public bool IsLocked { get; private set; }

        public void Add(WPropertyName.PropertyNameBase name, WPropertyValue value)
        {
            if (IsLocked)
            {
                throw new InvalidOperationException("The property set is locked.");
            }
            if (name == null)
            {
                throw new ArgumentNullException(nameof(name));
            }

            int index = items.FindIndex(kvp => kvp.Key == name);
            var entry = new KeyValuePair<WPropertyName.PropertyNameBase, WPropertyValue>(name, value);
            if (index >= 0)
            {
                items[index] = entry;
            }
            else
            {
                items.Add(entry);
            }
        }

        public void Lock()
        {
            Lock(true);
        }

        public void Lock(bool locked)
        {
            IsLocked = locked;
        }

        public IEnumerator<KeyValuePair<WPropertyName.PropertyNameBase, WPropertyValue>> GetEnumerator()
        {
            return items.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
