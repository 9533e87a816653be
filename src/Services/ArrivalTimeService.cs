/*
 * Sends train arrival queries to the ArrivalTime API area: three GETs with query parameters and
 * one POST with a JSON body. Every method returns null on failure, including the lists, so callers
 * cannot treat null as an empty schedule.
 */
using System.Collections.Generic;
using TorveNex.App.Models;
using TorveNex.App.ViewModels.MyFavorite;

namespace TorveNex.App.Services
{
    /// <summary>
    /// 列車到站時間服務
    /// </summary>
    public class ArrivalTimeService
    {
        /// <summary>
        /// 取得車站兩方向的下一班與下下班車
        /// </summary>
        public StationTime GetStationTime(string siteCode)
        {
            // The siteCode goes out as the query key siteCode.
            return ApiClient.Get<StationTime>("ArrivalTime", "GetStationTime", new { siteCode });
        }

        /// <summary>
        /// 取得車站各月台時刻表(未來一小時)
        /// </summary>
        public List<StationSchedule> GetStationSchedule(string siteCode)
        {
            return ApiClient.Get<List<StationSchedule>>("ArrivalTime", "GetStationSchedule", new { siteCode });
        }

        /// <summary>
        /// 取得列車自本站起各停靠站的抵達時間與票價
        /// </summary>
        public List<ArrivalTimeTrainDetail> GetTrainDetail(string siteCode, string thatDate, int tripNumber, string to)
        {
            // Sends four query pairs; tripNumber is an int and goes out as its decimal text, for
            // example 123 becomes "123".
            return ApiClient.Get<List<ArrivalTimeTrainDetail>>("ArrivalTime", "GetTrainDetail", new { siteCode, thatDate, tripNumber, to });
        }

        /// <summary>
        /// 取得我的最愛各起迄站的下一班與下下班車
        /// </summary>
        public MyFavoriteResultModel GetMyFavoriteArrivalTime(MyFavoriteParameter myFavoriteParameter)
        {
            // Uses POST because the whole parameter object is serialized into the request body
            // rather than the query.
            return ApiClient.Post<MyFavoriteResultModel>("ArrivalTime", "GetMyFavoriteArrivalTime", myFavoriteParameter);
        }
    }
}
