namespace TorveNex.App.Models
{
    /// <summary>
    /// 緊急網站設定：Status 為 "on" 時首頁改顯示 Url
    /// </summary>
    public class EmergencyWebsitSetting
    {
        public string Status { get; set; }
        public string Url { get; set; }
    }
}
