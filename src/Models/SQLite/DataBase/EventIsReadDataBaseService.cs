/*
 * Records events as read using the Guid primary key.
 */
using TorveNex.App.Models.SQLite.DataBase;

namespace TorveNex.App.Services
{
    /// <summary>
    /// 已讀的活動訊息
    /// </summary>
    public class EventIsReadDataBaseService : DataBaseService<EventIsReadDataBase>
    {
        /// <summary>
        /// 儲存已讀的活動訊息
        /// </summary>
        public int SaveEventIsRead(EventIsReadDataBase eventIsReadDataBase)
        {
            // InsertOrReplace keeps saving the same Guid twice to a single row; the return value
            // is the number of rows changed.
            return Connection.InsertOrReplace(eventIsReadDataBase);
        }
    }
}
