/*
 * Exposes the add-in's named icons as static properties, each built by BlankIcon, which writes a
 * one-image .ico file into memory and loads it. Every read of a property builds a new Icon object.
 * Callers therefore own what they get, and two reads never return the same instance.
 */
using System.Drawing;
using System.Globalization;
using System.IO;

namespace teldeRa.Properties
{
    /// <summary>
    /// The add-in's icons. The artwork is not part of this source, so each is a blank 16x16
    /// placeholder icon of the same name.
    /// </summary>
    internal static class Resources
    {
        internal static CultureInfo Culture { get; set; }

        internal static Icon About => BlankIcon();
        internal static Icon Browse => BlankIcon();
        internal static Icon Collapse => BlankIcon();
        internal static Icon Connect => BlankIcon();
        internal static Icon Copy_to_daldaTia_Folder => BlankIcon();
        internal static Icon Daldatia_Bug_Icon => BlankIcon();
        internal static Icon Delete => BlankIcon();
        internal static Icon Edit_Link_Settings => BlankIcon();
        internal static Icon Expand => BlankIcon();
        internal static Icon File_Attachment_Folder => BlankIcon();
        internal static Icon File_Now => BlankIcon();
        internal static Icon FilingTaskPane => BlankIcon();
        internal static Icon Filing_options => BlankIcon();
        internal static Icon Folder => BlankIcon();
        internal static Icon Go_to_daldaTia_Folder => BlankIcon();
        internal static Icon Help => BlankIcon();
        internal static Icon Link_Folder => BlankIcon();
        internal static Icon Link_to_daldaTia_Folder => BlankIcon();
        internal static Icon MoreActions => BlankIcon();
        internal static Icon Move_to_daldaTia_Folder => BlankIcon();
        internal static Icon New_version => BlankIcon();
        internal static Icon Print => BlankIcon();
        internal static Icon Private => BlankIcon();
        internal static Icon Properties_Icon => BlankIcon();
        internal static Icon Recent_Folder => BlankIcon();
        internal static Icon Rename => BlankIcon();
        internal static Icon Retry_Filing => BlankIcon();
        internal static Icon SearchLanguages => BlankIcon();
        internal static Icon Server_Blue => BlankIcon();
        internal static Icon Server_Connected => BlankIcon();
        internal static Icon Show_Hide => BlankIcon();
        internal static Icon Suggestion => BlankIcon();
        internal static Icon TrackerPaneIcon => BlankIcon();
        internal static Icon Unlink_From_daldaTia => BlankIcon();
        internal static Icon Warning => BlankIcon();
        internal static Icon Where_Filed => BlankIcon();
        internal static Icon Workspace => BlankIcon();
        internal static Icon Yellow_File => BlankIcon();
        internal static Icon attach_daldatia_doc => BlankIcon();
        internal static Icon daldaTia => BlankIcon();
        internal static Icon daldaTiaFolder_File => BlankIcon();
        internal static Icon daldaTia_Save => BlankIcon();
        internal static Icon daldaTia_square => BlankIcon();
        internal static Icon fileToMultiple => BlankIcon();
        internal static Icon filingstatus => BlankIcon();
        internal static Icon new_document => BlankIcon();
        internal static Icon send_email => BlankIcon();
        internal static Icon send_filing => BlankIcon();
        internal static Icon show_filing_errors => BlankIcon();

        /// <summary>
        /// A 16x16, 32-bit icon with every pixel transparent, built as an .ico file in memory.
        /// </summary>
        private static Icon BlankIcon()
        {
            const int size = 16;
            using (var stream = new MemoryStream())
            using (var writer = new BinaryWriter(stream))
            {
                // Length of the image data: a 40-byte bitmap header, 16×16 pixels at 4 bytes each
                // (1024), and a 1-bit mask whose 16 rows each pad to 4 bytes (64), so 40 + 1024 +
                // 64 = 1128.
                int imageBytes = 40 + size * size * 4 + size * 4;
                // Icon directory header: a reserved zero, type 1 for an icon, and a count of one
                // image.
                writer.Write((short)0); writer.Write((short)1); writer.Write((short)1);
                // Directory entry for that image: width and height 16, no palette, and a reserved
                // zero byte.
                writer.Write((byte)size); writer.Write((byte)size); writer.Write((byte)0); writer.Write((byte)0);
                // Then one plane, 32 bits per pixel, the 1128-byte length, and offset 22, where
                // the image starts right after the 6-byte header and the 16-byte entry.
                writer.Write((short)1); writer.Write((short)32); writer.Write(imageBytes); writer.Write(22);
                // Bitmap header: its own 40-byte size, width 16, and height 32, because an icon's
                // height counts the colour rows and the mask rows together.
                writer.Write(40); writer.Write(size); writer.Write(size * 2); writer.Write((short)1); writer.Write((short)32);
                // No compression, 1024 bytes of pixel data, and zero for the resolutions and
                // colour counts.
                writer.Write(0); writer.Write(size * size * 4); writer.Write(0); writer.Write(0); writer.Write(0); writer.Write(0);
                // All-zero pixels, so every alpha value is zero and the image is fully
                // transparent.
                writer.Write(new byte[size * size * 4]);
                // The mask: 64 bytes of 0xFF set every mask bit, which also marks each pixel
                // transparent.
                for (int i = 0; i < size * 4; i++)
                {
                    writer.Write((byte)0xFF);
                }
                writer.Flush();
                // Rewinds so Icon reads the file from its first byte; left at the end, it would
                // find nothing to read.
                stream.Position = 0;
                return new Icon(stream);
            }
        }
    }
}
