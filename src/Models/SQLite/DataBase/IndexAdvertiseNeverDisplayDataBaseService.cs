/*
 * Stores never-display choices for home page advertisements.
 */
using System.Threading.Tasks;
using TorveNex.App.Models.SQLite.DataBase;

namespace TorveNex.App.Services
{
    /// <summary>
    /// 首頁廣告「不再顯示」
    /// </summary>
    public class IndexAdvertiseNeverDisplayDataBaseService : DataBaseService<IndexAdvertiseNeverDisplayDataBase>
    {
        public Task SaveNeverDisplayAsync(IndexAdvertiseNeverDisplayDataBase indexAdvertiseNeverDisplayDataBase)
        {
            // The write happens synchronously before the Task is returned, and the replace on the
            // Guid key keeps duplicates out.
            return Task.FromResult(Connection.InsertOrReplace(indexAdvertiseNeverDisplayDataBase));
        }
    }
}
