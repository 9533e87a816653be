/*
 * Loads the member terms of service once from SystemConfigService at construction and HTML-decodes
 * it; the text does not raise PropertyChanged when set.
 */
using TorveNex.App.Cores;
using TorveNex.App.Services;

namespace TorveNex.App.ViewModels.Member
{
    public class MemberTermViewModel : BaseViewModel
    {
        public SystemConfigService _SystemConfigServices;
        public string MemberTermsOfService { get; set; }
        public MemberTermViewModel()
        {
            _SystemConfigServices = new SystemConfigService();
            MemberTermsOfService = System.Net.WebUtility.HtmlDecode(_SystemConfigServices[Strings.MemberTermsOfService]);
        }
    }
}
