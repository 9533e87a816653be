/*
 * Wraps three GET calls to one backend area; each returns null when ApiClient fails, so callers
 * must check before use.
 */
using TorveNex.App.Models;

namespace TorveNex.App.Services
{
    /// <summary>
    /// 捷伴設定服務
    /// </summary>
    public class AccompanyMelletoConfigService
    {
        /// <summary>
        /// 取得首頁背景圖
        /// </summary>
        public AccompanyMelletoConfigViewModel GetCarouselIndexPicture()
        {
            // Takes no query parameters, so this is a plain GET of the action path.
            return ApiClient.Get<AccompanyMelletoConfigViewModel>("AccompanyMelletoConfig", "GetCarouselIndexPicture");
        }

        /// <summary>
        /// 取得捷伴台中遊全線地圖
        /// </summary>
        public AccompanyMelletoConfigViewModel GetAccompanyMelletoPicture()
        {
            return ApiClient.Get<AccompanyMelletoConfigViewModel>("AccompanyMelletoConfig", "GetAccompanyMelletoPicture");
        }

        /// <summary>
        /// 取得車站的捷伴地圖與站內商家
        /// </summary>
        public AccompanyMelletoConfigViewModel GetAccompanyMelletoConfig(string siteCode)
        {
            // The anonymous property name becomes the query key, so renaming the siteCode
            // parameter changes the key sent to the server.
            return ApiClient.Get<AccompanyMelletoConfigViewModel>("AccompanyMelletoConfig", "GetAccompanyMelletoConfig", new { siteCode });
        }
    }
}
