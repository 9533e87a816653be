/*
 * Fixes up user links and wraps editor HTML for display.
 */
using System;
using TorveNex.App.Common;

namespace TorveNex.App.Services
{
    /// <summary>
    /// 網址與HTML轉換
    /// </summary>
    public static class ConvertService
    {
        /// <summary>
        /// 檢查網址，沒有通訊協定時補上http://
        /// </summary>
        public static bool UrlCheck(ref string url)
        {
            // Trimming first keeps " example.com" from producing a bad address; a null url throws
            // here.
            url = url.Trim();
            if (!url.Contains("://"))
            {
                url = "http://" + url;
            }
            return Uri.TryCreate(url, UriKind.Absolute, out Uri uri) && (uri.Scheme == Uri.UriSchemeHttp || uri.Scheme == Uri.UriSchemeHttps);
        }

        /// <summary>
        /// 編輯器(CKEditor)內容轉成手機可顯示的HTML：相對路徑的圖片改為後台網址
        /// </summary>
        public static string CKEditorReplace(string html)
        {
            // src="/img/a.png" becomes src="{ApiUrl}img/a.png"; ApiUrl ends with a slash, so only
            // the leading one is dropped, and single-quoted src attributes are left alone.
            return "<html><head><meta name=\"viewport\" content=\"width=device-width, initial-scale=1\" /><style>img{max-width:100%;height:auto;}</style></head><body>"
                + html.Replace("src=\"/", "src=\"" + AppConfig.ApiUrl) + "</body></html>";
        }
    }
}
