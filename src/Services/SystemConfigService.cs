/*
 * Keeps key-value settings in the local SystemConfig table through the inherited Connection. The
 * indexer reads or writes one item, and LoadBackendData copies the backend's list into the table.
 */
using System.Collections.Generic;
using TorveNex.App.Models;

namespace TorveNex.App.Services
{
    /// <summary>
    /// 系統設定(本機資料表SystemConfig)，沒有的項目讀出空字串
    /// </summary>
    public class SystemConfigService : DataBaseService<SystemConfig>
    {
        public string this[string configItem]
        {
            get { return Connection.Find<SystemConfig>(configItem)?.ConfigValue ?? ""; }
            // Writes through InsertOrReplace, so setting an item that already exists replaces its
            // value instead of adding a second row.
            set { Connection.InsertOrReplace(new SystemConfig { ConfigItem = configItem, ConfigValue = value }); }
        }

        /// <summary>
        /// 取得後台的系統設定並存入本機
        /// </summary>
        public void LoadBackendData()
        {
            var configList = ApiClient.Get<List<SystemConfig>>("SystemConfig", "GetSystemConfigList");
            // A null list leaves local settings untouched, and items the backend leaves out are
            // kept rather than removed.
            configList?.ForEach(x => Connection.InsertOrReplace(x));
        }
    }
}
