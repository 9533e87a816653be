/*
 * A Xamarin.Forms page that shows event information: the constructor wraps the given events in an
 * InformationViewModel and binds the page to it, and each time the page appears it runs the view
 * model's event command and clears the list's selection.
 */
using System.Collections.Generic;
using System.ComponentModel;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using TorveNex.App.ViewModels;
using TorveNex.App.Models;

namespace TorveNex.App.Views
{
    ///<summary>
    ///資訊頁
    ///</summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    [DesignTimeVisible(false)]
    public partial class InformationPage : ContentPage
    {
        /// <summary>
        /// Set once in the constructor and reused by OnAppearing.
        /// </summary>
        private InformationViewModel vm { get; set; }
        ///<summary>
        ///建構子
        ///</summary>
        /// <param name="events">活動資訊</param>
        public InformationPage(List<Event> events)
        {
            // Builds the XAML controls, including EventList used in OnAppearing.
            InitializeComponent();
            //資訊頁ViewModel
            vm = new InformationViewModel(events);
            //設定為Binding Context
            BindingContext = vm;
        }
        ///<summary>
        ///每次頁面出現時執行/load活動訊息間隔時間／是否更新資料
        ///</summary>
        protected override void OnAppearing()
        {
            // The null-conditional operator skips the call when vm is null.
            vm?.ExecuteEventCommandAsync();
            //點擊過的訊息需更新這一步非必要
            EventList.SelectedItem = null;
            base.OnAppearing();
        }
    }
}
