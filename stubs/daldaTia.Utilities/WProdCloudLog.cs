// Stand-in for the maker's object library (daldaTia.iwObjects): the production log facade, writing the same log file as Log.
using System;
using daldaTia.Utilities;

namespace daldaTia.iwObjects
{
    public static class WProdCloudLog
    {
        public static void PublishException(ExceptionType type, Exception ex, string message)
        {
            Log.Write("EXCEPTION", type, message, ex);
        }

        public static void PublishException(ExceptionType type, Exception ex)
        {
            Log.Write("EXCEPTION", type, ex?.Message, ex);
        }

        public static void Error(string message, bool cloud)
        {
            Log.Write("ERROR", cloud ? "cloud" : null, message, null);
        }

        public static void Info(string message)
        {
            Log.Write("INFO", null, message, null);
        }

        public static void Info(object url, string message)
        {
            Log.Write("INFO", url, message, null);
        }
    }
}
