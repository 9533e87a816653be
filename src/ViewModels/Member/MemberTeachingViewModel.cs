/*
 * Reads the member card number example URL from SystemConfigService for a teaching view. It
 * HTML-decodes the URL and then replaces any leftover "&amp;" with "&", so "a?x=1&amp;amp;y=2"
 * ends as "a?x=1&y=2".
 */
using System.Net;
using TorveNex.App.Cores;
using TorveNex.App.Services;
using Xamarin.Forms;

namespace TorveNex.App.ViewModels.Member
{
    public class MemberTeachingViewModel
    {

        public SystemConfigService _SystemConfigServices;
        public MemberTeachingViewModel()
        {
            _SystemConfigServices = new SystemConfigService();
            this.TeachingUrl = WebUtility.HtmlDecode(_SystemConfigServices[Strings.MemberCardNumberExampleUrl]);
            this.TeachingUrl = this.TeachingUrl.Replace("&amp;", "&");
        }

        public string TeachingUrl
        { get; set; }


    }
}
