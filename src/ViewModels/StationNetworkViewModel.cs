/*
 * Loads station view models from SiteService into a bindable list and opens a detail page when one
 * is tapped. The constructor wires both commands and loads at once. A load pass checks network
 * access and shows an error popup when offline, but still attempts the load. Picking a site clears
 * the selection at once and hands the site to the select command, which pushes the detail page
 * unless it is already on top. IsBusy from the base view model keeps loads and navigation from
 * overlapping.
 */
using System;
using System.Linq;
using System.ComponentModel;
using System.Collections.ObjectModel;
using TorveNex.App.Models;
using TorveNex.App.Services;
using TorveNex.App.Views;
using System.Threading.Tasks;
using Xamarin.Essentials;
using System.Runtime.CompilerServices;
using Xamarin.Forms;

namespace TorveNex.App.ViewModels
{
    public class StationNetworkViewModel : BaseViewModel, INotifyPropertyChanged
    {
        
        /// <summary>
        /// Backing field for SiteCollection; a load replaces the whole collection rather than
        /// editing it, so the setter's change notification is what makes the bound list refresh.
        /// </summary>
        private ObservableCollection<SiteViewModel> _SiteCollection;
        public ObservableCollection<SiteViewModel> SiteCollection
        {
            get
            {
                return _SiteCollection;
            }
            set
            {
                _SiteCollection = value;
                this.OnPropertyChanged();
            }
        }

        private SiteViewModel _SelectedSite;
        public SiteViewModel SelectedSite
        {
            get
            {
                return _SelectedSite;
            }
            set
            {
                _SelectedSite = value;
                if (_SelectedSite == null)
                {
                    return;
                }
                // Keeps the picked site, because the next line nulls the field before the command
                // runs.
                SiteViewModel tmpSelectedSite = _SelectedSite;
                // This re-enters the setter, which returns early on null, so the list shows no
                // selection and tapping the same site again fires once more.
                SelectedSite = null;
                SelectedSiteCommand.Execute(tmpSelectedSite);
                this.OnPropertyChanged();
            }
        }

        public Command LoadSiteCommand { get; set; }
        public Command SelectedSiteCommand { get; set; }
       
        public StationNetworkViewModel()
        {
            this.SiteCollection = new ObservableCollection<SiteViewModel>();
            // The command parameter is cast to SiteViewModel, so executing it with any other type
            // throws.
            SelectedSiteCommand = new Command(e => ExecuteSelectedSiteCommand((SiteViewModel)e));
            LoadSiteCommand = new Command(() => LoadingStationNetWork());
            LoadingStationNetWork();
        }

        private void LoadingStationNetWork()
        {
            
            // The offline case only warns; the load below still runs, and a failed load shows the
            // same popup a second time.
            if (ConnectStatus == NetworkAccess.Unknown || 
                ConnectStatus == NetworkAccess.None)
            {
                // The popup runs on a pool thread and is not awaited, so loading continues without
                // waiting for it.
                Task.Run(async () => 
                await this.PopError("連線異常，請檢查網路連線"));
            }
            
            this.ExecuteLoadSiteCommand();
        }

        /// <summary>
        /// Starts the selected site command.
        /// </summary>
        /// <param name="site">Site.</param>
        private async void ExecuteSelectedSiteCommand(SiteViewModel site)
        {
            // Compares the exact type of the top page, so repeated taps while the detail page is
            // showing push nothing.
            if (((Application.Current.MainPage).Navigation.NavigationStack.Count == 0) ||
                ((Application.Current.MainPage).Navigation.NavigationStack.Last().GetType() != typeof(StationNetworkDetailPage)))
            {
                if (IsBusy)
                    return;

                //展示Loading畫面
                await ShowLoading();

                //跳轉頁面
                await (Application.Current.MainPage).Navigation.PushAsync(new StationNetworkDetailPage(site));

                //關閉Loading畫面
                await HideLoading();

            } 
            
        }

        /// <summary>
        /// Starts the load site command.
        /// </summary>
        private void ExecuteLoadSiteCommand()
        {


            // A load already in progress makes this call a silent no-op; the finally block clears
            // the flag for later calls.
            if (IsBusy)
                return;
#pragma warning disable CS0168 // 已宣告變數，但從未使用過該變數
            try
            {
                IsBusy = true;
                

                SiteService service = new SiteService();
                var collection = service.GetSites();
                // A null result is treated as a failed fetch: the popup is shown and the current
                // list is kept.
                if (collection != null)
                {
                    // The first station draws no line above it and the last none below it. An
                    // empty non-null list throws here; the catch shows the connection error and
                    // the old list stays.
                    collection[0].IsShowUpLine = false;
                    // With three stations, index 0 loses its up line and index 2 its down line;
                    // with one station both flags are cleared on the same item.
                    collection[collection.Count-1].IsShowDownLine = false;
                    // Assigning through the property raises the change notification, so the bound
                    // list redraws.
                    this.SiteCollection = new ObservableCollection<SiteViewModel>(collection);
                }
                else
                {
                    Task.Run(async () =>
                    await this.PopError("連線異常，請檢查網路連線"));

                }
                

            }
            catch (Exception e)
            {
                // The exception itself is discarded; only the generic connection message reaches
                // the user, and the finally block still resets IsBusy.
                Task.Run(async () =>
                await this.PopError("連線異常，請檢查網路連線"));
                return;
            }
            finally
            {
                IsBusy = false;
            }
#pragma warning restore CS0168 // 已宣告變數，但從未使用過該變數
        }
        

    }
}
