/*
 * Code-behind for a compiled XAML page that builds its controls, then binds them to a view model.
 */
using TorveNex.App.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace TorveNex.App.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AppointmentInquiryPage : ContentPage
    {
        public AppointmentInquiryPage()
        {
            InitializeComponent();
            // Each page instance creates its own new view model.
            BindingContext = new AppointmentInquiryViewModel();
        }
    }
}
