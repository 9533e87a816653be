/*
 * Drives an advertisement popup for one event: three commands close it, open its link, or record
 * that it should never be shown again, and a five-second timer closes it by itself. Every close
 * first checks that the top of the popup stack is an AdvertisePage, so a different popup pushed
 * over it is left alone. Opening the link pops the popup first. It then pushes a web page when the
 * event carries an advertisement URL, or a news detail page otherwise, and skips the push when
 * that page type is already on top of the navigation stack.
 */
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using System;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using TorveNex.App.Models;
using TorveNex.App.Models.SQLite.DataBase;
using TorveNex.App.Services;
using TorveNex.App.Views;
using Xamarin.Forms;

namespace TorveNex.App.ViewModels
{
    public class AdvertiseViewModel : BaseViewModel, INotifyPropertyChanged
    {
        /// <summary>
        /// Starts as an empty Event so bindings read an object before the constructor assigns the
        /// passed-in event.
        /// </summary>
        private Event _EventView = new Event();

        private bool _IsChecked;

        public Event EventView
        {
            get => _EventView;
            set
            {
                _EventView = value;
                OnPropertyChanged(nameof(EventView));
            }
        }

        public bool IsChecked
        {
            get => _IsChecked;
            set
            {
                _IsChecked = value;
                // Setting true records the event and closes the popup as soon as the box is
                // ticked; setting false only stores the value.
                if (value) ExecuteNoMoreDisplayCommand();
                OnPropertyChanged(nameof(IsChecked));
            }
        }

        public Command CloseCommand { set; get; }

        public Command ToUrlCommand { set; get; }

        public Command NoMoreDisplayCommand { set; get; }

        public AdvertiseViewModel(Event inputEvent)
        {
            CloseCommand = new Command(async e => { await ExecuteCloseCommand(); });

            ToUrlCommand = new Command(async e => { await ExecuteToUrlCommand(); });

            NoMoreDisplayCommand = new Command(async e => { await ExecuteNoMoreDisplayCommand(); });

            EventView = inputEvent;

            // This is a one-shot timer: returning false stops it after the first five-second tick,
            // so the popup closes at most once this way, and not at all if it is already gone or
            // covered by another popup.
            Device.StartTimer(new TimeSpan(0, 0, 5), () =>
            {
                if (PopupNavigation.PopupStack.Count > 0 &&
                    PopupNavigation.PopupStack.Last().GetType() == typeof(AdvertisePage))
                    PopupNavigation.Instance.PopAsync(true);

                return false;
            });
        }

        private async Task ExecuteCloseCommand()
        {
            if (PopupNavigation.PopupStack.Count > 0 &&
                PopupNavigation.PopupStack.Last().GetType() == typeof(AdvertisePage))
                await PopupNavigation.Instance.PopAsync();
        }

        private async Task ExecuteToUrlCommand()
        {
            if (PopupNavigation.PopupStack.Count > 0 &&
                PopupNavigation.PopupStack.Last().GetType() == typeof(AdvertisePage))
                await PopupNavigation.Instance.PopAsync();
            // The two checks are complementary: a non-empty URL opens the web page, while an empty
            // or null one opens the news detail page for the same event.
            if (!string.IsNullOrEmpty(EventView.IndexAdvertiseUrl))
                if (Application.Current.MainPage.Navigation.NavigationStack.Count == 0 ||
                    //確認不是有進來就不重複進
                    Application.Current.MainPage.Navigation.NavigationStack.Last().GetType() !=
                    typeof(WebViewPage))
                    await Application.Current.MainPage.Navigation.PushAsync(
                        new WebViewPage(EventView.IndexAdvertiseUrl));
            if (string.IsNullOrEmpty(EventView.IndexAdvertiseUrl))
                if (Application.Current.MainPage.Navigation.NavigationStack.Count == 0 ||
                    //確認不是有進來就不重複進
                    Application.Current.MainPage.Navigation.NavigationStack.Last().GetType() !=
                    typeof(NewsDetailPage))
                    await Application.Current.MainPage.Navigation.PushAsync(new NewsDetailPage(EventView));
        }

        private async Task ExecuteNoMoreDisplayCommand()
        {
            // With no event there is no Guid to store, so only the popup is closed.
            if (EventView != null)
            {
                IndexAdvertiseNeverDisplayDataBaseService indexAdvertiseNeverDisplayDataBaseService =
                    new IndexAdvertiseNeverDisplayDataBaseService();

                // The record carries only the event's Guid, converted to text.
                IndexAdvertiseNeverDisplayDataBase dataBaseModel = new IndexAdvertiseNeverDisplayDataBase
                {
                    Guid = EventView.Guid.ToString()
                };

                await indexAdvertiseNeverDisplayDataBaseService.SaveNeverDisplayAsync(dataBaseModel);
            }

            if (PopupNavigation.PopupStack.Count > 0 &&
                PopupNavigation.PopupStack.Last().GetType() == typeof(AdvertisePage))
                await PopupNavigation.Instance.PopAsync(true);
        }
    }
}
