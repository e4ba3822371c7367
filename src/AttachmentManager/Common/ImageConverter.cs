/*
 * Asks SHGetFileInfo about a made-up file name built from the extension and turns the returned
 * icon handle into a frozen WPF BitmapSource. The handle is destroyed once it has been obtained,
 * whether or not the conversion succeeds. If the shell DLL or its entry point cannot be loaded,
 * the result is null instead of an exception.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Media.Imaging;

namespace teldeRa.AttachmentManager.Common
{
    /// <summary>
    /// Gives the shell's small icon for a file extension as an image source, or null when the
    /// shell has none (or there is no Windows shell).
    /// </summary>
    public class ImageConverter
    {
        /// <summary>
        /// Combined in the call: return an icon handle, at small size, judged from the attributes
        /// rather than from a real file.
        /// </summary>
        private const uint SHGFI_ICON = 0x000000100;
        private const uint SHGFI_SMALLICON = 0x000000001;
        private const uint SHGFI_USEFILEATTRIBUTES = 0x000000010;
        private const uint FILE_ATTRIBUTE_NORMAL = 0x00000080;

        /// <summary>
        /// Sequential Unicode layout with fixed-length strings, so Marshal.SizeOf gives the byte
        /// count passed as cbFileInfo.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        private struct SHFILEINFO
        {
            public IntPtr hIcon;
            public int iIcon;
            public uint dwAttributes;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 260)]
            public string szDisplayName;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 80)]
            public string szTypeName;
        }

        [DllImport("shell32.dll", CharSet = CharSet.Unicode)]
        private static extern IntPtr SHGetFileInfo(string pszPath, uint dwFileAttributes, ref SHFILEINFO psfi, uint cbFileInfo, uint uFlags);

        [DllImport("user32.dll")]
        private static extern bool DestroyIcon(IntPtr hIcon);

        public object Convert(string fileExtension)
        {
            if (string.IsNullOrEmpty(fileExtension))
            {
                return null;
            }

            // For example, "pdf" and ".pdf" both become ".pdf", and the shell is asked about
            // "file.pdf".
            string extension = fileExtension.StartsWith(".") ? fileExtension : "." + fileExtension;
            try
            {
                var info = new SHFILEINFO();
                // With USEFILEATTRIBUTES the file needn't exist: the icon comes from the extension's association.
                IntPtr result = SHGetFileInfo("file" + extension, FILE_ATTRIBUTE_NORMAL, ref info, (uint)Marshal.SizeOf(info),
                    SHGFI_ICON | SHGFI_SMALLICON | SHGFI_USEFILEATTRIBUTES);
                // A zero result or a missing icon handle means the shell has no icon for it.
                if (result == IntPtr.Zero || info.hIcon == IntPtr.Zero)
                {
                    return null;
                }

                try
                {
                    BitmapSource image = Imaging.CreateBitmapSourceFromHIcon(info.hIcon, Int32Rect.Empty, BitmapSizeOptions.FromEmptyOptions());
                    // Frozen so the image can be used from threads other than the one that made
                    // it.
                    image.Freeze();
                    return image;
                }
                finally
                {
                    // The icon handle that SHGetFileInfo returns belongs to the caller. It is
                    // released here even if the conversion throws.
                    DestroyIcon(info.hIcon);
                }
            }
            catch (DllNotFoundException)
            {
                // Only these two load failures turn into null; any other exception propagates.
                return null;
            }
            catch (EntryPointNotFoundException)
            {
                return null;
            }
        }
    }
}
