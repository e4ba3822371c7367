using System;
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.ComTypes;
using System.Text;

namespace teldeRa
{
    /// <summary>
    /// Interop declarations for the shell autocomplete object (CLSID_AutoComplete) that the filing
    /// dialog attaches to its client and matter boxes. Where the object cannot be created, as on
    /// Mono, the dialog's interface fields stay null and the boxes work without suggestions.
    /// </summary>
    public static class AutoCompleteWrapper
    {
        /// <summary>
        /// The autocomplete option flags (ACO_*), passed to IAutoComplete2.SetOptions as uint.
        /// </summary>
        [Flags]
        public enum ACO : uint
        {
            AUTOSUGGEST = 0x1,
            UPDOWNKEYDROPSLIST = 0x20,
            NOPREFIXFILTERING = 0x100
        }

        /// <summary>
        /// Whole option sets; ACO_NONE switches autocomplete off.
        /// </summary>
        public enum Options : uint
        {
            ACO_NONE = 0
        }

        /// <summary>
        /// IAutoComplete2 with the IAutoComplete methods before it, in vtable order.
        /// </summary>
        [ComImport]
        [Guid("EAC04BC0-3791-11D2-BB95-0060977B464C")]
        [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
        public interface IAutoComplete2
        {
            void Init(HandleRef hwndEdit, [MarshalAs(UnmanagedType.Interface)] IEnumString punkACL,
                [MarshalAs(UnmanagedType.LPWStr)] string pwszRegKeyPath, [MarshalAs(UnmanagedType.LPWStr)] string pwszQuickComplete);

            void Enable([MarshalAs(UnmanagedType.Bool)] bool fEnable);

            void SetOptions(uint dwFlag);
        }

        [ComImport]
        [Guid("3CD141F4-3C6A-11D2-BCAA-00C04FD929DB")]
        [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
        public interface IAutoCompleteDropDown
        {
            // The text comes back as a string the caller must free, so it is taken as a pointer;
            // the extension method below turns it into a StringBuilder.
            void GetDropDownStatus(out uint pdwFlags, out IntPtr ppwszString);

            void ResetEnumerator();
        }

        /// <summary>
        /// The drop-down state and the text of its selected item, null when nothing is selected.
        /// </summary>
        public static void GetDropDownStatus(this IAutoCompleteDropDown dropDown, out uint pdwFlags, out StringBuilder ppwszString)
        {
            IntPtr text;
            dropDown.GetDropDownStatus(out pdwFlags, out text);
            ppwszString = null;
            if (text != IntPtr.Zero)
            {
                ppwszString = new StringBuilder(Marshal.PtrToStringUni(text));
                Marshal.FreeCoTaskMem(text);
            }
        }

        /// <summary>
        /// Lets callers pass a whole option set, such as Options.ACO_NONE, without a cast.
        /// </summary>
        public static void SetOptions(this IAutoComplete2 autoComplete, Options options)
        {
            autoComplete.SetOptions((uint)options);
        }
    }
}
