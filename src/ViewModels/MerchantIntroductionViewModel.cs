/*
 * Shows one partner store together with its running promotions. The constructor stores the store
 * and then fetches that store's activities through the store service without waiting on anything.
 * A non-null reply fills the bound collection and sets the no-activity flag. A null reply shows a
 * network error. The inherited IsBusy flag keeps a second load from starting while one runs.
 */
using System.Collections.ObjectModel;
using TorveNex.App.Models;
using TorveNex.App.Services;

namespace TorveNex.App.ViewModels
{
    /// <summary>
    /// 特約商家介紹-ViewModel
    /// </summary>
    public class MerchantIntroductionViewModel : BaseViewModel
    {
        private SiteStore _SiteStore;
        private ObservableCollection<SiteStoreActivity> _SiteStoreActivityCollection;
        private bool _ActivityMessageIsShow;

        /// <summary>
        /// 商家資訊
        /// </summary>
        public SiteStore SiteStore
        {
            get => _SiteStore;
            set
            {
                _SiteStore = value;
                OnPropertyChanged("SiteStore");
            }
        }

        /// <summary>
        /// 進行中的優惠活動集合
        /// </summary>
        public ObservableCollection<SiteStoreActivity> SiteStoreActivityCollection
        {
            get => _SiteStoreActivityCollection;
            set
            {
                _SiteStoreActivityCollection = value;
                OnPropertyChanged("SiteStoreActivityCollection");
            }
        }

        /// <summary>
        /// 是否顯示無優惠活動訊息
        /// </summary>
        public bool ActivityMessageIsShow
        {
            get => _ActivityMessageIsShow;
            set
            {
                _ActivityMessageIsShow = value;
                OnPropertyChanged("ActivityMessageIsShow");
            }
        }

        /// <summary>
        /// MerchantIntroductionViewModel 建構式
        /// </summary>
        /// <param name="siteStore">特約商家</param>
        public MerchantIntroductionViewModel(SiteStore siteStore)
        {
            SiteStore = siteStore;
            // Must come after SiteStore is set, because the query reads SiteStore.Guid; a null
            // siteStore makes that access throw.
            ExecuteLoadSiteStoreActivityCommand();
        }

        /// <summary>
        /// 取得商家進行中的優惠活動
        /// </summary>
        private void ExecuteLoadSiteStoreActivityCommand()
        {
            // A call made while a load holds IsBusy returns without loading, and the finally block
            // always clears the flag so later calls can run.
            if (IsBusy)
            {
                return;
            }
            IsBusy = true;
            try
            {
                var response = new SiteStoreService().GetSiteStoreActivity(SiteStore.Guid);
                if (response != null)
                {
                    SiteStoreActivityCollection = new ObservableCollection<SiteStoreActivity>(response);
                    // Example: an empty reply gives an empty collection and shows the no-activity
                    // message, while a reply with three activities hides it.
                    ActivityMessageIsShow = response.Count == 0;
                }
                else
                {
                    // On a null reply the collection is left as it was, which is null on the first
                    // load.
                    PopError("請檢查網路連線狀況");
                }
            }
            finally
            {
                IsBusy = false;
            }
        }
    }
}
