/*
 * Reads railway timetables from the PtxTRA controller. One call lists a station's remaining trains
 * for today; the other takes a train number and date and lists that train's stops.
 */
using System.Collections.Generic;
using TorveNex.App.Models;

namespace TorveNex.App.Services
{
    /// <summary>
    /// 台鐵服務
    /// </summary>
    public class PtxTRAService
    {
        /// <summary>
        /// 取得台鐵車站(stationId，空白時為與捷運站siteCode共站的台鐵站)今日尚未開出的北上、南下列車(依開車時間)
        /// </summary>
        public PtxTRADirectionModel GetTRADailyTimetable(string stationId, string siteCode)
        {
            // Both stationId and siteCode are always sent; which of them picks the station is
            // decided on the server.
            return ApiClient.Get<PtxTRADirectionModel>("PtxTRA", "GetTRADailyTimetable", new { stationId, siteCode });
        }

        /// <summary>
        /// 取得列車的停靠站(依停靠順序)
        /// </summary>
        public List<PtxTRAStopTime> GetTRATrainStopTimes(string trainNo, string trainDate)
        {
            return ApiClient.Get<List<PtxTRAStopTime>>("PtxTRA", "GetTRATrainStopTimes", new { trainNo, trainDate });
        }
    }
}
