/*
 * Builds the arrival text from a string value, and is paired with NullBusConverter for the unit
 * and NullBusColorConverter for the colour.
 */
using System;
using System.Globalization;
using Xamarin.Forms;

namespace TorveNex.App.Converter
{
    /// <summary>
    /// 到站文字：無資料為「未發車」，1分鐘內為「進站中」，其餘(分鐘數、下一班時間)原樣顯示
    /// </summary>
    public class NullBusSpaceConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var text = value as string;
            // This test comes first, so null, empty and non-string values all read as not yet
            // departed.
            if (string.IsNullOrEmpty(text))
            {
                return "未發車";
            }
            // "0" and "1" become the arriving text; "7" passes through to get its unit from
            // NullBusConverter.
            if (int.TryParse(text, out int minute) && minute <= 1)
            {
                return "進站中";
            }
            // A time such as "14:05" does not parse and is shown unchanged.
            return text;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
