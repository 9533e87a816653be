/*
 * Backs the member's card list. It shows the cards, keeps one selected, and loads the selected
 * card's rides for the current month. The constructor uses the cards passed in or fetches them,
 * then selects the card matching the given number. That selection triggers the ride load through
 * the SelectedMemberCard setter. The add, history and edit commands push pages built from the
 * current state, each guarded by IsBusy.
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
    /// 會員專案 - 我的票卡 ViewModel
    /// </summary>
    public class MemberTicketCardViewModel : BaseViewModel
    {
        public string PhoneNbr { get; set; }

        private ObservableCollection<MemberCard> _MemberCardCollection;
        /// <summary>
        /// 會員的票卡
        /// </summary>
        public ObservableCollection<MemberCard> MemberCardCollection
        {
            get { return _MemberCardCollection; }
            set { _MemberCardCollection = value; OnPropertyChanged("MemberCardCollection"); }
        }

        private MemberCard _SelectedMemberCard;
        /// <summary>
        /// 選取的票卡，選取後載入本月搭乘紀錄
        /// </summary>
        public MemberCard SelectedMemberCard
        {
            get { return _SelectedMemberCard; }
            set
            {
                _SelectedMemberCard = value;
                OnPropertyChanged("SelectedMemberCard");
                LoadRidePath();
            }
        }

        private ObservableCollection<MemberRidePath> _MemberRidePathCollection;
        /// <summary>
        /// 選取票卡本月的搭乘紀錄
        /// </summary>
        public ObservableCollection<MemberRidePath> MemberRidePathCollection
        {
            get { return _MemberRidePathCollection; }
            set { _MemberRidePathCollection = value; OnPropertyChanged("MemberRidePathCollection"); }
        }

        public ICommand AddCardCommand { get; protected set; }
        public ICommand HistoryCommand { get; protected set; }
        public ICommand EditCommand { get; protected set; }

        /// <summary>
        /// 會員專案 - 我的票卡 ViewModel
        /// </summary>
        /// <param name="phoneNbr">登入帳號</param>
        /// <param name="memberCards">會員的票卡，null時向後台取得</param>
        /// <param name="selectedCardNumber">選取票卡的內碼(新增後)或外碼(編輯後)</param>
        public MemberTicketCardViewModel(string phoneNbr, List<MemberCard> memberCards, string selectedCardNumber)
        {
            PhoneNbr = phoneNbr;
            AddCardCommand = new Command(async () => await AddCard());
            // Pages are passed as factories, so they are built only after OpenCardPage's IsBusy
            // and selection checks pass. ToList hands each page a copy of the current cards.
            HistoryCommand = new Command(async () => await OpenCardPage(() => new MemberTicketCardHistoryPage(MemberCardCollection.ToList(), SelectedMemberCard)));
            EditCommand = new Command(async () => await OpenCardPage(() => new MemberTicketCardEditPage(MemberCardCollection.ToList(), SelectedMemberCard)));

            if (memberCards == null)
            {
                // Cards are fetched only when the caller passes null. The delete flow instead
                // passes the list from its response.
                memberCards = new MemberService().GetMemberCards(phoneNbr);
                if (memberCards == null)
                {
                    PopError("連線異常，請檢查網路連線");
                }
            }
            // After a failed fetch the collection is empty rather than null, so the selection
            // below is null and later Count calls still work.
            MemberCardCollection = new ObservableCollection<MemberCard>(memberCards ?? new List<MemberCard>());
            // A card matches when either its CardDes or its CardNvm equals the given number. With
            // no match the first card is selected, and with no cards the selection is null.
            SelectedMemberCard = MemberCardCollection.FirstOrDefault(x => x.CardDes == selectedCardNumber || x.CardNvm == selectedCardNumber) ?? MemberCardCollection.FirstOrDefault();
        }

        /// <summary>
        /// 載入選取票卡本月的搭乘紀錄
        /// </summary>
        private void LoadRidePath()
        {
            if (IsBusy) return;
            IsBusy = true;
            try
            {
                // The list is cleared before any early return, so a null selection or a failed
                // fetch shows no rides rather than another card's rides.
                MemberRidePathCollection = new ObservableCollection<MemberRidePath>();
                if (SelectedMemberCard == null)
                    return;

                // Only the current month is requested; month-by-month records are loaded by the
                // history page's view model.
                var memberRideRecord = new MemberService().GetRidePath(SelectedMemberCard, DateTime.Now.Year, DateTime.Now.Month);
                if (memberRideRecord == null)
                {
                    PopError("連線異常，請檢查網路連線");
                    return;
                }
                MemberRidePathCollection = new ObservableCollection<MemberRidePath>(memberRideRecord.RidePaths);
            }
            finally
            {
                IsBusy = false;
            }
        }

        /// <summary>
        /// 新增票卡：先同意登錄票卡服務條款
        /// </summary>
        private async Task AddCard()
        {
            if (IsBusy) return;
            IsBusy = true;
            try
            {
                if (Application.Current.MainPage.Navigation.NavigationStack.Last().GetType() != typeof(MemberTicketCardTermsPage))
                {
                    // The next card number is the current count plus one; for example, with two
                    // cards the terms page receives "3".
                    await Application.Current.MainPage.Navigation.PushAsync(new MemberTicketCardTermsPage(PhoneNbr, (MemberCardCollection.Count + 1).ToString()));
                }
            }
            finally
            {
                IsBusy = false;
            }
        }

        /// <summary>
        /// 開啟選取票卡的搭乘紀錄或編輯頁(未選取票卡時不開啟)
        /// </summary>
        private async Task OpenCardPage(Func<Page> page)
        {
            // Because nothing happens when no card is selected, history and edit do nothing for a
            // member with no cards.
            if (IsBusy || SelectedMemberCard == null) return;
            IsBusy = true;
            try
            {
                await Application.Current.MainPage.Navigation.PushAsync(page());
            }
            finally
            {
                IsBusy = false;
            }
        }
    }
}
