/*
 * Converts a base64 string binding into an image source, and turns null into no image; conversion
 * back is not supported.
 */
using System;
using System.Globalization;
using System.IO;
using Xamarin.Forms;

namespace TorveNex.App.Services
{
    public class Base64StringToImageSourceConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value == null)
            {
                return null;
            }

            // The lambda decodes the string into a new stream each time the image source asks for
            // one, so bad base64 fails only when the image is loaded.
            return ImageSource.FromStream(() => new MemoryStream(System.Convert.FromBase64String(value.ToString())));
        }
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
