/*
 * Holds the backend base address that ApiClient puts before each API path and that ConvertService
 * puts in image links.
 */
namespace TorveNex.App.Common
{
    public static class AppConfig
    {
        /// <summary>
        /// 後台網址
        /// </summary>
        public static string ApiUrl = "http://127.0.0.1:5080/";
    }
}
