/*
 * Shows public bike stations near a chosen site. The selected site's coordinates go to
 * PtxBikeSiteService, or stored current-location coordinates do when the site has none, and the
 * returned stations replace PtxBikeSiteCollection while NoBike and UpdateTime are kept in step.
 * Loads start from the constructor, from ReloadBikePageCommand and from any change of
 * SelectedSite. All of them pass through ExecuteLoadPtxBikeSiteCommand, whose IsBusy guard drops a
 * load requested while another is running. A tapped station is forwarded through
 * SelectedPtxBikeSiteCommand, MapCommand opens a station in the device map app, and the two URL
 * commands open configured web pages with the system launcher.
 */
using Rg.Plugins.Popup.Extensions;
using RestSharp;
using Plugin.NFC;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using TorveNex.App.Services;
using TorveNex.App.ViewModels;
using Xamarin.Essentials;
using Xamarin.Forms;
using System.Collections.ObjectModel;
using System.ComponentModel;
using TorveNex.App.Models;
using TorveNex.App.Cores;

namespace TorveNex.App.ViewModels
{
    public class BikeViewModel : BaseViewModel, INotifyPropertyChanged
    {
        public bool IsClosePage { get; set; } = false;
        private int _ReloadCountDown = 15;
        public int ReloadCountDown
        {
            get { return _ReloadCountDown; }
            set
            {
                _ReloadCountDown = value;
                OnPropertyChanged("ReloadCountDown");
            }
        }
        private DateTime _UpdateTime = new DateTime();
        public DateTime UpdateTime
        {
            get
            {
                return _UpdateTime;
            }
            set
            {
                _UpdateTime = value;
                OnPropertyChanged("UpdateTime");
            }
        }
        /// <summary>
        /// Starts true so the empty state shows until the first load reports at least one station.
        /// </summary>
        private bool _NoBike = true;
        public bool NoBike
        {
            get
            {
                return _NoBike;
            }
            set
            {
                _NoBike = value;
                OnPropertyChanged("NoBike");
            }
        }
        public SiteViewModel Site { get; set; }
        public ICommand OpenBikeUrlCommand { get; set; }
        public ICommand OpenBikeUrl2Command { get; set; }
        public string BikeUrl { get; set; }
        public string BikeUrl2 { get; set; }
        private ObservableCollection<PtxBikeSite> _PtxBikeSiteCollection;
        public ObservableCollection<PtxBikeSite> PtxBikeSiteCollection
        {
            get
            {
                return _PtxBikeSiteCollection;
            }
            set
            {
                _PtxBikeSiteCollection = value;
                OnPropertyChanged("PtxBikeSiteCollection");
            }
        }
        private ObservableCollection<Site> _SiteCollection;
        public ObservableCollection<Site> SiteCollection
        {
            get
            {
                return _SiteCollection;
            }
            set
            {
                _SiteCollection = value;
                OnPropertyChanged("SiteCollection");
            }
        }
        public Command LoadPtxBikeSiteCommand { get; set; }
        public Command SelectedPtxBikeSiteCommand { get; set; }
        public ICommand ReloadBikePageCommand { get; set; }
        /// <summary>
        /// An empty or whitespace site code selects the site whose code is "103a"; otherwise the
        /// site with the same code as the passed SiteViewModel. Both branches query SiteCollection,
        /// so callers pass the collection.
        /// </summary>
        public BikeViewModel(SiteViewModel site, ObservableCollection<Site> siteCollection = null)
        {
            Site = site;
            SiteCollection = siteCollection;
            if (string.IsNullOrWhiteSpace(site.SiteCode))
            {
                SelectedSite = SiteCollection.FirstOrDefault(m => m.SiteCode == "103a");
            }
            else
            {
                SelectedSite = SiteCollection.Where(x => x.SiteCode == site.SiteCode).FirstOrDefault();
            }
            BikeUrl = GetBikeUrl();
            BikeUrl2 = GetBikeUrl2();
            OpenBikeUrlCommand = new Command(() => OpenBikeUrlSite());
            OpenBikeUrl2Command = new Command(() => OpenBikeUrl2Site());
            ReloadBikePageCommand = new Command(() => LoadingBike());
            // When a site was found above, assigning SelectedSite already ran a load through its
            // setter; LoadingBike then adds the network check and loads once more.
            LoadingBike();
        }
        private void OpenBikeUrl2Site()
        {
            Xamarin.Essentials.Launcher.OpenAsync(BikeUrl2);
        }
        /// <summary>
        /// Overwrites existing entries index by index with freshly fetched stations instead of
        /// replacing the whole collection.
        /// </summary>
        private void UpDateBikeInfo()
        {
            List<PtxBikeSite> newBikeCollection = GetBikeInfo();
            if (newBikeCollection != null)
            {
                for (int i = 0; i < newBikeCollection.Count; i++)
                {
                    if (PtxBikeSiteCollection.Count >= i)
                    {
                        PtxBikeSiteCollection[i] = newBikeCollection[i];
                        if (PtxBikeSiteCollection.Count == 0)
                        {
                            NoBike = true;
                        }
                        else
                        {
                            NoBike = false;
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Uses the configured Youbike1 value when it is non-empty, otherwise a fixed station-list
        /// page.
        /// </summary>
        private string GetBikeUrl()
        {
            var service = new SystemConfigService();
            if (!string.IsNullOrEmpty(service[Strings.Youbike1]))
                return service[Strings.Youbike1];
            return "https://www.youbike.com.tw/region/i/stations/";
        }
        /// <summary>
        /// Same rule as GetBikeUrl, read from the Youbike2 config key.
        /// </summary>
        private string GetBikeUrl2()
        {
            var service = new SystemConfigService();
            if (!string.IsNullOrEmpty(service[Strings.Youbike2]))
                return service[Strings.Youbike2];
            return " https://www.youbike.com.tw/region/i/stations/";
        }
        private void OpenBikeUrlSite()
        {
            Xamarin.Essentials.Launcher.OpenAsync(BikeUrl);
        }
        /// <summary>
        /// A missing or unknown connection only shows an error popup, started on a background task
        /// without waiting for it; the load is still attempted afterwards.
        /// </summary>
        private void LoadingBike()
        {
            if (ConnectStatus == NetworkAccess.None || ConnectStatus == NetworkAccess.Unknown)
            {
                Task.Run(async () =>
                {
                    await PopError("連線異常，請檢查網路連線");
                });
            }
            ExecuteLoadPtxBikeSiteCommand();
        }
        /// <summary>
        /// Because of SelectedSite?., a null selection counts as missing coordinates, so the lookup
        /// falls back to CurrentLocationLatitude and CurrentLocationLongitude from system config.
        /// Coordinates are passed on as the stored strings.
        /// </summary>
        private List<PtxBikeSite> GetBikeInfo()
        {
            var service = new PtxBikeSiteService();
            List<PtxBikeSite> list = new List<PtxBikeSite>();
            if (string.IsNullOrEmpty(SelectedSite?.PositionLat) || string.IsNullOrEmpty(SelectedSite?.PositionLon))
            {
                var systemConfigService = new SystemConfigService();
                list = service.GetBikeSite(systemConfigService[Strings.CurrentLocationLatitude], systemConfigService[Strings.CurrentLocationLongitude]);
            }
            else
            {
                list = service.GetBikeSite(SelectedSite?.PositionLat, SelectedSite?.PositionLon);
            }
            return list;
        }
        /// <summary>
        /// Replaces the whole collection rather than editing it, so bound lists see a single
        /// property change. NoBike is true only for an empty result. A null list and any exception
        /// both end in the same connection-error popup and leave UpdateTime and the old list
        /// unchanged. The finally block clears IsBusy so that later loads can run.
        /// </summary>
        private void ExecuteLoadPtxBikeSiteCommand()
        {
            if (IsBusy) return;
            IsBusy = true;
            try
            {
                var bikeList = GetBikeInfo();
                
                if (bikeList != null)
                {
                    PtxBikeSiteCollection = new ObservableCollection<PtxBikeSite>(bikeList);
                    if (PtxBikeSiteCollection.Count == 0)
                    {
                        NoBike = true;
                    }
                    else
                    {
                        NoBike = false;
                    }
                    UpdateTime = DateTime.Now;
                }
                else
                {
                    Task.Run(async () =>
                    {
                        await PopError("連線異常，請檢查網路連線");
                    });
                }
            }
            catch (Exception)
            {
                Task.Run(async () =>
                {
                    await PopError("連線異常，請檢查網路連線");
                });
            }
            finally
            {
                IsBusy = false;
            }
        }
        public ICommand MapCommand
        {
            get
            {
                return new Command<object>(async (ptxBikeSite) =>
                {
                    var bikeSite = (PtxBikeSite)ptxBikeSite;
                    if (!string.IsNullOrEmpty(bikeSite.PositionLat) &&
                        !string.IsNullOrEmpty(bikeSite.PositionLon))
                    {
                        var location = new Location(Convert.ToDouble(bikeSite.PositionLat), Convert.ToDouble(bikeSite.PositionLon));
                        var options = new MapLaunchOptions { Name = bikeSite.StationNameTW };
                        try
                        {
                            await Map.OpenAsync(location, options);
                        }
                        catch (Exception)
                        {
                            // No map application available to open
                        }
                    }
                });
            }
        }
        private PtxBikeSite _SelectedPtxBikeSite;
        /// <summary>
        /// Acts as a tap trigger rather than a stored selection. The assigned station is captured,
        /// then the property is reset to null, where the nested setter call stops at the null
        /// check. The captured station is then passed to SelectedPtxBikeSiteCommand, so the field
        /// never keeps a selection after the setter returns.
        /// </summary>
        public PtxBikeSite SelectedPtxBikeSite
        {
            get { return _SelectedPtxBikeSite; }
            set
            {
                _SelectedPtxBikeSite = value;
                if (_SelectedPtxBikeSite == null) return;
                var tempPtxBikeSite = _SelectedPtxBikeSite;
                SelectedPtxBikeSite = null;
                // 透過 Command 再轉送到 View 的 Code behind
                SelectedPtxBikeSiteCommand.Execute(tempPtxBikeSite);
            }
        }
        private Site _SelectedSite;
        /// <summary>
        /// Null and an unchanged value are ignored, so a reload happens only when a different site
        /// is chosen. The load runs before the change notification is raised.
        /// </summary>
        public Site SelectedSite
        {
            get
            {
                return _SelectedSite;
            }
            set
            {
                if (value == null) return;
                if (value == _SelectedSite) return;
                _SelectedSite = value;
                ExecuteLoadPtxBikeSiteCommand();
                OnPropertyChanged("SelectedSite");
            }
        }
    }
}
