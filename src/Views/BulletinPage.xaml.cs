/*
 * Shows a list of events by binding a NewViewModel built from the given events as the page
 * context, and asks that view model to reload when a tab is clicked.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using TorveNex.App.ViewModels;
using System.Collections.Generic;
using System.ComponentModel;
using Xam.TabView;

namespace TorveNex.App.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    [DesignTimeVisible(false)]
    public partial class BulletinPage : ContentPage
    {
        NewViewModel vm { get; set; }

        public BulletinPage(List<Models.Event> events)
        {
            InitializeComponent();
            vm = new NewViewModel(events);
            BindingContext = vm;
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            // Clears the selection each time the page appears, so a row chosen earlier is not
            // still selected on return.
            NewsList.SelectedItem = null;
        }

        void Tabcomponent_TabClicked(object sender, OnTabClickedEventArgs args)
        {
            // The clicked tab is never checked, so any tab click triggers a reload.
            vm.LoadEventAsync();
        }
    }
}
