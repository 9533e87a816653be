/*
 * Backs the lost-and-found menu: four commands open the instructions page or one of three web
 * pages whose addresses come from system configuration. Every handler follows the same sequence:
 * IsBusy guard, offline check, popping a MemberTicketCardPage popup if one is on top, then pushing
 * the target only when that page type is not already on top. The write and list pages get MemberId
 * appended as a query parameter, while the search page receives the configured address unchanged.
 * Exceptions are swallowed without an alert, and IsBusy is reset in each finally block.
 */
using System;
using System.ComponentModel;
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
    /// 會員專案 - 失物招領
    /// </summary>
    public class MemberLostViewModel : BaseViewModel, INotifyPropertyChanged
    {
        /// <summary>
        /// Created in the constructor and indexed by keys from Strings, so each tap reads the
        /// current configured address.
        /// </summary>
        public SystemConfigService _SystemConfigServices;

        public string PhoneNbr { get; set; }

        public ICommand LostDirectionsCommand { get; set; }
        public ICommand LostSelectCommand { get; set; }
        public ICommand LostWriteCommand { get; set; }
        public ICommand LostListCommand { get; set; }
        /// <summary>
        /// Declared nullable, but the constructor always sets it from a non-null int.
        /// </summary>
        public int? MemberId { get; set; }
        public MemberLostViewModel(int memberId, string phoneNumber)
        {
            this.PhoneNbr = phoneNumber;
            this._SystemConfigServices = new SystemConfigService();

            // Each lambda becomes an async void action around its handler.
            LostDirectionsCommand = new Command(async () => await ExecuteLostDirectionsCommand());
            LostSelectCommand = new Command(async () => await ExecuteLostSelectCommand());
            LostWriteCommand = new Command(async () => await ExecuteLostWriteCommand());
            LostListCommand = new Command(async () => await ExecuteLostListCommand());
            this.MemberId = memberId;
        }
        #region

        /// <summary>
        /// 失物招領(說明)
        /// </summary>
        private async Task ExecuteLostDirectionsCommand()
        {
            // IsBusy is shared by all four handlers, so while one runs, taps on the others also
            // return immediately.
            if (this.IsBusy)
            {
                return;
            }
            this.IsBusy = true;

            try
            {
                // 判斷網路是否是離線的
                if (this.ConnectStatus == Xamarin.Essentials.NetworkAccess.Unknown || this.ConnectStatus == Xamarin.Essentials.NetworkAccess.None)
                {
                    this.PopError("連線異常，請檢查網路連線");
                    return;
                }
                // In every handler the popup type checked is MemberTicketCardPage, whatever page
                // is being opened.
                if (Rg.Plugins.Popup.Services.PopupNavigation.PopupStack.Count > 0 && Rg.Plugins.Popup.Services.PopupNavigation.PopupStack.Last().GetType() == typeof(MemberTicketCardPage))
                {
                    Rg.Plugins.Popup.Services.PopupNavigation.Instance.PopAsync(true);
                }
                // Pushes only when the stack is empty or its top is not already the instructions
                // page.
                if (Xamarin.Forms.Application.Current.MainPage.Navigation.NavigationStack.Count == 0 || Xamarin.Forms.Application.Current.MainPage.Navigation.NavigationStack.Last().GetType() != typeof(MemberLostDirectionsPage))
                {
                    await Xamarin.Forms.Application.Current.MainPage.Navigation.PushAsync(new MemberLostDirectionsPage());
                }
                return;
            }
            catch (Exception)
            {
                // Failures end silently here, with no message shown to the user.
                return;
            }
            finally
            {
                this.IsBusy = false;
            }
        }
        #endregion
        /// <summary>
        /// 失物招領(查詢領取)
        /// </summary>
        private async Task ExecuteLostSelectCommand()
        {
            if (this.IsBusy)
            {
                return;
            }
            this.IsBusy = true;

            try
            {
                // 判斷網路是否是離線的
                if (this.ConnectStatus == Xamarin.Essentials.NetworkAccess.Unknown || this.ConnectStatus == Xamarin.Essentials.NetworkAccess.None)
                {
                    this.PopError("連線異常，請檢查網路連線");
                    return;
                }
                if (Rg.Plugins.Popup.Services.PopupNavigation.PopupStack.Count > 0 && Rg.Plugins.Popup.Services.PopupNavigation.PopupStack.Last().GetType() == typeof(MemberTicketCardPage))
                {
                    Rg.Plugins.Popup.Services.PopupNavigation.Instance.PopAsync(true);
                }
                // Only the page type is compared, so any web page already on top blocks this push,
                // whatever address it shows.
                if (Xamarin.Forms.Application.Current.MainPage.Navigation.NavigationStack.Count == 0 || Xamarin.Forms.Application.Current.MainPage.Navigation.NavigationStack.Last().GetType() != typeof(WebViewPage))
                {
                    string pageUrl = _SystemConfigServices[Strings.LostSelectUrl];
                    // An empty or missing configuration value leaves the user on the current page
                    // with no alert.
                    if (!string.IsNullOrEmpty(pageUrl))
                    {
                        await Xamarin.Forms.Application.Current.MainPage.Navigation.PushAsync(new WebViewPage(pageUrl, true));
                    }
                }
                return;
            }
            catch (Exception)
            {
                return;
            }
            finally
            {
                this.IsBusy = false;
            }
        }

        /// <summary>
        /// 失物招領(我要填寫)
        /// </summary>
        private async Task ExecuteLostWriteCommand()
        {
            if (this.IsBusy)
            {
                return;
            }
            this.IsBusy = true;

            try
            {
                // 判斷網路是否是離線的
                if (this.ConnectStatus == Xamarin.Essentials.NetworkAccess.Unknown || this.ConnectStatus == Xamarin.Essentials.NetworkAccess.None)
                {
                    this.PopError("連線異常，請檢查網路連線");
                    return;
                }
                if (Rg.Plugins.Popup.Services.PopupNavigation.PopupStack.Count > 0 && Rg.Plugins.Popup.Services.PopupNavigation.PopupStack.Last().GetType() == typeof(MemberTicketCardPage))
                {
                    Rg.Plugins.Popup.Services.PopupNavigation.Instance.PopAsync(true);
                }
                // An open web page on top stops another from being pushed.
                if (Xamarin.Forms.Application.Current.MainPage.Navigation.NavigationStack.Count == 0 || Xamarin.Forms.Application.Current.MainPage.Navigation.NavigationStack.Last().GetType() != typeof(WebViewPage))
                {
                    string pageUrl = _SystemConfigServices[Strings.LostWriteUrl];
                    if (!string.IsNullOrEmpty(pageUrl))
                    {
                        // MemberId is appended to the configured address. A configured address P
                        // and MemberId 42 give "P?MemberId=42".
                        string url = $"{pageUrl}?MemberId={MemberId.ToString()}";
                        await Xamarin.Forms.Application.Current.MainPage.Navigation.PushAsync(new WebViewPage(url, true));
                    }
                }
                return;
            }
            catch (Exception)
            {
                return;
            }
            finally
            {
                this.IsBusy = false;
            }
        }

        /// <summary>
        /// 失物招領(我的報請單)
        /// </summary>
        private async Task ExecuteLostListCommand()
        {
            if (this.IsBusy)
            {
                return;
            }
            this.IsBusy = true;

            try
            {
                // 判斷網路是否是離線的
                if (this.ConnectStatus == Xamarin.Essentials.NetworkAccess.Unknown || this.ConnectStatus == Xamarin.Essentials.NetworkAccess.None)
                {
                    this.PopError("連線異常，請檢查網路連線");
                    return;
                }
                if (Rg.Plugins.Popup.Services.PopupNavigation.PopupStack.Count > 0 && Rg.Plugins.Popup.Services.PopupNavigation.PopupStack.Last().GetType() == typeof(MemberTicketCardPage))
                {
                    Rg.Plugins.Popup.Services.PopupNavigation.Instance.PopAsync(true);
                }
                if (Xamarin.Forms.Application.Current.MainPage.Navigation.NavigationStack.Count == 0 || Xamarin.Forms.Application.Current.MainPage.Navigation.NavigationStack.Last().GetType() != typeof(WebViewPage))
                {
                    // The list address comes from its own configuration key and gets the same
                    // MemberId suffix as the write page.
                    string pageUrl = _SystemConfigServices[Strings.LostListUrl];
                    if (!string.IsNullOrEmpty(pageUrl))
                    {
                        string url = $"{pageUrl}?MemberId={MemberId.ToString()}";
                        await Xamarin.Forms.Application.Current.MainPage.Navigation.PushAsync(new WebViewPage(url, true));
                    }
                }
                return;
            }
            catch (Exception)
            {
                return;
            }
            finally
            {
                // Cleared on every exit, including the offline and empty-address returns.
                this.IsBusy = false;
            }
        }
    }
}
