/*
 * Backs the event-message list. It starts from the events handed in by the caller, and
 * LoadEventCommand fetches them again from EventService. An event is marked unread when its Guid
 * is not among the read records stored locally. Selecting an event pushes NewsDetailPage for it
 * unless one is already on top.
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
    /// 活動訊息
    /// </summary>
    public class InformationViewModel : BaseViewModel
    {
        private Event _SelectedEvent;

        /// <summary>
        /// 點選的活動：開啟活動內容(該頁記錄已讀)
        /// </summary>
        public Event SelectedEvent
        {
            get { return _SelectedEvent; }
            set
            {
                _SelectedEvent = value;
                OnPropertyChanged("SelectedEvent");
                // Setting the selection to null only raises the notification; it never navigates.
                if (value != null)
                {
                    OpenEvent(value);
                }
            }
        }

        /// <summary>
        /// 重新整理活動訊息CommandInterface
        /// </summary>
        public Command LoadEventCommand { get; set; }

        /// <summary>
        /// 建構式
        /// </summary>
        /// <param name="events">活動資訊</param>
        public InformationViewModel(List<Event> events)
        {
            // The passed list is copied into a new collection, so later changes to the caller's
            // list are not reflected here.
            EventCollection = new ObservableCollection<Event>(events);
            LoadEventCommand = new Command(async () => await ExecuteEventCommandAsync());
        }

        /// <summary>
        /// 載入活動訊息，未讀的顯示紅點
        /// </summary>
        public async Task ExecuteEventCommandAsync()
        {
            if (IsBusy)
                return;
            IsBusy = true;
            try
            {
                List<Event> eventList = new EventService().GetEvents();
                if (eventList != null)
                {
                    var eventHasReadList = new EventIsReadDataBaseService().All().Select(x => x.Guid).ToList();
                    // Read records store the Guid as a string, so each event's Guid is converted
                    // with ToString before the lookup. For example, an event whose Guid string is
                    // in that list gets RedPointShow false.
                    eventList.ForEach(x => x.RedPointShow = !eventHasReadList.Contains(x.Guid.ToString()));
                    EventCollection = new ObservableCollection<Event>(eventList);
                }
                else
                {
                    // When the service returns null, the previous EventCollection is kept
                    // unchanged.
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
        /// 開啟活動內容，該頁已在最上層時不重複開啟
        /// </summary>
        private void OpenEvent(Event ev)
        {
            var navigation = Application.Current.MainPage.Navigation;
            // The Count check keeps Last from throwing. A second tap while a detail page is on top
            // pushes nothing.
            if (navigation.NavigationStack.Count == 0 || navigation.NavigationStack.Last().GetType() != typeof(NewsDetailPage))
            {
                navigation.PushAsync(new NewsDetailPage(ev));
            }
        }
    }
}
