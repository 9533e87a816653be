/*
 * Flips a bound bool in both directions, so a two-way binding writes the negated value back.
 */
using System;
using System.Globalization;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace TorveNex.App.Converter
{
    /// <summary>
    /// bool反轉，可直接寫成 {converters:InverseBoolConverter}
    /// </summary>
    public class InverseBoolConverter : IValueConverter, IMarkupExtension
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // The value is unboxed directly, so a null or non-bool value throws instead of being
            // converted; ConvertBack does the same.
            return !(bool)value;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return !(bool)value;
        }

        public object ProvideValue(IServiceProvider serviceProvider)
        {
            // Returning itself lets XAML use the converter as a markup extension without declaring
            // a resource.
            return this;
        }
    }
}
