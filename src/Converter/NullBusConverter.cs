/*
 * Supplies the unit shown after the arrival text, and must agree with NullBusSpaceConverter on
 * which values count as minutes.
 */
using System;
using System.Globalization;
using Xamarin.Forms;

namespace TorveNex.App.Converter
{
    /// <summary>
    /// 到站文字的單位：分鐘數(大於1)接「分」，其餘不接
    /// </summary>
    public class NullBusConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // "5" gives "分"; "1" gives nothing because that text is shown as arriving, and "14:05"
            // gives nothing because it does not parse.
            return int.TryParse(value as string, out int minute) && minute > 1 ? "分" : "";
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
