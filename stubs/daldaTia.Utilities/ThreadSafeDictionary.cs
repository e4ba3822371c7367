// Stand-in for the maker's utilities library (daldaTia.Utilities): a string-keyed map safe for use from several threads.
using System.Collections.Generic;

namespace daldaTia.Utilities
{
    public class ThreadSafeDictionary<TValue>
    {
        private readonly Dictionary<string, TValue> m_items = new Dictionary<string, TValue>();
        private readonly object m_lock = new object();

        public void Add(string key, TValue value)
        {
            lock (m_lock)
            {
                m_items[key] = value;
            }
        }

        public bool ContainsKey(string key)
        {
            lock (m_lock)
            {
                return m_items.ContainsKey(key);
            }
        }

        public bool TryGetValue(string key, ref TValue value)
        {
            lock (m_lock)
            {
                if (m_items.TryGetValue(key, out TValue found))
                {
                    value = found;
                    return true;
                }
                return false;
            }
        }
    }
}
