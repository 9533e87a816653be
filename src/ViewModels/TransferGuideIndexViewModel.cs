/*
 * Turns taps on the transfer guide index into page navigation, with one command per transport
 * mode. The mainline bus command reuses the bus handler. Each handler runs the same sequence: skip
 * if another command is running, stop with an error message when there is no internet, close the
 * menu popup if it is on top, show loading, push the target page unless it is already on top, then
 * hide loading. Every page except taxi gets a new SiteViewModel filled from the adjacent-site
 * settings in SystemConfigService, plus the collection given to the constructor. The shared IsBusy
 * flag lets only one of these handlers run at a time.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Rg.Plugins.Popup.Services;
using TorveNex.App.Cores;
using TorveNex.App.Models;
using TorveNex.App.Views;
using Xamarin.Forms;

namespace TorveNex.App.ViewModels
{
    public class TransferGuideIndexViewModel : BaseViewModel
    {
        /// <summary>
        /// Set from the constructor; the handlers build their own SiteViewModel from configuration
        /// rather than passing this one to the pages.
        /// </summary>
        public SiteViewModel Site { get; set; }
        public ICommand TransferGuideBusCommand { get; set; }
        public ICommand MainLineBusCommand { get; set; }
        /// <summary>
        /// Bound by name, so any view that binds to this command must use this exact spelling.
        /// </summary>
        public ICommand TransferQuideBikeCommand { get; set; }
        public ICommand TransferGuideTrainCommand { get; set; }
        public ICommand TransferGuideHighSpeedRailCommand { get; set; }
        public ICommand TransferGuideParkingCommand { get; set; }
        public ICommand TransferGuideTaxiCommand { get; set; }

        /// <summary>
        /// siteCollection defaults to null and is passed unchanged to every page except taxi, so
        /// those pages receive null when the caller leaves it out.
        /// </summary>
        public TransferGuideIndexViewModel(SiteViewModel site, ObservableCollection<Site> siteCollection = null)
        {
            Site = site;
            SiteCollection = siteCollection;
            // Command runs the async lambda without awaiting it, so each handler catches its own
            // exceptions rather than letting them escape the Command.
            TransferGuideBusCommand = new Command(async () => await ExecuteTransferGuideBusCommand());
            // 幹線公車開啟與公車相同的公車轉乘頁
            MainLineBusCommand = new Command(async () => await ExecuteTransferGuideBusCommand());
            TransferQuideBikeCommand = new Command(async () => await ExecuteTransferQuideBikeCommand());
            TransferGuideTrainCommand = new Command(async () => await ExecuteTransferGuideTrainCommand());
            TransferGuideHighSpeedRailCommand = new Command(async () => await ExecuteTransferGuideHighSpeedRailCommand());
            TransferGuideParkingCommand = new Command(async () => await ExecuteTransferGuideParkingCommand());
            TransferGuideTaxiCommand = new Command(async () => await ExecuteTransferGuideTaxiCommand());
        }

        private async Task ExecuteTransferGuideBusCommand()
        {
            // IsBusy is shared by all six handlers, so a tap on any transport button while one
            // navigation is in progress is ignored rather than queued.
            if (IsBusy)
                return;
            IsBusy = true;
            try
            {
                // NetworkAccess.Local means a local network without internet access, and None
                // means no connection; both end the command here, and the finally block still
                // clears IsBusy after this return.
                if (ConnectStatus == Xamarin.Essentials.NetworkAccess.Local || ConnectStatus == Xamarin.Essentials.NetworkAccess.None) { this.PopError("連線異常，請檢查網路連線"); return; }

                // 關閉 Menu
                if (PopupNavigation.PopupStack.Count > 0 && PopupNavigation.PopupStack.Last().GetType() == typeof(Views.MenuPopupPage)) await PopupNavigation.Instance.PopAsync(true);

                // The menu popup is popped before the push because popups sit above the navigation
                // stack and would otherwise stay over the new page.
                await ShowLoading();
                // Count == 0 is tested first because Last() throws on an empty stack. After that,
                // the page is pushed only when the top page is not already a TransferGuideBusPage;
                // tapping bus while on the bus page only shows and hides loading.
                if (Application.Current.MainPage.Navigation.NavigationStack.Count == 0 || Application.Current.MainPage.Navigation.NavigationStack.Last().GetType() != typeof(Views.TransferGuideBusPage))
                {
                    // Built fresh on every push from the adjacent station settings, so the page
                    // gets the configured adjacent site as it is at tap time.
                    var siteViewModel = new SiteViewModel()
                    {
                        SiteLine = SystemConfigService[Strings.AdjacentStationLine],
                        SiteCode = SystemConfigService[Strings.AdjacentSiteCode],
                        SiteName = SystemConfigService[Strings.AdjacentSiteName],
                        PositionLon = SystemConfigService[Strings.AdjacentLongitude],
                        PositionLat = SystemConfigService[Strings.AdjacentLatitude]
                    };
                    await Application.Current.MainPage.Navigation.PushAsync(new Views.TransferGuideBusPage(siteViewModel, SiteCollection));
                }
                // Runs whether or not a page was pushed, including when the bus page was already
                // on top.
                await HideLoading();
            }
            catch (Exception ex)
            {
            }
            finally
            {
                // Cleared in finally so the early network return and any caught exception still
                // release the guard for the other commands.
                IsBusy = false;
            }
        }

        private async Task ExecuteTransferGuideTrainCommand()
        {
            if (IsBusy)
                return;
            IsBusy = true;
            try
            {
                if (ConnectStatus == Xamarin.Essentials.NetworkAccess.Local || ConnectStatus == Xamarin.Essentials.NetworkAccess.None) { this.PopError("連線異常，請檢查網路連線"); return; }

                // 關閉 Menu
                if (PopupNavigation.PopupStack.Count > 0 && PopupNavigation.PopupStack.Last().GetType() == typeof(Views.MenuPopupPage)) await PopupNavigation.Instance.PopAsync(true);

                await ShowLoading();
                // Same duplicate check as the bus handler, here against TransferGuideTrainPage.
                if (Application.Current.MainPage.Navigation.NavigationStack.Count == 0 || Application.Current.MainPage.Navigation.NavigationStack.Last().GetType() != typeof(Views.TransferGuideTrainPage))
                {
                    var siteViewModel = new SiteViewModel()
                    {
                        SiteLine = SystemConfigService[Strings.AdjacentStationLine],
                        SiteCode = SystemConfigService[Strings.AdjacentSiteCode],
                        SiteName = SystemConfigService[Strings.AdjacentSiteName],
                        PositionLon = SystemConfigService[Strings.AdjacentLongitude],
                        PositionLat = SystemConfigService[Strings.AdjacentLatitude]
                    };
                    // Receives the same kind of adjacent-site view model and the same collection
                    // as the bus page; only the page type differs.
                    await Application.Current.MainPage.Navigation.PushAsync(new Views.TransferGuideTrainPage(siteViewModel, SiteCollection));
                }
                await HideLoading();
            }
            catch (Exception ex)
            {
            }
            finally
            {
                IsBusy = false;
            }
        }

        private async Task ExecuteTransferGuideHighSpeedRailCommand()
        {
            if (IsBusy)
                return;
            IsBusy = true;
            try
            {
                if (ConnectStatus == Xamarin.Essentials.NetworkAccess.Local || ConnectStatus == Xamarin.Essentials.NetworkAccess.None) { this.PopError("連線異常，請檢查網路連線"); return; }

                // 關閉 Menu
                if (PopupNavigation.PopupStack.Count > 0 && PopupNavigation.PopupStack.Last().GetType() == typeof(Views.MenuPopupPage)) await PopupNavigation.Instance.PopAsync(true);

                await ShowLoading();
                // High-speed rail repeats the bus sequence with TransferGuideHighSpeedRailPage as
                // both the checked and the pushed type.
                if (Application.Current.MainPage.Navigation.NavigationStack.Count == 0 || Application.Current.MainPage.Navigation.NavigationStack.Last().GetType() != typeof(Views.TransferGuideHighSpeedRailPage))
                {
                    var siteViewModel = new SiteViewModel()
                    {
                        SiteLine = SystemConfigService[Strings.AdjacentStationLine],
                        SiteCode = SystemConfigService[Strings.AdjacentSiteCode],
                        SiteName = SystemConfigService[Strings.AdjacentSiteName],
                        PositionLon = SystemConfigService[Strings.AdjacentLongitude],
                        PositionLat = SystemConfigService[Strings.AdjacentLatitude]
                    };
                    await Application.Current.MainPage.Navigation.PushAsync(new Views.TransferGuideHighSpeedRailPage(siteViewModel, SiteCollection));
                }
                await HideLoading();
            }
            catch (Exception ex)
            {
            }
            finally
            {
                IsBusy = false;
            }
        }

        private async Task ExecuteTransferQuideBikeCommand()
        {
            if (IsBusy)
                return;
            IsBusy = true;
            try
            {
                if (ConnectStatus == Xamarin.Essentials.NetworkAccess.Local || ConnectStatus == Xamarin.Essentials.NetworkAccess.None) { this.PopError("連線異常，請檢查網路連線"); return; }

                // 關閉 Menu
                if (PopupNavigation.PopupStack.Count > 0 && PopupNavigation.PopupStack.Last().GetType() == typeof(Views.MenuPopupPage)) await PopupNavigation.Instance.PopAsync(true);

                await ShowLoading();
                // Checks against BikePage, the same type it pushes, so repeated taps while on the
                // bike page do not stack a second copy.
                if (Application.Current.MainPage.Navigation.NavigationStack.Count == 0 || Application.Current.MainPage.Navigation.NavigationStack.Last().GetType() != typeof(Views.BikePage))
                {
                    var siteViewModel = new SiteViewModel()
                    {
                        SiteLine = SystemConfigService[Strings.AdjacentStationLine],
                        SiteCode = SystemConfigService[Strings.AdjacentSiteCode],
                        SiteName = SystemConfigService[Strings.AdjacentSiteName],
                        PositionLon = SystemConfigService[Strings.AdjacentLongitude],
                        PositionLat = SystemConfigService[Strings.AdjacentLatitude]
                    };
                    await Application.Current.MainPage.Navigation.PushAsync(new Views.BikePage(siteViewModel, SiteCollection));
                }
                await HideLoading();
            }
            catch (Exception ex)
            {
            }
            finally
            {
                IsBusy = false;
            }
        }

        private async Task ExecuteTransferGuideParkingCommand()
        {
            if (IsBusy)
                return;
            IsBusy = true;
            try
            {
                if (ConnectStatus == Xamarin.Essentials.NetworkAccess.Local || ConnectStatus == Xamarin.Essentials.NetworkAccess.None) { this.PopError("連線異常，請檢查網路連線"); return; }

                // 關閉 Menu
                if (PopupNavigation.PopupStack.Count > 0 && PopupNavigation.PopupStack.Last().GetType() == typeof(Views.MenuPopupPage)) await PopupNavigation.Instance.PopAsync(true);

                await ShowLoading();
                // When the top page is any other page, including a different transfer guide page,
                // the parking page is pushed on top of it; nothing is popped first, so going back
                // returns to that page.
                if (Application.Current.MainPage.Navigation.NavigationStack.Count == 0 || Application.Current.MainPage.Navigation.NavigationStack.Last().GetType() != typeof(Views.TransferGuideParkingPage))
                {
                    var siteViewModel = new SiteViewModel()
                    {
                        SiteLine = SystemConfigService[Strings.AdjacentStationLine],
                        SiteCode = SystemConfigService[Strings.AdjacentSiteCode],
                        SiteName = SystemConfigService[Strings.AdjacentSiteName],
                        PositionLon = SystemConfigService[Strings.AdjacentLongitude],
                        PositionLat = SystemConfigService[Strings.AdjacentLatitude]
                    };
                    await Application.Current.MainPage.Navigation.PushAsync(new Views.TransferGuideParkingPage(siteViewModel, SiteCollection));
                }
                await HideLoading();
            }
            catch (Exception ex)
            {
            }
            finally
            {
                IsBusy = false;
            }
        }

        private async Task ExecuteTransferGuideTaxiCommand()
        {
            if (IsBusy)
                return;
            IsBusy = true;
            try
            {
                if (ConnectStatus == Xamarin.Essentials.NetworkAccess.Local || ConnectStatus == Xamarin.Essentials.NetworkAccess.None) { this.PopError("連線異常，請檢查網路連線"); return; }

                // 關閉 Menu
                if (PopupNavigation.PopupStack.Count > 0 && PopupNavigation.PopupStack.Last().GetType() == typeof(Views.MenuPopupPage)) await PopupNavigation.Instance.PopAsync(true);

                await ShowLoading();
                if (Application.Current.MainPage.Navigation.NavigationStack.Count == 0 || Application.Current.MainPage.Navigation.NavigationStack.Last().GetType() != typeof(Views.TransferQuideTaxiPage))
                {
                    // No SiteViewModel is read from configuration here, and neither SiteCollection
                    // nor Site is passed; the taxi page is constructed with null.
                    await Application.Current.MainPage.Navigation.PushAsync(new Views.TransferQuideTaxiPage(null));
                }
                await HideLoading();
            }
            catch (Exception ex)
            {
            }
            finally
            {
                // Released here too when the taxi page was already on top and nothing was pushed.
                IsBusy = false;
            }
        }
    }
}
