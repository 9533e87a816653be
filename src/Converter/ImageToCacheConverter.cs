/*
 * Turns a bound image address into an image source for display, choosing the source by network
 * state. When a connection is reported, the address is handed to the API provider to load. When
 * offline, only the address's file name is kept and looked up in the app's cache directory.
 * Conversion is one-way.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using TorveNex.App.d;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace TorveNex.App.Converter
{
    public class ImageToCacheConverter : IValueConverter
    {
        /// <summary>
        /// 圖片快取(網址 -> 圖片)
        /// </summary>
        public static readonly ImageCache IMGCache = new ImageCache();

        /// <summary>
        /// Address-to-bytes dictionary held in the shared static IMGCache, so every converter
        /// instance sees the same entries.
        /// </summary>
        public class ImageCache : Dictionary<string, byte[]>
        {
            public byte[] Get(string url)
            {
                // Returns null instead of throwing when the address has no entry.
                return TryGetValue(url, out byte[] data) ? data : null;
            }
        }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if ((string)value == null)
            {
                return null;
            }

            // Empty addresses give no image, like null.
            if (value.ToString() == "")
            {
                return null;
            }

            if (HttpHelpers.IsConnected())
            {
                return APIProvider.GetImageSourceFromURL(value.ToString());
            }
            else
            {
                // Only the last path segment is kept, so "img/a/c.png" resolves to "c.png" inside
                // the cache directory; two addresses ending in the same file name map to one file.
                var filename = Path.GetFileName(value.ToString());
                var cacheDir = FileSystem.CacheDirectory;
                var path = Path.Combine(cacheDir, filename);

                return ImageSource.FromFile(path);
            }
        }
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Image sources cannot be turned back into addresses.
            throw new NotSupportedException();
        }
    }
}
