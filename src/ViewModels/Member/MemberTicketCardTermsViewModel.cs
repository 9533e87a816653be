/*
 * Shows the card-registration terms, decoded from HTML-escaped system-setting text, and offers
 * approve or cancel. Approve pushes MemberTicketCardAddPage with the phone number and the next
 * card number supplied by the card list. Cancel pops this page.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using TorveNex.App.Cores;
using TorveNex.App.Services;
using TorveNex.App.Views;
using Xamarin.Forms;

namespace TorveNex.App.ViewModels.Member
{
    /// <summary>
    /// 會員專案 - 登錄票卡服務條款 ViewModel
    /// </summary>
    public class MemberTicketCardTermsViewModel : BaseViewModel
    {
        public string PhoneNbr { get; set; }
        public string NextNumber { get; set; }
        /// <summary>
        /// 登錄票卡服務條款(HTML)
        /// </summary>
        public string Content { get; set; }
        public ICommand ApproveCommand { get; protected set; }
        public ICommand CancelCommand { get; protected set; }

        public MemberTicketCardTermsViewModel(string phoneNbr, string nextNumber)
        {
            PhoneNbr = phoneNbr;
            NextNumber = nextNumber;
            ApproveCommand = new Command(async () => await Approve());
            CancelCommand = new Command(async () => await Application.Current.MainPage.Navigation.PopAsync());
            // HtmlDecode turns the escaped entities in the stored setting back into markup before
            // the content is bound.
            Content = System.Net.WebUtility.HtmlDecode(new SystemConfigService()[Strings.MemberTicketCardTerms]);
        }

        /// <summary>
        /// 同意：開啟新增票卡
        /// </summary>
        async Task Approve()
        {
            if (IsBusy)
                return;
            IsBusy = true;
            try
            {
                // The add page is pushed only when it is not already on top, so a double tap opens
                // one add page. IsBusy also blocks a second Approve while the push is in progress.
                if (Application.Current.MainPage.Navigation.NavigationStack.Last().GetType() != typeof(MemberTicketCardAddPage))
                {
                    await Application.Current.MainPage.Navigation.PushAsync(new MemberTicketCardAddPage(PhoneNbr, NextNumber));
                }
            }
            catch (Exception)
            {
            }
            finally
            {
                IsBusy = false;
            }
        }
    }
}
