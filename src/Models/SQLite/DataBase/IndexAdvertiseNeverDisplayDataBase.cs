/*
 * One row per advertisement the user chose never to see again, keyed by Guid.
 */
using SQLite;

namespace TorveNex.App.Models.SQLite.DataBase
{
    /// <summary>
    /// 首頁廣告「不再顯示」
    /// </summary>
    public class IndexAdvertiseNeverDisplayDataBase
    {
        [PrimaryKey]
        public string Guid { get; set; }
    }
}
