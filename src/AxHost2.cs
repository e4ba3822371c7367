using System.Drawing;

namespace teldeRa
{
    /// <summary>
    /// Turns a bitmap into the OLE picture the ribbon and folder-icon calls take.
    /// </summary>
    public static class AxHost2
    {
        /// <summary>
        /// The picture holds its own copy of the image, so the caller may dispose the bitmap.
        /// </summary>
        public static stdole.IPictureDisp Convert(Image image)
        {
            return image == null ? null : new stdole.StdPictureClass(new Bitmap(image));
        }
    }
}
