using System;
using System.Globalization;
using System.Threading;
using pelveVioEMMCommon;

namespace teldeRa.AttachmentManager.Services
{
    /// <summary>
    /// For the scope of a using block the thread's UI culture is the add-in's chosen UI language
    /// (when one is set); Dispose puts the previous culture back.
    /// </summary>
    public sealed class CultureInfoAware : IDisposable
    {
        private readonly CultureInfo _previousUICulture;
        private bool _disposed;

        public CultureInfoAware()
        {
            _previousUICulture = Thread.CurrentThread.CurrentUICulture;
            CultureInfo customUICulture = Locale.CustomUICulture;
            if (customUICulture != null)
            {
                Thread.CurrentThread.CurrentUICulture = customUICulture;
            }
        }

        public void Dispose()
        {
            if (_disposed)
            {
                return;
            }
            Thread.CurrentThread.CurrentUICulture = _previousUICulture;
            _disposed = true;
        }
    }
}
