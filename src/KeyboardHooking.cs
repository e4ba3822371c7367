/*
 * Registers a WinForms message filter, so it sees only messages pumped through this application's
 * message loop. SetHook and ReleaseHook toggle registration, and calling either one twice does
 * nothing extra. A single lock guards the set of pressed keys, which the filter fills and
 * IsKeyDown reads.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace teldeRa
{
    /// <summary>
    /// The add-in's keyboard hook on the UI thread. Key-down messages pass through it before any
    /// window sees them; a shortcut of the table below runs its KeyboardActionHandler method and
    /// is not passed on. It also records which keys are down, for UnManagedMethods.GetKeyState.
    /// </summary>
    public static class KeyboardHooking
    {
        /// <summary>
        /// Win32 key message IDs. Both the plain and the system-key variants are handled, so a key
        /// is tracked whichever kind of message Windows sends for it.
        /// </summary>
        private const int WM_KEYDOWN = 0x0100;
        private const int WM_KEYUP = 0x0101;
        private const int WM_SYSKEYDOWN = 0x0104;
        private const int WM_SYSKEYUP = 0x0105;

        /// <summary>
        /// Ctrl+Alt plus a letter.
        /// </summary>
        private static readonly Dictionary<Keys, Action> s_shortcuts = new Dictionary<Keys, Action>
        {
            { Keys.Control | Keys.Alt | Keys.A, KeyboardActionHandler.SaveAttachments },
            { Keys.Control | Keys.Alt | Keys.Q, KeyboardActionHandler.QuickFile },
            { Keys.Control | Keys.Alt | Keys.B, KeyboardActionHandler.BrowseFolder },
            { Keys.Control | Keys.Alt | Keys.P, KeyboardActionHandler.ToggleOptionPrint },
            { Keys.Control | Keys.Alt | Keys.V, KeyboardActionHandler.ToggleOptionFileAsPrivate },
            { Keys.Control | Keys.Alt | Keys.D, KeyboardActionHandler.ToggleOptionDelete },
            { Keys.Control | Keys.Alt | Keys.S, KeyboardActionHandler.ShowSuggestions },
            { Keys.Control | Keys.Alt | Keys.L, KeyboardActionHandler.ShowLanguage },
            { Keys.Control | Keys.Alt | Keys.O, KeyboardActionHandler.ShowSearchOptions },
            { Keys.Control | Keys.Alt | Keys.F, KeyboardActionHandler.FocusLocation },
            { Keys.Control | Keys.Alt | Keys.E, KeyboardActionHandler.SecureSend },
            { Keys.Control | Keys.Alt | Keys.R, KeyboardActionHandler.ShowRecentSearchs },
        };

        /// <summary>
        /// Holds bare virtual-key codes without modifier bits, as taken from WParam. Every access
        /// takes its lock.
        /// </summary>
        private static readonly HashSet<Keys> s_keysDown = new HashSet<Keys>();

        /// <summary>
        /// Non-null exactly while the filter is registered with Application.
        /// </summary>
        private static KeyboardFilter s_filter;

        public static void SetHook()
        {
            // The early return stops a second registration, which would otherwise handle every key
            // message twice.
            if (s_filter != null)
                return;
            s_filter = new KeyboardFilter();
            Application.AddMessageFilter(s_filter);
        }

        public static void ReleaseHook()
        {
            if (s_filter == null)
                return;
            Application.RemoveMessageFilter(s_filter);
            s_filter = null;
            // Keys still held when the hook is released would otherwise stay marked as down,
            // because their key-up messages are no longer seen.
            lock (s_keysDown)
            {
                s_keysDown.Clear();
            }
        }

        internal static bool IsKeyDown(Keys key)
        {
            lock (s_keysDown)
            {
                // The match is on the exact Keys value. Only bare codes are stored, so a value
                // with modifier bits, such as Keys.Control | Keys.A, never matches.
                return s_keysDown.Contains(key);
            }
        }

        /// <summary>
        /// Runs the action of a shortcut. Returns false when the keys are no shortcut.
        /// </summary>
        internal static bool ProcessShortcut(Keys keyData)
        {
            Action action;
            // The whole Keys value must match: Control|Alt|A finds SaveAttachments, but
            // Control|Alt|Shift|A finds nothing.
            if (!s_shortcuts.TryGetValue(keyData, out action))
                return false;
            // The action runs synchronously on the thread pumping the message, so an exception it
            // throws leaves PreFilterMessage.
            action();
            return true;
        }

        private class KeyboardFilter : IMessageFilter
        {
            public bool PreFilterMessage(ref Message m)
            {
                // The low 16 bits of WParam hold the virtual-key code; for example, 0x41 is
                // Keys.A. Casting through long keeps this working with 64-bit pointer values.
                Keys key = (Keys)((long)m.WParam & 0xFFFF);
                switch (m.Msg)
                {
                    case WM_KEYDOWN:
                    case WM_SYSKEYDOWN:
                        lock (s_keysDown)
                        {
                            s_keysDown.Add(key);
                        }
                        // The current modifier state is ORed in: A pressed with Ctrl and Alt held
                        // becomes Control|Alt|A. Returning true swallows the key-down so no window
                        // receives it, but the key is still recorded as down.
                        return ProcessShortcut(key | Control.ModifierKeys);
                    case WM_KEYUP:
                    case WM_SYSKEYUP:
                        lock (s_keysDown)
                        {
                            s_keysDown.Remove(key);
                        }
                        // Key-up messages are never swallowed; they fall through and return false.
                        break;
                }
                return false;
            }
        }
    }
}
