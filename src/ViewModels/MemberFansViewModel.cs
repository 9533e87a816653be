using System;
using System.Net;
using TorveNex.App.Cores;
using TorveNex.App.Services;
using TorveNex.App.ViewModels;
using Xamarin.Forms;

namespace TorveNex.App.ViewModels
{
    public class MemberFansViewModel : BaseViewModel
    {
        public SystemConfigService _SystemConfigServices;

        public string MemberFansProjectUrl { get; set; }

        public MemberFansViewModel()
        {
            //index url
            _SystemConfigServices = new SystemConfigService();
            // The stored URL is HTML-decoded, then any "&amp;" left over is replaced. This handles
            // values that were encoded twice, for example "&amp;amp;" becomes "&".
            MemberFansProjectUrl = WebUtility.HtmlDecode(_SystemConfigServices[Strings.MemberFansProjectUrl]);
            MemberFansProjectUrl = MemberFansProjectUrl.Replace("&amp;", "&");
        }



    }
}
