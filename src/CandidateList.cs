using System;
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.ComTypes;

namespace teldeRa
{
    /// <summary>
    /// The candidates an autocomplete box offers, handed to the shell as an IEnumString. The list
    /// can be replaced while the box is open; the enumeration then starts again from the top.
    /// </summary>
    [ComVisible(true)]
    [ClassInterface(ClassInterfaceType.None)]
    public class CandidateList : IEnumString
    {
        private const int S_OK = 0;
        private const int S_FALSE = 1;

        private readonly object m_oLock = new object();
        private string[] m_aCandidates;
        private int m_nPosition;

        public CandidateList(string[] items)
        {
            m_aCandidates = Copy(items);
        }

        public void ReplaceCandidateList(string[] items)
        {
            lock (m_oLock)
            {
                m_aCandidates = Copy(items);
                m_nPosition = 0;
            }
        }

        /// <summary>
        /// Hands out up to celt candidates from the current position; S_FALSE tells the caller
        /// that fewer than celt were left.
        /// </summary>
        public int Next(int celt, string[] rgelt, IntPtr pceltFetched)
        {
            int fetched = 0;
            lock (m_oLock)
            {
                while (fetched < celt && rgelt != null && fetched < rgelt.Length && m_nPosition < m_aCandidates.Length)
                {
                    rgelt[fetched++] = m_aCandidates[m_nPosition++];
                }
            }
            if (pceltFetched != IntPtr.Zero)
            {
                Marshal.WriteInt32(pceltFetched, fetched);
            }
            return fetched == celt ? S_OK : S_FALSE;
        }

        public int Skip(int celt)
        {
            lock (m_oLock)
            {
                int skipped = Math.Max(0, Math.Min(celt, m_aCandidates.Length - m_nPosition));
                m_nPosition += skipped;
                return skipped == celt ? S_OK : S_FALSE;
            }
        }

        public void Reset()
        {
            lock (m_oLock)
            {
                m_nPosition = 0;
            }
        }

        public void Clone(out IEnumString ppenum)
        {
            lock (m_oLock)
            {
                CandidateList clone = new CandidateList(m_aCandidates);
                clone.m_nPosition = m_nPosition;
                ppenum = clone;
            }
        }

        private static string[] Copy(string[] items)
        {
            return items == null ? new string[0] : (string[])items.Clone();
        }
    }
}
