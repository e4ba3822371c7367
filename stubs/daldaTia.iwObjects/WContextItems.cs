// Stand-in for the maker's server object model (daldaTia.iwObjects): the name/value bag passed to commands.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using daldaTia.IWInterfaces;

namespace daldaTia.iwObjects
{
    public class WContextItem : IWContextItem
    {
        public WContextItem(string name, object value)
        {
            Name = name;
            Object = value;
        }

        public string Name { get; }
        public object Object { get; set; }
    }

    public class WContextItems : IWContextItems, IEnumerable<IWContextItem>
    {
        private readonly List<WContextItem> m_items = new List<WContextItem>();

        public void Add(string name, object value)
        {
            var existing = Find(name);
            if (existing != null)
            {
                existing.Object = value;
            }
            else
            {
                m_items.Add(new WContextItem(name, value));
            }
        }

        private WContextItem Find(string name)
        {
            return m_items.FirstOrDefault(i => string.Equals(i.Name, name, StringComparison.OrdinalIgnoreCase));
        }

        public IWContextItem ItemByName(string name)
        {
            return Find(name);
        }

        public object ObjectByName(string name)
        {
            return Find(name)?.Object;
        }

        public IEnumerator<IWContextItem> GetEnumerator()
        {
            return m_items.Cast<IWContextItem>().GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
