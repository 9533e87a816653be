/*
 * Backs the assistance-booking form. The constructor sets the bookable window from tomorrow to ten
 * days out, defaults the date and hour, and fills both station pickers from one GET. When the
 * bound command fires, Send checks the fields in order, builds a Reserve and posts it, then shows
 * the server's message. IsBusy blocks a second tap while a send is in flight. The UUID from local
 * settings ties the booking to this device, and the inquiry screen reads the same setting to list
 * it again.
 */
using System;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using System.Windows.Input;
using TorveNex.App.Models;
using TorveNex.App.Services;
using Xamarin.Forms;

namespace TorveNex.App.ViewModels
{
    /// <summary>
    /// 預約協助：十日內(不含今日)的無障礙服務預約
    /// </summary>
    public class AppointmentAssistanceViewModel : BaseViewModel
    {
        /// <summary>
        /// 可預約的第一天(明日)
        /// </summary>
        public DateTime Today { get; set; }

        /// <summary>
        /// 可預約的最後一天(十日內)
        /// </summary>
        public DateTime MaxAppointmentAssistanceDate { get; set; }

        private DateTime _AppointmentDate;

        /// <summary>
        /// 預約日期
        /// </summary>
        public DateTime AppointmentDate
        {
            get { return _AppointmentDate; }
            set { _AppointmentDate = value; OnPropertyChanged("AppointmentDate"); }
        }

        private TimeSpan _AppointmentTime;

        /// <summary>
        /// 預約時間
        /// </summary>
        public TimeSpan AppointmentTime
        {
            get { return _AppointmentTime; }
            set { _AppointmentTime = value; OnPropertyChanged("AppointmentTime"); }
        }

        private ObservableCollection<Site> _StartSiteCollection;

        /// <summary>
        /// 出發站清單
        /// </summary>
        public ObservableCollection<Site> StartSiteCollection
        {
            get { return _StartSiteCollection; }
            set { _StartSiteCollection = value; OnPropertyChanged("StartSiteCollection"); }
        }

        private ObservableCollection<Site> _EndSiteCollection;

        /// <summary>
        /// 到達站清單
        /// </summary>
        public ObservableCollection<Site> EndSiteCollection
        {
            get { return _EndSiteCollection; }
            set { _EndSiteCollection = value; OnPropertyChanged("EndSiteCollection"); }
        }

        private Site _SelectedStartSite;

        /// <summary>
        /// 選擇的出發站
        /// </summary>
        public Site SelectedStartSite
        {
            get { return _SelectedStartSite; }
            set { _SelectedStartSite = value; OnPropertyChanged("SelectedStartSite"); }
        }

        private Site _SelectedEndSite;

        /// <summary>
        /// 選擇的到達站
        /// </summary>
        public Site SelectedEndSite
        {
            get { return _SelectedEndSite; }
            set { _SelectedEndSite = value; OnPropertyChanged("SelectedEndSite"); }
        }

        private string _Name;

        /// <summary>
        /// 姓名
        /// </summary>
        public string Name
        {
            get { return _Name; }
            set { _Name = value; OnPropertyChanged("Name"); }
        }

        private string _Phone;

        /// <summary>
        /// 連絡電話
        /// </summary>
        public string Phone
        {
            get { return _Phone; }
            set { _Phone = value; OnPropertyChanged("Phone"); }
        }

        private bool _IsPrivacyCheck;

        /// <summary>
        /// 是否同意個人資料收集暨使用
        /// </summary>
        public bool IsPrivacyCheck
        {
            get { return _IsPrivacyCheck; }
            set { _IsPrivacyCheck = value; OnPropertyChanged("IsPrivacyCheck"); }
        }

        /// <summary>
        /// 送出預約CommandInterface
        /// </summary>
        public ICommand SendCommand { get; protected set; }

        public AppointmentAssistanceViewModel()
        {
            // Despite its name, Today holds tomorrow's date, the earliest bookable day;
            // AppointmentDate starts there too.
            Today = DateTime.Today.AddDays(1);
            MaxAppointmentAssistanceDate = DateTime.Today.AddDays(10);
            AppointmentDate = Today;
            // Defaults to the start of the current hour, so 14:37 gives 14:00, even though the
            // date defaults to tomorrow.
            AppointmentTime = new TimeSpan(DateTime.Now.Hour, 0, 0);
            SendCommand = new Command(async () => await Send());

            // When the fetch fails, both collections stay null and the error popup is the only
            // feedback; the command is already set, so Send still works.
            var siteList = new SiteService().GetSiteForDdl();
            if (siteList == null)
            {
                PopError("取得車站資訊異常，請檢查網路連線狀況");
                return;
            }
            // The same list is wrapped in two separate collections, so each picker has its own
            // collection object.
            StartSiteCollection = new ObservableCollection<Site>(siteList);
            EndSiteCollection = new ObservableCollection<Site>(siteList);
        }

        /// <summary>
        /// 檢查欄位後送出預約
        /// </summary>
        private async Task Send()
        {
            // Ignores taps while a send is running; the finally block clears the flag on every
            // exit, including the validation return.
            if (IsBusy) return;
            IsBusy = true;
            try
            {
                string message = null;
                // Checks stop at the first failure, so each tap shows one message, in this order:
                // start site, end site, name, phone, consent.
                if (SelectedStartSite == null) message = "請選擇出發站";
                else if (SelectedEndSite == null) message = "請選擇到達站";
                else if (string.IsNullOrWhiteSpace(Name)) message = "請輸入姓名";
                else if (string.IsNullOrWhiteSpace(Phone)) message = "請輸入連絡電話";
                else if (!IsPrivacyCheck) message = "請詳細閱讀並同意個人資料收集暨使用";
                if (message != null)
                {
                    await Application.Current.MainPage.DisplayAlert("預約協助", message, "關閉");
                    return;
                }

                // The date part plus the TimeSpan gives the service time, e.g. tomorrow 00:00 plus
                // 14:00 becomes tomorrow 14:00. DeviceId comes from the UUID setting, which reads
                // as an empty string if it was never stored.
                var result = new ReserveService().AddReserve(new Reserve
                {
                    ServiceDateTime = AppointmentDate.Date + AppointmentTime,
                    StartSitesid = SelectedStartSite.SiteCode,
                    StartSitesName = SelectedStartSite.SiteName,
                    EndSitesid = SelectedEndSite.SiteCode,
                    EndSitesName = SelectedEndSite.SiteName,
                    UserName = Name,
                    UserMobile = Phone,
                    DeviceId = SystemConfigService["UUID"]
                });
                // A null result shows the connection message. Otherwise the server's Message is
                // shown whether the booking worked or not, and the form keeps its values either
                // way.
                await Application.Current.MainPage.DisplayAlert("預約協助", result?.Message ?? "連線異常，請檢查網路連線", "關閉");
            }
            finally
            {
                IsBusy = false;
            }
        }
    }
}
