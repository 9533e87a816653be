using System;

namespace TorveNex.App.Models
{
    /// <summary>
    /// A news or promotional item; one record carries the list text, the carousel banners and the
    /// home-page advert. Optional fields are nullable, so null means unset rather than false or
    /// zero. BannerFileName1 is the short advert and BannerFileName2 to 5 are carousel images 1 to
    /// 4, while File1 is the main carousel image, File2 the short advert and File3 to 5 carousel
    /// images 1 to 3. Each FileNBase64 pairs with the FileNActualPath of the same N. ContentUrl is
    /// for local use and is not bound. RedPointShow starts true, so a new item shows the red dot
    /// until set to false.
    /// </summary>
    public class Event
    {
        /// <summary>
        /// ID
        /// </summary>
        public int ID { get; set; }

        /// <summary>
        /// GUID
        /// </summary>
        public Guid Guid { get; set; }

        /// <summary>
        /// IsEnabled
        /// </summary>
        public bool IsEnabled { get; set; }

        /// <summary>
        /// IsDeleted
        /// </summary>
        public bool IsDeleted { get; set; }

        /// <summary>
        /// CreateTime
        /// </summary>
        public DateTime CreateTime { get; set; }

        /// <summary>
        /// Creator
        /// </summary>
        public string Creator { get; set; }

        /// <summary>
        /// ModifyTime
        /// </summary>
        public DateTime? ModifyTime { get; set; }

        /// <summary>
        /// Modifier
        /// </summary>
        public string Modifier { get; set; }

        /// <summary>
        /// 標題
        /// </summary>
        public string Title { get; set; }

        /// <summary>
        /// 描述
        /// </summary>
        public string Desc { get; set; }

        /// <summary>
        /// 內容
        /// </summary>
        public string Content { get; set; }

        /// <summary>
        /// 消息開始時間
        /// </summary>
        public DateTime? StartDate { get; set; }

        /// <summary>
        /// 消息結束時間
        /// </summary>
        public DateTime? EndDate { get; set; }

        /// <summary>
        /// 自定義時間
        /// </summary>
        public DateTime? ShowDate { get; set; }

        /// <summary>
        /// 自定義時間說明
        /// </summary>
        public string ShowDateInfo { get; set; }

        /// <summary>
        /// 消息簡短廣告
        /// </summary>
        public string BannerFileName1 { get; set; }

        /// <summary>
        /// 消息輪播圖1
        /// </summary>
        public string BannerFileName2 { get; set; }

        /// <summary>
        /// 消息輪播圖2
        /// </summary>
        public string BannerFileName3 { get; set; }

        /// <summary>
        /// 消息輪播圖3
        /// </summary>
        public string BannerFileName4 { get; set; }

        /// <summary>
        /// 消息輪播圖4
        /// </summary>
        public string BannerFileName5 { get; set; }

        /// <summary>
        /// 廣告頁主圖
        /// </summary>
        public int? MainBanner { get; set; }

        /// <summary>
        /// 輪播頁連結
        /// </summary>
        public string BannerUrl { get; set; }

        /// <summary>
        /// 是否為主頁特定輪播
        /// </summary>
        public bool? BannerShowIndex { get; set; }

        /// <summary>
        /// 主廣告輪播圖(Base64格式)
        /// </summary>
        public string File1Base64 { get; set; }

        /// <summary>
        /// 簡短廣告(Base64格式)
        /// </summary>
        public string File2Base64 { get; set; }

        /// <summary>
        /// 消息輪播圖1(Base64格式)
        /// </summary>
        public string File3Base64 { get; set; }

        /// <summary>
        /// 消息輪播圖2(Base64格式)
        /// </summary>
        public string File4Base64 { get; set; }

        /// <summary>
        /// 消息輪播圖3(Base64格式)
        /// </summary>
        public string File5Base64 { get; set; }

        /// <summary>
        /// 主廣告輪播圖(檔案檔名)
        /// </summary>
        public string File1ActualPath { get; set; }

        /// <summary>
        /// 簡短廣告(檔案檔名)
        /// </summary>
        public string File2ActualPath { get; set; }

        /// <summary>
        /// 消息輪播圖1(檔案檔名)
        /// </summary>
        public string File3ActualPath { get; set; }

        /// <summary>
        /// 消息輪播圖2(檔案檔名)
        /// </summary>
        public string File4ActualPath { get; set; }

        /// <summary>
        /// 消息輪播圖3(檔案檔名)
        /// </summary>
        public string File5ActualPath { get; set; }

        /// <summary>
        /// 廣告狀態
        /// </summary>
        public string BannerStatus { get; set; }

        /// <summary>
        /// 排序
        /// </summary>
        public int? Sort { get; set; }

        /// <summary>
        /// 副標(大眾訊息用)
        /// </summary>
        public string SubTitle { get; set; }

        /// <summary>
        /// 是否為首頁廣告
        /// </summary>
        public bool IsIndexAdvertise { get; set; } = false;

        /// <summary>
        /// 首頁廣告檔名
        /// </summary>
        public string IndexAdvertiseFileName { get; set; }

        /// <summary>
        /// 首頁廣告實體檔名
        /// </summary>
        public string IndexAdvertiseFileActualPath { get; set; }

        /// <summary>
        /// 首頁廣告連結
        /// </summary>
        public string IndexAdvertiseUrl { get; set; }

        /// <summary>
        /// 首頁廣告連結網址(本機用)(非綁定物件)
        /// </summary>
        public string ContentUrl { get; set; }

        /// <summary>
        /// 是否顯示紅點提示
        /// </summary>
        public bool RedPointShow { get; set; } = true;
    }
}
