/*
 * One row per read event, keyed by its Guid string.
 */
using SQLite;

namespace TorveNex.App.Models.SQLite.DataBase
{
    /// <summary>
    /// 已讀的活動訊息
    /// </summary>
    public class EventIsReadDataBase
    {
        [PrimaryKey]
        public string Guid { get; set; }
    }
}
