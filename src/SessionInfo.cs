using Microsoft.Win32;

namespace teldeRa
{
    /// <summary>
    /// Whether the user's session is locked, followed from the session-switch notifications. A
    /// session counts as unlocked until a lock is reported.
    /// </summary>
    public static class SessionInfo
    {
        public const uint WTS_CURRENT_SESSION = 0xFFFFFFFF;

        public enum LockState
        {
            Unknown,
            Locked,
            Unlocked
        }

        private static volatile bool s_bLocked;

        static SessionInfo()
        {
            try
            {
                SystemEvents.SessionSwitch += SystemEvents_SessionSwitch;
            }
            catch (System.Exception)
            {
                // Without the notifications the session stays unlocked.
            }
        }

        private static void SystemEvents_SessionSwitch(object sender, SessionSwitchEventArgs e)
        {
            if (e.Reason == SessionSwitchReason.SessionLock)
                s_bLocked = true;
            else if (e.Reason == SessionSwitchReason.SessionUnlock)
                s_bLocked = false;
        }

        /// <summary>
        /// Only this process's own session is known; any other session is Unknown.
        /// </summary>
        public static LockState GetSessionLockState(uint sessionId)
        {
            if (sessionId != WTS_CURRENT_SESSION)
                return LockState.Unknown;
            return s_bLocked ? LockState.Locked : LockState.Unlocked;
        }
    }
}
