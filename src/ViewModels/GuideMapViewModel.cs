/*
 * Drives the whole-line guide map. On construction it wires one command per station block on the
 * map, each bound to a fixed station code. It then loads the map picture data while a loading
 * popup is shown. Tapping a station pushes GuideMapSitePage for that code unless a site page is
 * already on top. The loaded AccompanyMelletoConfigViewModel raises change notification, so the
 * map appears once loading finishes.
 */
using System;
using System.Linq;
using Xamarin.Forms;
using TorveNex.App.Models;
using TorveNex.App.Services;
using TorveNex.App.Views;

namespace TorveNex.App.ViewModels
{
    /// <summary>
    /// 捷伴台中遊：全線地圖，點選車站開啟該站的捷伴地圖與商家
    /// </summary>
    public class GuideMapViewModel : BaseViewModel
    {
        private AccompanyMelletoConfigViewModel _AccompanyMelletoConfigViewModel;

        /// <summary>
        /// 全線地圖 - 控制變數
        /// </summary>
        public AccompanyMelletoConfigViewModel AccompanyMelletoConfigViewModel
        {
            get { return _AccompanyMelletoConfigViewModel; }
            set
            {
                _AccompanyMelletoConfigViewModel = value;
                OnPropertyChanged("AccompanyMelletoConfigViewModel");
            }
        }

        /// <summary>
        /// 點選車站CommandInterface(地圖上各站區塊)
        /// </summary>
        public Command Select103aCommand { get; set; }
        /// <summary>
        /// Each Select command captures a literal station code. Adding a station to the map needs
        /// both a property here and its assignment in the constructor.
        /// </summary>
        public Command Select103Command { get; set; }
        public Command Select104Command { get; set; }
        public Command Select105Command { get; set; }
        public Command Select106Command { get; set; }
        public Command Select107Command { get; set; }
        public Command Select108Command { get; set; }
        public Command Select109Command { get; set; }
        public Command Select110Command { get; set; }
        public Command Select111Command { get; set; }
        public Command Select112Command { get; set; }
        public Command Select113Command { get; set; }
        public Command Select114Command { get; set; }
        public Command Select115Command { get; set; }
        public Command Select116Command { get; set; }
        public Command Select117Command { get; set; }
        public Command Select118Command { get; set; }
        public Command Select119Command { get; set; }

        public GuideMapViewModel()
        {
            Select103aCommand = new Command(() => ExecuteSelectSiteCommand("103a"));
            Select103Command = new Command(() => ExecuteSelectSiteCommand("103"));
            Select104Command = new Command(() => ExecuteSelectSiteCommand("104"));
            Select105Command = new Command(() => ExecuteSelectSiteCommand("105"));
            Select106Command = new Command(() => ExecuteSelectSiteCommand("106"));
            Select107Command = new Command(() => ExecuteSelectSiteCommand("107"));
            Select108Command = new Command(() => ExecuteSelectSiteCommand("108"));
            Select109Command = new Command(() => ExecuteSelectSiteCommand("109"));
            Select110Command = new Command(() => ExecuteSelectSiteCommand("110"));
            Select111Command = new Command(() => ExecuteSelectSiteCommand("111"));
            Select112Command = new Command(() => ExecuteSelectSiteCommand("112"));
            Select113Command = new Command(() => ExecuteSelectSiteCommand("113"));
            Select114Command = new Command(() => ExecuteSelectSiteCommand("114"));
            Select115Command = new Command(() => ExecuteSelectSiteCommand("115"));
            Select116Command = new Command(() => ExecuteSelectSiteCommand("116"));
            Select117Command = new Command(() => ExecuteSelectSiteCommand("117"));
            Select118Command = new Command(() => ExecuteSelectSiteCommand("118"));
            Select119Command = new Command(() => ExecuteSelectSiteCommand("119"));
            // LoadingMap is async void and not awaited, so the constructor may return before the
            // loading popup is shown or hidden.
            LoadingMap();
        }

        /// <summary>
        /// 讀取全線地圖
        /// </summary>
        private async void LoadingMap()
        {
            await ShowLoading();
            // The load runs synchronously between the two awaits, so the loading popup stays up
            // for its whole duration.
            ExecuteLoadAccompanyMelletoConfigCommand();
            await HideLoading();
        }

        void ExecuteLoadAccompanyMelletoConfigCommand()
        {
            // If IsBusy is already set, the load is skipped and the property keeps its current
            // value, which is null on a fresh instance.
            if (IsBusy) return;
            IsBusy = true;

            try
            {
                // An exception from the service is caught below and leaves the previous value in
                // place. IsBusy is cleared in finally either way.
                AccompanyMelletoConfigViewModel = new AccompanyMelletoConfigService().GetAccompanyMelletoPicture();
            }
            catch (Exception)
            {
            }
            finally
            {
                IsBusy = false;
            }
        }

        /// <summary>
        /// 開啟車站的捷伴地圖(已在最上層時不重複開啟)
        /// </summary>
        void ExecuteSelectSiteCommand(string siteCode)
        {
            // The check is on page type only, so while any GuideMapSitePage is on top, tapping
            // another station does nothing. The Count check keeps Last from throwing on an empty
            // stack.
            if (Application.Current.MainPage.Navigation.NavigationStack.Count == 0
                || Application.Current.MainPage.Navigation.NavigationStack.Last().GetType() != typeof(GuideMapSitePage))
            {
                Application.Current.MainPage.Navigation.PushAsync(new GuideMapSitePage(siteCode));
            }
        }
    }
}
