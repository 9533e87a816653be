/*
 * Loads the list of taxi apps, which does not depend on any station, and opens an app's deep link
 * on tap. The constructor wires the reload and selection commands and loads once. A load first
 * checks connectivity, then fetches, and fills the list only when both succeed.
 */
using System.Collections.ObjectModel;
using System.Windows.Input;
using TorveNex.App.Models;
using TorveNex.App.Services;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace TorveNex.App.ViewModels
{
    /// <summary>
    /// 轉乘引導 - 計程車APP清單
    /// </summary>
    public class TransferQuideTaxiViewModel : BaseViewModel
    {
        /// <summary>
        /// Starts true, so the no-data message shows until a load returns at least one app. A
        /// failed load returns before the flag is set and leaves it unchanged.
        /// </summary>
        private bool _TaxiMessageIsShow = true;

        /// <summary>
        /// 查無資料 - 控制變數
        /// </summary>
        public bool TaxiMessageIsShow
        {
            get { return _TaxiMessageIsShow; }
            set { _TaxiMessageIsShow = value; OnPropertyChanged("TaxiMessageIsShow"); }
        }

        private ObservableCollection<Taxi> _TaxiCollection;

        /// <summary>
        /// 計程車APP清單 - 控制變數
        /// </summary>
        public ObservableCollection<Taxi> TaxiCollection
        {
            get { return _TaxiCollection; }
            set { _TaxiCollection = value; OnPropertyChanged("TaxiCollection"); }
        }

        /// <summary>
        /// 重新整理CommandInterface
        /// </summary>
        public ICommand ReloadTaxiCommand { get; set; }

        /// <summary>
        /// 開啟計程車APP CommandInterface(參數為計程車APP)
        /// </summary>
        public ICommand SelectedTaxiCommand { get; set; }

        /// <summary>
        /// 計程車APP與車站無關，由轉乘選單進入時 site 為 null
        /// </summary>
        public TransferQuideTaxiViewModel(SiteViewModel site)
        {
            ReloadTaxiCommand = new Command(() => ExecuteLoadTaxiCommand());
            // Opens the tapped app's deep link; the launch task is not awaited.
            SelectedTaxiCommand = new Command<Taxi>((taxi) => Launcher.OpenAsync(taxi.TAXIDeepLink));
            ExecuteLoadTaxiCommand();
        }

        /// <summary>
        /// 載入計程車APP清單
        /// </summary>
        private void ExecuteLoadTaxiCommand()
        {
            if (IsBusy) return;
            IsBusy = true;
            try
            {
                // No network or an unknown state fails before any request is made; Local,
                // ConstrainedInternet and Internet all go on to the fetch.
                if (ConnectStatus == NetworkAccess.None || ConnectStatus == NetworkAccess.Unknown)
                {
                    PopError("連線異常，請檢查網路連線");
                    return;
                }
                var taxiList = new TaxiService().GetTaxi();
                // A null list counts as a failed fetch and leaves the previous list in place; on a
                // first load that list stays null.
                if (taxiList == null)
                {
                    PopError("連線異常，請檢查網路連線");
                    return;
                }
                TaxiCollection = new ObservableCollection<Taxi>(taxiList);
                TaxiMessageIsShow = TaxiCollection.Count == 0;
            }
            finally
            {
                IsBusy = false;
            }
        }
    }
}
