/*
 * Lists this device's bookings by the stored UUID and cancels one when the bound command passes a
 * Reserve. The constructor loads the list synchronously, and every cancel is followed by a fresh
 * reload so the list shows what the server now holds.
 */
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using System.Windows.Input;
using TorveNex.App.Models;
using TorveNex.App.Services;
using Xamarin.Forms;

namespace TorveNex.App.ViewModels
{
    /// <summary>
    /// 預約查詢：本裝置的預約與取消
    /// </summary>
    public class AppointmentInquiryViewModel : BaseViewModel
    {
        private ObservableCollection<Reserve> _ReserveCollection;

        /// <summary>
        /// 預約清單
        /// </summary>
        public ObservableCollection<Reserve> ReserveCollection
        {
            get { return _ReserveCollection; }
            set { _ReserveCollection = value; OnPropertyChanged("ReserveCollection"); }
        }

        /// <summary>
        /// 取消預約CommandInterface
        /// </summary>
        public ICommand CancelReserveCommand { get; protected set; }

        public AppointmentInquiryViewModel()
        {
            // The command parameter is the Reserve bound to the tapped row, passed straight to
            // CancelReserve.
            CancelReserveCommand = new Command<Reserve>(async reserve => await CancelReserve(reserve));
            LoadReserve();
        }

        /// <summary>
        /// 載入本裝置的預約
        /// </summary>
        private void LoadReserve()
        {
            // Uses the same UUID setting that AppointmentAssistanceViewModel stores as DeviceId,
            // so only bookings made on this device come back.
            var reserveList = new ReserveService().GetReserveList(SystemConfigService["UUID"]);
            // On a null list the previous collection is kept, so after a failed reload the old
            // bookings stay visible under the error.
            if (reserveList == null)
            {
                PopError("連線異常，請檢查網路連線");
                return;
            }
            ReserveCollection = new ObservableCollection<Reserve>(reserveList);
        }

        /// <summary>
        /// 取消預約後重新載入
        /// </summary>
        private async Task CancelReserve(Reserve reserve)
        {
            if (IsBusy) return;
            IsBusy = true;
            try
            {
                var result = new ReserveService().CancelReserve(reserve);
                await Application.Current.MainPage.DisplayAlert("預約查詢", result?.Message ?? "連線異常，請檢查網路連線", "關閉");
                // Reloads even when the cancel failed or returned null, after the user closes the
                // alert.
                LoadReserve();
            }
            finally
            {
                IsBusy = false;
            }
        }
    }
}
