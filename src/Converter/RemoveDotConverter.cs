/*
 * Strips every dot from a plate string for display.
 */
using System;
using System.Globalization;
using Xamarin.Forms;

namespace TorveNex.App.Converter
{
    /// <summary>
    /// 車牌去掉點號
    /// </summary>
    public class RemoveDotConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // "AB.12" becomes "AB12"; a null or non-string value gives null, because the as-cast
            // yields null and ?. skips Replace.
            return (value as string)?.Replace(".", "");
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
