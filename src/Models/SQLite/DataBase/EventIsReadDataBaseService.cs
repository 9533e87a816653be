using TorveNex.App.Models.SQLite.DataBase;

namespace TorveNex.App.Services
{
    /// <summary>
    /// 已讀的活動訊息
    /// </summary>
    public class EventIsReadDataBaseService : DataBaseService<EventIsReadDataBase>
    {
    }
}
