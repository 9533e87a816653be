using System;
using System.Linq;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using TorveNex.App.ViewModels;
using TorveNex.App.Models;
using System.Collections.ObjectModel;


namespace TorveNex.App.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ArrivalTimePage : ContentPage
    {
        ArrivalTimeViewModel VM;

        public ArrivalTimePage(Location currentLocation , ObservableCollection<Site> siteCollection)
        {
            InitializeComponent();
            VM = new ArrivalTimeViewModel(currentLocation , siteCollection);
            this.BindingContext = VM;
        }


        protected override void OnDisappearing()
        {
            base.OnDisappearing();
        }



        protected override void OnAppearing()
        {
            // Refreshes only when IsClosePage was set, as by the back button, so the first
            // appearance does no refresh here.
            if(VM != null && VM.IsClosePage)
            {
                // Cleared before refreshing so a later OnAppearing does not start a second timer.
                VM.IsClosePage = false;
                VM.UpdateArrivalTime(); //基本功能需求 進站剩餘時間更新
                VM.ResetCountDownTimer();//基本功能需求 單站預估進站剩餘時間更新
                // Polls every 50 ms until this page is on top of the navigation stack (or the
                // stack is empty), then starts the countdown once by returning false; returning
                // true keeps polling.
                Device.StartTimer(TimeSpan.FromMilliseconds(50), () =>
                {
                    if(Application.Current.MainPage.Navigation.NavigationStack.Count == 0||Application.Current.MainPage.Navigation.NavigationStack.Last().GetType() == typeof(ArrivalTimePage))
                    {
                        VM.CountDownTimer();//基本功能需求 單站預估進站剩餘時間倒數
                        return false;
                    }                        
                    else
                    {
                        return true;
                    }
                 
                });
            }
            base.OnAppearing();
        }

        protected override bool OnBackButtonPressed()
        {
            if (VM != null)
            {
                // Marks the page as left so the next OnAppearing refreshes arrival times.
                VM.IsClosePage = true;
            }
            return base.OnBackButtonPressed();
        }


    }
}
