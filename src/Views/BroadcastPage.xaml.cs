/*
 * Code-behind for a Xamarin.Forms page that loads its XAML layout, then binds it to a new
 * BroadcastViewModel.
 */
using System.ComponentModel;
using TorveNex.App.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace TorveNex.App.Views
{
     [XamlCompilation(XamlCompilationOptions.Compile)]
    [DesignTimeVisible(false)]
    public partial class BroadcastPage : ContentPage
    {
        public BroadcastPage()
        {
            InitializeComponent();
            // Each page instance creates its own view model, which the XAML bindings read from.
            BindingContext = new BroadcastViewModel();
        }
    }
}
