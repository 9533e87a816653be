using System;


namespace TorveNex.App.Models
{
    /// <summary>
    /// 定位取得到之資訊
    /// </summary>
    public class LocationInformation
    {
        /// <summary>
        /// 綁定收尋到之最近距離(新)
        /// </summary>
        public string AdjacentStationName { get; set; }

        /// <summary>
        /// 車站Code
        /// </summary>
        public string AdjacentStationCode { get; set; }

        /// <summary>
        /// 車站Guid
        /// </summary>
        public Guid AdjacentStationGuid { get; set; }

        /// <summary>
        /// 車站路線
        /// </summary>
        public string AdjacentStationLine { get; set; }

        /// <summary>
        /// 綁定收尋到之最近距離
        /// </summary>
        public double Distance { get; set; }
        /// <summary>
        /// 距離計算結果
        /// </summary>
        public string DisView { get; set; }

        /// <summary>
        /// 經度
        /// </summary>
        public string PositionLat { get; set; }

        /// <summary>
        /// 緯度
        /// </summary>
        public string PositionLon { get; set; }

        /// <summary>
        /// 地址(用來輔助定位)
        /// </summary>
        public string AdjacentStationAddress { get; set; } = "定位中";
    }
}
