using TorveNex.App.Models.SQLite.DataBase;

namespace TorveNex.App.Services
{
    /// <summary>
    /// 已讀的活動訊息
    /// </summary>
    public class EventIsReadDataBaseService : DataBaseService<EventIsReadDataBase>
    {
        /// <summary>
        /// 記錄活動已讀
        /// </summary>
        public void SaveEventIsRead(string guid)
        {
            Connection.InsertOrReplace(new EventIsReadDataBase { Guid = guid });
        }
    }
}
