/*
 * Shows one card's ride history and refund records and lets the member delete or edit the card.
 * Construction builds six month choices counting back from the current month and selects the
 * first. Through the SelectedRidePathMonth setter, that selection loads the month's rides and
 * carbon figures; refunds are then fetched once. Delete asks for confirmation and calls
 * MemberService.DeleteCard. It then pushes a fresh card list and removes the older card-list and
 * history pages beneath it. All service calls go through the single MemberService field.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using TorveNex.App.Models.Member;
using TorveNex.App.Services.Member;
using TorveNex.App.Views;
using Xamarin.Forms;

namespace TorveNex.App.ViewModels.Member
{
    /// <summary>
    /// 會員專案 - 票卡搭乘紀錄、回饋紀錄 ViewModel
    /// </summary>
    public class MemberTicketCardHistoryViewModel : BaseViewModel
    {
        public MemberCard MemberCard { get; set; }
        public List<MemberCard> MemberCardList { get; set; }

        /// <summary>
        /// 搭乘紀錄月份(本月起往前6個月)
        /// </summary>
        public ObservableCollection<RidePathMonth> RidePathMonthCollection { get; set; }

        private RidePathMonth _SelectedRidePathMonth;
        /// <summary>
        /// 選取的月份，選取後載入該月搭乘紀錄
        /// </summary>
        public RidePathMonth SelectedRidePathMonth
        {
            get { return _SelectedRidePathMonth; }
            set
            {
                _SelectedRidePathMonth = value;
                OnPropertyChanged("SelectedRidePathMonth");
                // Every assignment reloads, including the first one from the constructor. If
                // IsBusy is already set, the new month is stored but its rides are not loaded.
                LoadRidePath();
            }
        }

        private ObservableCollection<MemberRidePath> _MemberRidePathCollection;
        public ObservableCollection<MemberRidePath> MemberRidePathCollection
        {
            get { return _MemberRidePathCollection; }
            set { _MemberRidePathCollection = value; OnPropertyChanged("MemberRidePathCollection"); }
        }

        private ObservableCollection<MemberRefun> _MemberRefunCollection;
        public ObservableCollection<MemberRefun> MemberRefunCollection
        {
            get { return _MemberRefunCollection; }
            set { _MemberRefunCollection = value; OnPropertyChanged("MemberRefunCollection"); }
        }

        private double _MonthCarbonReduction;
        /// <summary>
        /// 選取月份的減碳量
        /// </summary>
        public double MonthCarbonReduction
        {
            get { return _MonthCarbonReduction; }
            set { _MonthCarbonReduction = value; OnPropertyChanged("MonthCarbonReduction"); }
        }

        private double _YearCarbonReduction;
        /// <summary>
        /// 選取月份當年度至該月的減碳量
        /// </summary>
        public double YearCarbonReduction
        {
            get { return _YearCarbonReduction; }
            set { _YearCarbonReduction = value; OnPropertyChanged("YearCarbonReduction"); }
        }

        public ICommand DeleteCommand { get; protected set; }
        public ICommand EditCommand { get; protected set; }

        /// <summary>
        /// This field is initialized before the constructor body runs, so the LoadRidePath call
        /// triggered inside the constructor can already use it.
        /// </summary>
        private MemberService MemberService = new MemberService();

        public MemberTicketCardHistoryViewModel(List<MemberCard> memberCardList, MemberCard memberCard)
        {
            MemberCardList = memberCardList;
            MemberCard = memberCard;
            DeleteCommand = new Command(async () => await Delete());
            EditCommand = new Command(async () =>
            {
                // Unlike Delete, this does not check IsBusy. It only avoids pushing a second edit
                // page onto one already on top.
                if (Application.Current.MainPage.Navigation.NavigationStack.Last().GetType() != typeof(MemberTicketCardEditPage))
                {
                    await Application.Current.MainPage.Navigation.PushAsync(new MemberTicketCardEditPage(MemberCardList, MemberCard));
                }
            });

            // Example: offsets 0 to 5 with a current month of January in year Y give Y/01, then
            // (Y-1)/12 down to (Y-1)/08. AddMonths rolls the year, and Year and Month are kept
            // separately for the service call.
            RidePathMonthCollection = new ObservableCollection<RidePathMonth>(Enumerable.Range(0, 6)
                .Select(x => DateTime.Now.AddMonths(-x))
                .Select(x => new RidePathMonth { Text = x.ToString("yyyy/MM"), Year = x.Year, Month = x.Month }));
            // MemberCard must be assigned before this line, because the setter immediately loads
            // rides for it.
            SelectedRidePathMonth = RidePathMonthCollection.First();

            var memberRefuns = MemberService.GetRefun(MemberCard);
            // A null refund result becomes an empty list without an error alert, unlike the
            // ride-path load.
            MemberRefunCollection = new ObservableCollection<MemberRefun>(memberRefuns ?? new List<MemberRefun>());
        }

        /// <summary>
        /// 載入選取月份的搭乘紀錄與減碳量
        /// </summary>
        private void LoadRidePath()
        {
            if (IsBusy) return;
            IsBusy = true;
            try
            {
                var memberRideRecord = MemberService.GetRidePath(MemberCard, SelectedRidePathMonth.Year, SelectedRidePathMonth.Month);
                if (memberRideRecord == null)
                {
                    PopError("連線異常，請檢查網路連線");
                    return;
                }
                // A null result keeps the previous rides and carbon values. On success, all three
                // are replaced from one service response.
                MemberRidePathCollection = new ObservableCollection<MemberRidePath>(memberRideRecord.RidePaths);
                MonthCarbonReduction = memberRideRecord.MonthCarbonReduction;
                YearCarbonReduction = memberRideRecord.YearCarbonReduction;
            }
            finally
            {
                IsBusy = false;
            }
        }

        /// <summary>
        /// 解除登錄：確認後刪除票卡，回到我的票卡
        /// </summary>
        private async Task Delete()
        {
            if (IsBusy) return;
            IsBusy = true;
            try
            {
                // IsBusy is set before the confirmation, so other commands guarded by it return
                // while the dialog is open. Choosing cancel returns here, and finally clears the
                // flag.
                if (!await Application.Current.MainPage.DisplayAlert("解除登錄", "確定解除登錄「" + MemberCard.CardName + "」？", "確定", "取消"))
                    return;

                var result = MemberService.DeleteCard(MemberCard);
                if (result == null)
                {
                    PopError("連線異常，請檢查網路連線");
                    return;
                }
                // Any code other than "0000" shows the server's message and keeps the user on this
                // page.
                if (result.Code != "0000")
                {
                    await Application.Current.MainPage.DisplayAlert("解除登錄", result.Message, "關閉");
                    return;
                }
                await Application.Current.MainPage.DisplayAlert("解除登錄", "票卡已解除登錄。", "關閉");
                // The new list page receives the card list from the delete response, so the
                // deleted card no longer appears.
                await Application.Current.MainPage.Navigation.PushAsync(new MemberTicketCardPage(MemberCard.PhoneNum, result.Data.MemberCards, ""));

                // 只留下最上層的我的票卡
                foreach (var page in Application.Current.MainPage.Navigation.NavigationStack.ToList())
                {
                    // The stack is copied with ToList first, because RemovePage changes the live
                    // stack. The page just pushed is last and is kept; every earlier card-list and
                    // history page is removed.
                    if ((page.GetType() == typeof(MemberTicketCardPage) || page.GetType() == typeof(MemberTicketCardHistoryPage))
                        && page != Application.Current.MainPage.Navigation.NavigationStack.Last())
                    {
                        Application.Current.MainPage.Navigation.RemovePage(page);
                    }
                }
            }
            finally
            {
                IsBusy = false;
            }
        }
    }
}
