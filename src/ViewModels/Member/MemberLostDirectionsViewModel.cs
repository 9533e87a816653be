/*
 * Reads the LostDirections entry from system configuration through the service's indexer once at
 * construction and HTML-decodes it into MemberLostDirections for display.
 */
using System.Net;
using TorveNex.App.Cores;
using TorveNex.App.Services;

namespace TorveNex.App.ViewModels.Member
{
    /// <summary>
    /// 會員專案 - 失物招領(說明)
    /// </summary>
    public class MemberLostDirectionsViewModel : BaseViewModel
    {
        public SystemConfigService _SystemConfigServices;
        public string MemberLostDirections { get; set; }

        public MemberLostDirectionsViewModel()
        {
            _SystemConfigServices = new SystemConfigService();
            MemberLostDirections = WebUtility.HtmlDecode(_SystemConfigServices[Strings.LostDirections]);
        }
    }
}
