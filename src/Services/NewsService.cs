/*
 * Fetches the announcement list from News/GetNewsList and returns the list directly, with no
 * ApiResult wrapper.
 */
using System.Collections.Generic;
using TorveNex.App.Models;

namespace TorveNex.App.Services
{
    /// <summary>
    /// 公告訊息服務
    /// </summary>
    public class NewsService
    {
        /// <summary>
        /// 取得公告訊息
        /// </summary>
        public List<News> GetNewsList()
        {
            return ApiClient.Get<List<News>>("News", "GetNewsList");
        }
    }
}
