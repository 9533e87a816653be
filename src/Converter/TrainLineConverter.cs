/*
 * Maps a railway line code to a bracketed suffix that follows the train name.
 */
using System;
using System.Globalization;
using Xamarin.Forms;

namespace TorveNex.App.Converter
{
    /// <summary>
    /// 台鐵山海線(TripLine)：1 山線、2 海線、3 成追線，其餘不顯示
    /// </summary>
    public class TrainLineConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Matching is on strings only, so a boxed int 1 hits the default and shows nothing.
            switch (value as string)
            {
                case "1": return "(山線)";
                case "2": return "(海線)";
                case "3": return "(成追線)";
                default: return "";
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
