/*
 * Stores the device's push token row, keyed by UUID.
 */
using SQLite;

namespace TorveNex.App.Models.SQLite.DataBase
{
    /// <summary>
    /// 裝置資料(推播Token)，由平台端寫入
    /// </summary>
    public class DeviceDataBase
    {
        [PrimaryKey]
        public string UUID { get; set; }
        public string Token { get; set; }
    }
}
