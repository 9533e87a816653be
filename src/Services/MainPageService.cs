/*
 * Fetches home page data with two GETs to the MainPage API area, returning null on failure.
 */
using TorveNex.App.Models;

namespace TorveNex.App.Services
{
    /// <summary>
    /// 首頁服務
    /// </summary>
    public class MainPageService
    {
        /// <summary>
        /// 取得緊急網站設定
        /// </summary>
        public EmergencyWebsitSetting GetEmergencyWebsitSetting()
        {
            return ApiClient.Get<EmergencyWebsitSetting>("MainPage", "GetEmergencyWebsitSetting");
        }

        /// <summary>
        /// 取得首頁資訊(活動、背景圖)
        /// </summary>
        public MainPageInfo GetMainPageInfo(double? lat, double? lon)
        {
            // If either coordinate is missing, no query is sent at all; otherwise both are sent,
            // for example lat=24.1&lon=120.6, formatted with the current culture.
            return ApiClient.Get<MainPageInfo>("MainPage", "GetMainPageInfo", lat == null || lon == null ? null : new { lat, lon });
        }
    }
}
