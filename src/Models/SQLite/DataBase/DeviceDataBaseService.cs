/*
 * Keeps at most one device row: SaveDevice clears the table before inserting, and GetDevice reads
 * the first row.
 */
using System.Threading.Tasks;
using TorveNex.App.Models.SQLite.DataBase;

namespace TorveNex.App.Services
{
    /// <summary>
    /// 裝置資料
    /// </summary>
    public class DeviceDataBaseService : DataBaseService<DeviceDataBase>
    {
        /// <summary>
        /// 取得裝置資料，沒有時回傳null
        /// </summary>
        public DeviceDataBase GetDevice()
        {
            // FirstOrDefault gives null when nothing has been saved yet.
            return Connection.Table<DeviceDataBase>().FirstOrDefault();
        }

        /// <summary>
        /// 儲存裝置資料(取代原有資料)，由平台端寫入
        /// </summary>
        public void SaveDevice(DeviceDataBase device)
        {
            // Clearing first keeps a single row even when the UUID changes, which InsertOrReplace
            // alone would not do.
            Connection.DeleteAll<DeviceDataBase>();
            Connection.Insert(device);
        }

        public Task<DeviceDataBase> GetDeviceAsync()
        {
            // The query runs synchronously; Task.FromResult only wraps the finished result.
            return Task.FromResult(GetDevice());
        }
    }
}
