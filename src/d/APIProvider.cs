/*
 * Relies on Xamarin.Forms' implicit conversion from string, which picks a URI or a file image
 * source.
 */
using Xamarin.Forms;

namespace TorveNex.App.d
{
    public static class APIProvider
    {
        /// <summary>
        /// 網址取得圖片(快取)；不是網址時當作檔案
        /// </summary>
        public static ImageSource GetImageSourceFromURL(string url)
        {
            return url;
        }
    }
}
