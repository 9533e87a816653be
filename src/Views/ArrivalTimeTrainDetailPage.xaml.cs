/*
 * Shows one train trip's arrival details by binding the compiled XAML page to a view model built
 * from the constructor's arguments.
 */
using TorveNex.App.Models;
using TorveNex.App.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace TorveNex.App.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ArrivalTimeTrainDetailPage : ContentPage
    {
        public ArrivalTimeTrainDetailPage(Site site, string thatDate, int tripNumber, string to, string nextOrSecond)
        {
            InitializeComponent();
            // Set after InitializeComponent, so the page's XAML bindings resolve against this view
            // model.
            this.BindingContext = new ArrivalTimeTrainDetailViewModel(site, thatDate, tripNumber, to, nextOrSecond);
        }
    }
}
