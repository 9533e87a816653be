/*
 * Turns any bound value into a visibility flag by comparing its string form.
 */
using System;
using System.Globalization;
using Xamarin.Forms;

namespace TorveNex.App.Converter
{
    /// <summary>
    /// 文字有內容時才顯示(null、空字串與"0"不顯示)
    /// </summary>
    public class MerchantIntroductionEventConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var text = value?.ToString();
            // An int 0 becomes "0" and gives false, while "0.0" or " " gives true, because only
            // the exact text "0" is excluded.
            return !string.IsNullOrEmpty(text) && text != "0";
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
