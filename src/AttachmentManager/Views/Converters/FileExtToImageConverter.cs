/*
 * Turns a file extension string into an image source for binding. ".msg" gets a fixed email image
 * URI, other extensions go to ImageConverter, and any case with no result falls back to a no-photo
 * URI.
 */
using teldeRa.AttachmentManager.Common;
using System;
using System.Windows.Data;

namespace teldeRa.AttachmentManager.Views.Converters
{
    public class FileExtToImageConverter : IValueConverter
    {
        /// <summary>
        /// Convert file extn into imange.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            object image = null;

            if (value is string fileExt && !string.IsNullOrEmpty(fileExt))
            {
                // The comparison is exact and case-sensitive, so ".MSG" goes through
                // ImageConverter instead.
                if (fileExt == ".msg")
                {
                    image = new Uri("../Images/EmailImage.png", UriKind.Relative);
                }
                else
                {
                    var extToImageConverter = new ImageConverter();
                    image = extToImageConverter.Convert(fileExt);
                }
            }

            // The fallback covers null, empty or non-string input, and also a null result from
            // ImageConverter.
            return image ?? new Uri("../Images/NoPhoto.png", UriKind.Relative);
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // The converter works one way only, so any binding back to the source throws.
            throw new NotSupportedException();
        }
    }
}
