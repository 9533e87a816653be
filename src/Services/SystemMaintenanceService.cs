/*
 * Runs the maintenance-window request on a thread-pool task, so callers can await it without
 * blocking the UI thread.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using TorveNex.App.Models;

namespace TorveNex.App.Services
{
    /// <summary>
    /// 系統維護時段服務
    /// </summary>
    public class SystemMaintenanceService
    {
        /// <summary>
        /// 取得目前或下一次的系統維護時段
        /// </summary>
        public Task<List<SystemMaintenance>> GetSystemMaintenance()
        {
            return Task.Run(() => ApiClient.Get<List<SystemMaintenance>>("SystemMaintenance", "GetSystemMaintenance"));
        }
    }
}
