/*
 * Lists announcements and events for a news page. The constructor fills the event list from the
 * events passed in, starts an empty news list and fires the news load command at once.
 * LoadEventAsync refreshes the events separately. Both loads share the inherited IsBusy flag, so a
 * load started while the other runs returns without loading. Picking a news item opens its URL in
 * an in-app web page.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using TorveNex.App.Models;
using TorveNex.App.Services;
using TorveNex.App.Views;
using Xamarin.Forms;

namespace TorveNex.App.ViewModels
{
    /// <summary>
    /// 公告訊息
    /// </summary>
    public class NewViewModel : BaseViewModel
    {
        private ObservableCollection<News> _NewsCollection;

        /// <summary>
        /// 公告訊息清單 - 控制變數
        /// </summary>
        public ObservableCollection<News> NewsCollection
        {
            get { return _NewsCollection; }
            set { _NewsCollection = value; OnPropertyChanged("NewsCollection"); }
        }

        private News _SelectedNews;

        /// <summary>
        /// 點選的公告，選取時開啟其連結
        /// </summary>
        public News SelectedNews
        {
            get { return _SelectedNews; }
            set
            {
                _SelectedNews = value;
                OnPropertyChanged("SelectedNews");
                // Clearing the selection to null only raises the change notice and opens nothing.
                if (value != null)
                {
                    OpenNews(value);
                }
            }
        }

        /// <summary>
        /// 重新整理公告訊息CommandInterface
        /// </summary>
        public Command LoadNewsCommand { get; set; }

        /// <summary>
        /// 建構式
        /// </summary>
        /// <param name="events">活動資訊</param>
        public NewViewModel(List<Event> events)
        {
            EventCollection = new ObservableCollection<Event>(events);
            NewsCollection = new ObservableCollection<News>();
            LoadNewsCommand = new Command(async () => await ExecuteLoadNewsCommand());
            // Execute invokes the async lambda but does not wait for its Task, so any part of the
            // load that runs after an await finishes after the constructor has returned.
            LoadNewsCommand.Execute(null);
        }

        /// <summary>
        /// 載入公告訊息
        /// </summary>
        private async Task ExecuteLoadNewsCommand()
        {
            if (IsBusy)
                return;
            IsBusy = true;
            try
            {
                List<News> newsList = new NewsService().GetNewsList();
                // A null list means the request failed; the current list is kept and an error is
                // shown.
                if (newsList != null)
                {
                    NewsCollection = new ObservableCollection<News>(newsList);
                }
                else
                {
                    await PopError("取得公告訊息異常，請檢查網路連線狀況");
                }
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
        /// 載入活動訊息
        /// </summary>
        public async Task LoadEventAsync()
        {
            // Returns without refreshing while any load holds IsBusy, including the news load
            // started by the constructor.
            if (IsBusy)
                return;
            IsBusy = true;
            try
            {
                List<Event> eventList = new EventService().GetEvents();
                if (eventList != null)
                {
                    EventCollection = new ObservableCollection<Event>(eventList);
                }
                else
                {
                    await PopError("取得活動訊息異常，請檢查網路連線狀況");
                }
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
        /// 以內嵌網頁開啟公告連結，該頁已在最上層時不重複開啟
        /// </summary>
        private void OpenNews(News news)
        {
            var navigation = Application.Current.MainPage.Navigation;
            // Checking Count first keeps Last() from running on an empty stack; the type check
            // stops a second WebViewPage from being pushed when one is already on top, for example
            // after a repeated selection.
            if (navigation.NavigationStack.Count == 0 || navigation.NavigationStack.Last().GetType() != typeof(WebViewPage))
            {
                navigation.PushAsync(new WebViewPage(news.URL));
            }
        }
    }
}
