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
            return ApiClient.Get<AccompanyMelletoConfigViewModel>("AccompanyMelletoConfig", "GetCarouselIndexPicture");
        }
    }
}
