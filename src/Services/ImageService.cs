/*
 * Manages images in the app cache directory: CheckImage finds a stored file, DownloadImage fetches
 * bytes, and SaveToDisk writes them under the same name. Calling them in that order lets a later
 * CheckImage find the file without downloading again.
 */
using System;
using System.IO;
using System.Net;
using Xamarin.Essentials;

namespace TorveNex.App.Services
{
    /// <summary>
    /// 圖片下載與本機快取(CacheDirectory)
    /// </summary>
    public static class ImageService
    {
        /// <summary>
        /// 本機已存圖片的路徑，沒有時回傳null
        /// </summary>
        public static string CheckImage(string fileName)
        {
            string path = Path.Combine(FileSystem.CacheDirectory, fileName);
            // Checks only that the file exists, not its contents.
            return File.Exists(path) ? path : null;
        }

        /// <summary>
        /// 下載圖片，失敗時回傳null
        /// </summary>
        public static byte[] DownloadImage(string url)
        {
            try
            {
                using (var client = new WebClient())
                {
                    return client.DownloadData(url);
                }
            }
            catch (Exception)
            {
                // Any failure, such as a bad URL or a network error, gives null, so its result
                // must be checked before SaveToDisk.
                return null;
            }
        }

        /// <summary>
        /// 圖片存入本機
        /// </summary>
        public static void SaveToDisk(string fileName, byte[] data)
        {
            // Overwrites a file of the same name; null data makes WriteAllBytes throw.
            File.WriteAllBytes(Path.Combine(FileSystem.CacheDirectory, fileName), data);
        }
    }
}
