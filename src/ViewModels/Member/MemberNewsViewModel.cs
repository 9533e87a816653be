/*
 * Lists member push news for one phone number. The constructor only stores the number;
 * LoadMemberNews must be called to fetch the list from MemberService. Selecting an item opens
 * MemberNewsDetailPage with its ID unless that page is already on top. Loading and opening share
 * the IsBusy flag, so a selection made while the list is loading is ignored.
 */
using System.Collections.ObjectModel;
using System.Linq;
using TorveNex.App.Models.Member;
using TorveNex.App.Services.Member;
using TorveNex.App.Views;
using Xamarin.Forms;

namespace TorveNex.App.ViewModels.Member
{
    /// <summary>
    /// 會員專案 - 捷粉消息清單 ViewModel
    /// </summary>
    public class MemberNewsViewModel : BaseViewModel
    {
        public string PhoneNbr { get; set; }

        private ObservableCollection<MemberPushDetailModel> _MemberNewsCollection;

        /// <summary>
        /// 捷粉消息清單 - 控制變數
        /// </summary>
        public ObservableCollection<MemberPushDetailModel> MemberNewsCollection
        {
            get { return _MemberNewsCollection; }
            set { _MemberNewsCollection = value; OnPropertyChanged("MemberNewsCollection"); }
        }

        private MemberPushDetailModel _SelectedMemberNews;

        /// <summary>
        /// 點選的捷粉消息，開啟其詳細頁
        /// </summary>
        public MemberPushDetailModel SelectedMemberNews
        {
            get { return _SelectedMemberNews; }
            set
            {
                _SelectedMemberNews = value;
                OnPropertyChanged("SelectedMemberNews");
                if (value != null)
                {
                    OpenMemberNewsDetail(value.ID);
                }
            }
        }

        /// <summary>
        /// 會員專案 - 捷粉消息清單 ViewModel
        /// </summary>
        /// <param name="phoneNbr">登入帳號</param>
        public MemberNewsViewModel(string phoneNbr)
        {
            PhoneNbr = phoneNbr;
        }

        /// <summary>
        /// 載入會員的捷粉消息
        /// </summary>
        public void LoadMemberNews()
        {
            if (IsBusy) return;
            IsBusy = true;
            try
            {
                var memberNews = new MemberService().GetPushNewList(PhoneNbr);
                if (memberNews == null)
                {
                    // After the error alert the previous collection is kept, and finally still
                    // clears IsBusy.
                    PopError("連線異常，請檢查網路連線");
                    return;
                }
                MemberNewsCollection = new ObservableCollection<MemberPushDetailModel>(memberNews);
            }
            finally
            {
                IsBusy = false;
            }
        }

        /// <summary>
        /// 開啟捷粉消息詳細頁(讀取後即標為已讀)
        /// </summary>
        private async void OpenMemberNewsDetail(string id)
        {
            // IsBusy stays set until the push completes, so repeated taps during the page
            // transition return early.
            if (IsBusy) return;
            IsBusy = true;
            try
            {
                // The Count check keeps Last from throwing on an empty stack. Only the page type
                // is compared, so any news detail page on top blocks another.
                if (Application.Current.MainPage.Navigation.NavigationStack.Count == 0 || Application.Current.MainPage.Navigation.NavigationStack.Last().GetType() != typeof(MemberNewsDetailPage))
                {
                    await Application.Current.MainPage.Navigation.PushAsync(new MemberNewsDetailPage(id));
                }
            }
            finally
            {
                IsBusy = false;
            }
        }
    }
}
