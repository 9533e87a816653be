/*
 * Picks the arrival label background using the same minute rule as NullBusConverter and
 * NullBusSpaceConverter.
 */
using System;
using System.Globalization;
using Xamarin.Forms;

namespace TorveNex.App.Converter
{
    /// <summary>
    /// 到站標籤底色：進站中紅色，分鐘數藍色，下一班時間或無資料灰色
    /// </summary>
    public class NullBusColorConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Only string values are parsed, so an int or a time such as "14:05" falls through to
            // grey.
            if (!int.TryParse(value as string, out int minute))
            {
                return Color.FromHex("#9E9E9E");
            }
            // "0", "1" or "-3" gives red, and "5" gives blue; the boundary of 1 must match the one
            // in NullBusSpaceConverter.
            return minute <= 1 ? Color.FromHex("#E74C3C") : Color.FromHex("#309CDB");
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
