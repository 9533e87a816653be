/*
 * Exposes the member card number example URL for the add-card popup. The constructor sets the URL
 * once from SystemConfigService, and its setter raises PropertyChanged so the popup sees the
 * value.
 */
using System.ComponentModel;
using System.Net;
using TorveNex.App.Cores;
using TorveNex.App.Services;

namespace TorveNex.App.ViewModels.Member
{
    public class MemberTicketCardAddPopViewModel : BaseViewModel, INotifyPropertyChanged
    {
        private string _MemberCardNumberExampleUrl;
        public string MemberCardNumberExampleUrl
        {
            get { return _MemberCardNumberExampleUrl; }
            set { _MemberCardNumberExampleUrl = value; OnPropertyChanged("MemberCardNumberExampleUrl"); }
        }
        public SystemConfigService _SystemConfigServices;

        public MemberTicketCardAddPopViewModel()
        {
            _SystemConfigServices = new SystemConfigService();
            MemberCardNumberExampleUrl = WebUtility.HtmlDecode(_SystemConfigServices[Strings.MemberCardNumberExampleUrl]);
            // Handles ampersands that were encoded twice: HtmlDecode turns "&amp;amp;" into
            // "&amp;", and this line reduces it to "&".
            MemberCardNumberExampleUrl = MemberCardNumberExampleUrl.Replace("&amp;", "&");
        }
    }
}
