namespace teldeRa
{
    /// <summary>
    /// Remembers the mail window (inspector) that was active last. An explorer clears it when it
    /// becomes active or its selection changes, so it then names no window.
    /// </summary>
    public static class ActiveInspectorTracker
    {
        private static readonly object s_lock = new object();
        private static object s_inspector;

        public static object ActiveInspector
        {
            get
            {
                lock (s_lock)
                {
                    return s_inspector;
                }
            }
        }

        public static void SetActive(object inspector)
        {
            lock (s_lock)
            {
                s_inspector = inspector;
            }
        }

        public static void Clear()
        {
            lock (s_lock)
            {
                s_inspector = null;
            }
        }
    }
}
