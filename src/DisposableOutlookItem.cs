using System;
using System.Runtime.InteropServices;

namespace teldeRa
{
    /// <summary>
    /// An OutlookItem that releases the Outlook item it wraps when disposed.
    /// </summary>
    public class DisposableOutlookItem : OutlookItem, IDisposable
    {
        public DisposableOutlookItem(object outlookItem)
            : base(outlookItem)
        {
        }

        public void Dispose()
        {
            object item = InternalItem;
            if (item != null && Marshal.IsComObject(item))
            {
                Marshal.ReleaseComObject(item);
            }
        }
    }
}
