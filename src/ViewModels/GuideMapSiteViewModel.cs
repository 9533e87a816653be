/*
 * Loads the store list for a guide-map site and opens a merchant page when a store is tapped. For
 * a non-empty site code, the constructor starts an asynchronous load that shows a loading
 * indicator and fetches the site's configuration from AccompanyMelletoConfigService. Only stores
 * whose date window covers the current time are kept. Tapped stores go through SelectedSiteStore
 * and SelectedSiteStoreCommand to a navigation push.
 */
using Rg.Plugins.Popup.Extensions;
using RestSharp;
using System;
using System.Linq;
using Xamarin.Essentials;
using Xamarin.Forms;
using TorveNex.App.Models;
using TorveNex.App.Services;
using TorveNex.App.Views;

namespace TorveNex.App.ViewModels
{
    public class GuideMapSiteViewModel : BaseViewModel
    {
        private AccompanyMelletoConfigViewModel _AccompanyMelletoConfigViewModel;

        public AccompanyMelletoConfigViewModel AccompanyMelletoConfigViewModel
        {
            get { return _AccompanyMelletoConfigViewModel; }
            set
            {
                _AccompanyMelletoConfigViewModel = value;
                OnPropertyChanged("AccompanyMelletoConfigViewModel");
            }
        }

        public Command SelectedSiteStoreCommand { get; set; }
        private SiteStore _SelectedSiteStore;

        /// <summary>
        /// Works as a tap trigger. The store is captured and the property is reset to null, where
        /// the nested call stops at the null check. The command then runs with the captured store,
        /// so tapping the same store again still fires.
        /// </summary>
        public SiteStore SelectedSiteStore
        {
            get { return _SelectedSiteStore; }
            set
            {
                _SelectedSiteStore = value;
                if (_SelectedSiteStore == null) return;
                var tempSiteStore = _SelectedSiteStore;
                SelectedSiteStore = null;

                SelectedSiteStoreCommand.Execute(tempSiteStore);
            }
        }

        public GuideMapSiteViewModel(string siteCode)
        {
            SelectedSiteStoreCommand = new Command((e) => ExecuteSelectedSiteStoreCommand((SiteStore)e));
            if (!string.IsNullOrEmpty(siteCode))
            {
                LoadingMapSite(siteCode);
            }
        }
        private async void LoadingMapSite(string siteCode)
        {
            // Runs as async void; the constructor returns before loading finishes, and failures
            // inside are shown as a connection error by the catch below.
            await ShowLoading();
            ExecuteLoadAccompanyMelletoConfigCommand(siteCode);
            await HideLoading();
        }
        void ExecuteLoadAccompanyMelletoConfigCommand(string siteCode)
        {
            if (IsBusy) return;
            IsBusy = true;

            try
            {
                var service = new AccompanyMelletoConfigService();
                var config = service.GetAccompanyMelletoConfig(siteCode);
                var nowDate = DateTime.Now;
                // Both ends are inclusive: a store whose EndDate equals the current time is still
                // listed. A null config or store list throws here and ends in the error popup
                // below.
                config.SiteStoreList = config.SiteStoreList.Where(a => a.StartDate <= nowDate && a.EndDate >= nowDate).ToList();
                AccompanyMelletoConfigViewModel = config;
            }
            catch (Exception)
            {
                PopError("連線異常，請檢查網路連線");
            }
            finally
            {
                IsBusy = false;
            }
        }

        /// <summary>
        /// Pushes a page only when the navigation stack is empty or its top is not already a
        /// MerchantIntroductionPage, so repeated taps do not stack duplicates. The push is not
        /// awaited.
        /// </summary>
        void ExecuteSelectedSiteStoreCommand(SiteStore siteStore)
        {
            if (Application.Current.MainPage.Navigation.NavigationStack.Count == 0
                || Application.Current.MainPage.Navigation.NavigationStack.Last().GetType() != typeof(MerchantIntroductionPage))
            {
                Application.Current.MainPage.Navigation.PushAsync(new MerchantIntroductionPage(siteStore));
            }
        }
    }
}
